// Stand-in for CodeStage Anti-Cheat Toolkit: obscured types hold plain values; detectors never fire.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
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
        private bool value;

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool { value = value };
        public static implicit operator bool(ObscuredBool value) => value.value;
        public override bool Equals(object obj) => obj is ObscuredBool o && value == o.value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    public struct ObscuredFloat
    {
        private float value;

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat { value = value };
        public static implicit operator float(ObscuredFloat value) => value.value;
        public override bool Equals(object obj) => obj is ObscuredFloat o && value.Equals(o.value);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    public struct ObscuredInt
    {
        private int value;

        public static implicit operator ObscuredInt(int value) => new ObscuredInt { value = value };
        public static implicit operator int(ObscuredInt value) => value.value;
        public static ObscuredInt operator ++(ObscuredInt input) => input.value + 1;
        public override bool Equals(object obj) => obj is ObscuredInt o && value == o.value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    /// <summary>A string store of its own, apart from PlayerPrefs: obscuredprefs.txt in the data folder.</summary>
    public static class ObscuredPrefs
    {
        private static readonly KeyValueFile store = new KeyValueFile("obscuredprefs.txt");

        /// <summary>
        /// Only stored here and never read by this stub, while in the toolkit a lock level ties
        /// saved prefs to the device.
        /// </summary>
        public static ObscuredPrefs.DeviceLockLevel lockToDevice { get; set; }

        public static void SetString(string key, string value)
        {
            store.Values[key] = value ?? "";
            Save();
        }

        public static string GetString(string key) => store.Values.TryGetValue(key, out string value) ? value : "";

        public static void DeleteKey(string key)
        {
            if (store.Values.Remove(key))
            {
                Save();
            }
        }

        public static void Save()
        {
            store.Save();
        }

        public enum DeviceLockLevel
        {
            /// <summary>
            /// Only None exists in this stub; the toolkit also defines Soft and Strict.
            /// </summary>
            None,
        }
    }

    public sealed class ObscuredString
    {
        private readonly string value;

        private ObscuredString(string value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
        public static implicit operator string(ObscuredString value) => value?.value;
        public override bool Equals(object obj) => obj is ObscuredString o && value == o.value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value;
    }

    public struct ObscuredVector2
    {
        public float x { get; set; }
        public float y { get; set; }
        public override bool Equals(object obj) => obj is ObscuredVector2 o && x.Equals(o.x) && y.Equals(o.y);
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2;
        public override string ToString() => new Vector2(x, y).ToString();
    }

    public struct ObscuredVector3
    {
        private Vector3 value;

        public float x { get => value.x; set => this.value.x = value; }
        public float z { get => value.z; set => this.value.z = value; }
        public static implicit operator ObscuredVector3(Vector3 value) => new ObscuredVector3 { value = value };
        public static implicit operator Vector3(ObscuredVector3 value) => value.value;
        public override bool Equals(object obj) => obj is ObscuredVector3 o && value.Equals(o.value);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

}
