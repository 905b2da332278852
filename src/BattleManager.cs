/*
 * Caches hide-type map triggers and finds the nearest one to a point. Initialize fills the cache
 * and Reset empties it, so a second Initialize without Reset adds duplicates.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleManager : TMnSingleton<BattleManager> 
{
    List<Transform> triggersHiding = new List<Transform>();

    public void Initialize ()
    {
        GameObject[] triggers = GameObject.FindGameObjectsWithTag("HideTrigger");
        for ( int i=0; i<triggers.Length; ++i )
        {
            MapTrigger trigger = triggers[i].GetComponent<MapTrigger>();
            if ( trigger == null )
                continue;
            if ( trigger.triggerType != TriggerType.Hide )
                continue;
            triggersHiding.Add(triggers[i].transform);
        }
    }

    public void Reset ()
    {
        triggersHiding.Clear();
    }

    public GameObject FindNearHiding ( Vector3 orig, float range )
    {
        Transform trans = null;
        float distSqr = 0;
        float rangeSqr = range*range;
        GameObject finds = null;
       
        for ( int i=0; i<triggersHiding.Count; ++i )
        {
            trans = triggersHiding[i];
            distSqr = (trans.position-orig).sqrMagnitude - trans.localScale.x*trans.localScale.x; // ignore diameter
            if ( distSqr > rangeSqr )
                continue;

            // Each accepted score becomes the new bound, so the closest trigger wins and ties go
            // to the later one. For example, range 5 gives 25, and a trigger 4 away with x scale 1
            // scores 16-1=15. Returns null if none qualify.
            rangeSqr = distSqr;
            finds = trans.gameObject;
        }
        return finds;
    }
}
