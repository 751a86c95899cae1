using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mvvm
{
    /// <summary>
    /// The exports services and views offer one another: an export is found by its type, a base type
    /// or an interface, in the order the exports were added. Destroyed engine objects drop out.
    /// </summary>
    public static class Injector
    {
        private static readonly List<object> Exports = new List<object>();

        /// <summary>
        /// Raised after an export is added, so members still waiting for one can be filled.
        /// </summary>
        internal static event Action<object> Exported;

        static Injector()
        {
            FrameworkState.Cleared += () => Exports.Clear();
        }

        public static void AddExport(object instance)
        {
            FrameworkState.Check();
            if (instance == null || Exports.Any(o => ReferenceEquals(o, instance)))
            {
                return;
            }

            Exports.Add(instance);

            if (Exported != null)
            {
                Exported(instance);
            }
        }

        public static void RemoveExport(object instance)
        {
            Exports.RemoveAll(o => ReferenceEquals(o, instance));
        }

        public static T GetFirst<T>() where T : class
        {
            return GetAll<T>().FirstOrDefault();
        }

        public static IEnumerable<T> GetAll<T>() where T : class
        {
            return Live().OfType<T>().ToList();
        }

        internal static object GetFirst(Type type)
        {
            return Live().FirstOrDefault(type.IsInstanceOfType);
        }

        private static List<object> Live()
        {
            FrameworkState.Check();
            Exports.RemoveAll(FrameworkState.IsDestroyed);
            return Exports.ToList();
        }
    }

    /// <summary>
    /// The framework keeps its registrations in statics, while the engine under it can be started
    /// afresh in the same process (PlayerLoop.Reset, as each test does). The simulated clock running
    /// backwards tells that it was, and then the registrations of the old run are dropped.
    /// </summary>
    internal static class FrameworkState
    {
        private static float _lastSeen;

        internal static event Action Cleared;

        internal static void Check()
        {
            float now = Time.realtimeSinceStartup;
            if (now < _lastSeen && Cleared != null)
            {
                Cleared();
            }

            _lastSeen = now;
        }

        /// <summary>
        /// True for an engine object that has been destroyed (the engine's null).
        /// </summary>
        internal static bool IsDestroyed(object o)
        {
            UnityEngine.Object unityObject = o as UnityEngine.Object;
            return !ReferenceEquals(unityObject, null) && unityObject == null;
        }
    }
}
