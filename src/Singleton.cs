using UnityEngine;

/// <summary>
/// One instance of T in the scene: Instance finds it, or makes an object for it. The instance is
/// found even while its Awake has not run yet, as when another object's Awake asks for it.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                Object[] found = FindObjectsOfType(typeof(T));
                instance = found.Length > 0 ? (T)found[0] : new GameObject(typeof(T).Name).AddComponent<T>();
                // The persistent kind is kept across scene loads.
                if (instance is SingletonPersistent<T>)
                    DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }
}
