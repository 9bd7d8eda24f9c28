/*
 * Singleton event bus with four separate listener tables, keyed either by GameEventType or by
 * string name, each holding either one-argument or two-argument handlers. Add combines handlers
 * into one multicast delegate per key. Remove subtracts a handler and drops the key once none
 * remain. Send invokes the key's delegate, or logs when nobody listens. Because the tables are
 * separate, a two-argument Send reaches only handlers added as Action<object, object>, even for
 * the same key. RemoveAll empties every table.
 */
using System;
using System.Collections.Generic;
public class EventMgr
{
    private static EventMgr _instance;
    public static EventMgr Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EventMgr();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Listener tables: one-argument by enum, two-argument by enum, then the same pair by string
    /// name.
    /// </summary>
    Dictionary<GameEventType, Action<object>> dic_httpEvent;
    Dictionary<GameEventType, Action<object, object>> dic_httpEventOther;

    Dictionary<string, Action<object>> dic_event;
    Dictionary<string, Action<object, object>> dic_eventOther;
    /// <summary>
    /// The private constructor leaves Instance as the only way to get an EventMgr.
    /// </summary>
    EventMgr()
    {
        dic_httpEvent = new Dictionary<GameEventType, Action<object>>();
        dic_httpEventOther = new Dictionary<GameEventType, Action<object, object>>();
        dic_event = new Dictionary<string, Action<object>>();
        dic_eventOther = new Dictionary<string, Action<object, object>>();
    }



    /// <summary>
    /// Calling Send with only an event type picks this overload and passes null as data.
    /// </summary>
    public void Send(GameEventType eventType, object data = null)
    {
        if (dic_httpEvent.ContainsKey(eventType))
        {
            // Every handler added for the key runs in the order it was added. If one throws, the
            // later handlers do not run.
            dic_httpEvent[eventType](data);
        }
        else
        {
            Log.L("无委托", eventType.ToString());
        }
    }

    //添加/移除监听
    public void Add(GameEventType eventType, Action<object> a)
    {
        if (!dic_httpEvent.ContainsKey(eventType))
        {
            dic_httpEvent.Add(eventType, a);
        }
        else
        {
            // Adding the same handler twice makes it run twice per Send.
            dic_httpEvent[eventType] += a;
        }
    }
    public void Remove(GameEventType eventType, Action<object> a)
    {
        if (dic_httpEvent.ContainsKey(eventType))
        {
            // This takes out one occurrence of a. If a was never added, the delegate stays
            // unchanged.
            dic_httpEvent[eventType] -= a;

            // Removing the last handler leaves null, so the key is deleted and ContainsKey keeps
            // meaning at least one listener.
            if (dic_httpEvent[eventType] == null)
            {
                dic_httpEvent.Remove(eventType);
            }
        }
    }


    /// <summary>
    /// This never reaches the one-argument handlers registered for the same event type.
    /// </summary>
    public void Send(GameEventType eventType, object data1, object data2)
    {
        if (dic_httpEventOther.ContainsKey(eventType))
        {
            dic_httpEventOther[eventType](data1, data2);
        }
        else
        {
            Log.L("无委托", eventType.ToString());
        }
    }
    //添加/移除监听
    public void Add(GameEventType eventType, Action<object, object> a)
    {
        if (!dic_httpEventOther.ContainsKey(eventType))
        {
            dic_httpEventOther.Add(eventType, a);
        }
        else
        {
            dic_httpEventOther[eventType] += a;
        }
    }
    public void Remove(GameEventType eventType, Action<object, object> a)
    {
        if (dic_httpEventOther.ContainsKey(eventType))
        {
            dic_httpEventOther[eventType] -= a;

            if (dic_httpEventOther[eventType] == null)
            {
                dic_httpEventOther.Remove(eventType);
            }
        }
    }


    //自定义方法通讯 start
    public void Send(string eventName, object data = null)
    {
        // String events are independent of GameEventType events, even when a name matches an enum
        // member's text.
        if (dic_event.ContainsKey(eventName))
        {
            dic_event[eventName](data);
        }
        else
        {
            Log.L("无委托", eventName);
        }
    }

    //添加/移除监听
    public void Add(string eventName, Action<object> a)
    {
        if (!dic_event.ContainsKey(eventName))
        {
            dic_event.Add(eventName, a);
        }
        else
        {
            dic_event[eventName] += a;
        }
    }
    public void Remove(string eventName, Action<object> a)
    {
        if (dic_event.ContainsKey(eventName))
        {
            dic_event[eventName] -= a;

            if (dic_event[eventName] == null)
            {
                dic_event.Remove(eventName);
            }
        }
    }


    /// <summary>
    /// With two arguments this overload is chosen over the optional-parameter one and uses only the
    /// two-argument string table.
    /// </summary>
    public void Send(string eventName, object data, object data2)
    {
        if (dic_eventOther.ContainsKey(eventName))
        {
            dic_eventOther[eventName](data, data2);
        }
        else
        {
            Log.L("无委托", eventName);
        }
    }
    //添加/移除监听
    public void Add(string eventName, Action<object, object> a)
    {
        if (!dic_eventOther.ContainsKey(eventName))
        {
            dic_eventOther.Add(eventName, a);
        }
        else
        {
            dic_eventOther[eventName] += a;
        }
    }
    public void Remove(string eventName, Action<object, object> a)
    {
        if (dic_eventOther.ContainsKey(eventName))
        {
            dic_eventOther[eventName] -= a;

            if (dic_eventOther[eventName] == null)
            {
                dic_eventOther.Remove(eventName);
            }
        }
    }

    /// <summary>
    /// This drops every listener of all four kinds, so anything still subscribed must call Add
    /// again.
    /// </summary>
    public void RemoveAll()
    {
        dic_httpEvent.Clear();
        dic_httpEventOther.Clear();
        dic_event.Clear();
        dic_eventOther.Clear();
    }
    //自定义方法通讯 end
}
