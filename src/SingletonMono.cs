/*
 * Instance stays null until an Awake runs, then points at the T on that object; the latest Awake
 * wins, and overrides must call base.Awake.
 */
using UnityEngine;

public class SingletonMono <T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;
    public static T Instance
    {
        get
        {
            return _instance;
        }
    }

    virtual protected void Awake()
    {
        _instance = GetComponent<T>();
    }
    virtual protected void Start()
    {

    }
    virtual protected void Update()
    {

    }
}
