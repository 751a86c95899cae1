/*
 * Plays one UI clip through Audio2DListener.PlayUI when the NGUI event selected by trigger fires
 * on this object. Each callback checks IsPaused and enabled before matching its event against
 * trigger. OnEnable raises EnabledThisFrame and schedules FirstFrame to lower it, and
 * OnValueChanged stays silent during that window. PauseSound switches IsPaused.
 */
using System.Collections;
using UnityEngine;
using Mvvm;

namespace Mvvm.NGUI
{
    [AddComponentMenu("Mvvm/NGUI/UIControlSound")]
    public class UIControlSound : MonoBehaviour
    {
        public AudioClip audioClip;
        [Range(0.0f, 1.0f)]
        public float volume = 1.0f;
        [Range(0.0f, 2.0f)]
        public float pitch = 1.0f;
        public Trigger trigger;
        public bool IsPaused;
        /// <summary>
        /// This is set by OnEnable and cleared by FirstFrame. While it is set, OnValueChanged
        /// returns without playing.
        /// </summary>
        protected bool EnabledThisFrame;

        private void OnEnable()
        {
            EnabledThisFrame = true;
            // Invoke runs on scaled time, so while Time.timeScale is 0 the flag stays set and
            // change sounds stay muted.
            Invoke("FirstFrame", 0.1f);
        }

        private void FirstFrame()
        {
            EnabledThisFrame = false;
        }

        private void OnHover(bool isOver)
        {
            if (!IsPaused && enabled)
            {
                // && binds tighter than ||, so this reads (over and OnMouseOver) or (out and
                // OnMouseOut).
                if (isOver && trigger == Trigger.OnMouseOver || !isOver && trigger == Trigger.OnMouseOut)
                {
                    Audio2DListener.PlayUI(audioClip, volume, pitch);
                }
            }
        }

        private void OnPress(bool isPressed)
        {
            if (!IsPaused && enabled)
            {
                if (isPressed && trigger == Trigger.OnPress || !isPressed && trigger == Trigger.OnRelease)
                {
                    Audio2DListener.PlayUI(audioClip, volume, pitch);
                }
            }
        }

        private void OnClick()
        {
            if (!IsPaused && enabled && trigger == Trigger.OnClick)
            {
                Audio2DListener.PlayUI(audioClip, volume, pitch);
            }
        }

        public void OnValueChanged()
        {
            if (EnabledThisFrame)
                return;
            if (!IsPaused && enabled && trigger == Trigger.OnChange)
            {
                Audio2DListener.PlayUI(audioClip, volume, pitch);
            }
        }

        /// <summary>
        /// While IsPaused is true, every handler returns without playing.
        /// </summary>
        public void PauseSound(bool val)
        {
            IsPaused = val;
        }

        /// <summary>
        /// Selects which callback plays the clip: OnHover handles mouse over/out, OnPress handles
        /// press/release. OnChange is ignored for 0.1 seconds after enabling. Unity saves the choice as a
        /// number, so add new members at the end rather than reordering.
        /// </summary>
        public enum Trigger
        {
            OnClick,
            OnMouseOver,
            OnMouseOut,
            OnPress,
            OnRelease,
            OnChange,
        }
    }
}
