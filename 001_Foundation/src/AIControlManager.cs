using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

public class AIControlManager : MonoBehaviour
{
    public static AIControlManager Instance;
    public bool zeroedIn;
    public int numberOfAIShotsMissed;
    public IEnumerator EndMove() { throw new NotImplementedException(); }
    public void EndShot() { }
    public void EndFlight() { }
    public void ShipSelected(ObjectSelectionPackage package) { }
}

