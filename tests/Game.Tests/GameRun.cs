using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;

// Runs the server stand-in and the start as the README does, feeding the start a command script.
public sealed class GameServer : IDisposable
{
	public readonly int port;
	// What the server printed on its console, a line each.
	public readonly List<string> output = new List<string>();
	readonly Process process;

	public GameServer()
	{
		port = FreePortPair();
		process = Process.Start(new ProcessStartInfo("node", $"server.js --port {port}") {
			WorkingDirectory = Path.Combine(GameRun.root, "stubs", "server"),
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
		process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
		process.ErrorDataReceived += (s, e) => { };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
		for (int i = 0; i < 100 && !Listening(port + 1); i++)
			Thread.Sleep(100);
	}

	static bool Listening(int port)
	{
		try { using (TcpClient client = new TcpClient("127.0.0.1", port)) return true; }
		catch (SocketException) { return false; }
	}

	static int FreePortPair()
	{
		for (;;)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			if (port < 65000 && !Listening(port + 1))
				return port;
		}
	}

	// An operator command on the server's console (see the top of server.js), e.g. "gm TEXT".
	public void Command(string line)
	{
		process.StandardInput.WriteLine(line);
		process.StandardInput.Flush();
	}

	public void Dispose()
	{
		try { process.Kill(true); } catch (InvalidOperationException) { }
		process.Dispose();
	}
}

public static class GameRun
{
	public static readonly string root = FindRoot();

	static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string source = "")
	{
		for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj")))
				return dir.FullName;
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
	}

	// Points the engine stand-in at the game's resources and a fresh data folder, for rule tests run in process.
	public static void UseEngine()
	{
		if (UnityEngine.EngineHost.persistentDataPath != null)
			return;
		UnityEngine.EngineHost.resourcesPath = Path.Combine(root, "src", "Resources");
		UnityEngine.EngineHost.persistentDataPath = NewDataFolder();
	}

	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "fishgame-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// The commands that make an account with the second starter fish on a fresh device and land in the station.
	public static string CreateAccount(string nickname)
	{
		return "wait 5\ntap ui_lobby/scrollview/grid/item_1\nwait 1\ntype ui_lobby/createAccount/nickname/input_nickname " + nickname + "\ntap ui_lobby/createAccount/btn_select_pawn\nwait 6\n";
	}

	// The start as the README runs it, with its standard streams redirected.
	public static ProcessStartInfo StartInfo(GameServer server, string data, string device)
	{
		string start = Path.Combine(AppContext.BaseDirectory, "Start.dll");
		return new ProcessStartInfo("dotnet", $"\"{start}\" --server 127.0.0.1:{server.port} --data \"{data}\" --device {device}") {
			WorkingDirectory = root, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
	}

	// Runs the start with the script's lines on standard input and gives what it printed.
	public static string Start(GameServer server, string data, string device, string script, int timeoutSeconds = 120, Action<ProcessStartInfo> setup = null)
	{
		ProcessStartInfo info = StartInfo(server, data, device);
		setup?.Invoke(info);
		Process process = Process.Start(info);
		StreamWriter log = new StreamWriter(Path.Combine(data, "start-" + device + ".log"), true);
		process.ErrorDataReceived += (s, e) => { lock (log) log.WriteLine(e.Data); };
		process.BeginErrorReadLine();
		process.StandardInput.Write(script.Replace("\r", string.Empty).TrimEnd() + "\nquit\n");
		process.StandardInput.Close();
		var output = process.StandardOutput.ReadToEndAsync();
		if (!process.WaitForExit(timeoutSeconds * 1000))
			process.Kill(true);
		process.WaitForExit();
		lock (log) log.Dispose();
		return output.Result;
	}
}

// A start typed to line by line: each screen is read before going on, to touch fish where they swim.
public sealed class Live : IDisposable
{
	public readonly string data = GameRun.NewDataFolder();
	readonly Process process;

	public Live(GameServer server, string device)
	{
		process = Process.Start(GameRun.StartInfo(server, data, device));
		string log = Path.Combine(data, "start-" + device + ".log");
		process.ErrorDataReceived += (s, e) => { lock (process) File.AppendAllText(log, e.Data + "\n"); };
		process.BeginErrorReadLine();
		Task.Delay(TimeSpan.FromMinutes(5)).ContinueWith(t => { try { process.Kill(true); } catch (InvalidOperationException) { } });
	}

	// A new device opens on the lobby's account creation: the first lines wait for it, as a busy machine starts slowly.
	bool opened;

	public void Type(string lines)
	{
		if (!opened)
		{
			opened = true;
			Until(x => x.Contains("ui_lobby/createAccount/btn_select_pawn"), "", 60);
		}
		process.StandardInput.Write(lines.Replace("\r", string.Empty).TrimEnd() + "\n");
		process.StandardInput.Flush();
	}

	// What `screen` prints once the lines typed before it (and these) have run.
	public string Screen(string lines = "")
	{
		Type(lines + "screen");
		StringBuilder shown = new StringBuilder();
		string line;
		while ((line = process.StandardOutput.ReadLine()) != null && line != "--- screen") { }
		while ((line = process.StandardOutput.ReadLine()) != null && line != "---")
			shown.AppendLine(line);
		return shown.ToString();
	}

	// The screen once `done` holds of it (read each half second after the lines), or the last one read after `seconds`.
	public string Until(Func<string, bool> done, string lines = "", int seconds = 15)
	{
		string screen = Screen(lines);
		for (int i = 0; i < seconds * 2 && !done(screen); i++)
			screen = Screen("wait 0.5\n");
		return screen;
	}

	// Where `screen` shows the pawn, or null.
	public static float[] At(string screen, string pawn)
	{
		Match m = Regex.Match(screen, "^" + pawn + @"\(Clone\) at \((-?[\d.]+), (-?[\d.]+)\)", RegexOptions.Multiline);
		return m.Success ? new[] { Num(m.Groups[1].Value), Num(m.Groups[2].Value) } : null;
	}

	public static float Distance(float[] a, float[] b) { return (float)Math.Sqrt((a[0] - b[0]) * (a[0] - b[0]) + (a[1] - b[1]) * (a[1] - b[1])); }

	// A finger on the screen where the fish at `to` swims, seen from the player at `me` in the screen's centre
	// (below 100 kg the growth table's camera shows 16 units on the screen's 720 pixels).
	public void Touch(float[] me, float[] to, float pixelsPerUnit = 45f)
	{
		Type(string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0}\nwait 0.1\nrelease",
			640f + (to[0] - me[0]) * pixelsPerUnit, 360f + (to[1] - me[1]) * pixelsPerUnit));
	}

	public static float Num(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	// The HUD's weight, or -1.
	public static float Weight(string screen)
	{
		Match m = Regex.Match(screen, "lbl_weight \"([\\d.]+)\"");
		return m.Success ? Num(m.Groups[1].Value) : -1f;
	}

	public void Dispose()
	{
		try { Type("quit"); } catch (IOException) { }
		if (!process.WaitForExit(10000))
			process.Kill(true);
		process.Dispose();
	}
}
