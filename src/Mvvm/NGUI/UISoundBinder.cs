/*
 * Plays Clip on the chosen audio layer when the bound property delivers a value, through the
 * OnValue override of PropertyBinderBase.
 */
using System.Collections;
using UnityEngine;
using Mvvm;
using Mvvm.Components;

namespace Mvvm.NGUI
{
    [AddComponentMenu("Mvvm/NGUI/UISoundBinder")]
    public class UISoundBinder : PropertyBinderBase
    {
        public bool Invert;
        public bool AnyValue;
        public AudioClip Clip;
        [Range(0.0f, 1.0f)]
        public float Volume = 1.0f;
        [Range(0.0f, 1.0f)]
        public float Pitch = 1.0f;
        public AudioLayer Layer = AudioLayer.UISfx;

        protected override void OnValue(object value)
        {
            if (AnyValue)
            {
                Audio2DListener.Play(Clip, Volume, Pitch, Layer);
            }
            else
            {
                // Only a boxed true counts. Null, false or a non-bool value gives false, which
                // Invert then turns into a play. For example, with Invert set, a string value
                // plays the clip.
                bool playSound = (value is bool && (bool)value);
                if (Invert)
                {
                    playSound = !playSound;
                }
                if (playSound)
                {
                    Audio2DListener.Play(Clip, Volume, Pitch, Layer);
                }
            }
        }
    }
}
