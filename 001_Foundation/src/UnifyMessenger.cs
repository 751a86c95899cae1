using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace UnifyMessenger
{
    public static class Messenger
    {
        public static void AddListener(string eventType, Callback handler) { }
        public static void RemoveListener(string eventType, Callback handler) { }
    }

}
