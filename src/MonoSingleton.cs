using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    protected static T m_Instance = null;

    public static T instance
    {
        get
        {
            // Lazy lookup uses an existing scene object first. A newly created object registers and
            // gets Init called in its Awake.
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(T)) as T;

                if (m_Instance == null)
                {
                    m_Instance = new GameObject("Singleton of " + typeof(T)).AddComponent<T>();
                }
            }
            return m_Instance;
        }
    }

    void Awake()
    {
        // Registers and initializes only if none is set yet. Later instances stay alive and
        // unregistered.
        if (m_Instance == null)
        {
            m_Instance = this as T;
            m_Instance.Init();
        }
    }

    public virtual void Init()
    {
    }

    void OnApplicationQuit()
    {
    }
}
