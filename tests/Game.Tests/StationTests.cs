using System.IO;
using Xunit;

// Issue 7: the station and the screens it opens: fish, items, hatchery, book, HUD, settings, stats and passives, help, screenshot, overlays.
public class StationTests
{
	const string station = "ui_station/", hud = "ui_game_main/", items = "ui_station/spr_back_item/", menu = "ui_game_main/bottom/left/";

	// The screens printed by a run, in order.
	static string[] Screens(string output) => output.Split("--- screen")[1..];

	[Fact]
	public void HubItemsHatcheryBookHelpAndMenu()
	{
		using (GameServer server = new GameServer())
		{
			string[] s = Screens(GameRun.Start(server, GameRun.NewDataFolder(), "hub1", GameRun.CreateAccount("Nemo") +
				"screen\ntap ui_help/btn_right\ntap ui_help/btn_right\ntap ui_help/btn_left\nscreen\n" +
				"tap ui_help/btn_right\ntap ui_help/btn_right\ntap ui_help/btn_right\nwait 0.3\ntap ui_game_main/top/btn_help\nwait 0.3\nscreen\n" +
				"tap ui_help/btn_right\ntap " + menu + "btn_menu\nwait 1\nscreen\ntap " + menu + "btn_menu\nwait 1.5\n" +
				"tap ui_station/btn_store\nwait 0.3\nscreen\ntap ui_msg_box/btn_verify\nwait 0.5\ntap ui_station/btn_charge_free\nwait 0.3\nscreen\ntap ui_msg_box/btn_verify\nwait 0.5\n" +
				"tap " + items + "btn_0\ntap " + items + "btn_1\ntap " + items + "btn_2\ntap " + items + "btn_item_help\nscreen\n" +
				"tap ui_station/tooltip\ntap " + items + "btn_1\ntap ui_station/btn_pick_fish\nwait 0.5\nscreen\n" +
				"tap ui_pick_fish/btn_buy\nwait 2\ntap ui_station/btn_select_fish\nwait 0.3\nscreen\nwait 5\nscreen\ntap ui_pick_fish/btn_ok\ntap ui_pick_fish/btn_buy\nwait 0.3\nscreen\n" +
				"tap ui_msg_box/btn_verify\ntap ui_pick_fish/btn_book\nwait 0.5\nscreen\ntap ui_book/list/grid/item1/1\nwait 0.5\nscreen\n" +
				"tap ui_fish_detail/btn_close\nwait 0.5\ntap ui_book/btn_close\nwait 0.5\nscreen\ntap ui_pick_fish/btn_close\nwait 0.5\nscreen\n"));
			Assert.Equal(15, s.Length);

			// J24: gold, weight and its unit, nick and level in the station's HUD; J91 the first login's help pages.
			// J114: the account's fade into the station has ended on the picture.
			Assert.DoesNotContain("ui_screen_fade/", s[0]);
			Assert.Contains(hud + "top/gold/lbl_gold \"100\"", s[0]);
			Assert.Contains(hud + "bottom/desc/spr_bottom/lbl_weight \"10.00\"", s[0]);
			Assert.Contains(hud + "bottom/desc/spr_bottom/spr_unit sprite:Img_Kg", s[0]);
			Assert.Contains(hud + "bottom/desc/lbl_nick_level \"Nemo Lv.1\"", s[0]);
			Assert.Contains(hud + "top/rank/lbl_rank \"Rank ", s[0]);
			Assert.Contains("ui_help/tex_1/lbl_page \"1/3\"", s[0]);
			Assert.Contains("ui_help/tex_2/lbl_page \"2/3\"", s[1]);
			// J33: the HUD's help opens it again, at the page it was left on; past the last page it closed.
			Assert.Contains("ui_help/tex_3/lbl_page \"3/3\"", s[2]);
			// J25: the menu opens its four buttons and closes them again.
			Assert.DoesNotContain("ui_help/", s[3]);
			Assert.Contains(menu + "btn_settings", s[3]);
			Assert.Contains(menu + "btn_stat", s[3]);
			Assert.DoesNotContain(menu + "btn_settings", s[4]);
			// J14: the store buttons answer that they can't be used.
			Assert.Contains("ui_msg_box/lbl_desc \"This is not available yet.\"", s[4]);
			Assert.Contains("ui_msg_box/lbl_desc \"This is not available yet.\"", s[5]);
			// J09: two items reserved; a third would pass the gold (30 + 40 + 50 > 100) and is refused. J10: the help tooltip.
			Assert.Contains(items + "btn_0/spr_icon sprite:icon_item_insight\n", s[6]);
			Assert.Contains(items + "btn_1/spr_icon sprite:icon_item_ultrasonic\n", s[6]);
			Assert.Contains(items + "btn_2/spr_icon sprite:icon_item_quick_off", s[6]);
			Assert.Contains("ui_station/tooltip/Label \"Picked items", s[6]);
			Assert.DoesNotContain("ui_station/tooltip", s[7]);
			Assert.Contains(items + "btn_1/spr_icon sprite:icon_item_ultrasonic_off", s[7]);
			// J12: the hatchery.
			Assert.Contains("ui_pick_fish/btn_buy", s[7]);
			Assert.Contains("ui_pick_fish/btn_book", s[7]);
			// J16 and J113: the egg hatches under the input block, which takes a tap meant for the fish choice; the gold is taken, then the fish shows.
			Assert.Contains("ui_block", s[8]);
			Assert.Contains("blocked: ui_station/btn_select_fish", s[7]);
			Assert.DoesNotContain("ui_select_fish/", s[8]);
			Assert.Contains(hud + "top/gold/lbl_gold \"0\"", s[8]);
			Assert.DoesNotContain("ui_block", s[9]);
			Assert.Contains("ui_pick_fish/lbl_fish_name \"", s[9]);
			Assert.Contains("ui_pick_fish/btn_ok", s[9]);
			// With no gold left a second egg is refused.
			Assert.Contains("ui_msg_box/lbl_desc \"Not enough gold.\"", s[10]);
			// J17 and J20: the book shows every group with its cards by grade.
			Assert.Contains("ui_book/list/grid/item0/lbl_fish_name \"Clownfish\"", s[11]);
			Assert.Contains("ui_book/list/grid/item1/4/spr_star sprite:img_star_4", s[11]);
			Assert.Contains("ui_book/list/grid/item2/lbl_fish_name \"Lanternfish\"", s[11]);
			// J21 and J23: a card opens the fish's detail.
			Assert.Contains("ui_fish_detail/lbl_fish_name \"Mackerel\"", s[12]);
			Assert.Contains("ui_fish_detail/spr_skill1/lbl_skill_desc \"Burst Swim\"", s[12]);
			// J22: closing the book goes back to the hatchery; closing that to the station.
			Assert.DoesNotContain("ui_book/", s[13]);
			Assert.DoesNotContain("ui_fish_detail/", s[13]);
			Assert.Contains("ui_pick_fish/btn_buy", s[13]);
			Assert.DoesNotContain("ui_pick_fish/", s[14]);
			Assert.Contains(station + "lbl_fish_name", s[14]);
		}
	}

