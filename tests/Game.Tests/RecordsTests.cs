using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Issue 11: records (revenge and mail), mail, real-time and weekly rankings, invasion, achievements.
public class RecordsTests
{
	const string record = "ui_record/", mail = "ui_record/mail/grid/item0", detail = "ui_mail_detail/", gold = "ui_game_main/top/gold/lbl_gold ";
	const string openRecords = "tap ui_game_main/bottom/left/btn_menu\nwait 1\ntap ui_game_main/bottom/left/btn_message\nwait 2\n";

	static string[] Screens(string output) => output.Split("--- screen")[1..];

	// Makes an account with the starter fish at that place in the lobby's list.
	static string CreateAccount(string nickname, int fish) => GameRun.CreateAccount(nickname).Replace("grid/item_1", "grid/item_" + fish);

	[Fact]
	public void WelcomeMailIsReadClaimedAndDeleted()
	{
		using (GameServer server = new GameServer())
		{
			string[] s = Screens(GameRun.Start(server, GameRun.NewDataFolder(), "mail1", GameRun.CreateAccount("Mira") + openRecords +
				"screen\ntap " + record + "btn_mail\nwait 2\ntap " + record + "btn_revenge\nwait 0.5\nscreen\n" +
				"tap " + record + "btn_mail\nwait 0.5\ntap " + mail + "/btn_delete\nwait 1\nscreen\n" +
				"tap ui_msg_box/btn_verify\ntap " + mail + "\nwait 1\nscreen\ntap " + detail + "btn_get_item\nwait 2\nscreen\n" +
				"tap " + mail + "\nwait 1\nscreen\ntap " + detail + "btn_close\nwait 1\ntap " + mail + "/btn_delete\nwait 2\nscreen\n" +
				"tap " + record + "btn_close\nwait 1\nscreen\n"));
			Assert.Equal(8, s.Length);
			// J26: the records open on the revenge tab, empty for a new account.
			Assert.Contains(record + "btn_revenge/lbl_text \"Revenge\"", s[0]);
			Assert.DoesNotContain(record + "revenge/grid/item0", s[0]);
			Assert.DoesNotContain(mail, s[0]);
			// J64: back on the revenge tab the mail is hidden; the mail tab lists the server's welcome mail, unread;
			// J67 refuses to delete it before its gold is claimed.
			Assert.DoesNotContain(mail, s[1]);
			Assert.Contains(mail + "/lbl_title \"A gift for you\"", s[2]);
			Assert.Contains(mail + "/lbl_read \"New\"", s[2]);
			Assert.Contains("ui_msg_box/lbl_desc \"Collect the reward before deleting this mail.\"", s[2]);
			// J66/J69: opening marks it read and shows its text and gold with the claim button.
			Assert.Contains(mail + "/lbl_read \"Read\"", s[3]);
			Assert.Contains(detail + "spr_title/lbl_title \"A gift for you\"", s[3]);
			Assert.Contains(detail + "lbl_content \"Thank you for playing! Please accept this gift.\"", s[3]);
			Assert.Contains(detail + "type_item/grid/item_0/lbl_count \"X100\"", s[3]);
			Assert.Contains(detail + "btn_get_item", s[3]);
			Assert.Contains(gold + "\"100\"", s[3]);
			// J70: claiming adds the gold, closes the mail and marks the row.
			Assert.Contains(gold + "\"200\"", s[4]);
			Assert.DoesNotContain(detail, s[4]);
			Assert.Contains(mail + "/spr_back sprite:img_it_messege2", s[4]);
			// A claimed mail opens without the claim button.
			Assert.Contains(detail + "lbl_content", s[5]);
			Assert.DoesNotContain(detail + "btn_get_item", s[5]);
			// J71, J67, J68: the mail closes, the claimed mail is deleted, the records close.
			Assert.DoesNotContain(detail, s[6]);
			Assert.DoesNotContain(mail, s[6]);
			Assert.Contains(record + "btn_mail", s[6]);
			Assert.DoesNotContain(record, s[7]);
		}
	}

