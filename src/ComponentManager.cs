/*
 * Singleton that holds the component prefabs, looked up by ID as a list index, and the shared
 * transparent and click materials that Component swaps in.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComponentManager : Singleton<ComponentManager>
{
    [SerializeField]
    private List<GameObject> components;

    public int newComponentValidMin = 1;
    public int newComponentValidMax = 2;

    public Material transparentMaterial;
    public Material clickMaterial;

    public GameObject GetPrefab(int componentID)
    {
        return components[componentID];
    }
}
