using UnityEngine;

/// <summary>
/// Polling timer advanced by Update with the frame time. A looping timer starts over when it fires
/// and reports isTimed for that update only; otherwise isTimed stays set.
/// </summary>
public class UpdateTimer
{
	bool running;
	bool loop;

	public UpdateTimer()
	{
	}

	public UpdateTimer(float periodTime, bool start) : this(periodTime, start, false)
	{
	}

	public UpdateTimer(float periodTime, bool start, bool loop)
	{
		Reset(periodTime, start, loop);
	}

	public float periodTime { get; protected set; }
	public float elapsedTime { get; protected set; }
	public float leftTime { get { return periodTime - elapsedTime; } }
	public bool isTimed { get; protected set; }

	public void Reset(float periodTime, bool start, bool loop)
	{
		this.periodTime = periodTime;
		this.loop = loop;
		running = start;
		elapsedTime = 0f;
		isTimed = false;
	}

	public void Update()
	{
		if (!running || (isTimed && !loop))
			return;

		elapsedTime += Time.deltaTime;
		isTimed = elapsedTime >= periodTime;
		if (isTimed)
			elapsedTime = loop ? 0f : periodTime;
	}
}
