using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// Issue 9: in the map beside other players and the server's fish: skills, buffs, items, passives, stat points, league change, PvP, the HUD's rank and notices.
public class BattleTests
{
	const string hud = "ui_game_main/", skills = hud + "bottom/right/";

	static int Count(string screen, string pattern) { return Regex.Matches(screen, pattern, RegexOptions.Multiline).Count; }

	// Touches the nearest fish named like `prey` where `game` shows it, seen from its player `me` in the screen's centre
	// (the growth table's camera shows 16 units on the screen's 720 pixels below 100 kg, 18 up to 500 kg);
	// on top of it already (a bite only comes on touching), it swims off instead, to come at it again.
	static string Chase(Live game, string me, string prey, float pixelsPerUnit = 45f)
	{
		string screen = game.Screen();
		float[] from = Live.At(screen, me), to = from == null ? null : Regex.Matches(screen, "^" + prey + @"\(Clone\) at .*$", RegexOptions.Multiline)
			.Select(m => Live.At(m.Value, prey)).OrderBy(p => Live.Distance(p, from)).FirstOrDefault();
		if (to != null)
		{
			if (Live.Distance(to, from) < 1.5f)
				game.Type("touch 640 600\nwait 0.7\nrelease");
			else
				game.Touch(from, to, pixelsPerUnit);
		}
		return screen;
	}

	static void Enter(Live game, string nick, int fish, string station = "")
	{
		game.Type(GameRun.CreateAccount(nick).Replace("item_1", "item_" + fish) + "tap ui_help/btn_right\ntap ui_help/btn_right\ntap ui_help/btn_right\n" + station);
	}

	[Fact]
	public void PlaysBesideAnotherPlayerAndMovesUpALeague()
	{
		using (GameServer server = new GameServer())
		using (Live alpha = new Live(server, "bat1"))
		using (Live bravo = new Live(server, "bat2"))
		{
			// J38: the portal skill, the only one in a peaceful sea, cools down for 10 s (and keeps the fish from hunting by itself,
			// the portal having no way there).
			string portal = "wait 4\ntap " + skills + "btn_portal\nwait 1\ntap " + skills + "btn_portal\nwait 3";
			Enter(alpha, "Alpha", 0, "tap ui_station/spr_back_item/btn_1\ntap ui_station/btn_start_default\n" + portal);
			Enter(bravo, "Bravo", 2, "tap ui_station/btn_start_default\n" + portal);
			string b = bravo.Screen(), a = alpha.Screen();
			Assert.Contains(skills + "btn_portal/spr_cooltime", a);
			// G10: an item reserved at the station (J09) is paid at the map's entry, shown in the HUD and takes effect:
			// G09 the ultrasonic buff's arrows point at the fish around.
			Assert.Contains(hud + "top/equip_items/grid/spr_item_orig(Clone) sprite:icon_item_ultrasonic", a);
			Assert.Contains(hud + "top/gold/lbl_gold \"60\"", a);
			Assert.Contains(hud + "sonar1 sprite:", a);
			Assert.DoesNotContain(hud + "sonar1", b);
			// G15: each sees the other's fish, and its moves.
			float[] seen = Live.At(b, "fish_101");
			Assert.NotNull(seen);
			Assert.NotNull(Live.At(a, "fish_301"));
			alpha.Type("touch 1000 360\nwait 1\nrelease\ntap " + hud + "bottom/left/btn_menu\nwait 1\ntap " + hud + "bottom/left/btn_settings\nwait 6");
			Assert.DoesNotContain(skills + "btn_portal/spr_cooltime", alpha.Screen());
			Assert.True(Live.At(bravo.Screen(), "fish_101")[0] > seen[0] + 2f);

			// G12, J39: weight gained in the sea earns a stat point, told by the HUD's notice; J34 the HUD's rank follows the week's weight.
			server.Command("grow Bravo 195");
			bravo.Type("wait 2");
			b = bravo.Screen();
			Assert.Contains(hud + "top/lbl_notice \"You got a stat point! Spend it in Stats.\"", b);
			Assert.Contains(hud + "bottom/left/btn_stat/Sprite", b);
			Assert.Contains(hud + "top/rank/lbl_rank \"Rank 1\"", b);
			Assert.Contains(hud + "top/rank/lbl_rank \"Rank 2\"", alpha.Screen());
			// The point is spent in the sea.
			bravo.Type("tap " + hud + "bottom/left/btn_stat\nwait 0.5\ntap ui_stat/status/speed/btn_add\nwait 1");
			b = bravo.Screen();
			Assert.Contains("ui_stat/status/speed/lbl_point \"1\"", b);
			Assert.Contains("ui_stat/status_top/lbl_left_point \"Points left: 0\"", b);

			// J34: the HUD's button lists the fish in the seas by weight; a second look within 3 s shows the same list.
			bravo.Type("tap ui_stat/btn_ok\ntap " + hud + "top/btn_rank_weight\nwait 1");
			b = bravo.Screen();
			Assert.Contains("ui_weight_rank/list/grid/item0/back/lbl_nickname \"Bravo\"", b);
			Assert.Contains("ui_weight_rank/list/grid/item1/back/lbl_nickname \"Alpha\"", b);
			bravo.Type("tap ui_weight_rank/background_close\nwait 0.5\ntap " + hud + "top/btn_rank_weight\nwait 0.5");
			Assert.Contains("ui_weight_rank/list/grid/item1/back/lbl_nickname \"Alpha\"", bravo.Screen());
			bravo.Type("tap ui_weight_rank/background_close");

			// G15: the bigger one eats the other, which leaves its sea for its results.
			for (int i = 0; i < 15 && Live.At(b = Chase(bravo, "fish_301", "fish_101", 40f), "fish_101") != null; i++)
				bravo.Type("wait 1.5");
			Assert.Null(Live.At(b, "fish_101"));
			alpha.Type("wait 2");
			Assert.Contains("ui_reward_dead/lbl_desc \"Alpha, you were eaten!\"", alpha.Screen());

			// G13: the league's last growth step reached, the fish moves up to the next league's sea.
			server.Command("grow Bravo 1800");
			bravo.Type("wait 1");
			Assert.Contains("ui_block", bravo.Screen());
			bravo.Type("wait 8");
			b = bravo.Screen();
			Assert.Contains(hud + "top/lbl_league \"Open Ocean\"", b);
			Assert.Contains(hud + "bottom/desc/spr_bottom/spr_unit sprite:Img_ton", b);
			Assert.DoesNotContain("ui_block", b);
		}
	}

