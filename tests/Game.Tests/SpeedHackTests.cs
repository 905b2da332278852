using Xunit;

// Issue 7, J116: the speed-hack guard. libfaketime (Debian's faketime, installed by .ci/run) runs the
// start's wall clock three times as fast as its monotonic clock, the drift a speed hack makes.
public class SpeedHackTests
{
	[Fact]
	public void ADriftBetweenTheClocksEndsInTheMessageAndExit()
	{
		using (GameServer server = new GameServer())
		{
			string screen = GameRun.Start(server, GameRun.NewDataFolder(), "hack1", GameRun.CreateAccount("Hacker") + "wait 2\nscreen\nwait 15\n", 120, info => {
				info.Environment["LD_PRELOAD"] = "/usr/lib/x86_64-linux-gnu/faketime/libfaketime.so.1";
				info.Environment["FAKETIME"] = "+0 x3";
				info.Environment["DONT_FAKE_MONOTONIC"] = "1";
			});
			Assert.Contains("ui_msg_box/lbl_desc \"A speed hack was detected. The game will close.\"", screen);
			Assert.Contains("application quit", screen);
		}
	}
}
