/*
 * Activates or deactivates a fixed set of child objects as the parent's position enters or leaves
 * a camera's view. Start records only the children that are active at that moment; children added
 * later, or inactive at Start, are never touched. A polling coroutine compares each view result
 * with lastActive and calls SetActive only when the result changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
internal class MnAutoVisibleChild : MonoBehaviour
{
    List<GameObject> myChilds = new List<GameObject>();
    Transform myTransform;
    public Coroutine coroutine = null;
    public float radius = 0.5f;
    /// <summary>
    /// Starts as true to match the children collected as active, so the first in-view check does
    /// nothing.
    /// </summary>
    public bool lastActive = true;
    public Camera viewCamera = null;

    public float refreshInterval = 0.1f;

    void Awake()
    {
        if (viewCamera == null) {
            viewCamera = Camera.main;
        }

        refreshInterval = UnityEngine.Random.Range(0.1f, 0.2f);
    }

    // Use this for initialization
    void Start()
    {
        myTransform = transform;

        Transform child = null;

        for (int i = 0; i < myTransform.childCount; ++i) {
            child = myTransform.GetChild(i);

            if (child == null) {
                continue;
            }

            // Children that are already inactive are left out, so coming into view never switches
            // on objects that were meant to stay hidden.
            if (false == child.gameObject.activeSelf) {
                continue;
            }

            myChilds.Add(child.gameObject);
        }

        coroutine = StartCoroutine(ProcUpdate());
    }

    IEnumerator ProcUpdate()
    {
        while (true) {
            yield return new WaitForSeconds(refreshInterval);

            if (Util.IsInFrustum(viewCamera, myTransform.position, radius)) {
                // An unchanged result skips the loop, so objects that stay in view cost no
                // SetActive calls.
                if (lastActive == true) {
                    continue;
                }

                for (int i = 0; i < myChilds.Count; ++i) {
                    myChilds[i].SetActive(true);
                }

                lastActive = true;
            } else {
                if (lastActive == false) {
                    continue;
                }
 
                for (int i = 0; i < myChilds.Count; ++i) {
                    myChilds[i].SetActive(false);
                }

                lastActive = false;
            }
        }
    }

    // Re-enabled after Start, the refresh loop that OnDisable stopped starts again.
    void OnEnable()
    {
        // myTransform is set only in Start, so this skips the first enable and Start runs the loop
        // instead.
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
