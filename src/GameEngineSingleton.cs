using UnityEngine;

/// <summary>
/// One object per type, kept across scene loads. Instance finds it, or creates it from the
/// registered [Prefab] resource, or as a new GameObject. The object is registered before it wakes,
/// so an Awake that reaches back for Instance gets the same one.
/// </summary>
public class GameEngineSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                T[] found = FindObjectsOfType<T>();
                instance = found.Length > 0 ? found[0] : Create();
            }
            return instance;
        }
    }

    public static void Initialize()
    {
        T unused = Instance;
    }

    private static T Create()
    {
        PrefabAttribute attribute = (PrefabAttribute)System.Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute));
        string path = attribute == null ? string.Empty : (attribute.Name ?? typeof(T).Name);
        GameObject prefab = path.Length > 0 ? Resources.Load(path) as GameObject : null;

        GameObject gameObject;
        if (prefab != null && prefab.GetComponent<T>() != null)
        {
            // The copy is made inactive so that it wakes only once it is the instance.
            bool active = prefab.activeSelf;
            prefab.SetActive(false);
            gameObject = Instantiate(prefab) as GameObject;
            prefab.SetActive(active);
            gameObject.name = typeof(T).Name;
            instance = gameObject.GetComponent<T>();
        }
        else
        {
            gameObject = new GameObject(typeof(T).Name);
            gameObject.SetActive(false);
            instance = gameObject.AddComponent<T>();
        }

        DontDestroyOnLoad(gameObject);
        gameObject.SetActive(true);
        return instance;
    }
}
