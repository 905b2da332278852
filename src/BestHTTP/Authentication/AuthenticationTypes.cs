/*
 * Authentication schemes, with Unknown at 0 as the default value.
 */
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown = 0,
        Basic = 1,
        Digest = 2,
    }
}
