using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

public class ControlManager : MonoBehaviour
{
    public static ControlManager Instance;
    public void ReceiveMultiplayerSelection(int selectedObjectIndex) { }
    public void ReceiveMultiplayerTurretSelection(int turretIndex) { }
    public void ReceiveMultiplayerFlightSelection(int flightIndex) { }
    public void ReceiveMultiplayerOrder() { }
    public void ReceiveMultiplayerFlightDefend() { }
    public void ReceiveMultiplayerFlightAirstrike() { }
    public void ReceiveMultiplayerFlightRecon() { }
    public void ReceiveMultiplayerPowerupSetup(PowerupDTO[] powerups) { }
}

