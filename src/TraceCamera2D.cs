/*
 * Moves the camera in the XY plane to follow a target Transform in LateUpdate while keeping its
 * own z. Assigning a target snaps the camera onto it at once.
 */
using UnityEngine;

public class TraceCamera2D : MonoBehaviour {
	
	Transform _target;	
	Transform myTransform;	
   
    public float smoothTime = 0.3f;	
    public Vector2 velocity = new Vector2(0,0);
	
	public Transform target
	{
		get{return _target;}
		set{ 
			_target = value;
			if ( _target != null )
			{
				Vector3 pos = _target.position;
				pos.z = transform.position.z;
				transform.position = pos;
			}
		}
	}
	
	void Start () {
		myTransform = transform;
	}
	
	void LateUpdate () {
		
        if (target == null)
        {
            return;
        }

		float posX = Mathf.SmoothDamp (myTransform.position.x, target.position.x, ref velocity.x, smoothTime);
		// SmoothDamp updates velocity through ref, so the public field holds per-axis state
		// between frames.
		float posY = Mathf.SmoothDamp (myTransform.position.y, target.position.y, ref velocity.y, smoothTime);
		myTransform.position = new Vector3(posX, posY, myTransform.position.z);
		myTransform.position = new Vector3 (target.position.x, target.position.y, myTransform.position.z);
	}
}
