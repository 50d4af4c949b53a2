using System;
using System.Collections.Generic;

/// <summary>
/// Named events with one object parameter, between objects that don't know each other.
/// </summary>
public static class EventMgr
{
    private static Dictionary<string, List<Action<object>>> mHandlerDic = new Dictionary<string, List<Action<object>>>();

    public static void AddEventHandler(string eventName, Action<object> handler)
    {
        if (!mHandlerDic.ContainsKey(eventName))
        {
            mHandlerDic.Add(eventName, new List<Action<object>>());
        }
        mHandlerDic[eventName].Add(handler);
    }

    public static void RemoveEventHandler(string eventName, Action<object> handler)
    {
        if (mHandlerDic.ContainsKey(eventName))
        {
            mHandlerDic[eventName].Remove(handler);
        }
    }

    public static void FireEvent(string eventName, object param)
    {
        if (!mHandlerDic.ContainsKey(eventName))
        {
            return;
        }

        // A copy, since a handler may add or remove handlers while the event fires.
        foreach (Action<object> handler in mHandlerDic[eventName].ToArray())
        {
            handler(param);
        }
    }
}
