using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using UnityEngine;

namespace Mvvm
{
    public static class Messenger<T>
    {
        public static void Subscribe(Action<T> handler) { }
    }

}
