/*
 * Collects the Button components on this object's direct children at Awake, skipping children
 * without one and ignoring deeper descendants, and logs how many it found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonGroup : MonoBehaviour
{
    List<Button> buttons;

    void Awake()
    {
        buttons = new List<Button>();
        foreach(Transform child in transform)
        {
            Button btn = child.GetComponent<Button>();
            if(btn != null) buttons.Add(btn);
        }
        Debug.Log(buttons.Count);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
