using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using UnityEngine;

namespace Mvvm
{
    public static class Serializer
    {
        public static string Serialize(object obj) { throw new NotImplementedException(); }
        public static T Deserialize<T>(string json) { throw new NotImplementedException(); }
        public static void CopyInto(object target, object source) { }
    }

}
