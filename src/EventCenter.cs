/*
 * Holds one combined delegate per EGameEvent in a static dictionary. AddListener and
 * RemoveListener fold callbacks in and out with Delegate.Combine and Delegate.Remove. Each
 * Broadcast overload casts the stored delegate to the Action shape of its own arguments before
 * invoking it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 事件中心: listeners are kept per event and called in the order they were added; an event that
/// nobody listens to does nothing.
/// </summary>
public static class EventCenter
{
    private static readonly Dictionary<EGameEvent, Delegate> _listeners = new Dictionary<EGameEvent, Delegate>();

    public static void AddListener(EGameEvent gameEvent, Action callback)
    {
        Add(gameEvent, callback);
    }

    public static void AddListener<T>(EGameEvent gameEvent, Action<T> callback)
    {
        Add(gameEvent, callback);
    }

    public static void RemoveListener(EGameEvent gameEvent, Action callback)
    {
        Remove(gameEvent, callback);
    }

    public static void RemoveListener<T>(EGameEvent gameEvent, Action<T> callback)
    {
        Remove(gameEvent, callback);
    }

    public static void Broadcast(EGameEvent gameEvent)
    {
        (Get(gameEvent) as Action)?.Invoke();
    }

    /// <summary>
    /// When the event's listeners take other argument types, the cast yields null and nothing runs.
    /// </summary>
    public static void Broadcast<T>(EGameEvent gameEvent, T arg)
    {
        (Get(gameEvent) as Action<T>)?.Invoke(arg);
    }

    public static void Broadcast<T, X>(EGameEvent gameEvent, T arg1, X arg2)
    {
        (Get(gameEvent) as Action<T, X>)?.Invoke(arg1, arg2);
    }

    private static void Add(EGameEvent gameEvent, Delegate callback)
    {
        // Combine throws ArgumentException if the stored delegate is a different Action type, so
        // one event cannot mix signatures.
        _listeners[gameEvent] = Delegate.Combine(Get(gameEvent), callback);
    }

    private static void Remove(EGameEvent gameEvent, Delegate callback)
    {
        _listeners[gameEvent] = Delegate.Remove(Get(gameEvent), callback);
    }

    private static Delegate Get(EGameEvent gameEvent)
    {
        Delegate listeners;
        _listeners.TryGetValue(gameEvent, out listeners);
        return listeners;
    }
}