	[Fact]
	public void SettingsEventCodeFishChoiceScreenshotAndStats()
	{
		using (GameServer server = new GameServer())
		{
			server.Command("coupon FISH-104 104");
			string data = GameRun.NewDataFolder(), settings = "ui_settings/", code = "ui_settings/eventcode/spr_event/input_eventcode";
			string[] s = Screens(GameRun.Start(server, data, "set1", GameRun.CreateAccount("Dory") +
				"tap ui_help/btn_right\ntap ui_help/btn_right\ntap ui_help/btn_right\ntap " + menu + "btn_menu\nwait 1\ntap " + menu + "btn_settings\nwait 0.5\nscreen\n" +
				"tap " + settings + "sound/check_sound\ntap " + settings + "music/check_music\ntap " + settings + "notification/check_notify\n" +
				"tap " + settings + "vibration/check_notify\nwait 0.5\nscreen\n" +
				"tap " + settings + "eventcode/btn_send_eventcode\nwait 0.5\nscreen\ntype " + code + " nothing\ntap " + settings + "eventcode/btn_send_eventcode\nscreen\nwait 0.5\nscreen\n" +
				"tap ui_msg_box/btn_verify\nwait 0.5\ntype " + code + " FISH-104\ntap " + settings + "eventcode/btn_send_eventcode\nwait 1.5\nscreen\n" +
				"tap ui_reward_fish/btn_close\nwait 0.5\ntap " + settings + "btn_help\nwait 0.5\nscreen\ntap ui_help/btn_right\nwait 0.5\ntap " + settings + "btn_close\nwait 0.5\nscreen\n" +
				"tap ui_station/btn_select_fish\nwait 1\nscreen\ntap ui_select_fish/list/grid/item0/btn_select\nwait 1\nscreen\n" +
				"tap ui_station/btn_start_default\nwait 7\nscreen\ntap ui_game_main/top/btn_screenshot\nwait 0.5\nscreen\ntap ui_screenshot/btn_save_screenshot\nwait 0.3\nscreen\n" +
				"tap ui_screenshot/btn_ok\nwait 0.5\ntap ui_game_main/top/btn_station\nwait 4\nscreen\n" +
				"tap " + menu + "btn_menu\nwait 1\ntap " + menu + "btn_settings\nwait 0.5\nkey Escape\nwait 0.5\nscreen\nkey Escape\nwait 1\n"));
			Assert.Equal(15, s.Length);

			// J27: the settings open with everything on.
			Assert.Contains(settings + "sound/check_sound toggle:on", s[0]);
			Assert.Contains(settings + "vibration/check_notify toggle:on", s[0]);
			// J40 to J43 switch off.
			Assert.Contains(settings + "sound/check_sound toggle:off", s[1]);
			Assert.Contains(settings + "music/check_music toggle:off", s[1]);
			Assert.Contains(settings + "notification/check_notify toggle:off", s[1]);
			Assert.Contains(settings + "vibration/check_notify toggle:off", s[1]);
			// J46: an empty code is not sent; an unknown one waits for the server (J112) and gets its error.
			Assert.DoesNotContain("ui_msg_box/", s[2]);
			Assert.DoesNotContain("ui_connecting", s[2]);
			Assert.Contains("ui_connecting", s[3]);
			Assert.DoesNotContain("ui_connecting", s[4]);
			Assert.Contains("ui_msg_box/lbl_desc \"The code is not valid.\"", s[4]);
			// J19: a valid code gives its fish, shown new; the code box is closed after it.
			Assert.Contains("ui_reward_fish/lbl_fish_name \"Moray Eel\"", s[5]);
			Assert.Contains("ui_reward_fish/spr_skill2/lbl_skill_desc \"Rock Hide\"", s[5]);
			Assert.Contains(settings + "eventcode/btn_send_eventcode sprite: [button off]", s[5]);
			// J49 help from the settings; J50 close.
			Assert.Contains("ui_help/btn_right", s[6]);
			Assert.DoesNotContain(settings, s[7]);
			// J08 and J15: the new fish is chosen for the next run, and the run starts with it (change_fish).
			Assert.Contains("ui_select_fish/list/grid/item0/lbl_fish_name \"Moray Eel\"", s[8]);
			Assert.Contains("ui_select_fish/list/grid/item1/lbl_fish_name \"Mackerel\"", s[8]);
			Assert.DoesNotContain("ui_select_fish/", s[9]);
			Assert.Contains(station + "lbl_fish_name \"Moray Eel\"", s[9]);
			Assert.Contains(station + "spr_skill2/lbl_name \"Rock Hide\"", s[9]);
			// J114: the fades lead into the map with the new fish and its HUD.
			Assert.Contains("fish_104(Clone) at", s[10]);
			Assert.Contains(hud + "top/btn_station", s[10]);
			Assert.DoesNotContain(hud + "bottom/right/btn_skill1", s[10]);
			// J32 and J51: a screenshot is taken, shown and saved into the device's storage.
			Assert.Contains("ui_screenshot/screenshot/tex_screenshot", s[11]);
			Assert.Contains("ui_screenshot/screenshot/lbl_saved_shot \"Screenshot saved.\"", s[12]);
			Assert.NotEmpty(Directory.GetFiles(data, "*.png"));
			Assert.Contains(station + "lbl_fish_name \"Moray Eel\"", s[13]);
			// J115: the back key closes the topmost popup, then with none asks the platform to exit.
			Assert.DoesNotContain(settings, s[14]);
			Assert.Contains("application quit", s[14]);
			Assert.DoesNotContain("KeyNotFoundException", File.ReadAllText(Path.Combine(data, "start-set1.log")));

			// The settings are read back at the next start; an operator's stat points are then spent, reset and spent again.
			// J09: an owned item costs no gold, so two bought ones still fit the 100 gold beside it.
			server.Command("stat Dory 3");
			server.Command("item Dory 1 1");
			string stat = "ui_stat/", status = "ui_stat/status/", passive = "ui_stat/passive_list/";
			s = Screens(GameRun.Start(server, data, "set1", "wait 6\ntap " + items + "btn_0\ntap " + items + "btn_1\ntap " + items + "btn_2\ntap " + menu + "btn_menu\nwait 1\ntap " + menu + "btn_settings\nwait 0.5\nscreen\n" +
				"tap " + settings + "btn_close\nwait 0.5\ntap " + menu + "btn_menu\nwait 1\ntap " + menu + "btn_stat\nwait 0.5\nscreen\n" +
				"tap " + status + "speed/Sprite\nwait 0.2\nscreen\ntap " + status + "speed/Sprite\ntap " + status + "speed/btn_add\nwait 0.5\n" +
				"tap " + passive + "scrollview/grid/passive_2\nwait 0.2\nscreen\ntap " + passive + "btn_passive_up\nwait 0.5\nscreen\n" +
				"tap " + stat + "status_top/btn_reset_stat\nwait 0.5\ntap ui_msg_box/btn_ok\nwait 2\nscreen\n" +
				"tap " + status + "agility/btn_add\nwait 0.5\ntap " + stat + "status_top/btn_reset_stat\nwait 0.3\nscreen\n" +
				"tap " + status + "agility/btn_add\nwait 0.5\ntap " + status + "agility/btn_add\nwait 0.5\ntap " + status + "growth/btn_add\nwait 0.5\nscreen\n" +
				"tap " + stat + "btn_ok\nwait 0.5\nscreen\ntap " + menu + "btn_menu\nwait 1\ntap " + menu + "btn_settings\nwait 0.5\n" +
				"tap " + settings + "language/btn_english\nwait 0.5\nscreen\ntap ui_msg_box/btn_verify\nwait 1\nscreen\n"));
			Assert.Equal(11, s.Length);
			Assert.Contains(settings + "sound/check_sound toggle:off", s[0]);
			Assert.Contains(settings + "music/check_music toggle:off", s[0]);
			Assert.Contains(settings + "notification/check_notify toggle:off", s[0]);
			Assert.Contains(settings + "vibration/check_notify toggle:off", s[0]);
			Assert.Contains(items + "btn_0/lbl_itemcount \"1/99\"", s[0]);
			Assert.Contains(items + "btn_2/spr_icon sprite:icon_item_quick\n", s[0]);
			// J29: the stat screen, nothing spent yet, so nothing to reset.
			Assert.Contains(stat + "status_top/lbl_left_point \"Points left: 3\"", s[1]);
			Assert.Contains(stat + "status_top/btn_reset_stat sprite: [button off]", s[1]);
			Assert.Contains(status + "speed/btn_add sprite: [button]", s[1]);
			// J56: a stat's tooltip shows, and hides on a second tap.
			Assert.Contains(stat + "tooltip/Label \"Speed: swim faster.\"", s[2]);
			Assert.DoesNotContain(stat + "tooltip", s[3]);
			// J52: a point spent on speed. J54: a passive that costs points.
			Assert.Contains(status + "speed/lbl_point \"1\"", s[3]);
			Assert.Contains(stat + "status_top/lbl_left_point \"Points left: 2\"", s[3]);
			Assert.Contains(passive + "lbl_center_name \"Shield Master\"", s[3]);
			Assert.Contains(passive + "lbl_needpoint \"1 Points\"", s[3]);
			// J55: the passive goes up a level for its point.
			Assert.Contains(passive + "scrollview/grid/passive_2/lbl_level \"Lv.1\"", s[4]);
			Assert.Contains(stat + "status_top/lbl_left_point \"Points left: 1\"", s[4]);
			Assert.Contains(stat + "status_top/btn_reset_stat sprite: [button]", s[4]);
			// J53: the reset gives every point back, point-paid passives too, for the gold.
			Assert.Contains(stat + "status_top/lbl_left_point \"Points left: 3\"", s[5]);
			Assert.Contains(status + "speed/lbl_point \"0\"", s[5]);
			Assert.Contains(passive + "scrollview/grid/passive_2/lbl_level \"Lv.0\"", s[5]);
			Assert.Contains(hud + "top/gold/lbl_gold \"0\"", s[5]);
			// Without the gold a reset is not offered.
			Assert.Contains(status + "agility/lbl_point \"1\"", s[6]);
			Assert.Contains(stat + "status_top/btn_reset_stat sprite: [button off]", s[6]);
			Assert.DoesNotContain("ui_msg_box/", s[6]);
			// With no points left the add buttons are off and spend nothing.
			Assert.Contains(stat + "status_top/lbl_left_point \"Points left: 0\"", s[7]);
			Assert.Contains(status + "growth/lbl_point \"0\"", s[7]);
			Assert.Contains(status + "growth/btn_add sprite: [button off]", s[7]);
			// J57: close.
			Assert.DoesNotContain(stat, s[8]);
			// J45: a new language is applied after its notice, by a restart from the intro.
			Assert.Contains("ui_msg_box/lbl_desc \"The language will change after a restart.\"", s[9]);
			Assert.Contains("ui_intro/", s[10]);
			Assert.DoesNotContain(settings, s[10]);
		}
	}
}
