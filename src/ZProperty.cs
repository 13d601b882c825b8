using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Observable value. Handlers fire only on a real change according to object.Equals, in the order
/// they were added, each receiving the old and new value.
/// </summary>
public class ZProperty<T>
{
    public delegate void ValueChangedHandler(T oldValue, T newValue);

    List<ValueChangedHandler> OnValueChanged;
    public ZProperty()
    {
        OnValueChanged = new List<ValueChangedHandler>();
    }

    private T _value;
    public T Value
    {
        get
        {
            return _value;
        }
        set
        {
            // Assigning an equal value, including null to null, notifies no one.
            if (!(object.Equals(_value, value)))
            {
                T oldValue = _value;
                _value = value;
               ValueChanged(oldValue, _value);
            }
        }
    }

    private void ValueChanged(T oldValue, T newValue)
    {
        if (OnValueChanged != null)
        {
            // A copy is walked, so a handler that removes itself while notified does not make
            // the loop skip the next one for this change.
            ValueChangedHandler[] handlers = OnValueChanged.ToArray();
            for (int i = 0; i < handlers.Length; i++)
            {
                handlers[i].Invoke(oldValue, newValue);
            }
        }
    }

    /// <summary>
    /// With callNow true, the new handler is called at once with the current value as both old and
    /// new. Adding a duplicate handler is ignored and does not trigger that call.
    /// </summary>
    public void AddChange(ValueChangedHandler handler, bool callNow=true)
    {
        if (!OnValueChanged.Contains(handler))
        {
            OnValueChanged.Add(handler);
            if(callNow)
            handler(_value, _value);
        }
    }

    public void RemoveChange(ValueChangedHandler handler)
    {
        if (OnValueChanged.Contains(handler))
        {
            OnValueChanged.Remove(handler);
        }
    }

    public void Clear()
    {
        OnValueChanged.Clear();
    }

    public override string ToString()
    {
        if(Value == null)
        {
            return "null";
        }
        return Value.ToString();
    }
}
