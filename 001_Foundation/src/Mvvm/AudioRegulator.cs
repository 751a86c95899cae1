using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using UnityEngine;

namespace Mvvm
{
    public static class AudioRegulator
    {
        public static float SfxVolume { get; set; }
        public static float MusicVolume { get; set; }
        public static float UISfxVolume { get; set; }
    }

}
