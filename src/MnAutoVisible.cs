/*
 * Turns an object's Renderer, SkeletonAnimation and Animation on or off, and its Rigidbody2D
 * between simulated and kinematic, depending on whether its position is inside a camera's view.
 * Start looks the components up once, and any that are missing are skipped. A coroutine started in
 * Start checks the view every refreshInterval seconds. OnDisable stops that coroutine and OnEnable
 * restarts it, using myTransform as the sign that Start has already run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
internal class MnAutoVisible : MonoBehaviour
{
    Transform myTransform;
    Renderer myRenderer = null;
    SkeletonAnimation mySkelAnimation = null;
    Animation myAnimation = null;
    Rigidbody2D myRigidbody2D = null;
    public Coroutine coroutine = null;
    public float radius = 0.5f;
    public Camera viewCamera = null;

    public float refreshInterval = 0.1f;

    void Awake()
    {
        if (viewCamera == null) {
            viewCamera = Camera.main;
        }

        // Each instance picks its own random interval between 0.1 and 0.2 seconds, so the checks
        // of many objects land on different frames; any interval set in the Inspector is
        // overwritten.
        refreshInterval = UnityEngine.Random.Range(0.1f, 0.2f);
    }

    // Use this for initialization
    void Start()
    {
        myTransform = transform;
        myRenderer = gameObject.GetComponent<Renderer>();
        mySkelAnimation = gameObject.GetComponent<SkeletonAnimation>();
        myAnimation = gameObject.GetComponent<UnityEngine.Animation>();
        myRigidbody2D = gameObject.GetComponent<Rigidbody2D>();

        coroutine = StartCoroutine(ProcUpdate());
    }
 
    IEnumerator ProcUpdate()
    {
        while (true) {
            // The wait comes before the first check, so for 0.1 to 0.2 seconds the components keep
            // whatever state they started with.
            yield return new WaitForSeconds(refreshInterval);

            // Only the transform position and radius are tested, not the renderer bounds, so a
            // large object may need a larger radius.
            if (Util.IsInFrustum(viewCamera, myTransform.position, radius)) {
                if (myRenderer != null) {
                    myRenderer.enabled = true;
                }

                if (mySkelAnimation != null) {
                    mySkelAnimation.enabled = true;
                }

                if (myAnimation != null) {
                    myAnimation.enabled = true;
                }

                if (myRigidbody2D != null) {
                    // Out of view the body is made kinematic, so gravity and forces stop moving
                    // it; here it goes back under physics.
                    myRigidbody2D.isKinematic = false;
                }
            } else {
                if (myRenderer != null) {
                    myRenderer.enabled = false;
                }

                if (mySkelAnimation != null) {
                    mySkelAnimation.enabled = false;
                }

                if (myAnimation != null) {
                    myAnimation.enabled = false;
                }

                if (myRigidbody2D != null) {
                    myRigidbody2D.isKinematic = true;
                }
            }
        }
    }

    // Re-enabled after Start, the refresh loop that OnDisable stopped starts again.
    void OnEnable()
    {
        // myTransform is set only in Start, so the enable that comes before Start does not launch
        // a second loop.
        if (myTransform != null) {
            coroutine = StartCoroutine(ProcUpdate());
        }
    }

    void OnDisable()
    {
        if (coroutine != null) {
            StopCoroutine(coroutine);
        }
    }
}
