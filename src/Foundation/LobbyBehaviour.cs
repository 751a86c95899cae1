using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Mvvm;
using Mvvm.Components;
using UnityEngine;

namespace Foundation
{
    /// <summary>
    /// The base of the lobby's views and services. Awake exports the object to the Injector, fills
    /// its [Import] members (and, should an export come later, the ones still empty then) and its
    /// [Localized] strings, and subscribes its [Subscribe] methods, plus OnLobbyState and
    /// OnLocalization where overridden. Then OnReadyAsync runs as a coroutine, from the frame after
    /// Awake so that the objects woken with this one have joined. The lobby is ready when no
    /// LobbyBehaviour has its OnReadyAsync running: each one that has not had OnReady gets it then.
    /// OnDestroy undoes the export and the subscriptions.
    /// </summary>
    public abstract class LobbyBehaviour : MonoBehaviour, IBindable
    {
        private static readonly List<LobbyBehaviour> Registered = new List<LobbyBehaviour>();
        private static readonly List<LobbyBehaviour> Pending = new List<LobbyBehaviour>();
        private static readonly Dictionary<Type, Members> MembersByType = new Dictionary<Type, Members>();

        private readonly List<KeyValuePair<Type, Delegate>> _subscriptions = new List<KeyValuePair<Type, Delegate>>();
        private bool _hadReady;

        public event Action<BindingMessage> OnBindingMessage;

        static LobbyBehaviour()
        {
            Injector.Exported += FillImports;
            FrameworkState.Cleared += () =>
            {
                Registered.Clear();
                Pending.Clear();
            };
        }

        protected virtual void Awake()
        {
            Injector.AddExport(this);
            Import();
            Localize();
            Subscribe();

            Registered.Add(this);
            Pending.Add(this);
            StartCoroutine(ReadyAsync());
        }

        protected virtual void OnDestroy()
        {
            foreach (KeyValuePair<Type, Delegate> subscription in _subscriptions)
            {
                MessageBus.Unsubscribe(subscription.Key, subscription.Value);
            }
            _subscriptions.Clear();

            Injector.RemoveExport(this);
            Registered.RemoveAll(o => ReferenceEquals(o, this));
            Pending.RemoveAll(o => ReferenceEquals(o, this));
        }

        /// <summary>
        /// Called once, when the lobby is ready.
        /// </summary>
        protected virtual void OnReady() { }

        /// <summary>
        /// Loading the lobby waits for; the lobby is not ready until it ends.
        /// </summary>
        protected virtual IEnumerator OnReadyAsync()
        {
            yield break;
        }

        public virtual void OnLobbyState(LobbyState args) { }

        /// <summary>
        /// The language changed: the [Localized] members are filled again.
        /// </summary>
        public virtual void OnLocalization(LocalizationService s)
        {
            Localize();
        }

        /// <summary>
        /// Tells the bindings of this object that a member changed.
        /// </summary>
        protected void NotifyProperty(string memberName, object value)
        {
            if (OnBindingMessage != null)
            {
                OnBindingMessage(new BindingMessage(memberName, value));
            }
        }

        #region Registrations

        private void Import()
        {
            foreach (MemberInfo member in MembersOf(GetType()).Imports)
            {
                object export = Injector.GetFirst(Serializer.TypeOf(member));
                if (export != null)
                {
                    Serializer.SetValue(member, this, export);
                }
            }
        }

        /// <summary>
        /// Gives a new export to the [Import] members still empty that can take it.
        /// </summary>
        private static void FillImports(object export)
        {
            foreach (LobbyBehaviour behaviour in Registered.ToList())
            {
                if (behaviour == null)
                {
                    continue;
                }
                foreach (MemberInfo member in MembersOf(behaviour.GetType()).Imports)
                {
                    object current = Serializer.GetValue(member, behaviour);
                    if (Serializer.TypeOf(member).IsInstanceOfType(export) && (current == null || FrameworkState.IsDestroyed(current)))
                    {
                        Serializer.SetValue(member, behaviour, Injector.GetFirst(Serializer.TypeOf(member)));
                    }
                }
            }
        }

        private void Localize()
        {
            foreach (KeyValuePair<MemberInfo, string> localized in MembersOf(GetType()).Localized)
            {
                Serializer.SetValue(localized.Key, this, LocalizationService.Instance.Get(localized.Value));
            }
        }

        private void Subscribe()
        {
            Members members = MembersOf(GetType());

            foreach (MethodInfo method in members.Subscriptions)
            {
                Type type = method.GetParameters()[0].ParameterType;
                Type delegateType = Expression.GetDelegateType(type, method.ReturnType);
                Subscribe(type, Delegate.CreateDelegate(delegateType, this, method));
            }

            if (members.LobbyState)
            {
                Subscribe(typeof(LobbyState), (Action<LobbyState>)OnLobbyState);
            }

            if (members.Localization)
            {
                Subscribe(typeof(LocalizationService), (Action<LocalizationService>)HandleLocalization);
            }
        }

