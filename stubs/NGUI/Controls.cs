// Stand-in for NGUI's input side: UICamera, UIEventListener, UIButtonColor, UIButton, UIToggle, UIInput, UIProgressBar, UISlider.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static List<UICamera> list = new List<UICamera>();

	// The first enabled, active UICamera.
	static UICamera eventHandler
	{
		get
		{
			foreach (UICamera cam in list)
				if (cam.enabled && cam.gameObject.activeInHierarchy)
					return cam;
			return null;
		}
	}

	public static Camera mainCamera { get { UICamera cam = eventHandler; return cam != null ? cam.GetComponent<Camera>() : null; } }

	// Whether the finger is on an active widget with an enabled collider under the UI root: the screen
	// shows the root's manualHeight high, centred on the root.
	public static bool isOverUI
	{
		get
		{
			UICamera cam = eventHandler;
			UIRoot root = cam != null ? cam.GetComponentInParent<UIRoot>() : null;
			if (root == null || !Input.GetMouseButton(0))
				return false;
			float k = (float)root.manualHeight / Screen.height;
			float x = (Input.mousePosition.x - Screen.width * 0.5f) * k, y = (Input.mousePosition.y - Screen.height * 0.5f) * k;
			foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
			{
				Collider col = w.GetComponent<Collider>();
				if (col == null || !col.enabled)
					continue;
				Vector3 a = root.transform.InverseTransformPoint(w.transform.TransformPoint(new Vector3(-w.width * 0.5f, -w.height * 0.5f, 0f)));
				Vector3 b = root.transform.InverseTransformPoint(w.transform.TransformPoint(new Vector3(w.width * 0.5f, w.height * 0.5f, 0f)));
				if (x >= Mathf.Min(a.x, b.x) && x <= Mathf.Max(a.x, b.x) && y >= Mathf.Min(a.y, b.y) && y <= Mathf.Max(a.y, b.y))
					return true;
			}
			return false;
		}
	}

	void Awake() { list.Add(this); }
	void OnDestroy() { list.Remove(this); }
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}

	void OnClick()
	{
		if (onClick != null && NGUITools.Touchable(this))
			onClick(gameObject);
	}

	void OnPress(bool isPressed)
	{
		if (onPress != null && NGUITools.Touchable(this))
			onPress(gameObject, isPressed);
	}
}

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.gray;
	protected State mState = State.Normal;
	Color mDefaultColor;
	bool mInitDone;

	public bool isEnabled { get { return enabled && NGUITools.Touchable(this); } }

	// The colour of the state's widget before any state was applied.
	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set { Init(); mDefaultColor = value; SetState(mState, false); }
	}

	void Init()
	{
		if (mInitDone)
			return;
		mInitDone = true;
		UIWidget w = GetComponent<UIWidget>();
		mDefaultColor = w != null ? w.color : Color.white;
	}

	/// <summary>
	/// The state's colour is set at once here and instant is ignored; NGUI fades the widget to that
	/// colour with a colour tween over the button's duration unless instant is true.
	/// </summary>
	public virtual void SetState(State state, bool instant)
	{
		Init();
		mState = state;
		UIWidget w = GetComponent<UIWidget>();
		if (w != null)
			w.color = state == State.Hover ? hover : state == State.Pressed ? pressed : state == State.Disabled ? disabledColor : mDefaultColor;
	}

	protected void OnPress(bool isPressed)
	{
		if (isEnabled)
			SetState(isPressed ? State.Pressed : State.Normal, false);
	}
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string hoverSprite, pressedSprite, disabledSprite;
	string mNormalSprite;

	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			if (mState == State.Normal)
				SetSprite(value);
		}
	}

	public override void SetState(State state, bool instant)
	{
		UISprite sprite = GetComponent<UISprite>();
		if (mNormalSprite == null && sprite != null)
			mNormalSprite = sprite.spriteName;
		base.SetState(state, instant);
		SetSprite(state == State.Hover ? hoverSprite : state == State.Pressed ? pressedSprite : state == State.Disabled ? disabledSprite : mNormalSprite);
	}

	void SetSprite(string name)
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null && !string.IsNullOrEmpty(name))
			sprite.spriteName = name;
	}

	void OnClick()
	{
		if (isEnabled)
			EventDelegate.Execute(onClick);
	}

	/// <summary>
	/// This ToString, like those of the toggle, input and progress bar below, gives the short text
	/// the screen command prints, where a Unity component's ToString gives its object name and
	/// type.
	/// </summary>
	public override string ToString() { return isEnabled ? "[button]" : "[button off]"; }
}

public class UIToggle : UIWidgetContainer
{
	static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group;
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mIsActive, mStarted;

	// Before Start a value is only kept; in a group only switching on is taken.
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
				startsActive = value;
			else if (group == 0 || value)
				Set(value);
		}
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void Start()
	{
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	void OnClick()
	{
		if (enabled && NGUITools.Touchable(this))
			value = !value;
	}

	void Set(bool state)
	{
		if (!mStarted)
			startsActive = state;
		else if (mIsActive != state)
		{
			if (group != 0 && state)
				foreach (UIToggle t in list.ToArray())
					if (t != this && t.group == group)
						t.Set(false);
			mIsActive = state;
			if (current == null)
			{
				current = this;
				EventDelegate.Execute(onChange);
				current = null;
			}
		}
	}

	public override string ToString() { return value ? "toggle:on" : "toggle:off"; }
}

public class UIInput : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (mValue == value)
				return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}

	// What the Enter key does while the input is selected.
	public void Submit()
	{
		if (enabled && gameObject.activeInHierarchy)
			EventDelegate.Execute(onSubmit);
	}

	public override string ToString() { return "input:\"" + mValue + "\""; }
}

public class UIProgressBar : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v)
				return;
			mValue = v;
			if (enabled && gameObject.activeInHierarchy)
				EventDelegate.Execute(onChange);
		}
	}

	public override string ToString() { return "value:" + mValue.ToString("0.00", CultureInfo.InvariantCulture); }
}

public class UISlider : UIProgressBar { }
