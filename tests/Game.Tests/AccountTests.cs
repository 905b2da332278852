using Xunit;

// Issues 5 and 6: the start opens to the lobby, an account is made, and a second start logs straight in.
public class AccountTests
{
	const string lobby = "ui_lobby/";

	[Fact]
	public void OpensToTheLobbysAccountCreation()
	{
		using (GameServer server = new GameServer())
		{
			string screen = GameRun.Start(server, GameRun.NewDataFolder(), "lobby1", "wait 0.5\nscreen\nwait 5\nscreen\n");
			Assert.Contains("ui_intro/tex_logo_stick", screen);
			Assert.Contains(lobby + "createAccount/nickname/input_nickname input:", screen);
			Assert.Contains(lobby + "createAccount/btn_select_pawn", screen);
			Assert.Contains(lobby + "scrollview/grid/item_2", screen);
		}
	}

	[Fact]
	public void CreatesAnAccountThenLogsInWithTheStoredOne()
	{
		using (GameServer server = new GameServer())
		{
			string data = GameRun.NewDataFolder();
			string screen = GameRun.Start(server, data, "acc1", GameRun.CreateAccount("Nemo") + "screen\n");
			Assert.Contains("ui_game_main/bottom/desc/lbl_nick_level \"Nemo Lv.1\"", screen);
			Assert.Contains("ui_station/lbl_fish_name \"Mackerel\"", screen);
			Assert.DoesNotContain(lobby + "createAccount", screen);

			// J114: the login's fade to the station ends on the picture.
			// The stored nickname comes back without the stored cipher's padding.
			screen = GameRun.Start(server, data, "acc1", "wait 6\nscreen\n");
			Assert.Contains("ui_game_main/bottom/desc/lbl_nick_level \"Nemo Lv.1\"", screen, System.StringComparison.Ordinal);
			Assert.DoesNotContain("ui_screen_fade/", screen);
			Assert.DoesNotContain(lobby + "createAccount", screen);
		}
	}

	[Theory]
	[InlineData("", "Please enter a nickname.")]
	[InlineData("ABCDEFGHIJKLMNOPQRSTUVWXYZ", "too long")]
	[InlineData("mybadword", "not allowed")]
	[InlineData("b a d w o r d", "not allowed")]
	public void RefusesABadNickname(string nickname, string message)
	{
		using (GameServer server = new GameServer())
		{
			string screen = GameRun.Start(server, GameRun.NewDataFolder(), "bad1", GameRun.CreateAccount(nickname) + "screen\n");
			Assert.Contains(lobby + "createAccount/btn_select_pawn", screen);
			Assert.Contains(message, screen);
		}
	}
}
