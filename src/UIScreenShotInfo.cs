/*
 * Holds a screenshot texture, its file name and a UI flag; only this class or subclasses can
 * change them.
 */
using UnityEngine;

public class UIScreenShotInfo {
	public UIScreenShotInfo(bool isScreenshotUI, Texture2D texture, string filename) {
		this.isScreenshotUI = isScreenshotUI;
		this.texture = texture;
		this.filename = filename;
	}

	public bool isScreenshotUI { get; protected set; }
	public Texture2D texture { get; protected set; }
	public string filename { get; protected set; }
}
