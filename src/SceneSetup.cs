/*
 * Shows the setup UI when the scene starts and hides it when the scene is destroyed; the Setup
 * state's Enter and Update do nothing.
 */
using UnityEngine;
using System.Collections;

public class SceneSetup : SceneBase
{
	private void Awake()
	{
	}
	
	// Use this for initialization
	private void Start ()
	{
		StartCoroutine(ResetMemory());
		
		currentState = SceneSetupState.Setup;
		TSingleton<UIManager>.Instance.setup.Show();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		TSingleton<UIManager>.Instance.setup.Hide();
	}

	// Setup
	private IEnumerator Setup_Enter()
	{
		yield break;
	}

	private void Setup_Update()
	{
	}
}
