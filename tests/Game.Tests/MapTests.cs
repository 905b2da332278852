using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Issue 8: into the map from the station, steer, chase, eat and grow, be eaten, the results, revival and back to the station.
public class MapTests
{
	// Prey a 10 kg fish outgrows, with their npc table weights (the third puffs up to twice its 12 kg when alerted).
	static readonly (string name, float weight)[] npcs = { ("npc_1001", 2f), ("npc_1002", 5f), ("npc_1003", 24f) };

	// One hunting step: the screen once the fish weighs `goal`, else null after touching the nearest lighter prey
	// (away from the middle, where the first-login help's buttons take the touch).
	static string Hunt(Live game, string fish, float goal)
	{
		string screen = game.Screen();
		float[] me = Live.At(screen, fish);
		if (me == null)
			return null;
		float weight = Live.Weight(screen);
		if (weight >= goal)
			return screen;
		float[] prey = npcs.Where(n => n.weight < weight)
			.SelectMany(n => Regex.Matches(screen, "^" + n.name + @"\(Clone\) at .*$", RegexOptions.Multiline).Select(m => Live.At(m.Value, n.name)))
			.Where(p => Live.Distance(p, me) > 1.5f).OrderBy(p => Live.Distance(p, me)).FirstOrDefault();
		if (prey != null)
			game.Touch(me, prey);
		game.Type("wait 1");
		return null;
	}

	// Touches the other fish `to` for the player's `fish`, a few times, until the screen is `done`.
	static string Attack(Live game, string fish, string to, Func<string, bool> done)
	{
		string screen = game.Screen();
		for (int i = 0; i < 4 && !done(screen); i++)
		{
			float[] me = Live.At(screen, fish), it = Live.At(screen, to);
			if (me != null && it != null)
				game.Touch(me, it);
			game.Type("wait 3");
			screen = game.Screen();
		}
		return screen;
	}

	[Fact]
	public void SwimsHuntsAndGoesBackToTheStation()
	{
		using (GameServer server = new GameServer())
		using (Live game = new Live(server, "swim1"))
		{
			// J11: the default start enters the map; with the help closed the fish hunts by itself (G03) among the NPCs (G16).
			game.Type(GameRun.CreateAccount("Swimmer") + "tap ui_help/btn_right\ntap ui_help/btn_right\ntap ui_help/btn_right\ntap ui_station/btn_start_default\nwait 12");
			string screen = game.Screen();
			Assert.Contains("ui_game_main/top/btn_station", screen);
			Assert.DoesNotContain("ui_station/", screen);
			Assert.DoesNotContain("ui_screen_fade/", screen);
			Assert.True(Regex.Matches(screen, @"^npc_\d+\(Clone\) at", RegexOptions.Multiline).Count >= 5, screen);
			// The hunt starts once an NPC swims into its range, which a loaded machine can take longer to see.
			screen = game.Until(s => { float[] at = Live.At(s, "fish_201"); return at != null && (at[0] != 0f || at[1] != 0f); });
			float[] start = Live.At(screen, "fish_201");
			Assert.NotEqual(new[] { 0f, 0f }, start);
			game.Type("wait 1");
			string later = game.Screen();
			Assert.NotEqual(Regex.Matches(screen, "^npc_.*$", RegexOptions.Multiline).Select(m => m.Value), Regex.Matches(later, "^npc_.*$", RegexOptions.Multiline).Select(m => m.Value));

			// G02, G04, G05: once a touch has stopped the automatic hunt, touched lighter fish are chased and eaten, and the weight grows.
			Hunt(game, "fish_201", float.MaxValue);
			game.Type("wait 2");
			float weight = Live.Weight(game.Screen()) + 2f;
			for (int i = 0; i < 20 && Hunt(game, "fish_201", weight) == null; i++) { }
			Assert.True(Live.Weight(game.Screen()) >= weight);

			// G01, G18, G03: steering right with the camera following runs on to the map's edge (size 40), turned back there (a frame's swim past it on a loaded machine).
			screen = game.Screen();
			start = Live.At(screen, "fish_201");
			game.Type("touch 1100 360\nwait 12\nrelease\nwait 1");
			float[] end = Live.At(game.Screen(), "fish_201");
			Assert.True(end[0] > start[0] + 11f && Live.Distance(end, new[] { 0f, 0f }) is > 30f and < 44f, $"{start[0]} -> {end[0]}, {end[1]}");

			// J37, J114: the station button leaves the map, its fade ending on the station.
			screen = game.Until(x => !x.Contains("ui_screen_fade/"), "tap ui_game_main/top/btn_station\nwait 2\n");
			Assert.Contains("ui_station/btn_start_default", screen);
			Assert.DoesNotContain("(Clone) at", screen);
			Assert.DoesNotContain("ui_screen_fade/", screen);
		}
	}

