using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using UnityEngine;

namespace Mvvm
{
    public static class MessengerExtensions
    {
        public static void Publish(this IMessengerObject message) { }
        public static void RemoveCache(this IMessengerObject message) { }
    }

}
