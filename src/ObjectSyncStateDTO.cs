/*
 * Holds one object's index, status, hull HP, speed, turning radius, depth, position and rotation
 * as plain values.
 */
using UnityEngine;
public class ObjectSyncStateDTO
{
 public int objectIndex;
 public int objectStatus;
 public int objectCurrentHP;
 public int shipMaxSpeed;
 public int shipMaxTurningRadius;
 public Vector3 objectPosition;
 public Quaternion objectRotation;
 public int objectDepth;

 public ObjectSyncStateDTO()
 {}

 public ObjectSyncStateDTO(ObjectManager myManager, Transform myTransform)
 {
 }
}
