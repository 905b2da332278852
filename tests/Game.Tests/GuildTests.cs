/*
 * Drives the game client through GameRun.Start with newline-separated scripts of tap, type, wait
 * and screen commands against one GameServer per test, then checks the text that each screen
 * command dumped. Screens cuts that output into one entry per screen, so each index into s or d
 * follows the order of screen commands in its script. Each account keeps its own data folder.
 * Later runs on the same folder and id start with login instead of CreateAccount. Guilds live on
 * the server, so what one account's run leaves behind is seen by the next run.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Issue 12: the guild screen and guild chat, guilds kept by the server stand-in across accounts.
public class GuildTests
{
	/// <summary>
	/// Widget path prefixes, joined with child names to form the paths that scripts tap and
	/// assertions search for.
	/// </summary>
	const string g = "ui_guild/", list = g + "tab_list/", member = g + "tab_member/", talk = g + "tab_talk/";
	/// <summary>
	/// login is for runs on a folder that already holds an account: it waits for the client to come
	/// up, then opens the guild screen.
	/// </summary>
	const string openGuild = "tap ui_game_main/bottom/left/btn_guild\nwait 2\n", login = "wait 6\n" + openGuild;
	/// <summary>
	/// Waits for the message box to appear, confirms it, then gives the server's reply time to
	/// arrive before the next step.
	/// </summary>
	const string ok = "wait 1\ntap ui_msg_box/btn_ok\nwait 2\n";

	// What each `screen` printed, in order.
	static string[] Screens(string output)
	{
		// Any text before the first marker belongs to no screen and is dropped by [1..]; for
		// example, "boot--- screen A--- screen B" gives [" A", " B"].
		return output.Split("--- screen")[1..];
	}

	/// <summary>
	/// Starts from the non-member list, so it only works while the account is in no guild. An empty
	/// name leaves the input empty, which is how the length check is reached.
	/// </summary>
	static string Create(string name, bool isPrivate = false)
	{
		return "tap " + list + "non_member/btn_create_guild\n" + (isPrivate ? "tap " + g + "dlg_create_guild/check_private\n" : "")
			+ "type " + g + "dlg_create_guild/input_name " + name + "\ntap " + g + "dlg_create_guild/btn_create_guild\nwait 2\n";
	}

	[Fact]
	public void MasterCreatesEditsChatsInAndLeavesAGuild()
	{
		using (GameServer server = new GameServer())
		{
			string[] s = Screens(GameRun.Start(server, GameRun.NewDataFolder(), "gm1", GameRun.CreateAccount("Master") + openGuild + "tap " + g + "btn_tab_talk\nwait 1\nscreen\n"
				+ Create("") + "screen\ntap ui_msg_box/btn_verify\n" + Create("mybadword") + "screen\ntap ui_msg_box/btn_verify\n"
				+ "tap " + g + "dlg_create_guild/btn_close\nscreen\n" + Create("Sharks") + "screen\n"
				+ "tap " + g + "btn_tab_list\nwait 1\nscreen\ntap " + g + "btn_tab_talk\nwait 1\n"
				+ "type " + talk + "input_chat hi badword\nwait 2\nscreen\ntap " + g + "btn_tab_member\nwait 1\n"
				+ "tap " + member + "btn_change_name\ntype " + g + "dlg_change_name/input_name Orcas\ntap " + g + "dlg_change_name/btn_change_name\nwait 2\n"
				+ "tap " + member + "btn_change_notice\ntype " + g + "dlg_change_notice/input_notice Be kind\ntap " + g + "dlg_change_notice/btn_change_notice\nwait 2\n"
				+ "tap " + member + "open_state/check_private\nwait 2\ntap " + member + "open_state/check_public\nwait 1\nscreen\ntap ui_msg_box/btn_verify\n"
				+ "tap " + member + "btn_advertise\n" + ok + "screen\n"
				+ "tap " + member + "btn_leave\n" + ok + "screen\ntap " + g + "btn_close\nwait 2\nscreen\n"));
			// The script has eleven screen commands. Gold reads 100 with the dialog closed and 50
			// after Sharks is made, matching the price of 50 on the create button. By s[8] the
			// rest is spent.
			Assert.Equal(11, s.Length);
			Assert.Contains(list + "non_member/btn_create_guild/lbl_text \"50\"", s[0]);
			Assert.DoesNotContain(talk, s[0]);
			Assert.Contains("The guild name must be 2 to 12 characters.", s[1]);
			Assert.Contains("That contains a word that is not allowed.", s[2]);
			Assert.Contains(g + "dlg_create_guild/btn_create_guild", s[2]);
			Assert.DoesNotContain(g + "dlg_create_guild", s[3]);
			Assert.Contains("ui_game_main/top/gold/lbl_gold \"100\"", s[3]);
			Assert.Contains("ui_game_main/top/gold/lbl_gold \"50\"", s[4]);
			Assert.Contains(member + "lbl_guild_name \"Sharks\"", s[4]);
			Assert.Contains(member + "members/grid/item0/lbl_nickname \"Master\"", s[4]);
			Assert.Contains(member + "members/grid/item0/lbl_auth \"Master\"", s[4]);
			Assert.Contains(list + "member/lbl_guild_name \"Sharks\"", s[5]);
			Assert.Contains(talk + "guildinfo/lbl_guild_name \"Sharks\"", s[6]);
			Assert.Contains(talk + "scrollview/table/item(Clone)/lbl_talk \"Master: hi *** just now\"", s[6]);
			// s[7] follows switching to private and straight back to public: the second switch is
			// refused with a wait message and the private toggle stays on.
			Assert.Contains("Please wait 10 seconds", s[7]);
			Assert.Contains(member + "open_state/check_private sprite: toggle:on", s[7]);
			Assert.Contains(member + "lbl_guild_name \"Orcas\"", s[8]);
			Assert.Contains(member + "lbl_guild_notice \"Be kind\"", s[8]);
			Assert.Contains("ui_game_main/top/gold/lbl_gold \"0\"", s[8]);
			// Master was the only member, so leaving ends the guild: the list falls back to the
			// create button and shows no guild rows.
			Assert.Contains(list + "non_member/btn_create_guild", s[9]);
			Assert.DoesNotContain(list + "guilds/grid/item0", s[9]);
			// After closing, nothing under ui_guild/ is left on screen.
			Assert.DoesNotContain(g, s[10]);
		}
	}

	[Fact]
	public void AskToJoinIsAcceptedThenTheMemberIsManaged()
	{
		using (GameServer server = new GameServer())
		{
			string boss = GameRun.NewDataFolder(), fin = GameRun.NewDataFolder();
			// J95, J98: Fin's guild "Orcas" stands; its name is refused to Boss on creating and on renaming, each with its own message.
			GameRun.Start(server, fin, "gf1", GameRun.CreateAccount("Fin") + openGuild + Create("Orcas"));
			// s[0] is the refusal of Orcas on creating. The dialog is then closed, Whales is made
			// private, and renaming it to Orcas is refused in s[1], while the old name stays.
			string[] s = Screens(GameRun.Start(server, boss, "gb1", GameRun.CreateAccount("Boss") + openGuild + Create("Orcas") + "screen\ntap ui_msg_box/btn_verify\n"
				+ "tap " + g + "dlg_create_guild/btn_close\n" + Create("Whales", true) + "tap " + g + "btn_tab_member\nwait 1\ntap " + member + "btn_change_name\n"
				+ "type " + g + "dlg_change_name/input_name Orcas\ntap " + g + "dlg_change_name/btn_change_name\nwait 2\nscreen\n"));
			Assert.Contains("ui_msg_box/lbl_desc \"That guild name is already taken.\"", s[0]);
			Assert.Contains(member + "lbl_guild_name \"Whales\"", s[1]);
			Assert.Contains("ui_msg_box/lbl_desc \"That guild name is already taken.\"", s[1]);
			string row = list + "guilds/grid/item0/";

			// Fin leaves its guild (the last member, which ends it) for Boss's.
			s = Screens(GameRun.Start(server, fin, "gf1", login + "tap " + g + "btn_tab_member\nwait 1\ntap " + member + "btn_leave\n" + ok
				+ "screen\ntap " + row + "btn_reserve\n" + ok + "screen\n"
				+ "tap " + row + "btn_cancel_reserve\n" + ok + "screen\ntap " + row + "btn_reserve\n" + ok));
			// Orcas has ended, so Whales is the only row, at item0. It is marked private and
			// offers reserve rather than join.
			Assert.Contains(row + "lbl_guild_name \"Whales\"", s[0]);
			Assert.Contains(row + "spr_private", s[0]);
			Assert.Contains(row + "btn_reserve", s[0]);
			// Reserving, cancelling and reserving again swaps the button each time and leaves one
			// pending request for Boss.
			Assert.Contains(row + "btn_cancel_reserve", s[1]);
			Assert.Contains(row + "btn_reserve", s[2]);

			// Fin's request is item0 on the register tab. Once agreed, Fin is item1 on the info
			// tab, after Boss at item0.
			s = Screens(GameRun.Start(server, boss, "gb1", login + "tap " + g + "btn_tab_member\ntap " + member + "toggle_tab_regist\nwait 1\nscreen\n"
				+ "tap " + member + "members/grid/item0/btn_agree\nwait 2\ntap " + member + "toggle_tab_info\nwait 1\ntap " + member + "members/grid/item1\nwait 1\nscreen\n"
				+ "tap " + g + "dlg_menu_member/btn_set_manager\n" + ok + "screen\n"
				+ "tap " + member + "members/grid/item1\nwait 1\ntap " + g + "dlg_menu_member/btn_ban\n" + ok + "screen\n"));
			Assert.Contains(member + "members/grid/item0/lbl_nickname \"Fin\"", s[0]);
			Assert.Contains(member + "members/grid/item0/btn_agree", s[0]);
			Assert.Contains(member + "members/grid/item1/lbl_nickname \"Fin\"", s[1]);
			Assert.Contains(member + "members/grid/item1/lbl_auth \"Member\"", s[1]);
			Assert.Contains(g + "dlg_menu_member/lbl_name \"Fin\"", s[1]);
			Assert.Contains(g + "dlg_menu_member/btn_set_manager", s[1]);
			Assert.Contains(g + "dlg_menu_member/btn_ban", s[1]);
			Assert.Contains(member + "members/grid/item1/lbl_auth \"Manager\"", s[2]);
			// After the ban, Fin's name appears nowhere on the last screen.
			Assert.DoesNotContain("\"Fin\"", s[3]);
		}
	}

	[Fact]
	public async Task GuildChatReachesTheHudInTheMap()
	{
		using (GameServer server = new GameServer())
		{
			string master = GameRun.NewDataFolder(), diver = GameRun.NewDataFolder(), chat = "ui_game_main/chat/";
			// Diver's account is made at the same time as Master's run. It is awaited so that
			// diverRun does not start on a folder that is still being written.
			Task<string> made = Task.Run(() => GameRun.Start(server, diver, "gd1", GameRun.CreateAccount("Diver")));
			GameRun.Start(server, master, "gm1", GameRun.CreateAccount("Master") + openGuild + Create("Sharks"));
			await made;

			// Sharks is public, so Diver gets join instead of reserve. Diver's run goes on at the
			// same time as Master's and sends a message after joining.
			Task<string> diverRun = Task.Run(() => GameRun.Start(server, diver, "gd1", login + "screen\ntap " + list + "guilds/grid/item0/btn_join\n" + ok
				+ "screen\nwait 6\ntype " + talk + "input_chat from the station\nwait 1\n"));
			// Master enters the map and opens the guild chat on the HUD. The long wait lets Diver
			// join and send before the first screen.
			string[] s = Screens(GameRun.Start(server, master, "gm1", "wait 6\ntap ui_station/btn_start_default\nwait 8\n"
				+ "tap ui_game_main/bottom/left/btn_guild\nwait 14\nscreen\ntype " + chat + "input_chat hi badword\nwait 2\nscreen\n"
				+ "tap ui_game_main/bottom/left/btn_guild\nwait 6\nscreen\n"));
			string[] d = Screens(await diverRun);
			Assert.Contains(list + "guilds/grid/item0/btn_join", d[0]);
			Assert.Contains(talk + "guildinfo/lbl_guild_name \"Sharks\"", d[1]);
			// Two members out of a cap of 30 after Diver joins.
			Assert.Contains(talk + "guildinfo/lbl_count \"2/30\"", d[1]);
			Assert.Contains(chat + "scrollview/table/item(Clone)/lbl_talk \"Diver: from the station just now\"", s[0]);
			// The input is empty after sending, and Master's own line is filtered the same way as
			// on the talk tab.
			Assert.Contains(chat + "input_chat input:\"\"", s[0]);
			Assert.Contains("lbl_talk \"Diver: from the station just now\"", s[1]);
			Assert.Contains("lbl_talk \"Master: hi *** just now\"", s[1]);
			// Tapping the guild button again hides the HUD chat.
			Assert.DoesNotContain(chat, s[2]);
		}
	}
}
