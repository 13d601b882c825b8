/// <summary>
/// Lazily created singleton that forwards listener and dispatch calls to one EvtHandler, giving the
/// whole program a single event table.
/// </summary>
public class EvtManager : Singleton<EvtManager>
{
    private EvtHandler evtHandler;

    public EvtManager()
    {
        evtHandler = new EvtHandler();
    }
    public void AddListener(EvtName eventName, System.Action<object[]> action)
    {
        evtHandler.AddListener(eventName, action);
    }

    public void RemoveListener(EvtName eventName, System.Action<object[]> action)
    {
        evtHandler.RemoveListener(eventName, action);
    }

    /// <summary>
    /// Clears the listeners of every event, not just one.
    /// </summary>
    public void RemoveListener()
    {
        evtHandler.RemoveAllListener();
    }
    //事件派发
    public void DispatchEvent(EvtName eventName, params object[] datas)
    {
        evtHandler.Do(eventName, datas);
    }
}
