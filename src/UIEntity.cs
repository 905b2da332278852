using UnityEngine;

/// <summary>
/// One screen or popup. The prefab UI/prefabName is loaded through Storage on the first Show,
/// put under UI Root and switched on and off; its scripts get OnShow(customData) and OnHide.
/// </summary>
public class UIEntity
{
	string prefabName;
	// When false, Hide destroys the instance and the next Show loads it again.
	bool keepLoaded;
	// Set by Show and cleared by Hide, so a Show made while loading shows once loaded.
	bool reserved;
	object customData;

	public UIEntity(string prefabName, bool keepLoaded, bool closeWithEsc, bool hasDirectionWhenHiding)
	{
		this.prefabName = prefabName;
		this.keepLoaded = keepLoaded;
		this.closeWithEsc = closeWithEsc;
		this.hasDirectionWhenHiding = hasDirectionWhenHiding;
	}

	public GameObject gameObject { get; protected set; }
	public bool isLoading { get; protected set; }
	public bool closeWithEsc { get; set; }
	public bool hasDirectionWhenHiding { get; protected set; }

	public bool IsVisible()
	{
		return gameObject != null && gameObject.activeSelf;
	}

	public T GetComponent<T>() where T : Component
	{
		return gameObject == null ? null : gameObject.GetComponent<T>();
	}

	public void SetParent(Transform parent)
	{
		Util.AttachTo(parent, gameObject.transform);
	}

	public void Show()
	{
		Show(null);
	}

	public void Show(object customData)
	{
		reserved = true;
		this.customData = customData;
		if (gameObject == null)
		{
			// Storage.Reset drops queued loads without a callback; an idle Storage means this one
			// was dropped, so it is asked for again.
			if (!isLoading || Storage.isDone)
				Load();
			return;
		}

		gameObject.SetActive(true);
		gameObject.SendMessage("OnShow", customData, SendMessageOptions.DontRequireReceiver);
	}

	public void Hide()
	{
		Hide(null);
	}

	public void Hide(object customData)
	{
		reserved = false;
		if (!IsVisible())
			return;

		// Sent while still active, because inactive objects get no messages.
		gameObject.SendMessage("OnHide", customData, SendMessageOptions.DontRequireReceiver);
		gameObject.SetActive(false);
		if (!keepLoaded)
			Destroy();
	}

	public void SetVisible(bool visible)
	{
		if (gameObject != null)
			gameObject.SetActive(visible);
		else if (visible)
			Show();
		else
			reserved = false;
	}

	// Plays the UIShowCloseEffect close tween, which hides the entity when it ends.
	public void BeginHidingDirection()
	{
		if (IsVisible() && GetComponent<UIShowCloseEffect>() != null)
			gameObject.SendMessage("OnBeginHiding", SendMessageOptions.DontRequireReceiver);
		else
			Hide();
	}

	// Closes at once without OnHide and drops the instance, so the next Show starts fresh.
	public void ForceClose()
	{
		Destroy();
	}

	public void Destroy()
	{
		reserved = false;
		isLoading = false;
		if (gameObject == null)
			return;

		UIManager.Instance.RemoveUI(this);
		gameObject.SetActive(false);
		GameObject.Destroy(gameObject);
		gameObject = null;
	}

	void Load()
	{
		isLoading = !Create() && Storage.Load(RscType.UI, RscPathType.Resources, prefabName, OnLoaded, null);
	}

	void OnLoaded(Storage.Result result)
	{
		// A Destroy while loading cleared isLoading, and the late result is then ignored.
		if (isLoading)
			Create();
	}

	// Instantiates the prefab if Storage holds it.
	bool Create()
	{
		gameObject = Storage.Create(RscType.UI, prefabName);
		if (gameObject == null)
			return false;

		isLoading = false;
		gameObject.name = prefabName;
		UIManager.Instance.AddUI(this);
		if (reserved)
			Show(customData);
		else
			gameObject.SetActive(false);
		return true;
	}
}
