/*
 * Holds marker transforms; ship placement reads positionMarkers during online multiplayer games.
 */
using UnityEngine;

public class MarkerGroup : MonoBehaviour {

    public Transform[] subGroups;
    /// <summary>
    /// Indexed by each ship's objectPositionID.
    /// </summary>
    public Transform[] positionMarkers;

    public MarkerGroup() {
    }

}
