/*
 * Moves a tutorial focus ring to a given point and turns its touch effect on or off; OnShow
 * receives a TutorialFocus carrying the point, its coordinate space and the effect flag.
 */
using UnityEngine;

public class TutorialFocus
{
    public bool localPos;
    public Vector3 pos;
    public bool showClickEffect;
}

public class UITutorialFocus : MonoBehaviour {
    private GameObject goFocus;
    private GameObject goEffect;

    private void Awake()
    {
        goFocus = Util.FindGameObject(gameObject, "btring");
        goEffect = Util.FindGameObject(goFocus, "fx_touch");
    }

    void Start () {
        
    }

    private void OnShow(object custom)
    {
        TutorialFocus info = custom as TutorialFocus;
        RefreshUI(info.localPos, info.pos, info.showClickEffect);
    }
    private void OnHide()
    {

    }

    public void RefreshUI(bool localPos, Vector3 pos, bool showClickEffect)
    {
        // When localPos is true, pos is read relative to the ring's parent; otherwise it is a
        // world-space position.
        if (localPos)
        {
            goFocus.transform.localPosition = pos;
        }
        else
        {
            goFocus.transform.position = pos;
        }

        goEffect.SetActive(showClickEffect);
    }
}
