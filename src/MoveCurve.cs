/*
 * Moves the object's local position along a cubic Bézier curve from a start point to an end point
 * over a set duration, then calls back. Begin stores the endpoints, derives two control points
 * with random jitter and starts the clock. Once started, Update evaluates the curve each frame
 * from elapsed time. When time runs out it snaps to the end point and invokes the callback with
 * this object.
 */
using UnityEngine;
using System;

public class MoveCurve : MonoBehaviour
{
	private Vector3	from;

	private Vector3	to;

	private Action<GameObject> fnCompleted;

	private bool	started;

	private float	beginTime;

	/// <summary>
	/// 팩터 A 
	/// </summary>
	public float		factorA	= 1f;

	/// <summary>
	/// 팩터 B
	/// </summary>
	public float		factorB	= 0.75f;

	public float		duration = 1f;

	private Vector3	p1;

	private Vector3	p2;

	private Transform		myTransform;

	private void	Start()
	{
		myTransform = transform;
	}

	private void	Update()
	{
		if (!started)
			return;

		// Normalized progress: with a duration of 2 and 1 s elapsed this is 0.5.
		float runningTime = (Time.time - beginTime) / duration;
		// Past the end the object is set on `to` before the callback.
		if (runningTime > 1f)
		{
			started = false;
			myTransform.localPosition = to;
			if (fnCompleted != null)
				fnCompleted(gameObject);
			return;
		}
		
		// These are De Casteljau steps: three linear blends, then two, then one, give the cubic
		// curve point at runningTime.
		Vector3 pos1 = from + (p1 - from)	* runningTime;
		Vector3 pos2 = p1	+ (p2 - p1)		* runningTime;
		Vector3 pos3 = p2	+ (to - p2)		* runningTime;
		
		Vector3 resultPos1 = pos1 + (pos2 - pos1) * runningTime;
		Vector3 resultPos2 = pos2 + (pos3 - pos2) * runningTime;

		myTransform.localPosition = resultPos1 + (resultPos2 - resultPos1) * runningTime;
	}
	
	public void	Begin(Vector3 from, Vector3 to, Vector3 offset, Action<GameObject> fnCompleted)
	{
		started = true;

		this.from		= from;
		this.to			= to;
		this.fnCompleted	= fnCompleted;
		beginTime		= Time.time;

		Vector3 randomOffset	= new Vector3(	UnityEngine.Random.Range(-offset.x, offset.x),
												UnityEngine.Random.Range(-offset.y, offset.y),
												UnityEngine.Random.Range(-offset.z, offset.z));

		Vector3 randomOffset2	= new Vector3(	UnityEngine.Random.Range(-offset.x, offset.x),
												UnityEngine.Random.Range(-offset.y, offset.y),
												UnityEngine.Random.Range(-offset.z, offset.z));

		p1	= from * factorA + randomOffset;
		p2	= (from + to)  * factorB + randomOffset2;
	}

} // class MoveCurve
