/*
 * Holds a notice string with a repeat count and a display duration.
 */
using UnityEngine;

public class GMNoticeInfo
{
	public string notice;
	public int replayCount;
	public float duration;
}