	[Fact]
	public void IsEatenByABiggerFishThenRevivesAtTheStation()
	{
		using (GameServer server = new GameServer())
		using (Live big = new Live(server, "big1"))
		using (Live small = new Live(server, "small1"))
		{
			big.Type(GameRun.CreateAccount("Big") + "tap ui_station/btn_start_default\nwait 6");
			// The small one reserves an item (40 of its 100 gold at the map's entry).
			small.Type(GameRun.CreateAccount("Small").Replace("item_1", "item_2") + "tap ui_station/spr_back_item/btn_1\ntap ui_station/btn_start_default\nwait 6");
			// J11: the small one weighs 41 kg, this week's best, whose half (20.5) the confirm box rounds to 20.
			small.Until(x => Live.At(x, "fish_301") != null);
			server.Command("grow Small 31");
			Assert.Equal(41f, Live.Weight(small.Until(x => Live.Weight(x) == 41f)));
			string bigScreen = null;
			for (int i = 0; i < 150 && bigScreen == null; i++)
				bigScreen = Hunt(big, "fish_201", 50f);
			Assert.NotNull(bigScreen);
			// G05: 50 kg earns the first weight reward, 30 gold.
			big.Type("wait 1");
			Assert.Contains("lbl_gold \"130\"", big.Screen());

			// G06: the small fish goes for the big one and is eaten.
			string smallScreen = Attack(small, "fish_301", "fish_201", x => x.Contains("ui_reward_dead/"));
			// J58: the run's results.
			Assert.Contains("ui_reward_dead/title/Label \"Level 2\"", smallScreen);
			Assert.Contains("ui_reward_dead/lbl_desc \"Small, you were eaten!\"", smallScreen);
			Assert.Contains("ui_reward_dead/spr_stat/lbl_stat \"1\"", smallScreen);
			Assert.Contains("ui_reward_dead/spr_mission/lbl_weight_desc \"Beat your best weight\"", smallScreen);
			Assert.Contains("ui_reward_dead/spr_mission/lbl_weight_desc/lbl_fail \"Failed\"", smallScreen);
			Assert.True(Live.Weight(big.Screen()) >= 70f);

			// J59: the screenshot is saved.
			small.Type("tap ui_reward_dead/screenshot/btn_save_screenshot\nwait 0.5");
			Assert.Contains("lbl_saved_shot \"Screenshot saved.\"", small.Screen());
			Assert.NotEmpty(Directory.GetFiles(small.data, "*.png"));

			// J61, G07: back at the station the dead fish may revive at a share of its week's best.
			small.Type("tap ui_reward_dead/btn_ok\nwait 3");
			smallScreen = small.Screen();
			Assert.DoesNotContain("ui_reward_dead/", smallScreen);
			Assert.Contains("ui_station/btn_start_half sprite: [button]", smallScreen);
			Assert.Contains("ui_station/btn_start_linear sprite: [button]", smallScreen);
			Assert.Contains("ui_station/lbl_weight_max \"Best weight this week: 41 kg\"", smallScreen);

			// The 90 % start costs 100 gold, more than the 60 left. The half start gives the weight its box names.
			small.Type("tap ui_station/btn_start_linear\nwait 1");
			Assert.Contains("ui_msg_box/lbl_desc \"Not enough gold.\"", small.Screen());
			small.Type("tap ui_msg_box/btn_verify\ntap ui_station/btn_start_half\nwait 1");
			Assert.Contains("ui_msg_box/lbl_desc \"Start again at 20 kg?\"", small.Screen());
			smallScreen = small.Until(x => x.Contains("ui_game_main/top/btn_station") && Live.Weight(x) > 0f, "tap ui_msg_box/btn_ok\nwait 6\n");
			Assert.Contains("ui_game_main/top/btn_station", smallScreen);
			Assert.Equal(20f, Live.Weight(smallScreen));
		}
	}

	[Fact]
	public void RevivesOnTheSpotWhenEatenInABattle()
	{
		using (GameServer server = new GameServer())
		using (Live host = new Live(server, "host1"))
		using (Live raider = new Live(server, "raid1"))
		{
			host.Type(GameRun.CreateAccount("Host") + "tap ui_station/btn_start_default\nwait 6");
			raider.Type(GameRun.CreateAccount("Raider").Replace("item_1", "item_2") + "tap ui_station/btn_start_default\nwait 6");
			// Both grown past the biting server fish that a battle brings (60 kg), the host the heavier, so only the host eats the raider.
			host.Until(x => Live.At(x, "fish_201") != null);
			// The host swims off the map's entry, where the raider arrives (fish that overlap from the start can't bump).
			host.Type("touch 1000 360\nwait 1\nrelease\nwait 2");
			raider.Until(x => Live.At(x, "fish_301") != null);
			server.Command("grow Host 70");
			server.Command("grow Raider 52");
			string hostScreen = host.Until(x => Live.Weight(x) >= 80f);
			Assert.True(Live.Weight(raider.Until(x => Live.Weight(x) >= 62f)) >= 62f);
			Assert.True(Live.Weight(hostScreen) >= 80f);

			// The lighter raider invades the host, first in the map's weight ranking, and goes for it in the battle.
			raider.Type("tap ui_game_main/top/btn_station\nwait 3\ntap ui_game_main/top/btn_rank_weight\nwait 2\ntap ui_weight_rank/list/grid/item0\nwait 8");
			string raiderScreen = Attack(raider, "fish_301", "fish_201", x => Live.Weight(x) == 10f);
			// G07: eaten in a battle, the raider comes back on the spot at its fish's weight instead of dying.
			Assert.Equal(10f, Live.Weight(raiderScreen));
			Assert.Contains("ui_game_main/top/lbl_timer", raiderScreen);
			Assert.Contains("fish_301(Clone) at", raiderScreen);
			Assert.DoesNotContain("ui_reward_dead/", raiderScreen);
			Assert.True(Live.Weight(host.Until(x => Live.Weight(x) > Live.Weight(hostScreen))) > Live.Weight(hostScreen));
		}
	}
}
