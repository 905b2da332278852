/*
 * Drives a Spine SkeletonAnimation on the same GameObject to show a character, caching the
 * animation, the renderer and the starting scale in Awake. InitData must run after Awake, since it
 * plays idle and writes the cached renderer's sorting order. Characters without possession are
 * tinted near black.
 */
using UnityEngine;

public class PawnUI : MonoBehaviour 
{
	public SkeletonAnimation myAnimation
	{
		get;
		protected set;
	}
	
	public Renderer myRenderer
	{
		get;
		protected set;
	}

	public TableChar tblChar
	{
		get;
		set;
	}
	
	public bool possession
	{
		get;
		set;
	}
	
	public bool dontSell
	{
		// Needs tblChar to be set, as InitData does.
		get { return (tblChar.openType == (int)CharOpenType.DontSell); }
	}

	public Vector3 origScale
	{
		get;
		protected set;
	}

	void Awake()
	{
		this.myAnimation = gameObject.GetComponent<SkeletonAnimation>();
		this.myRenderer = gameObject.GetComponent<Renderer>();

		this.origScale = transform.localScale;
	}

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{

	}
	
	void OnDestroy()
	{
		this.myAnimation = null;
	}
	
	public void InitData(TableChar tblChar, bool possession)
	{
		this.tblChar = tblChar;
		this.possession = possession;
		
		this.PlayAnimation("idle", true);
        if (!possession)
        {
            this.SetColor(new Color(0.1f, 0.1f, 0.1f, 1.0f));
        }
		this.myRenderer.sortingOrder = 10;
	}
	
	public void PlayAnimation(string aniName, bool loop)
	{
		if (this.myAnimation == null)
			return;
		// Skips when the same animation is already current on track 0, so repeated calls do not
		// restart it.
		if (IsPlayingAnim(aniName) == true)
			return;
		this.myAnimation.state.SetAnimation(0, aniName, loop);
	}
	
	public void AddAnimation(string aniName, bool loop, float delay = 0)
	{
		if (this.myAnimation == null)
			return;
		
		// Queues on track 0 to follow the current entry, using the given delay.
		this.myAnimation.state.AddAnimation(0, aniName, loop, delay);
	}
	
	public bool IsPlayingAnim(string aniName)
	{
		// Reports false for an inactive object or for any missing link down to the current
		// animation on track 0, instead of throwing.
		if( gameObject.activeSelf == false ) {
			return false;
		}
		if (this.myAnimation == null)
			return false;
		if (this.myAnimation.state == null)
			return false;
		Spine.TrackEntry entry = this.myAnimation.state.GetCurrent(0);
		if (entry == null)
			return false;
		if (entry.Animation == null)
			return false;
		try
		{
			if (this.myAnimation.state.GetCurrent(0).Animation.Name != aniName)
				return false;
		}
		catch (System.Exception e)
		{
			return false;
		}
		return true;
	}
	
	public bool HasAnimation(string aniName)
	{
		if (this.myAnimation == null)
			return false;
		return this.myAnimation.skeleton.Data.FindAnimation(aniName) != null;
	}
	
	public void SetSortingOrder(int order)
	{
		this.myRenderer.sortingOrder = order;
	}
	
	public void SetColor(Color color)
	{
		if (this.myAnimation == null)
			return;
		this.myAnimation.skeleton.SetColor(color);
	}
}