        private void Subscribe(Type type, Delegate callback)
        {
            _subscriptions.Add(new KeyValuePair<Type, Delegate>(type, callback));
            MessageBus.Subscribe(type, callback, o => callback.DynamicInvoke(o));
        }

        private void HandleLocalization(LocalizationService s)
        {
            Localize();
            if (MembersOf(GetType()).OverridesLocalization)
            {
                OnLocalization(s);
            }
        }

        #endregion

        #region Lobby ready

        private IEnumerator ReadyAsync()
        {
            yield return null;

            // Stepped here, so that an exception ends this object's loading rather than leaving
            // the lobby waiting for it.
            IEnumerator loading = OnReadyAsync();
            while (loading != null)
            {
                bool more;
                try
                {
                    more = loading.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (!more)
                {
                    break;
                }
                yield return loading.Current;
            }

            Pending.RemoveAll(o => ReferenceEquals(o, this));
            CallReady();
        }

        private static void CallReady()
        {
            // An object deactivated while loading has had its coroutine stopped: it no longer
            // holds the lobby up.
            Pending.RemoveAll(o => o == null || !o.gameObject.activeInHierarchy);
            if (Pending.Count > 0)
            {
                return;
            }

            foreach (LobbyBehaviour behaviour in Registered.ToList())
            {
                if (behaviour == null || behaviour._hadReady)
                {
                    continue;
                }
                behaviour._hadReady = true;
                try
                {
                    behaviour.OnReady();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        #endregion

        #region Reflection

        /// <summary>
        /// What a LobbyBehaviour type registers, looked up once a type.
        /// </summary>
        private class Members
        {
            public MemberInfo[] Imports;
            public KeyValuePair<MemberInfo, string>[] Localized;
            public MethodInfo[] Subscriptions;
            public bool LobbyState;
            public bool OverridesLocalization;
            public bool Localization;
        }

        private static Members MembersOf(Type type)
        {
            Members members;
            if (MembersByType.TryGetValue(type, out members))
            {
                return members;
            }

            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            List<MemberInfo> imports = new List<MemberInfo>();
            List<KeyValuePair<MemberInfo, string>> localized = new List<KeyValuePair<MemberInfo, string>>();
            List<MethodInfo> subscriptions = new List<MethodInfo>();
            List<MethodInfo> seen = new List<MethodInfo>();

            for (Type t = type; t != null && t != typeof(LobbyBehaviour); t = t.BaseType)
            {
                foreach (MemberInfo member in t.GetFields(flags).Cast<MemberInfo>()
                    .Concat(t.GetProperties(flags).Where(o => o.GetSetMethod(true) != null && o.GetIndexParameters().Length == 0)))
                {
                    // An overridden property shows on each class that declares it: the first counts.
                    if (imports.Concat(localized.Select(o => o.Key)).Any(o => o.Name == member.Name))
                    {
                        continue;
                    }

                    if (Attribute.IsDefined(member, typeof(ImportAttribute)))
                    {
                        imports.Add(member);
                    }

                    LocalizedAttribute attribute = (LocalizedAttribute)Attribute.GetCustomAttribute(member, typeof(LocalizedAttribute));
                    if (attribute != null && Serializer.TypeOf(member) == typeof(string))
                    {
                        localized.Add(new KeyValuePair<MemberInfo, string>(member, attribute.Key));
                    }
                }

                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    // The most derived override comes first; the ones it overrides are skipped.
                    MethodInfo definition = method.GetBaseDefinition();
                    if (seen.Contains(definition))
                    {
                        continue;
                    }
                    seen.Add(definition);

                    if (definition.DeclaringType != typeof(LobbyBehaviour) &&
                        method.GetParameters().Length == 1 &&
                        Attribute.IsDefined(method, typeof(SubscribeAttribute), true))
                    {
                        subscriptions.Add(method);
                    }
                }
            }

            members = new Members
            {
                Imports = imports.ToArray(),
                Localized = localized.ToArray(),
                Subscriptions = subscriptions.ToArray(),
                LobbyState = Overrides(type, "OnLobbyState"),
                OverridesLocalization = Overrides(type, "OnLocalization")
            };
            members.Localization = members.OverridesLocalization || members.Localized.Length > 0;
            MembersByType[type] = members;
            return members;
        }

        private static bool Overrides(Type type, string name)
        {
            return type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public).DeclaringType != typeof(LobbyBehaviour);
        }

        #endregion
    }
}
