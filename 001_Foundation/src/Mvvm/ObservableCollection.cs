using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using UnityEngine;

namespace Mvvm
{
    public class ObservableCollection<T>
    {
        public void Add(T item) { }
        public bool Remove(T item) { throw new NotImplementedException(); }
    }

}
