// Stand-in for CodeStage Anti-Cheat Toolkit: obscured types hold plain values; detectors never fire.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
    public class InjectionDetector : MonoBehaviour
    {
        public static void StartDetection(Action callback) { }
    }

    public class ObscuredCheatingDetector : MonoBehaviour
    {
        public static void StartDetection(Action callback) { }
    }

}
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredBool
    {
        public static implicit operator ObscuredBool(bool value) { throw new NotImplementedException(); }
        public static implicit operator bool(ObscuredBool value) { throw new NotImplementedException(); }
    }

    public struct ObscuredFloat
    {
        public static implicit operator ObscuredFloat(float value) { throw new NotImplementedException(); }
        public static implicit operator float(ObscuredFloat value) { throw new NotImplementedException(); }
    }

    public struct ObscuredInt
    {
        public static implicit operator ObscuredInt(int value) { throw new NotImplementedException(); }
        public static implicit operator int(ObscuredInt value) { throw new NotImplementedException(); }
        public static ObscuredInt operator ++(ObscuredInt input) { throw new NotImplementedException(); }
    }

    public static class ObscuredPrefs
    {
        public static ObscuredPrefs.DeviceLockLevel lockToDevice { get; set; }
        public static void SetString(string key, string value) { }
        public static string GetString(string key) { throw new NotImplementedException(); }
        public static void DeleteKey(string key) { }
        public static void Save() { }
        public enum DeviceLockLevel
        {
            None,
        }
    }

    public sealed class ObscuredString
    {
        public static implicit operator ObscuredString(string value) { throw new NotImplementedException(); }
        public static implicit operator string(ObscuredString value) { throw new NotImplementedException(); }
    }

    public struct ObscuredVector2
    {
        public float x { get; set; }
        public float y { get; set; }
    }

    public struct ObscuredVector3
    {
        public float x { get; set; }
        public float z { get; set; }
        public static implicit operator ObscuredVector3(Vector3 value) { throw new NotImplementedException(); }
        public static implicit operator Vector3(ObscuredVector3 value) { throw new NotImplementedException(); }
    }

}
