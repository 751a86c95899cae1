/*
 * Keeps one combined Callback per event name in a static table. Adding folds a handler into that
 * entry, and removing takes it out again, deleting the entry once no handler is left.
 */
using System;
using System.Collections.Generic;

namespace UnifyMessenger
{
    /// <summary>
    /// Listeners by event name.
    /// </summary>
    public static class Messenger
    {
        private static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

        public static void AddListener(string eventType, Callback handler)
        {
            Delegate current;
            eventTable.TryGetValue(eventType, out current);
            // A missing key leaves current null, and null plus a handler is just that handler, so
            // the first listener needs no separate case.
            eventTable[eventType] = (Callback)current + handler;
        }

        public static void RemoveListener(string eventType, Callback handler)
        {
            Delegate current;
            if (!eventTable.TryGetValue(eventType, out current))
                return;
            // Removing a handler that was never added leaves the delegate unchanged.
            current = (Callback)current - handler;
            if (current == null)
                eventTable.Remove(eventType);
            else
                eventTable[eventType] = current;
        }
    }
}
