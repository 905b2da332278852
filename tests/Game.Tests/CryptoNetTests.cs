using Xunit;

public class CryptoNetTests
{
	public CryptoNetTests()
	{
		GameRun.UseEngine();
	}

	// Known vector made with `openssl enc -aes-256-cbc -base64` from the key and IV of Defines.
	[Fact]
	public void EncryptsAsAes256CbcAndDecryptsBack()
	{
		const string plain = "{\"nickname\":\"fish\"}";
		const string cipher = "o0BsSUrQ40JhzNwg3OfDq6Fyblx0R6uZ0HQwCNOSPlE=";
		Assert.Equal(cipher, CryptoNet.encrypt(plain, Defines.cipherKey, Defines.cipherIV));
		Assert.Equal(plain, CryptoNet.decrypt(cipher, Defines.cipherKey, Defines.cipherIV));
		string korean = "물고기 {\"gold\":100}";
		Assert.Equal(korean, CryptoNet.decrypt(CryptoNet.encrypt(korean, Defines.cipherKey, Defines.cipherIV), Defines.cipherKey, Defines.cipherIV));
	}
}
