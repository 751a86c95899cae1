/*
 * Holds per-faction plane models; airstrikes activate only the current player's faction entry.
 */
using UnityEngine;

public class AircraftModelManager : MonoBehaviour {
	
	#region Public Variables
	/// <summary>
	/// Indexed by faction value; null slots are skipped.
	/// </summary>
	public GameObject[] modelsByFaction;
	#endregion

	
} // End of AircraftModelManager
