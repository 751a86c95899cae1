using System.Collections.Generic;
using Mvvm.Components;
using UnityEngine;

namespace Mvvm
{
    /// <summary>
    /// Plays 2D sounds. Nothing can be heard here, so each request is kept (the latest ones in
    /// Played, the last in Last) with its volume scaled by the layer's volume, and logged.
    /// </summary>
    public static class Audio2DListener
    {
        /// <summary>
        /// How many requests Played keeps.
        /// </summary>
        public const int Kept = 50;

        public static readonly List<Request> Played = new List<Request>();

        static Audio2DListener()
        {
            FrameworkState.Cleared += () => Played.Clear();
        }

        public static Request Last
        {
            get { return Played.Count == 0 ? null : Played[Played.Count - 1]; }
        }

        public static void Play(AudioClip clip, float volume, float pitch, AudioLayer layer)
        {
            FrameworkState.Check();

            // Like the engine, a missing clip plays nothing.
            if (clip == null)
            {
                return;
            }

            Played.Add(new Request
            {
                Clip = clip,
                Volume = volume * AudioRegulator.VolumeOf(layer),
                Pitch = pitch,
                Layer = layer
            });
            if (Played.Count > Kept)
            {
                Played.RemoveAt(0);
            }
            Debug.Log("Sound " + clip.name + " at volume " + Last.Volume);
        }

        public static void PlayUI(AudioClip clip, float volume = 1, float pitch = 1)
        {
            Play(clip, volume, pitch, AudioLayer.UISfx);
        }

        /// <summary>
        /// One sound asked for.
        /// </summary>
        public class Request
        {
            public AudioClip Clip;
            public float Volume;
            public float Pitch;
            public AudioLayer Layer;
        }
    }
}
