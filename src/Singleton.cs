/*
 * Base for components meant to exist once: the first T to wake becomes the static singleton, and a
 * later one logs an error and destroys its own game object.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    public static T singleton;

    protected virtual void Awake()
    {
        if(singleton != null)
        {
            Debug.LogError("[" + singleton.GetType().FullName + "] " + "Singleton Exists!");
            Destroy(gameObject);
            return;
        }
        singleton = GetComponent<T>();
    }

    protected virtual void OnDestroy()
    {
        if(singleton == this)
        {
            singleton = null;
        }
    }
}
