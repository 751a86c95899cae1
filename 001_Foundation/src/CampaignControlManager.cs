using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

public class CampaignControlManager : MonoBehaviour
{
    public static CampaignControlManager Instance;
    public void ShipSelected(GameObject sender) { }
}

