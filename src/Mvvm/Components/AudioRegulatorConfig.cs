/*
 * Copies the inspector-set volume levels into the static AudioRegulator settings when the
 * component awakes.
 */
using System.Collections;
using UnityEngine;
using Mvvm;

namespace Mvvm.Components
{
    [AddComponentMenu("Audio/AudioRegulatorConfig")]
    public class AudioRegulatorConfig : MonoBehaviour
    {
        public float SfxVolume = 0.5f;
        public float MusicVolume = 0.5f;
        public float UISfxVolume = 1.0f;

        /// <summary>
        /// Only Awake copies the fields, so changing them later at runtime does not reach
        /// AudioRegulator.
        /// </summary>
        private void Awake()
        {
            AudioRegulator.SfxVolume = SfxVolume;
            AudioRegulator.MusicVolume = MusicVolume;
            AudioRegulator.UISfxVolume = UISfxVolume;
        }
    }
}
