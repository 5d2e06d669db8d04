/*
 * Destroys every child game object of a transform, keeping the transform itself.
 */
using UnityEngine;

public static class TransformExtensions
{
    public static void Clear(this Transform root)
    {
        foreach(Transform child in root)
        {
            GameObject.Destroy(child.gameObject);
        }
    }
}
