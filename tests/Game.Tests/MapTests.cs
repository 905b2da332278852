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
	// A start typed to line by line: each screen is read before going on, to touch fish where they swim.
	sealed class Live : IDisposable
	{
		public readonly string data = GameRun.NewDataFolder();
		readonly Process process;

		public Live(GameServer server, string device)
		{
			string start = Path.Combine(AppContext.BaseDirectory, "Start.dll");
			process = Process.Start(new ProcessStartInfo("dotnet", $"\"{start}\" --server 127.0.0.1:{server.port} --data \"{data}\" --device {device}") {
				WorkingDirectory = GameRun.root, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
			string log = Path.Combine(data, "start-" + device + ".log");
			process.ErrorDataReceived += (s, e) => { lock (process) File.AppendAllText(log, e.Data + "\n"); };
			process.BeginErrorReadLine();
			Task.Delay(TimeSpan.FromMinutes(5)).ContinueWith(t => { try { process.Kill(true); } catch (InvalidOperationException) { } });
		}

		public void Type(string lines)
		{
			process.StandardInput.Write(lines.Replace("\r", string.Empty).TrimEnd() + "\n");
			process.StandardInput.Flush();
		}

		// What `screen` prints once the lines typed before it have run.
		public string Screen()
		{
			Type("screen");
			StringBuilder shown = new StringBuilder();
			string line;
			while ((line = process.StandardOutput.ReadLine()) != null && line != "--- screen") { }
			while ((line = process.StandardOutput.ReadLine()) != null && line != "---")
				shown.AppendLine(line);
			return shown.ToString();
		}

		public void Dispose()
		{
			try { Type("quit"); } catch (IOException) { }
			if (!process.WaitForExit(10000))
				process.Kill(true);
			process.Dispose();
		}
	}

	// Below 100 kg the growth table's camera shows 16 units on the screen's 720 pixels.
	const float pixelsPerUnit = 45f;
	// Prey a 10 kg fish outgrows, with their npc table weights (the third puffs up to twice its 12 kg when alerted).
	static readonly (string name, float weight)[] npcs = { ("npc_1001", 2f), ("npc_1002", 5f), ("npc_1003", 24f) };

	static float[] At(string screen, string pawn)
	{
		Match m = Regex.Match(screen, "^" + pawn + @"\(Clone\) at \((-?[\d.]+), (-?[\d.]+)\)", RegexOptions.Multiline);
		return m.Success ? new[] { Num(m.Groups[1].Value), Num(m.Groups[2].Value) } : null;
	}

	static float Num(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	static float Weight(string screen)
	{
		return Num(Regex.Match(screen, "lbl_weight \"([\\d.]+)\"").Groups[1].Value);
	}

	static float Distance(float[] a, float[] b) { return (float)Math.Sqrt((a[0] - b[0]) * (a[0] - b[0]) + (a[1] - b[1]) * (a[1] - b[1])); }

	// A finger on the screen where the fish at `to` swims, seen from the player at `me` in the screen's centre.
	static void Touch(Live game, float[] me, float[] to)
	{
		game.Type(string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0}\nwait 0.1\nrelease",
			640f + (to[0] - me[0]) * pixelsPerUnit, 360f + (to[1] - me[1]) * pixelsPerUnit));
	}

	// One hunting step: the screen once the fish weighs `goal`, else null after touching the nearest lighter prey
	// (away from the middle, where the first-login help's buttons take the touch).
	static string Hunt(Live game, string fish, float goal)
	{
		string screen = game.Screen();
		float[] me = At(screen, fish);
		if (me == null)
			return null;
		float weight = Weight(screen);
		if (weight >= goal)
			return screen;
		float[] prey = npcs.Where(n => n.weight < weight)
			.SelectMany(n => Regex.Matches(screen, "^" + n.name + @"\(Clone\) at .*$", RegexOptions.Multiline).Select(m => At(m.Value, n.name)))
			.Where(p => Distance(p, me) > 1.5f).OrderBy(p => Distance(p, me)).FirstOrDefault();
		if (prey != null)
			Touch(game, me, prey);
		game.Type("wait 1");
		return null;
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
			Assert.True(Regex.Matches(screen, @"^npc_\d+\(Clone\) at", RegexOptions.Multiline).Count >= 5, screen);
			float[] start = At(screen, "fish_201");
			Assert.NotEqual(new[] { 0f, 0f }, start);
			game.Type("wait 1");
			string later = game.Screen();
			Assert.NotEqual(Regex.Matches(screen, "^npc_.*$", RegexOptions.Multiline).Select(m => m.Value), Regex.Matches(later, "^npc_.*$", RegexOptions.Multiline).Select(m => m.Value));

			// G02, G04, G05: a touched lighter fish is chased and eaten, and the weight grows.
			float weight = Weight(later) + 2f;
			for (int i = 0; i < 20 && Hunt(game, "fish_201", weight) == null; i++) { }
			Assert.True(Weight(game.Screen()) >= weight);

			// G01, G18, G03: steering right with the camera following runs on to the map's edge (size 40) and no further.
			screen = game.Screen();
			start = At(screen, "fish_201");
			game.Type("touch 1100 360\nwait 12\nrelease\nwait 1");
			float[] end = At(game.Screen(), "fish_201");
			Assert.True(end[0] > start[0] + 11f && Distance(end, new[] { 0f, 0f }) is > 30f and < 41f, $"{start[0]} -> {end[0]}, {end[1]}");

			// J37: the station button leaves the map.
			game.Type("tap ui_game_main/top/btn_station\nwait 2");
			screen = game.Screen();
			Assert.Contains("ui_station/btn_start_default", screen);
			Assert.DoesNotContain("(Clone) at", screen);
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
			// The small one reserves an item (30 of its 100 gold at the map's entry).
			small.Type(GameRun.CreateAccount("Small").Replace("item_1", "item_2") + "tap ui_station/spr_back_item/btn_0\ntap ui_station/btn_start_default\nwait 6");
			string bigScreen = null, smallScreen = null;
			for (int i = 0; i < 150 && (bigScreen == null || smallScreen == null); i++)
			{
				bigScreen = bigScreen ?? Hunt(big, "fish_201", 50f);
				smallScreen = smallScreen ?? Hunt(small, "fish_301", 22f);
			}
			Assert.NotNull(bigScreen);
			Assert.NotNull(smallScreen);
			// G05: 50 kg earns the first weight reward, 30 gold.
			big.Type("wait 1");
			Assert.Contains("lbl_gold \"130\"", big.Screen());

			// G06: the small fish goes for the big one and is eaten.
			for (int i = 0; i < 3 && !smallScreen.Contains("ui_reward_dead/"); i++)
			{
				smallScreen = small.Screen();
				Touch(small, At(smallScreen, "fish_301"), At(smallScreen, "fish_201"));
				small.Type("wait 5");
				smallScreen = small.Screen();
			}
			// J58: the run's results.
			Assert.Contains("ui_reward_dead/title/Label \"Level 2\"", smallScreen);
			Assert.Contains("ui_reward_dead/lbl_desc \"Small, you were eaten!\"", smallScreen);
			Assert.Contains("ui_reward_dead/spr_stat/lbl_stat \"1\"", smallScreen);
			Assert.True(Weight(big.Screen()) >= 70f);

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

			// The 90 % start costs 100 gold, more than the 70 left.
			small.Type("tap ui_station/btn_start_linear\nwait 1");
			Assert.Contains("ui_msg_box/lbl_desc \"Not enough gold.\"", small.Screen());
			small.Type("tap ui_msg_box/btn_verify\ntap ui_station/btn_start_half\nwait 1");
			Match half = Regex.Match(small.Screen(), "ui_msg_box/lbl_desc \"Start again at (\\d+) kg\\?\"");
			Assert.True(half.Success);
			small.Type("tap ui_msg_box/btn_ok\nwait 6");
			smallScreen = small.Screen();
			Assert.Contains("ui_game_main/top/btn_station", smallScreen);
			Assert.Equal(Num(half.Groups[1].Value), Weight(smallScreen));
		}
	}
}
