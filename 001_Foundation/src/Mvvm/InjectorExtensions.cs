using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using UnityEngine;

namespace Mvvm
{
    public static class InjectorExtensions
    {
        public static T Resolve<T>(this object self) where T : class { throw new NotImplementedException(); }
    }

}
