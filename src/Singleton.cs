/*
 * Base for one-per-scene managers: the first Awake claims instance, later copies destroy only
 * their component, and OnDestroy clears instance only for its owner.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    public static T instance { get; private set; }
    public static bool isInitialized => instance != null;

    protected virtual void Awake()
    {
        if (isInitialized)
        {
            Destroy(this);
            return;
        }
        instance = (T)this;
    }


    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
