using UnityEngine;

/// <summary>
/// Lazy singleton base: uses a scene instance if found, otherwise makes a persistent object.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(T)) as T;
                if (!instance)
                {
                    GameObject _object = new GameObject();
                    _object.name = "[" + typeof(T).Name + "]";

                    DontDestroyOnLoad(_object);

                    instance = _object.AddComponent(typeof(T)) as T;
                }
            }
            return instance;
        }
    }
}
