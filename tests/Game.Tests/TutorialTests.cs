using System.Collections.Generic;
using Xunit;

// Issue 10: the tutorial from the station's button, its steps with messages and focus ring, the index sent to the server, and back.
public class TutorialTests
{
	const string msg = "ui_tutorial_msg/", ring = "ui_tutorial_focus/btring", hud = "ui_game_main/", right = "ui_game_main/bottom/right/";

	static string[] Screens(string output) => output.Split("--- screen")[1..];

	// The tutorial steps the server stand-in recorded on its console.
	static List<string> ServerLog(GameServer server)
	{
		lock (server.output)
			return server.output.FindAll(line => line.StartsWith("tutorial "));
	}

	[Fact]
	public void StepsThroughTheTutorialAndBackToTheStation()
	{
		using (GameServer server = new GameServer())
		{
			string[] s = Screens(GameRun.Start(server, GameRun.NewDataFolder(), "tut1", GameRun.CreateAccount("Finn") +
				"tap ui_help/btn_right\ntap ui_help/btn_right\ntap ui_help/btn_right\nwait 0.3\nscreen\n" +
				"tap ui_station/btn_tutorial\nwait 4\nscreen\ntap " + right + "btn_shield\nwait 1\nscreen\n" +
				"tap " + msg + "spr_close\nwait 1\ntouch 200 360\nwait 1\nrelease\nscreen\ntap " + right + "btn_skill1\nwait 1\nscreen\n" +
				"tap " + hud + "top/btn_station\nwait 3\nscreen\ntap " + msg + "spr_close\nwait 0.5\nscreen\n" +
				"tap ui_station/btn_tutorial\nwait 4\ntap " + right + "btn_shield\nwait 1\nscreen\n"));
			Assert.Equal(8, s.Length);
			// G19 step 1: the welcome in the station, the ring on the tutorial button.
			Assert.Contains(msg + "spr_notice_bottom/lbl_msg \"Welcome to the sea!", s[0]);
			Assert.DoesNotContain(msg + "spr_close", s[0]);
			Assert.Contains(ring + "/fx_touch", s[0]);
			// J13: the tutorial map, the fish at its start; step 2 opens the shield with the ring on it.
			Assert.DoesNotContain("ui_station/", s[1]);
			Assert.Contains(hud + "top/lbl_league \"Training Lagoon\"", s[1]);
			Assert.Contains("fish_201(Clone) at (0.00, -4.00)", s[1]);
			Assert.Contains(right + "btn_shield sprite:Icon_Skill_Shield [button]", s[1]);
			Assert.Contains(msg + "spr_notice_top/lbl_msg \"Danger! Tap the Shield", s[1]);
			Assert.Contains(ring + "/fx_touch", s[1]);
			// J110: step 3 is a message to close, with no ring.
			Assert.Contains(msg + "spr_notice_top/lbl_msg \"Well done!", s[2]);
			Assert.Contains(msg + "spr_close", s[2]);
			Assert.DoesNotContain(ring, s[2]);
			// J13: a touch left of the fish (a new account, never in the sea) steers it left.
			Assert.True(Live.At(s[3], "fish_201")[0] < 0f, s[3]);
			// J111: step 4 opens the fish's own skill with the ring on it; step 5 rings the station button, no touch effect.
			Assert.Contains(right + "btn_skill1 sprite:Icon_Skill_16 [button]", s[3]);
			Assert.Contains(ring + "/fx_touch", s[3]);
			Assert.Contains(msg + "spr_notice_top/lbl_msg \"Great!", s[4]);
			Assert.Contains(ring, s[4]);
			Assert.DoesNotContain(ring + "/fx_touch", s[4]);
			// J37 (local): straight back to the station, where step 6 completes; its close ends the tutorial.
			Assert.Contains("ui_station/lbl_fish_name \"Mackerel\"", s[5]);
			Assert.Contains(msg + "spr_notice_bottom/lbl_msg \"Tutorial complete!", s[5]);
			Assert.DoesNotContain("ui_tutorial", s[6]);
			// Entered again it starts over at step 2; the server has each step once, in order.
			Assert.Contains(msg + "spr_notice_top/lbl_msg \"Well done!", s[7]);
			Assert.Equal(new[] { "tutorial Finn 3", "tutorial Finn 4", "tutorial Finn 5", "tutorial Finn 6", "tutorial Finn 7" }, ServerLog(server));
		}
	}

	[Fact]
	public void NoTutorialPastTheStatLimit()
	{
		using (GameServer server = new GameServer())
		{
			string data = GameRun.NewDataFolder();
			GameRun.Start(server, data, "tut2", GameRun.CreateAccount("Orca"));
			server.Command("stat Orca 11");
			string[] s = Screens(GameRun.Start(server, data, "tut2", "wait 6\nscreen\ntap ui_station/btn_tutorial\nwait 2\nscreen\n"));
			Assert.Contains("ui_station/lbl_fish_name", s[0]);
			Assert.DoesNotContain("ui_station/btn_tutorial sprite", s[0]);
			Assert.Contains("not active: ui_station/btn_tutorial", s[0]);
			Assert.Contains("ui_station/lbl_fish_name", s[1]);
			Assert.DoesNotContain("ui_tutorial", s[1]);
		}
	}
}
