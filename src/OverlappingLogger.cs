/*
 * Applies the same per-step overlap test to triggers on this object and logs each touching
 * collider's name. isNoOverlapping stays true until a FixedUpdate finds recorded contacts.
 */
using System.Collections.Generic;
using UnityEngine;

public class OverlappingLogger : MonoBehaviour
{
    List<Collider> colliders;
    public bool isNoOverlapping = true;
    
    void Start()
    {
        colliders = new List<Collider>();
    }

    void FixedUpdate()
    {
        if(colliders.Count == 0)
        {
            isNoOverlapping = true;
        }
        else
        {
            isNoOverlapping = false;
        }

        colliders.Clear();
    }

    void OnTriggerStay(Collider other)
    {
        if(other != null)
        {
            Debug.Log(other.name);
            colliders.Add(other);
        }
        else 
        {
            Debug.Log("Cool!");
        }
    }
}