	[Fact]
	public void RankerIsInvadedOnlyWithEnoughGoldAndTheInvaderReturnsToTheStation()
	{
		using (GameServer server = new GameServer())
		using (Live target = new Live(server, "rank1"))
		{
			// The ranker, its help open, waits in the map.
			target.Screen(CreateAccount("Bob", 0) + "tap ui_station/btn_start_default\nwait 8\n");
			string[] s = Screens(GameRun.Start(server, GameRun.NewDataFolder(), "rank2", CreateAccount("Ann", 1) +
				"tap ui_station/btn_pick_fish\nwait 1\ntap ui_pick_fish/btn_buy\nwait 7\ntap ui_pick_fish/btn_ok\nwait 0.5\ntap ui_pick_fish/btn_close\nwait 1\n" +
				"tap ui_game_main/top/btn_rank_weight\nwait 2\nscreen\ntap ui_weight_rank/list/grid/item0\nwait 2\nscreen\n" +
				openRecords + "tap " + record + "btn_mail\nwait 2\ntap " + mail + "\nwait 1\ntap " + detail + "btn_get_item\nwait 2\ntap " + record + "btn_close\nwait 1\n" +
				"tap ui_game_main/top/btn_rank_weight\nwait 2\ntap ui_weight_rank/list/grid/item0\nwait 8\nscreen\n" +
				"tap ui_game_main/top/btn_station\nwait 5\nscreen\n" +
				"tap ui_game_main/top/btn_rank_weight\nwait 2\ntap ui_weight_rank/list/grid/item0\nwait 8\nscreen\n"));
			Assert.Equal(5, s.Length);
			// J62: the ranking lists the player in the map, with weight, fish and the invasion price.
			const string row = "ui_weight_rank/list/grid/item0/back/";
			Assert.Contains(row + "lbl_nickname \"Bob\"", s[0]);
			Assert.Contains(row + "Sprite/lbl_rank \"1\"", s[0]);
			Assert.Contains(row + "lbl_weight \"10.00\"", s[0]);
			Assert.Contains(row + "spr_char sprite:icon_fish_101", s[0]);
			Assert.Contains("ui_weight_rank/lbl_explain \"Invading a ranked player costs 50 gold.\"", s[0]);
			// J63: without the price in gold the tap does nothing.
			Assert.Contains(gold + "\"0\"", s[1]);
			Assert.Contains(row + "lbl_nickname \"Bob\"", s[1]);
			Assert.Contains("ui_station/btn_start_default", s[1]);
			// G20: with the mail's gold it pays, joins the ranker's map in a timed battle, and goes back to the station.
			Assert.Contains("ui_game_main/top/lbl_timer \"00:", s[2]);
			Assert.Contains("fish_101(Clone) at (", s[2]);
			Assert.Contains("fish_201(Clone) at (", s[2]);
			Assert.DoesNotContain("ui_station/", s[2]);
			Assert.Contains("ui_station/btn_start_default", s[3]);
			Assert.Contains(gold + "\"50\"", s[3]);
			// Left early, the battle is over for the invader too: the next invasion goes.
			Assert.Contains("ui_game_main/top/lbl_timer \"00:", s[4]);
			Assert.Contains(gold + "\"0\"", s[4]);
		}
	}

	// Touches the nearest of the smallest fish (2 and 5 kg) for the player's fish_201 until the screen is `done`.
	static string Hunt(Live game, string screen, Func<string, bool> done)
	{
		for (int i = 0; i < 60 && !done(screen); i++)
		{
			float[] me = Live.At(screen, "fish_201");
			game.Touch(me, new[] { "npc_1001", "npc_1002" }.SelectMany(n => Regex.Matches(screen, "^" + n + @"\(Clone\) at .*$", RegexOptions.Multiline))
				.Select(m => Live.At(m.Value, m.Value.Substring(0, 8))).OrderBy(p => Math.Abs(p[0] - me[0]) + Math.Abs(p[1] - me[1])).First());
			screen = game.Screen("wait 1\n");
		}
		return screen;
	}

