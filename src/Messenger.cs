/*
 * String-keyed event hub in three variants for handlers taking zero, one or two arguments. Every
 * closed generic type has its own static table, so Messenger, Messenger<int> and Messenger<string>
 * never share events even under the same name. Adding combines the handler into one multicast
 * delegate per key, removing subtracts it and drops the key once nothing remains, and Invoke calls
 * the combined handlers in the order they were added.
 */
using System;
using System.Collections.Generic;

public static class Messenger 
{
    /// <summary>
    /// Each key maps to the combined delegate of its listeners; Invoke still checks for null
    /// because adding a null handler leaves a null value.
    /// </summary>
    private static Dictionary<string, Delegate> _eventTable = new Dictionary<string, Delegate>();

	public static void AddListener(string eventType, Callback handler)
	{
	    lock (_eventTable) 
	    {
            // Obtain a lock on the dictionary to prevent race-conditions
            // ... Add event type key with null value if it does not exist.
            if (!_eventTable.ContainsKey (eventType)) 
	        {
	            _eventTable.Add(eventType, null );
	        }

            // Add callback to delegate.
            _eventTable[eventType] = (Callback)_eventTable[eventType] + handler;
	    }
	}
    
    /// <summary>
    /// Exposes the same dictionary the methods lock on, not a copy.
    /// </summary>
    public static Dictionary<string, Delegate> EventTable 
    {
        get { return _eventTable; }
    }
	
    public static void RemoveListener(string eventType, Callback handler)
    {
        lock (_eventTable) 
        {
            // Obtain a lock on the dictionary to prevent race-conditions
            if (_eventTable.ContainsKey (eventType)) 
            {
                // Subtraction removes only the last matching occurrence, so a handler added twice
                // needs two removals; removing an unregistered handler changes nothing.
                _eventTable[eventType] = (Callback)_eventTable[eventType] - handler;
      
                // ... if there are no more callbacks, remove key from dictionary.
                if (_eventTable[eventType] == null)
                {
                    _eventTable.Remove (eventType);
                }
            }
        }
    }
	
	public static void Invoke(string eventType)
	{
		Delegate thisEvent;
        // An unknown event name is ignored, while a null name makes TryGetValue throw. If one
        // handler throws, the handlers after it do not run.
        // The table is read under the writers' lock; the handlers run outside it.
        bool found;
        lock (_eventTable) { found = _eventTable.TryGetValue(eventType, out thisEvent); }
        if (found)
        {
            Callback callback = (Callback)thisEvent;
            if (callback != null)
            {
                callback();
            }
        }
    }
	
	
}

/// <summary>
/// Same scheme as Messenger with one argument passed to every handler; its table exists separately
/// for each T.
/// </summary>
public static class Messenger<T>
{
    private static Dictionary<string, Delegate> _eventTable = new Dictionary<string, Delegate>();
	
	public static void AddListener(string eventType, Callback<T> handler)
    {
        lock (_eventTable) 
        {
            // Obtain a lock on the dictionary to prevent race-conditions
            // ... Add event type key with null value if it does not exist.
            if (!_eventTable.ContainsKey (eventType)) 
            {
                _eventTable.Add(eventType, null );
            }

            // Combine existing delegate with callback.
            _eventTable[eventType] = (Callback<T>)_eventTable[eventType] + handler;
        }
    }
	    
    public static void RemoveListener(string eventType, Callback<T> handler)
    {
        lock (_eventTable) 
        {
            // Obtain a lock on the dictionary to prevent race-conditions
            if (_eventTable.ContainsKey (eventType)) 
            {
                _eventTable[eventType] = (Callback<T>)_eventTable[eventType] - handler;
      
                // ... if there are no more callbacks, remove key from dictionary.
                if (_eventTable[eventType] == null)
                {
                    _eventTable.Remove (eventType);
                }
            }
        }
    }
	
	public static void Invoke(string eventType, T arg1)
	{
        Delegate thisEvent;
        // The table is read under the writers' lock; the handlers run outside it.
        bool found;
        lock (_eventTable) { found = _eventTable.TryGetValue(eventType, out thisEvent); }
        if (found)
        {
            Callback<T> callback = (Callback<T>)thisEvent;
            if (callback != null)
            {
                callback(arg1);
            }
        }
    }
	
	
}

/// <summary>
/// Two-argument variant; a name registered here is unrelated to the same name in the other
/// variants, so Invoke with the wrong argument count reaches no listeners.
/// </summary>
public static class Messenger<T, U>
{
    private static Dictionary<string, Delegate> _eventTable = new Dictionary<string, Delegate>();
	
	public static void AddListener(string eventType, Callback<T, U> handler)
    {
        lock (_eventTable) 
        {
            // Obtain a lock on the dictionary to prevent race-conditions
            // ... Add event type key with null value if it does not exist.
            if (!_eventTable.ContainsKey (eventType)) 
            {
                _eventTable.Add(eventType, null );
            }

            // Combine existing delegate with callback.
            _eventTable[eventType] = (Callback<T, U>)_eventTable[eventType] + handler;
        }
    }
	    
    public static void RemoveListener(string eventType, Callback<T,U> handler)
    {
        lock (_eventTable) 
        {
            // Obtain a lock on the dictionary to prevent race-conditions
            if (_eventTable.ContainsKey (eventType)) 
            {
                _eventTable[eventType] = (Callback<T, U>)_eventTable[eventType] - handler;
      
                // ... if there are no more callbacks, remove key from dictionary.
                if (_eventTable[eventType] == null)
                {
                    _eventTable.Remove (eventType);
                }
            }
        }
    }
	
	public static void Invoke(string eventType, T arg1, U arg2)
	{
        Delegate thisEvent;
        // The table is read under the writers' lock; the handlers run outside it.
        bool found;
        lock (_eventTable) { found = _eventTable.TryGetValue(eventType, out thisEvent); }
        if (found)
        {
            Callback<T,U> callback = (Callback<T,U>)thisEvent;
            if (callback != null)
            {
                callback(arg1, arg2);
            }
        }
    }
	
	
}
