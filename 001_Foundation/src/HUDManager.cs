using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

public class HUDManager : MonoBehaviour
{
    public static HUDManager Instance;
    public bool objectOrderListMinimized;
    public void AddComponentStat(GameObject component, string label, Color color) { }
    public void AddFlightButtons(FlightManager[] flights, bool flag) { }
    public void AddImpactLocation(Vector3 position, float spreadRange, float fireDistance) { }
    public void AddPowerupCards(BetterList<PowerupManager> powerups) { }
    public void AddTurretButtons(TurretManager[] turrets) { }
    public void AngleChanged(float angle) { }
    public void CancelOrder() { }
    public void ClearPowerupCards() { }
    public void CreateMapBorderLines() { }
    public void CreateObjectOrderList() { }
    public void EngageOrder() { }
    public void FlightAirstrikeSelected() { }
    public void FlightDefendSelected() { }
    public void FlightReconSelected() { }
    public void FlightSelected(FlightManager flight) { }
    public void GameOver(int winningTeam) { }
    public void HideDetailStats() { }
    public void HideNextTurnWindow() { }
    public void HidePowerupControls() { }
    public void HighlightPowerBar() { }
    public void MoveModeSelected() { }
    public void MoveSelectionHighlight(Vector3 position) { }
    public void NextTurnWindow(bool show, string text, FactionType faction) { }
    public void ObjectSelected(ObjectSelectionPackage package) { }
    public void PowerChanged(float power) { }
    public void PowerupWindow(bool show, PowerupType type) { }
    public void SalvoToggled(bool salvo) { }
    public void SetLastShotDisplay(float angle, float powerDistance) { }
    public void ShowDamageText(string text, GameObject target) { }
    public void ShowDetailStats() { }
    public void ShowDisconnectWindow(bool show, string titleKey, string messageKey) { }
    public void ShowEndTurnButton(bool show) { }
    public void ShowMessageWindow(bool show, string key) { }
    public void ShowMessageWindowText(bool show, string text) { }
    public void ShowMultiplayerTimer(bool show) { }
    public void ShowPowerupButton(bool show) { }
    public void ShowPowerupControls(bool show, bool flag) { }
    public void ShowSelectionHighlight(bool show, Color color) { }
    public void ToggleDepthButton() { }
    public void ToggleOptionsWindow() { }
    public void TurretSelected(GameObject turret) { }
    public void UpdateObjectOrderList() { }
    public void UpdateObjectOrderListHealthBar(int objectIndex, float value) { }
    public void UpdatePowerBarSlider(float value) { }
    public void UpdatePrestigePoints() { }
}

