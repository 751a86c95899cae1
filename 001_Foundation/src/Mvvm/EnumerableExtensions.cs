using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using UnityEngine;

namespace Mvvm
{
    public static class EnumerableExtensions
    {
        public static T Random<T>(this IEnumerable<T> source) { throw new NotImplementedException(); }
    }

}
