/*
 * Keeps this label over a world object every frame: the target's position, raised by offsetY, goes
 * through the main camera to viewport space and back out through the UI camera.
 */
using UnityEngine;

public class UIPawnHud : MonoBehaviour
{
	public GameObject followTarget;
	public float offsetY;

	public UILabel lblName { get; set; }

	void Awake()
	{
		lblName = Util.GetComponent<UILabel>(gameObject, "lbl_name");
	}

	void Update()
	{
		if (followTarget != null)
		{
			Vector3 pos = followTarget.transform.position;
			pos.y += offsetY;
			pos = Camera.main.WorldToViewportPoint(pos);
			pos = UICamera.mainCamera.ViewportToWorldPoint(pos);
			transform.position = pos;
		}
	}

	public void SetText(string text)
	{
		lblName.text = text;
	}
}
