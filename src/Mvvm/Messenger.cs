/*
 * Routes messages through one static registry. Messenger<T> turns typed handlers into type-keyed
 * MessageBus entries. Publish walks the message's runtime type, its base types and its interfaces,
 * so a handler subscribed to a base type or interface receives derived messages. Handler lists,
 * the message cache and the per-type lookup cache are shared static state, and Cleared empties the
 * first two. Subscribe replays matching cached messages at once, and Publish snapshots its targets
 * so handlers may subscribe or unsubscribe while it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Mvvm
{
    /// <summary>
    /// Publish and subscribe by message type. A message reaches the handlers of its runtime type,
    /// of its base types and of its interfaces.
    /// </summary>
    public static class Messenger<T>
    {
        public static void Subscribe(Action<T> handler)
        {
            // The original handler is kept as Callback so Unsubscribe can find it by delegate
            // equality, while the wrapper casts the boxed message back to T. Subscribing the same
            // handler twice adds two entries, and the message is then delivered twice.
            MessageBus.Subscribe(typeof(T), handler, o => handler((T)o));
        }

        public static void Unsubscribe(Action<T> handler)
        {
            MessageBus.Unsubscribe(typeof(T), handler);
        }

        public static void Publish(T message)
        {
            MessageBus.Publish(typeof(T), message);
        }
    }

    /// <summary>
    /// The handlers of every message type, and the cache of the messages whose type (or a base type
    /// or interface of it) carries [CachedMessage]: a cached message is replayed to each later
    /// subscriber it would have reached.
    /// </summary>
    internal static class MessageBus
    {
        private sealed class Handler
        {
            public Type Type;
            public Delegate Callback;
            public Action<object> Invoke;
        }

        private sealed class CacheEntry
        {
            public Type Type;
            public object Message;
        }

        private static readonly Dictionary<Type, List<Handler>> Handlers = new Dictionary<Type, List<Handler>>();
        private static readonly List<CacheEntry> Cache = new List<CacheEntry>();
        /// <summary>
        /// Maps a runtime type to the types its messages reach. It survives Cleared because it
        /// depends only on the types.
        /// </summary>
        private static readonly Dictionary<Type, Type[]> Reached = new Dictionary<Type, Type[]>();

        static MessageBus()
        {
            FrameworkState.Cleared += () =>
            {
                Handlers.Clear();
                Cache.Clear();
            };
        }

        internal static void Subscribe(Type type, Delegate callback, Action<object> invoke)
        {
            FrameworkState.Check();
            if (callback == null)
            {
                return;
            }

            Handler handler = new Handler { Type = type, Callback = callback, Invoke = invoke };
            List<Handler> list;
            if (!Handlers.TryGetValue(type, out list))
            {
                Handlers[type] = list = new List<Handler>();
            }
            list.Add(handler);

            // Cached messages whose object has been destroyed are dropped before replay, so a new
            // subscriber never receives them.
            Cache.RemoveAll(o => FrameworkState.IsDestroyed(o.Message));
            // A message cached under several of its types would match once per entry, and Distinct
            // delivers it only once. ToList takes a snapshot, so a handler that publishes during
            // replay cannot change the sequence being enumerated.
            foreach (object message in Cache.Select(o => o.Message).Where(type.IsInstanceOfType).Distinct().ToList())
            {
                Deliver(handler, message);
            }
        }

        internal static void Unsubscribe(Type type, Delegate callback)
        {
            List<Handler> list;
            if (Handlers.TryGetValue(type, out list))
            {
                list.RemoveAll(o => o.Callback.Equals(callback));
            }
        }

        internal static void Publish(Type declared, object message)
        {
            FrameworkState.Check();
            // A null message has no runtime type, so it reaches only handlers of the declared type
            // and is never cached. For any other message the declared type is ignored: publishing
            // a B through Messenger<A> still reaches the handlers of B.
            Type[] types = message == null ? new[] { declared } : TypesReached(message.GetType());

            if (message != null)
            {
                foreach (Type type in types)
                {
                    // With inherit false, only a type that carries the attribute itself counts.
                    // Because the list includes base types and interfaces, a derived message is
                    // still cached under its attributed base type.
                    CachedMessageAttribute cached = (CachedMessageAttribute)Attribute.GetCustomAttribute(type, typeof(CachedMessageAttribute), false);
                    if (cached == null)
                    {
                        continue;
                    }
                    if (cached.OnePerType)
                    {
                        // OnePerType keeps only the newest message of this type. Otherwise, a
                        // message equal to one already cached is not added again.
                        Cache.RemoveAll(o => o.Type == type);
                    }
                    else if (Cache.Any(o => o.Type == type && Equals(o.Message, message)))
                    {
                        continue;
                    }
                    Cache.Add(new CacheEntry { Type = type, Message = message });
                }
            }

            List<Handler> targets = new List<Handler>();
            foreach (Type type in types)
            {
                List<Handler> list;
                if (Handlers.TryGetValue(type, out list))
                {
                    // Handlers whose target has been destroyed are pruned from the registry here,
                    // and they are also skipped in Deliver.
                    list.RemoveAll(o => FrameworkState.IsDestroyed(o.Callback.Target));
                    targets.AddRange(list);
                }
            }

            foreach (Handler handler in targets)
            {
                // A handler unsubscribed by an earlier one in this round is skipped.
                List<Handler> list;
                if (Handlers.TryGetValue(handler.Type, out list) && list.Contains(handler))
                {
                    Deliver(handler, message);
                }
            }
        }

        internal static void RemoveCache(object message)
        {
            Cache.RemoveAll(o => Equals(o.Message, message));
        }

        private static void Deliver(Handler handler, object message)
        {
            if (FrameworkState.IsDestroyed(handler.Callback.Target))
            {
                return;
            }

            // Each handler's exception is logged and swallowed so the remaining handlers still
            // run. A TargetInvocationException is unwrapped to the exception it carries.
            try
            {
                handler.Invoke(message);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        /// <summary>
        /// The runtime type, its base types and its interfaces.
        /// </summary>
        private static Type[] TypesReached(Type runtime)
        {
            Type[] types;
            if (!Reached.TryGetValue(runtime, out types))
            {
                List<Type> list = new List<Type>();
                // For a class B : A that implements I, the list is B, A, object, I. GetInterfaces
                // includes inherited interfaces, and a handler subscribed to object receives every
                // non-null message.
                for (Type t = runtime; t != null; t = t.BaseType)
                {
                    list.Add(t);
                }
                list.AddRange(runtime.GetInterfaces());
                Reached[runtime] = types = list.ToArray();
            }
            return types;
        }
    }
}
