// Stand-in for Tasharen Fog of War: the revealers keep their range and follow their objects, and
// an object's renderers are visible when an active revealer reaches it (range.y on the ground
// plane) and it is not hidden by isHiddenOverride. No fog is drawn and nothing blocks the view.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FOWRenderers : MonoBehaviour
{
    public bool isHiddenOverride;

    public bool isVisible
    {
        get { return !isHiddenOverride && FOWRevealer.Reveals(transform.position); }
    }

    /// <summary>Visibility is worked out when asked, so there is nothing to gather again.</summary>
    public void Rebuild()
    {
    }

    private void UpdateNow()
    {
    }
}

public class FOWRevealer : MonoBehaviour
{
    private static readonly List<FOWRevealer> enabledRevealers = new List<FOWRevealer>();

    /// <summary>x the inner range, y the outer range: how far the object sees.</summary>
    public Vector2 range = new Vector2(1f, 30f);
    public bool isActive = true;

    /// <summary>The revealed area follows the revealer's position when asked, so there is nothing to redo.</summary>
    public void Rebuild()
    {
    }

    private void OnEnable()
    {
        if (!enabledRevealers.Contains(this))
            enabledRevealers.Add(this);
    }

    private void OnDisable()
    {
        enabledRevealers.Remove(this);
    }

    internal static bool Reveals(Vector3 position)
    {
        enabledRevealers.RemoveAll(r => r == null);
        return enabledRevealers.Any(r => r.isActive && r.isActiveAndEnabled && Flat(r.transform.position - position) <= r.range.y);
    }

    private static float Flat(Vector3 offset)
    {
        return Mathf.Sqrt(offset.x * offset.x + offset.z * offset.z);
    }
}

public class FOWSystem : MonoBehaviour
{
    public static FOWSystem instance;
    public int blurIterations = 2;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