	[Fact]
	public void EatenPlayerTakesRevengeOnlyAliveAndInvadesTheEater()
	{
		using (GameServer server = new GameServer())
		using (Live eater = new Live(server, "eat1"), victim = new Live(server, "prey1"))
		{
			// The eater closes the help (which stops the automatic hunt) and grows on the nearest small fish.
			string e = eater.Screen(CreateAccount("Eve", 1) + "tap ui_help/btn_right\ntap ui_help/btn_right\ntap ui_help/btn_right\ntap ui_station/btn_start_default\nwait 8\n");
			e = Hunt(eater, e, x => Live.Weight(x) > 10);
			// The victim, its help still open, waits at the map's entry until the bigger fish comes for it.
			string v = victim.Screen(CreateAccount("Val", 0) + "tap ui_station/btn_start_default\nwait 8\n");
			for (int i = 0; i < 15 && !v.Contains("ui_reward_dead/"); i++)
			{
				eater.Touch(Live.At(e, "fish_201"), Live.At(v, "fish_101"));
				e = eater.Screen("wait 1\n");
				v = victim.Screen();
			}
			// The eater is paid the eaten fish's price.
			Assert.Contains(gold + "\"150\"", eater.Screen("wait 2\n"));
			// J26/J65: the records list who ate the player, with the revenge price; dead, the player can't go.
			v = victim.Screen("wait 2\ntap ui_reward_dead/btn_ok\nwait 4\n" + openRecords);
			const string row = record + "revenge/grid/item0/";
			Assert.Contains(row + "lbl_nickname \"Eve\"", v);
			Assert.Contains(row + "spr_league sprite:icon_league1", v);
			Assert.Contains(row + "spr_invade/lbl_gold \"30\"", v);
			v = victim.Screen("tap " + row + "spr_invade\nwait 1\n");
			Assert.Contains("ui_msg_box/lbl_desc \"You cannot go there while your fish is dead.\"", v);
			Assert.Contains("ui_station/", v);

			// Revived and back at the station (while the eater is away), the player invades the eater back in its map (G20).
			eater.Screen("tap ui_game_main/top/btn_station\nwait 3\n");
			v = victim.Screen("tap ui_msg_box/btn_verify\ntap " + record + "btn_close\nwait 1\ntap ui_station/btn_start_default\nwait 8\ntap ui_game_main/top/btn_station\nwait 4\n");
			Assert.Contains("ui_station/btn_start_default", v);
			eater.Screen("tap ui_station/btn_start_default\nwait 8\n");
			v = victim.Screen(openRecords + "tap " + row + "spr_invade\nwait 8\n");
			Assert.Contains("ui_game_main/top/lbl_timer \"00:", v);
			Assert.Contains("fish_201(Clone) at (", v);
			Assert.Contains(gold + "\"70\"", v);

			// G13: past the league's last growth step in the battle, the fish leaves it for the next league's sea; the eater's battle ends.
			server.Command("grow Val 2000");
			v = victim.Until(x => x.Contains("ui_game_main/top/lbl_league \"Open Ocean\"") && x.Contains("fish_101(Clone) at") && !x.Contains("ui_screen_fade/"), "wait 6\n");
			Assert.Contains("ui_game_main/top/lbl_league \"Open Ocean\"", v);
			Assert.DoesNotContain("ui_game_main/top/lbl_timer", v);
			Assert.DoesNotContain("fish_201(Clone)", v);
			Assert.DoesNotContain("ui_game_main/top/lbl_timer", eater.Screen());

			// J69/J70: the 1000 kg reward's egg comes by mail as the fish the server drew, given when claimed.
			Assert.Contains("ui_station/btn_start_default", victim.Screen("tap ui_game_main/top/btn_station\nwait 5\n"));
			v = victim.Screen(openRecords + "tap " + record + "btn_mail\nwait 2\ntap " + mail + "\nwait 1\n");
			string egg = Regex.Match(v, detail + "type_fish/lbl_fish_name (\".+\")").Groups[1].Value;
			Assert.NotEmpty(egg);
			Assert.Contains(detail + "type_fish/spr_reward_fish/spr_fish sprite:icon_fish_", v);
			Assert.Contains("ui_reward_fish/lbl_fish_name " + egg, victim.Screen("tap " + detail + "btn_get_item\nwait 3\n"));
		}
	}

