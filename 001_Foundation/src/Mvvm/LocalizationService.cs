using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using UnityEngine;

namespace Mvvm
{
    public class LocalizationService
    {
        public static LocalizationService Instance { get; }
        public SystemLanguage Language { get; set; }
        public string Get(string key) { throw new NotImplementedException(); }
    }

}