	[Fact]
	public void InvadesIntoABattleOfSkillsShieldsAndTheServersFish()
	{
		using (GameServer server = new GameServer())
		using (Live alpha = new Live(server, "pvp1"))
		using (Live bravo = new Live(server, "pvp2"))
		{
			// G11: the target, grown in its sea, buys the passive that shortens the shield's cooldown by 2 s, then looks at its settings.
			Enter(alpha, "Alpha", 0, "tap ui_station/btn_start_default\nwait 8");
			alpha.Screen();
			server.Command("grow Alpha 195");
			alpha.Type("wait 2\ntap " + hud + "bottom/left/btn_stat\nwait 0.5\ntap ui_stat/passive_list/scrollview/grid/passive_2\nwait 0.2\n" +
				"tap ui_stat/passive_list/btn_passive_up\nwait 0.5\ntap ui_stat/btn_ok\ntap " + hud + "bottom/left/btn_menu\nwait 1\ntap " + hud + "bottom/left/btn_settings\nwait 0.5");
			Assert.Contains("ui_settings/", alpha.Screen());

			// G14: invaded from the HUD's ranking, the battle begins for both: the timer runs, the target's popup goes,
			// J38 the battle's skills show, G15 the server's fish swim in both seas alike.
			Enter(bravo, "Bravo", 2, "tap " + hud + "top/btn_rank_weight\nwait 1\ntap ui_weight_rank/list/grid/item0\nwait 7");
			string b = bravo.Screen(), a = alpha.Screen();
			foreach (string s in new[] { a, b })
			{
				Assert.Matches(hud + "top/lbl_timer \"00:[45]\\d\"", s);
				Assert.Contains(hud + "overlay", s);
				foreach (string skill in new[] { "btn_sonar", "btn_exit", "btn_shield", "btn_skill1" })
					Assert.Contains(skills + skill + " sprite:", s);
				Assert.DoesNotContain(skills + "btn_portal", s);
			}
			Assert.DoesNotContain("ui_settings/", a);
			int fish = Count(b, "^npc_");
			Assert.InRange(fish, 10, 30);
			Assert.InRange(Count(a, "^npc_"), fish - 3, fish + 3);
			bravo.Type("wait 3");
			Assert.NotEqual(Regex.Matches(b, "^npc_.*$", RegexOptions.Multiline).Select(m => m.Value), Regex.Matches(bravo.Screen(), "^npc_.*$", RegexOptions.Multiline).Select(m => m.Value));

			// J38: each skill starts its cooldown; the shield costs 20 gold. G09: Bravo's shield keeps it from being eaten for its 5 s.
			float grown = Live.Weight(alpha.Screen());
			Stopwatch shields = Stopwatch.StartNew();
			bravo.Type("tap " + skills + "btn_shield\ntap " + skills + "btn_exit\ntap " + skills + "btn_skill1");
			alpha.Type("tap " + skills + "btn_shield\ntap " + skills + "btn_skill1");
			float nearest = float.MaxValue;
			while (shields.ElapsedMilliseconds < 4200)
			{
				a = Chase(alpha, "fish_101", "fish_301", 40f);
				nearest = Math.Min(nearest, Live.Distance(Live.At(a, "fish_101"), Live.At(a, "fish_301")));
				alpha.Type("wait 0.5");
			}
			a = alpha.Screen();
			Assert.Equal(grown, Live.Weight(a));
			Assert.InRange(nearest, 0f, 3.5f);
			b = bravo.Screen();
			foreach (string skill in new[] { "btn_shield", "btn_exit", "btn_skill1" })
				Assert.Contains(skills + skill + "/spr_cooltime", b);
			Assert.Contains(hud + "top/gold/lbl_gold \"30\"", b);
			Assert.Contains(skills + "btn_skill1/spr_cooltime", a);

			// The shield gone, Alpha eats Bravo, who comes back at its fish's weight in the battle; G15 Alpha eats a fish of the server's too.
			while (shields.ElapsedMilliseconds < 21000 && Live.Weight(a = Chase(alpha, "fish_101", "fish_301", 40f)) == grown)
				alpha.Type("wait 1");
			Assert.NotEqual(grown, Live.Weight(a));
			float before = Live.Weight(a = alpha.Screen());
			while (shields.ElapsedMilliseconds < 23000 && Live.Weight(a = Chase(alpha, "fish_101", @"npc_\d+", 40f)) == before)
				alpha.Type("wait 1");
			Assert.NotEqual(before, Live.Weight(a));

			// G11: 24 s on, Alpha's shield is ready again, Bravo's not.
			Thread.Sleep(Math.Max(0, 24000 - (int)shields.ElapsedMilliseconds));
			Assert.DoesNotContain(skills + "btn_shield/spr_cooltime", alpha.Screen());
			Assert.Contains(skills + "btn_shield/spr_cooltime", bravo.Screen());

			// J38: the sonar, free at the start, costs 10 gold once cooled down.
			bravo.Type("tap " + skills + "btn_sonar\nwait 1.5");
			b = bravo.Screen();
			Assert.Contains(hud + "top/gold/lbl_gold \"20\"", b);
			Assert.Contains(skills + "btn_sonar/spr_cooltime", b);

			// G14: at the end of time the one with more kills wins: the victory holds the screen a moment; the other just loses.
			do
				a = alpha.Screen();
			while (a.Contains(hud + "top/lbl_timer"));
			Assert.Contains("ui_block", a);
			Thread.Sleep(1000);
			b = bravo.Screen();
			Assert.DoesNotContain(hud + "top/lbl_timer", b);
			Assert.DoesNotContain("ui_block", b);
			Assert.Contains(skills + "btn_portal", b);

			// G14, G15: after the battle, each sees the other's fish in its sea again, and its moves.
			Assert.NotNull(Live.At(bravo.Until(x => Live.At(x, "fish_101") != null), "fish_101"));
			float[] was = Live.At(alpha.Until(x => Live.At(x, "fish_301") != null), "fish_301");
			Assert.NotNull(was);
			bravo.Type("touch 1000 360\nwait 1.5\nrelease");
			a = alpha.Until(x => Live.At(x, "fish_301") is float[] at && Live.Distance(at, was) > 2f);
			Assert.True(Live.Distance(Live.At(a, "fish_301"), was) > 2f, a);
		}
	}
}
