using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using UnityEngine;

namespace Mvvm
{
    public class BindableObject
    {
        protected void NotifyProperty(string memberName, object paramater) { }
    }

}
