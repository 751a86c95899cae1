/*
 * Carries placement data on a scene object as public fields only; it has no methods.
 */
using UnityEngine;

public class ObjectPositionMarker : MonoBehaviour
{
	public ObjectType objectType;
	public ShipClassType shipClass;
	public int playerIndex;
	public bool custom;
	public ObjectStats objectStats;
	public bool startHidden;
	public int objectGroup;
}
