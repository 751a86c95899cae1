using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm.Components;
using UnityEngine;

namespace Mvvm
{
    public static class Audio2DListener
    {
        public static void Play(AudioClip clip, float volume, float pitch, AudioLayer layer) { }
        public static void PlayUI(AudioClip clip, float volume = 1, float pitch = 1) { }
    }

}
