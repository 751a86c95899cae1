using UnityEngine;

/// <summary>
/// On a unit's hull: running into another hull or the land tells the unit (OnShipCollision).
/// </summary>
public class HullCollision : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == Globals.Instance.layerObject || other.CompareTag("Island"))
            transform.root.SendMessage("OnShipCollision", other, SendMessageOptions.DontRequireReceiver);
    }
}
