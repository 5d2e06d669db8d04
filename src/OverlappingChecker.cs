/*
 * Reports whether the trigger touched anything during the last physics step. OnTriggerStay
 * collects colliders, and the next FixedUpdate, which Unity runs before that step's trigger
 * callbacks, sets noOverlapping from the count and clears the list. An inactive collider object
 * reads as no overlap.
 */
using System.Collections.Generic;
using UnityEngine;

public class OverlappingChecker : MonoBehaviour
{
    public Collider attachedCollider;
    List<Collider> overlapping;
    public bool noOverlapping;

    void Awake()
    {
        overlapping = new List<Collider>();
    }

    void FixedUpdate()
    {
        if(!attachedCollider.gameObject.activeSelf)
        {
            noOverlapping = true;
            return;
        } 

        if(overlapping.Count == 0)
        {
            noOverlapping = true;
        }
        else
        {
            noOverlapping = false;
        }

        overlapping.Clear();
    }

    void OnTriggerStay(Collider other)
    {
        overlapping.Add(other);
    }
}
