/*
 * Generic MonoBehaviour singleton. Instance returns the registered component, or creates a new
 * GameObject named after the type to hold one. Awake registers the first instance and keeps it
 * across scene loads, destroying the GameObject of any later duplicate. OnDestroy and
 * OnApplicationQuit clear the reference only when the departing object is the registered one.
 */
using UnityEngine;

public class Singleton<Type> : MonoBehaviour where Type : Singleton<Type>
{
    private static Type instance;

    public static Type Instance()
    {
        if (instance == null)
        {
            // AddComponent runs Awake at once, which registers this same object and marks it
            // DontDestroyOnLoad.
            instance = new GameObject(typeof(Type).FullName).AddComponent<Type>();
        }
        return instance;
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = (Type)this;
            DontDestroyOnLoad(instance.gameObject);
        }
        else
        {
            if (!instance.Equals(this))
            {
                Destroy(base.gameObject);
            }
            else
            {
                DontDestroyOnLoad(instance.gameObject);
            }
        }
    }

    void OnApplicationQuit()
    {
        if (instance != null && instance.Equals(this))
        {
            instance = null;
        }
    }

    protected void OnDestroy()
    {
        if (instance != null && instance.Equals(this))
        {
            instance = null;
        }
    }
}
