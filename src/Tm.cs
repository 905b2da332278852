/// <summary>
/// Static shortcut that passes a text key to TableManager.GetText.
/// </summary>
public static class Tm {
	public static string Text(string key) {
		return TableManager.GetText (key);
	}
}
