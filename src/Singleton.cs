/*
 * Lazy per-type singleton: the first read of Instance builds T through Activator, which allows a
 * non-public constructor, and every construction runs the virtual Init.
 */
using System;
public class Singleton<T>
{

    protected static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (T)Activator.CreateInstance(typeof(T), true);
            }
            return _instance;
        }
    }
    public Singleton()
    {
        this.Init();
    }
    virtual protected void Init()
    {
    }
    virtual public void Update() { }
}
