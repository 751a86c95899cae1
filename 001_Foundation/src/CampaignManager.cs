using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

public class CampaignManager : MonoBehaviour
{
    public static CampaignManager Instance;
    public static Action<bool> fleetSetupShown;
    public GameObject originTerritory;
    public GameObject destinationTerritory;
    public TerritoryManager originTerritoryManager;
    public TerritoryManager destinationTerritoryManager;
    public TerritoryModeType currentTerritoryMode;
    public int reconTotal;
    public Material territoryOutlineMaterial;
    public void CancelMoveOrder() { }
    public void ShowVictoryCutscene(GameObject sender) { }
    public void ReturnToMainMenu(GameObject sender) { }
}

