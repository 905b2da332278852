// The start: creates what the game's first scene holds, points the front server at --server,
// runs the engine stand-in's frame loop and reads the commands of ../README.md from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Everything runs on the main thread except the standard-input reader, and commands are applied
/// only between whole frames, so each command sees the scene as the last frame left it.
/// </summary>
public static class Program
{
	/// <summary>
	/// Frame sleeps off whatever part of this 1/30 s the engine and map updates did not use, so a
	/// `wait 1` runs about 30 frames when frames are cheap.
	/// </summary>
	const double frameSeconds = 1.0 / 30.0;
	/// <summary>
	/// Every path given to `tap` and `type` is resolved from this object's children, and `screen`
	/// prints it without its own name.
	/// </summary>
	static GameObject uiRoot;

	public static int Main(string[] args)
	{
		string server = "127.0.0.1:4000", data = null, device = null;
		// Arguments are read as flag/value pairs, and an unknown flag is skipped together with its
		// value; the i + 1 bound ignores a trailing flag that has no value.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
			case "--server": server = args[i + 1]; break;
			case "--data": data = args[i + 1]; break;
			case "--device": device = args[i + 1]; break;
			}
		}
		// Without --data, every run uses the same folder under the system temp directory, so saved
		// state carries over between such runs.
		data = data ?? Path.Combine(Path.GetTempPath(), "fishgame-data");
		Directory.CreateDirectory(data);
		EngineHost.resourcesPath = FindUp(Path.Combine("src", "Resources"));
		EngineHost.persistentDataPath = Path.GetFullPath(data);
		// The machine name is used as the device id, so two runs on one machine look like the same
		// device unless --device tells them apart.
		EngineHost.deviceUniqueIdentifier = device ?? Environment.MachineName;

		// The code names a fixed host; this setting points every game mode at this machine.
		string[] hostPort = server.Split(':');
		// A server string without a colon makes hostPort[1] throw, and a port that is not a number
		// throws from int.Parse; either way Main ends before any scene object exists.
		int port = int.Parse(hostPort[1], CultureInfo.InvariantCulture);
		// Clearing the list first leaves the given host as the only front server.
		Defines.frontServers.Clear();
		Defines.frontServers.Add(hostPort[0]);
		Defines.gameServerPort = port;
		Defines.localServerHost = Defines.testServerHost = hostPort[0];
		Defines.localServerPort = Defines.testServerPort = port;

		uiRoot = new GameObject("UI Root");
		uiRoot.AddComponent<UIRoot>();
		GameObject uiCamera = new GameObject("UI Camera");
		uiCamera.transform.SetParent(uiRoot.transform, false);
		uiCamera.AddComponent<Camera>().orthographic = true;
		uiCamera.AddComponent<UICamera>();
		GameObject mainCamera = new GameObject("Main Camera");
		mainCamera.tag = "MainCamera";
		Camera camera = mainCamera.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 5f;
		mainCamera.transform.position = new Vector3(0f, 0f, -10f);
		new GameObject("MainFrame").AddComponent<MainFrame>();

		// The reader thread blocks on standard input so the frame loop never waits for a line;
		// CompleteAdding at end of input lets the loop see IsCompleted and stop.
		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() => {
			string line;
			while ((line = Console.In.ReadLine()) != null)
				lines.Add(line);
			lines.CompleteAdding();
		});
		// The thread is a background thread, so a reader still blocked on input does not keep the
		// process alive after Main returns.
		reader.IsBackground = true;
		reader.Start();

		// Each pass runs one frame, then takes at most one queued command, so frames keep running
		// while no line is waiting.
		while (!EngineHost.quitRequested)
		{
			Frame();
			string command;
			if (lines.TryTake(out command))
			{
				if (!Run(command.Trim()))
					break;
			}
			else if (lines.IsCompleted)
				break;
		}
		// This line is printed only when the game itself asked to quit, not when a `quit` command
		// or the end of input ended the loop.
		if (EngineHost.quitRequested)
			Console.WriteLine("application quit");
		return 0;
	}

	/// <summary>
	/// Walks up from the executable's folder and returns the first ancestor path where relative
	/// exists, e.g. from a build output folder up to the checkout that holds src/Resources; if none
	/// matches, the path is taken relative to the current directory, which may not exist.
	/// </summary>
	static string FindUp(string relative)
	{
		for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
		{
			string path = Path.Combine(dir.FullName, relative);
			if (Directory.Exists(path))
				return path;
		}
		return Path.GetFullPath(relative);
	}

	/// <summary>
	/// Frame and Wait share this one monotonic clock, so frame pacing and waits measure the same
	/// time.
	/// </summary>
	static Stopwatch clock = Stopwatch.StartNew();

	/// <summary>
	/// When the engine frame and the map update together take longer than frameSeconds, there is no
	/// sleep and no catching up.
	/// </summary>
	static void Frame()
	{
		double start = clock.Elapsed.TotalSeconds;
		EngineHost.RunFrame();
		MapScenes.Update();
		double left = frameSeconds - (clock.Elapsed.TotalSeconds - start);
		if (left > 0)
			Thread.Sleep(TimeSpan.FromSeconds(left));
	}

	/// <summary>
	/// Runs whole frames until the time has passed, so a wait can overrun by up to one frame; a
	/// value of 0 or less runs no frame, and a game quit ends the wait early.
	/// </summary>
	static void Wait(double seconds)
	{
		double end = clock.Elapsed.TotalSeconds + seconds;
		while (clock.Elapsed.TotalSeconds < end && !EngineHost.quitRequested)
			Frame();
	}

	static bool Run(string command)
	{
		// Blank lines and lines starting with # are skipped and keep the loop going.
		if (command.Length == 0 || command.StartsWith("#"))
			return true;
		// The split keeps at most three words (command, target, rest), so `type a/b hello world`
		// gives hello world with its inner space; a command missing an argument throws out of Run.
		string[] words = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
		// Returning false stops the main loop without printing the application-quit line.
		case "quit":
			return false;
		case "wait":
			Wait(double.Parse(words[1], CultureInfo.InvariantCulture));
			break;
		case "screen":
			Console.WriteLine("--- screen");
			// Each root object is printed with its whole active subtree; uiRoot gets a null path,
			// so its own name stays out of its children's paths.
			foreach (GameObject go in EngineHost.rootObjects)
				Print(go, go == uiRoot ? null : go.name);
			Console.WriteLine("---");
			break;
		case "tap":
		{
			GameObject go = Find(words[1]);
			if (go == null)
				break;
			// With the UI camera off no touch reaches the UI; ui_block's full-screen collider takes every touch while it shows.
			UICamera uiCamera = uiRoot.GetComponentInChildren<UICamera>();
			UIEntity block = UIManager.Instance.block;
			if ((uiCamera != null && !uiCamera.enabled) || (block != null && block.IsVisible()))
			{
				Console.WriteLine("blocked: " + words[1]);
				break;
			}
			// The press, then one frame, then the release and the click, so anything reacting to
			// the press (such as a button's pressed state) gets a frame before the click arrives.
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			Frame();
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			break;
		}
		case "type":
		{
			GameObject go = Find(words[1]);
			// An object without UIInput prints `no input`; when Find returns null it has already
			// printed why.
			UIInput input = go != null ? go.GetComponent<UIInput>() : null;
			if (input != null)
			{
				// Text typed on the phone's keyboard, ended with its done key.
				input.value = words.Length > 2 ? words[2] : string.Empty;
				// Setting value fires onChange only when the text differs; Submit then runs
				// onSubmit either way.
				input.Submit();
			}
			else if (go != null)
				Console.WriteLine("no input: " + words[1]);
			break;
		}
		case "touch":
			// `touch x y` sets the touch point from two invariant-culture numbers; `release`
			// clears it by passing null.
			EngineHost.SetTouch(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
			break;
		case "release":
			EngineHost.SetTouch(null);
			break;
		case "key":
			// Enum.Parse here is case-sensitive, so the name must match a KeyCode member exactly;
			// an unknown name throws out of Run.
			EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
			break;
		default:
			Console.WriteLine("unknown command: " + command);
			break;
		}
		return true;
	}

	// Where several objects on the path share a name, the active one is meant: `screen` shows only those.
	static GameObject Find(string path)
	{
		Transform found = uiRoot.transform;
		foreach (string name in path.Split('/'))
		{
			Transform next = null;
			// Among children with the same name the first active one wins; if none is active, the
			// last match is kept so that `not active` can be reported.
			foreach (Transform child in found)
				if (child.name == name && (next == null || !next.gameObject.activeInHierarchy))
					next = child;
			// A missing step ends the walk with found null, which prints `not found`.
			if ((found = next) == null)
				break;
		}
		// Only the end of the path is checked; activeInHierarchy is also false when any parent is
		// inactive.
		if (found == null || !found.gameObject.activeInHierarchy)
		{
			Console.WriteLine((found == null ? "not found: " : "not active: ") + path);
			return null;
		}
		return found.gameObject;
	}

	static void Print(GameObject go, string path)
	{
		// What a panel at alpha 0 holds shows nothing.
		UIPanel panel = go.GetComponent<UIPanel>();
		if (!go.activeInHierarchy || (panel != null && panel.alpha <= 0f))
			return;
		StringBuilder shown = new StringBuilder();
		// Only the listed NGUI controls and pawns add text, so an object with nothing to show
		// prints no line while its children still print.
		foreach (Component component in go.GetComponents<Component>())
		{
			if (component is UIWidget || component is UIButton || component is UIInput || component is UIToggle || component is UIProgressBar)
				shown.Append(' ').Append(component.ToString());
			else if (component is PawnFsm)
				shown.AppendFormat(CultureInfo.InvariantCulture, " at ({0:0.00}, {1:0.00})", go.transform.position.x, go.transform.position.y);
		}
		if (shown.Length > 0 && path != null)
			Console.WriteLine(path + shown);
		foreach (Transform child in go.transform)
			Print(child.gameObject, path == null ? child.name : path + "/" + child.name);
	}
}
