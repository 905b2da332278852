using UnityEngine;
using System.Collections;

/// <summary>
/// The next scene SceneManager is asked for: its component type with a level name or a map index.
/// </summary>
public class MakeSceneInfo
{
	public System.Type type { get; protected set; }
	public string levelName { get; protected set; }
	public int mapIndex { get; protected set; }
	public bool active { get; protected set; }

	public void Set(System.Type t, string levelName)
	{
		type = t;
		this.levelName = levelName;
		mapIndex = 0;
		active = true;
	}

	public void Set(System.Type t, int mapIndex)
	{
		type = t;
		levelName = null;
		this.mapIndex = mapIndex;
		active = true;
	}

	public void Reset()
	{
		active = false;
	}
}

/// <summary>
/// Base of the scene components: map data, player touch input and the overlay camera.
/// </summary>
public abstract class SceneBase : MnFsmBase
{
	Camera overlayCamera;
	UpdateTimer moveSendTimer = new UpdateTimer(0.33f, true, true);

	public string levelName { get; protected set; }
	public int mapIndex { get; protected set; }
	public TableMap tblMap { get; protected set; }
	protected AsyncOperation operation { get; set; }

	// Adds the requested scene component to go; null if it cannot be added.
	public static SceneBase Create(GameObject go, MakeSceneInfo info)
	{
		SceneBase scene = go.AddComponent(info.type) as SceneBase;
		if (scene == null)
			return null;

		scene.levelName = info.levelName;
		scene.mapIndex = info.mapIndex;
		return scene;
	}

	protected virtual void OnDestroy()
	{
		EndOverlayCamera();
	}

	// Scenes without a map answer no name, size 0 and MapType.None.
	public string GetMapName()
	{
		return tblMap == null ? string.Empty : tblMap.GetMapName();
	}

	public float GetMapSize()
	{
		return tblMap == null ? 0f : tblMap.Size;
	}

	public float GetMapSizeSqr()
	{
		return GetMapSize() * GetMapSize();
	}

	public MapType GetMapType()
	{
		return tblMap == null ? MapType.None : tblMap.GetMapType();
	}

	protected IEnumerator ResetMemory()
	{
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	/// <summary>
	/// A finger on a fish chases it; on the water it steers the player there while held. Touches
	/// on the UI, and any while the player is not idle, are left alone.
	/// </summary>
	protected bool ProcessPlayerInput()
	{
		Pawn player = TSingleton<PawnManager>.Instance.player;
		if (player == null || !player.IsIdle() || !Input.GetMouseButton(0) || UICamera.isOverUI)
			return false;

		// Touching stops the automatic hunt for a while.
		player.SetLastAutoClearTime(Time.time);

		bool down = Input.GetMouseButtonDown(0);
		if (down)
		{
			// The picked object is a pawn's touch collider, a child of the pawn.
			GameObject goPicked = Util.GetPickingFromAll(1 << Defines.layerTouchCollider);
			if (goPicked != null && !goPicked.transform.parent.GetComponent<PawnFsm>().owner.mine)
			{
				player.ProcessAttack(goPicked.transform.parent.gameObject);
				return true;
			}
		}
		// Holding on after choosing a fish keeps the chase.
		else if (player.GetTarget() != null)
			return true;

		Vector3 dest = Vector3.zero;
		if (!Util.GetPickingPos(ref dest))
			return false;

		// While the finger is held, the move is reported to the server at most every 0.33 s.
		moveSendTimer.Update();
		player.MoveToTarget(dest, player.runSpeed, 0f, down || moveSendTimer.isTimed);
		return true;
	}

	// Debug builds only: 1 spawns MainFrame's spawnNpcID beside the player, 2 toggles NPC patrol.
	protected void ProcessDebugInput()
	{
		if (!Debug.isDebugBuild)
			return;

		Pawn player = TSingleton<PawnManager>.Instance.player;
		if (Input.GetKeyDown(KeyCode.Alpha1) && player != null)
			TSingleton<PawnManager>.Instance.CreateNpc(player.position + Util.GetRandomPoint2D(2f, 4f), Quaternion.identity, TMnSingleton<MainFrame>.Instance.spawnNpcID);

		if (Input.GetKeyDown(KeyCode.Alpha2))
			TSingleton<PawnManager>.Instance.pausePatrol = !TSingleton<PawnManager>.Instance.pausePatrol;
	}

	/// <summary>
	/// A second camera following target draws only the Monopoly layer, which the main camera
	/// culls, above the UI: the player spawning shows through the screen fade.
	/// </summary>
	public void BeginOverlayCamera(Transform target)
	{
		EndOverlayCamera();

		GameObject go = new GameObject("Overlay Camera");
		go.transform.position = Camera.main.transform.position;
		overlayCamera = go.AddComponent<Camera>();
		overlayCamera.cullingMask = 1 << Defines.layerMonopoly;
		overlayCamera.orthographicSize = Camera.main.orthographicSize;
		overlayCamera.clearFlags = CameraClearFlags.Depth;
		overlayCamera.depth = 100f;
		go.AddComponent<TraceCamera2D>().target = target;
	}

	public void EndOverlayCamera()
	{
		if (overlayCamera == null)
			return;

		Destroy(overlayCamera.gameObject);
		overlayCamera = null;
	}
}
