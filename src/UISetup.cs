/*
 * Drives a setup screen that picks which server mode the game uses and which host and port each
 * mode connects to. Awake finds the labels, inputs and buttons and wires them. The mode buttons
 * change LocalInfo.gameMode and refresh the screen, and OK stores the typed host and port into the
 * Defines fields of the current mode, then restarts from the first scene. Reset wipes the
 * encrypted preferences and re-applies the system language. Three extra buttons write and read a
 * test file and report the data paths in lblOutput.
 */
using System;
using UnityEngine;


public class UISetup : MonoBehaviour
{
	private UILabel		lblMode;
	private UILabel		lblNickname;
	private UILabel		lblUniqueID;
	private UILabel		lblDeviceID;
	private UIInput		inputIP;
	private UIInput		inputPort;
	private UILabel		lblOutput;
	
	private UIButton	btnLocal;
	private UIButton	btnTestServer;
	private UIButton	btnRelease;



	void Awake()
	{
		lblMode		= Util.GetComponent<UILabel>(gameObject, "lbl_mode");
		lblNickname 	= Util.GetComponent<UILabel>(gameObject, "lbl_nickname");
		lblUniqueID	= Util.GetComponent<UILabel>(gameObject, "lbl_unique_id");
		lblDeviceID	= Util.GetComponent<UILabel>(gameObject, "lbl_device_id");
		inputIP 		= Util.GetComponent<UIInput>(gameObject, "input_ip");
		inputPort 	= Util.GetComponent<UIInput>(gameObject, "input_port");
		lblOutput = 	Util.GetComponent<UILabel>(gameObject, "lbl_output");
		
		GameObject go = Util.FindGameObject(gameObject, "btn_ok");
		UIEventListener.Get(go).onClick = OnOk;

		go = Util.FindGameObject(gameObject, "btn_reset");
		UIEventListener.Get(go).onClick = OnReset;




		btnRelease	= Util.GetComponent<UIButton>(gameObject, "btn_release");
		btnLocal		= Util.GetComponent<UIButton>(gameObject, "btn_local");
		btnTestServer		= Util.GetComponent<UIButton>(gameObject, "btn_test_server");

		UIEventListener.Get(btnRelease.gameObject).onClick =
			(item) =>
		{
			LocalInfo.gameMode = GameMode.Release;
			RefreshUI();
		};

		UIEventListener.Get(btnLocal.gameObject).onClick =
			(item) =>
		{
			LocalInfo.gameMode = GameMode.Local;
			RefreshUI();
		};

		UIEventListener.Get(btnTestServer.gameObject).onClick =
			(item) =>
		{
			LocalInfo.gameMode = GameMode.TestServer;
			RefreshUI();
		};
		





		go = Util.FindGameObject(gameObject, "btn_write");
		UIEventListener.Get(go).onClick =
			(item) =>
		{
			string content = "This is test file.";
			byte[] info = System.Text.UTF8Encoding.UTF8.GetBytes(content);

			string filepath = Application.persistentDataPath;
			// Uses the parent directory of persistentDataPath by cutting at the last '/', so
			// "/a/b/files" gives "/a/b/textfile.txt"; the read button builds the same path.
			filepath = filepath.Substring(0, filepath.LastIndexOf('/'));
			filepath = System.IO.Path.Combine(filepath, "textfile.txt");
			
			// FileMode.Create replaces any earlier test file, and the existence check afterwards
			// picks which message is shown.
			System.IO.FileStream fs = new System.IO.FileStream(filepath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
			fs.Write(info, 0, info.Length);
			fs.Close();

			if (System.IO.File.Exists(filepath))
			{
				lblOutput.text = "Written " + filepath;
			}
			else
			{
				lblOutput.text = "Fail to write " + filepath;
			}
		};

		go = Util.FindGameObject(gameObject, "btn_read");
		UIEventListener.Get(go).onClick =
			(item) =>
		{
			string filepath = Application.persistentDataPath;
			filepath = filepath.Substring(0, filepath.LastIndexOf('/'));
			filepath = System.IO.Path.Combine(filepath, "textfile.txt");

			// Reads the whole file into a buffer sized from its length and shows the decoded text.
			System.IO.FileStream fs = new System.IO.FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
			int length = (int)fs.Length;
			byte[] info = new byte[length];
			fs.Read(info, 0, length);
			fs.Close();
			lblOutput.text = System.Text.Encoding.Default.GetString(info);
		};

		go = Util.FindGameObject(gameObject, "btn_check_path");
		UIEventListener.Get(go).onClick =
			(item) =>
		{
			lblOutput.text = "persistentDataPath: " + Application.persistentDataPath;
			lblOutput.text += "\nDataPath: " + Application.dataPath;
		};

		RefreshModeBtn();
	}



	void Start ()
	{
		RefreshUI();
	}
	
	
	void Update ()
	{
	
	}
	
	
	/// <summary>
	/// Shows the mode, the account fields, Defines.host and Defines.port, then recolours the mode
	/// buttons; each mode button calls this after changing the mode.
	/// </summary>
	void RefreshUI()
	{
		lblMode.text		= LocalInfo.gameMode.ToString();
		lblNickname.text 	= AccountInfo.nickname;
		lblUniqueID.text 	= AccountInfo.uniqueID;
		lblDeviceID.text 	= AccountInfo.deviceID;
		
		inputIP.value 		= Defines.host;
		inputPort.value 	= Defines.port.ToString();
		
		RefreshModeBtn();
	}


	
	void OnOk(GameObject go)
	{
		string host = inputIP.value;
		// Convert.ToInt32 throws on empty or non-numeric port text, so in that case no Defines
		// field changes and no restart happens.
		int port = System.Convert.ToInt32(inputPort.value);

		// Only the host and port of the current mode are overwritten; the other modes keep theirs.
		switch (LocalInfo.gameMode)
		{
		case GameMode.Release:
			Defines.gameServerHost = host;
			Defines.gameServerPort = port;
			break;

		case GameMode.Local:
			Defines.localServerHost = host;
			Defines.localServerPort = port;
			break;
		case GameMode.TestServer:
			Defines.testServerHost = host;
			Defines.testServerPort = port;
			break;
		}

		TMnSingleton<SceneManager>.Instance.GoToFirstScene();
	}


	
	void OnReset(GameObject go)
	{
        // A Kakao login that still has login info is unlinked before the preferences are wiped.
        if (Defines.loginType == LoginType.Kakao && AccountInfo.HasLoginInfo())
        {
            TMnSingleton<MnPlatformManager>.Instance.RequestKakaoUnlink();
        }

		EncryptPlayerPrefs.DeleteAll();
		
		
		// Applies the system language once under each mode, in the order Local, Release,
		// TestServer, so the screen ends in TestServer mode.
		LocalInfo.gameMode = GameMode.Local;
		TMnSingleton<MainFrame>.Instance.SetLanguage(Application.systemLanguage);
		
		
		
		LocalInfo.gameMode = GameMode.Release;
		TMnSingleton<MainFrame>.Instance.SetLanguage(Application.systemLanguage);
		

		LocalInfo.gameMode = GameMode.TestServer;
		TMnSingleton<MainFrame>.Instance.SetLanguage(Application.systemLanguage);
		
		RefreshUI();
	}




	
	/// <summary>
	/// Paints every mode button white, then paints the current mode's button red.
	/// </summary>
	void RefreshModeBtn()
	{
		btnRelease.defaultColor	= Color.white;
		btnLocal.defaultColor	= Color.white;
		btnTestServer.defaultColor  = Color.white;

		switch (LocalInfo.gameMode)
		{
		case GameMode.Release:
			btnRelease.defaultColor = Color.red;
			break;

		case GameMode.Local:
			btnLocal.defaultColor = Color.red;
			break;
			
		case GameMode.TestServer:
			btnTestServer.defaultColor = Color.red;
			break;
		}
	}


}
