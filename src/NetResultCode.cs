/// <summary>
/// Result codes the server sends in a reply's result field.
/// </summary>
public static class NetResultCode
{
    /// <summary>
    /// Plain int constants, so a reply's result field can be compared with == or used directly as a
    /// case label; each number stands on its own and none is derived from another.
    /// </summary>
    public const int R_0__LOCAL_DEBUG = 0;
    public const int R_1__PROCESS_SUCCESS = 1;
    public const int R_1100__NOT_FOUND_USER = 1100;
    public const int R_2102__NOT_ENOUGH_SPACE_OF_MAP = 2102;
    public const int R_2150__OK_INVADE_ACCEPT = 2150;
    public const int R_3400__NOT_FOUND_EXNAPP_PRODUCT = 3400;
    public const int R_3401__FAIL_PURCHASES_PRODUCT = 3401;
    public const int R_3402__CANT_PURCHASES_PRODUCT = 3402;
    public const int R_3407__CANT_USE_AGAIN = 3407;
    public const int R_3450__ALREADY_GET_EVENT = 3450;
    public const int R_3451__NOT_USED_CODE_OR_NOTHING = 3451;
}
