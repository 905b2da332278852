// Stand-in for NGUI's widgets and panels: UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIRoot.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect rect = t.GetComponent<UIRect>();
				if (rect != null)
					return rect;
			}
			return null;
		}
	}
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100, height = 100;

	public override float alpha { get { return color.a; } set { color.a = value; } }

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 ls = transform.localScale;
		transform.localScale = new Vector3(ls.x < 0f ? -1f : 1f, ls.y < 0f ? -1f : 1f, 1f);
	}

	// Marks the geometry for redrawing; nothing is drawn here.
	public void MarkAsChanged() { }
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;

	// Sizes the widget to the printed text: half the font size per narrow glyph, the full size per wide one.
	public void AssumeNaturalSize()
	{
		string[] lines = (text ?? "").Split('\n');
		int w = 0;
		foreach (string line in lines)
		{
			int lw = 0;
			foreach (char c in line)
				lw += c < '\u1100' ? fontSize / 2 : fontSize;
			w = Mathf.Max(w, lw);
		}
		width = w;
		height = lines.Length * fontSize;
	}

	// Readies the font settings for printing; nothing is printed here.
	public void UpdateNGUIText() { }

	// The text as the start's screen prints it: in quotes, a line break as \n.
	public override string ToString() { return "\"" + (text ?? "").Replace("\n", "\\n") + "\""; }
}

public abstract class UIBasicSprite : UIWidget
{
	float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	public string spriteName = "";

	public override string ToString() { return "sprite:" + spriteName; }
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mainTexture != null)
		{
			width = mainTexture.width;
			height = mainTexture.height;
		}
	}

	public override string ToString() { return "texture:" + (mainTexture != null ? mainTexture.name : ""); }
}

public class UIPanel : UIRect
{
	float mAlpha = 1f;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}

public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280, manualHeight = 720;
	public bool fitWidth, fitHeight = true;
}
