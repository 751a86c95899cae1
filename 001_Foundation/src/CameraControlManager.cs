using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

public class CameraControlManager : MonoBehaviour
{
    public static CameraControlManager Instance;
    public static Action<float, float> onCameraZoom;
    public float gameMapXLimit;
    public float gameMapZLimit;
    public Transform cameraOffsetTransform;
    public void AimingPosition() { }
    public void DetailPosition() { }
    public void ViewingPosition() { }
    public void TurretSetupPosition(Transform turret) { }
    public void FollowObject(Vector3 position) { }
    public void SetupToFollowObject(Transform target, bool follow) { }
    public void MoveAndZoomToPosition(Vector3 position, float zoom) { }
    public void MoveToObject(Vector3 position, float time = 0, GameObject callbackTarget = null, string callback = null) { }
    public void PanCamera(Vector2 delta) { }
    public void SetCameraInteraction(CameraInteractionType type) { }
    public void ShakeCamera(float length) { }
    public void ToggleCameraInteraction(bool enabled) { }
}

