/*
 * Carries a selected GameObject, its ObjectManager, a selection flag and the modes available to
 * it.
 */
using UnityEngine;

public struct ObjectSelectionPackage
{
    public GameObject selectedObject;
    public ObjectManager selectedObjectManager;

    public bool isSelected;
    public BetterList<ObjectModeType> availableModes;
}
