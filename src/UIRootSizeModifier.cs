/*
 * Removes this component from its object as soon as it wakes.
 */
using UnityEngine;

public class UIRootSizeModifier : MonoBehaviour
{

    public int largeScreenUIHeight = 2048;

    void Awake()
    {
        Destroy(this);
    }
}
