using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using UnityEngine;

namespace Mvvm
{
    public static class Injector
    {
        public static void AddExport(object instance) { }
        public static T GetFirst<T>() where T : class { throw new NotImplementedException(); }
        public static IEnumerable<T> GetAll<T>() where T : class { throw new NotImplementedException(); }
    }

}
