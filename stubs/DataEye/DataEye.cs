// Stands in for the DataEye analytics SDK: every call is accepted and nothing is recorded.
public static class DCAccount
{
	public static void addTag(string tag, string subTag) { }
	public static void removeTag(string tag, string subTag) { }
	public static void setLevel(int level) { }
	public static void logout() { }
}

public static class DCCoin
{
	public static void gain(string reason, string coinType, long gain, long left) { }
	public static void lost(string reason, string coinType, long lost, long left) { }
}
