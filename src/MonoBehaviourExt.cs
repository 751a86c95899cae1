using UnityEngine;

public static class MonoBehaviourExt
{
    /// <summary>
    /// The nearest T on the behaviour's object or on one of its parents, or null.
    /// </summary>
    public static T GetComponenetInParent<T>(MonoBehaviour behaviour) where T : Component
    {
        for (Transform t = behaviour.transform; t != null; t = t.parent)
        {
            T found = t.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
