using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

namespace Mvvm.NGUI
{
    public class TabController : MonoBehaviour
    {
        public void Add(TabChild child) { }
        public void Remove(TabChild child) { }
    }

}
