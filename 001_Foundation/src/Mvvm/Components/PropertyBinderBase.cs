using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

namespace Mvvm.Components
{
    public abstract class PropertyBinderBase : MonoBehaviour
    {
        protected virtual void OnValue(object value) { }
    }

}
