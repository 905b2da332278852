using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

// Issue 11: the server's notice, the event notices with their hide-for-today, attendance, and the GM banner.
public class NoticeTests
{
	const string game = "ui_game_notice/back_ground/", notice = "ui_notice/", days = "ui_attendance/back_ground/days/";

	static string[] Screens(string output) => output.Split("--- screen")[1..];

	[Fact]
	public async Task NoticesChainToAttendanceAndTheGmBannerScrollsBy()
	{
		using (GameServer server = new GameServer())
		{
			string data = GameRun.NewDataFolder();
			server.Command("notice Maintenance|The sea is calm today.");
			GameRun.Start(server, data, "note1", GameRun.CreateAccount("Nell"));

			Task<string> run = Task.Run(() => GameRun.Start(server, data, "note1", "wait 6\nscreen\ntap " + game + "btn_ok\nwait 1\nscreen\n" +
				"tap " + notice + "check_hide_today\ntap " + notice + "a1\nwait 1\nscreen\n" + string.Concat(Enumerable.Repeat("wait 1\nscreen\n", 12)) + "wait 7\nscreen\n"));
			await Task.Delay(13000);
			server.Command("gm Double gold this weekend!");
			string[] s = Screens(await run);
			Assert.Equal(16, s.Length);
			// J79: the server's notice opens first; J75 its OK leads to the first event notice, with its image.
			Assert.Contains(game + "lbl_title \"Maintenance\"", s[0]);
			Assert.Contains(game + "days/lbl_content \"The sea is calm today.\"", s[0]);
			Assert.Contains(notice + "a1 texture:", s[1]);
			Assert.DoesNotContain(notice + "a2", s[1]);
			Assert.Contains(notice + "check_hide_today toggle:off", s[1]);
			// J76/J77: hidden for today, then its contents: this event can't be used, and the chain stops.
			Assert.Contains("ui_msg_box/lbl_desc \"This is not available yet.\"", s[2]);
			Assert.DoesNotContain(notice, s[2]);
			Assert.DoesNotContain("ui_attendance/", s[2]);
			// J80: the GM banner shows the operator's text for a while, then goes.
			Assert.Contains(s[3..15], x => x.Contains("ui_gm_notice/spr_notice/lbl_gm_notice \"Double gold this weekend!\""));
			Assert.DoesNotContain("ui_gm_notice/", s[15]);

			s = Screens(GameRun.Start(server, data, "note1", "wait 6\ntap " + game + "btn_ok\nwait 1\nscreen\n" +
				"tap " + notice + "btn_close\nwait 1\nscreen\ntap ui_attendance/back_ground/btn_ok\nwait 1\nscreen\n"));
			Assert.Equal(3, s.Length);
			// J76: the next start skips the notice hidden today; J78 closing the last one leads to attendance (J74).
			Assert.Contains(notice + "a2 texture:", s[0]);
			Assert.DoesNotContain(notice + "a1", s[0]);
			Assert.DoesNotContain(notice, s[1]);
			Assert.Contains(days + "spr_day_1/lbl_reward \"100 Gold\"", s[1]);
			Assert.Contains(days + "spr_day_1/spr_check_ani", s[1]);
			Assert.Contains(days + "spr_day_7/lbl_reward \"500 Gold\"", s[1]);
			Assert.DoesNotContain(days + "spr_day_2/spr_check", s[1]);
			Assert.Contains("ui_attendance/back_ground/spr_event_date/Label \"Event: ", s[1]);
			Assert.DoesNotContain("ui_attendance/", s[2]);
		}
	}
}