	[Fact]
	public void AchievementAndWeeklyRankingRewardsAreClaimedOnceEarned()
	{
		using (GameServer server = new GameServer())
		using (Live fish = new Live(server, "ach1"))
		{
			const string list = "ui_achieve/list/grid/";
			string a = fish.Screen(CreateAccount("Abe", 1) + "tap ui_help/btn_right\ntap ui_help/btn_right\ntap ui_help/btn_right\ntap ui_station/btn_start_default\nwait 8\ntap ui_game_main/top/btn_achieve\nwait 1\n");
			// J36/J72: each group's current achievement with its gold reward, none claimable yet.
			Assert.Contains(list + "item0/spr_back_title/Label \"Reach a weight of 100 kg\"", a);
			Assert.Contains(list + "item0/spr_back_gold/Label \"X50\"", a);
			Assert.Contains(list + "item1/spr_back_title/Label \"Eat 10 rival fish\"", a);
			Assert.Contains(list + "item1/btn_reward sprite: [button off]", a);
			Assert.Contains(list + "item3/spr_back_title/Label \"Reach the second league\"", a);
			// J73 refuses a reward not earned yet: the list stays as it was.
			a = fish.Screen("tap " + list + "item1/btn_reward\nwait 1\n");
			Assert.Contains(list + "item1/btn_reward sprite: [button off]", a);
			a = fish.Screen("tap ui_achieve/back_pannel/background_close\nwait 1\n");
			Assert.DoesNotContain("ui_achieve/", a);

			// Ten fish eaten: the HUD's achievement button flickers and the reward can be claimed for its gold.
			a = Hunt(fish, a, x => x.Contains("ui_game_main/top/btn_achieve/Sprite"));
			a = fish.Screen("wait 2\ntap ui_game_main/top/btn_achieve\nwait 1\n");
			Assert.Contains(list + "item1/btn_reward sprite: [button]", a);
			int before = int.Parse(Regex.Match(a, gold + "\"(\\d+)\"").Groups[1].Value);
			a = fish.Screen("tap " + list + "item1/btn_reward\nwait 2\n");
			Assert.DoesNotContain("ui_achieve/", a);
			Assert.Contains(gold + "\"" + (before + 50) + "\"", a);
			// The group's next achievement takes its place, with a fish as reward.
			a = fish.Screen("tap ui_game_main/top/btn_achieve\nwait 1\n");
			Assert.Contains(list + "item1/spr_back_title/Label \"Eat 100 rival fish\"", a);
			Assert.Contains(list + "item1/spr_back_fish/spr_fish sprite:icon_fish_104", a);
			Assert.Contains(list + "item1/btn_reward sprite: [button off]", a);

			// The week's end mails the ranking's rewards (J69's rank layout); J70 claims the gold and the fish.
			fish.Screen("tap ui_achieve/back_pannel/background_close\ntap ui_game_main/top/btn_station\nwait 4\n");
			server.Command("reset");
			Assert.Contains("ui_msg_box/lbl_desc \"The weekly ranking has been reset.\"", fish.Screen("wait 4\n"));
			a = fish.Screen("tap ui_msg_box/btn_verify\n" + openRecords + "tap " + record + "btn_mail\nwait 2\ntap " + mail + "\nwait 1\n");
			Assert.Contains(detail + "lbl_content \"Abe, congratulations on your weekly ranking! Here is your reward.\"", a);
			Assert.Contains(detail + "type_rank/type_ranking/lbl_rank \"Rank 1\"", a);
			Assert.Contains(detail + "type_rank/spr_reward_gold/lbl_gold \"1000\"", a);
			Assert.Contains(detail + "type_rank/spr_reward_fish/spr_fish sprite:icon_fish_104", a);
			before = int.Parse(Regex.Match(a, gold + "\"(\\d+)\"").Groups[1].Value);
			a = fish.Screen("tap " + detail + "btn_get_item\nwait 3\n");
			Assert.Contains("ui_reward_fish/lbl_fish_name \"Moray Eel\"", a);
			Assert.Contains(gold + "\"" + (before + 1000) + "\"", a);
		}
	}

	[Fact]
	public void WeeklyRankingsAndTheirRewards()
	{
		using (GameServer server = new GameServer())
		{
			string[] s = Screens(GameRun.Start(server, GameRun.NewDataFolder(), "week1", GameRun.CreateAccount("Wes") +
				"tap ui_game_main/bottom/left/btn_menu\nwait 1\ntap ui_game_main/bottom/left/btn_records\nwait 2\nscreen\n" +
				"tap ui_rankings/btn_reward_desc\nwait 1\nscreen\ntap ui_ranking_reward/btn_close\nwait 1\n" +
				"tap ui_rankings/btn_refresh\ntap ui_rankings/btn_week_rank\nwait 1\nscreen\ntap ui_rankings/btn_close\nwait 1\nscreen\n"));
			Assert.Equal(4, s.Length);
			// J28/J81: the weekly list from the server with the player's own row and rank.
			const string week = "ui_rankings/scroll_back_week/list/grid/item0/";
			Assert.Contains(week + "lbl_nickname \"Wes\"", s[0]);
			Assert.Contains(week + "lbl_ranking \"1\"", s[0]);
			Assert.Contains(week + "spr_mark sprite:icon_rank_1", s[0]);
			Assert.Contains("ui_rankings/item_week_mine/lbl_nickname \"Wes\"", s[0]);
			Assert.Contains("ui_rankings/item_week_mine/lbl_ranking \"1\"", s[0]);
			// J84/J86: the reward description opens over it and closes.
			Assert.Contains("ui_ranking_reward/btn_close", s[1]);
			// J85: refresh and the weekly tab keep the list; close hides it.
			Assert.DoesNotContain("ui_ranking_reward/", s[2]);
			Assert.Contains(week + "lbl_nickname \"Wes\"", s[2]);
			Assert.DoesNotContain("ui_rankings/", s[3]);
		}
	}
}
