using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    protected static T m_Instance = null;

    public static T instance
    {
        get
        {
            // Lazy lookup uses an existing scene object first. Only a newly created object gets
            // Init called.
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(T)) as T;

                if (m_Instance == null)
                {
                    m_Instance = new GameObject("Singleton of " + typeof(T)).AddComponent<T>();
                    m_Instance.Init();
                }
            }
            return m_Instance;
        }
    }

    void Awake()
    {
        // Registers only if none is set yet. Later instances stay alive and unregistered.
        if (m_Instance == null)
        {
            m_Instance = this as T;
        }
    }

    public virtual void Init()
    {
    }

    void OnApplicationQuit()
    {
    }
}
