using UnityEngine;

public class MissionManager : MonoBehaviour {

    /// <summary>
    /// Holds the campaign's missions as set in the Inspector.
    /// </summary>
    public MissionStats[] campaignUSMissions;

    public MissionManager() {
    }

    // Use this for initialization
    void Start() {

    }
}
