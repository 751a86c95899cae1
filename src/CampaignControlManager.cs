using System.Collections.Generic;
using Foundation;
using Mvvm;
using UnityEngine;

/// <summary>
/// The campaign map's input: a tapped territory goes to CampaignManager, and the rows of the fleet
/// movement window toggle the origin's ships for the order.
/// </summary>
public class CampaignControlManager : MonoBehaviour
{
    public static CampaignControlManager Instance;

    /// <summary>The origin's ships chosen for the move or attack order.</summary>
    public List<ObjectStats> selectedShips = new List<ObjectStats>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        EasyTouch.On_SimpleTap += OnTap;
    }

    private void OnDisable()
    {
        EasyTouch.On_SimpleTap -= OnTap;
    }

    private void OnTap(Gesture gesture)
    {
        // Territories are on the selector layer except while the fleet setup hides them.
        if (gesture.pickObject != null && gesture.pickObject.layer == Globals.Instance.layerObjectSelector && gesture.pickObject.GetComponent<TerritoryManager>() != null)
        {
            CampaignManager.Instance.TerritorySelected(gesture.pickObject);
        }
    }

    /// <summary>
    /// A row of the fleet movement window, named by its index among the origin's ships: toggles
    /// that ship, unless it has already moved this turn.
    /// </summary>
    public void ShipSelected(GameObject sender)
    {
        int index;
        TerritoryManager origin = CampaignManager.Instance.originTerritoryManager;
        if (origin == null || !int.TryParse(sender.name, out index) || index < 0 || index >= origin.shipsInTerritory.Count)
        {
            return;
        }

        ObjectStats ship = origin.shipsInTerritory[index];
        if (ship.shipHasMovedInCampaign)
        {
            return;
        }

        bool isSelected = !selectedShips.Contains(ship);
        if (isSelected)
        {
            selectedShips.Add(ship);
        }
        else
        {
            selectedShips.Remove(ship);
        }
        CampaignUIManager.Instance.SelectShip(isSelected, index);
    }
}
