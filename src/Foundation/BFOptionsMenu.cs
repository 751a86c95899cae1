/*
 * Binds the options screen to the global settings. Each property setter stores its value, notifies
 * the view, and pushes the value into the persistent Globals singleton. Quality also sets the
 * engine's quality level, and Music sets the playlist volume. Start reads the current Globals
 * values through these setters, and closing the menu writes them to PlayerPrefs.
 */
using System;
using UnityEngine;

namespace Foundation
{
	using Mvvm;

	[AddComponentMenu("Foundation/Views/BFOptionsMenu")]
	public class BFOptionsMenu : LobbyViewBase
	{
		// MAIN SETTINGS
		private string _language;
		private GraphicsQuality _quality;
		private bool _isMobile;
		private bool _fowEffect;
		private WaterQuality _waterQuality;
		private float _music;


		public string Language
		{
			get { return Mvvm.LocalizationService.Instance.Language.ToString(); }
			set
			{
				Debug.Log(value);
				// The view is notified before the language is parsed. Enum.Parse throws for any
				// text that is not a SystemLanguage name, and by then the notification has already
				// gone out.
				NotifyProperty("Language", value);
				Mvvm.LocalizationService.Instance.Language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), value);
			}
		}

		public GraphicsQuality Quality
		{
			get
			{
				return this._quality;
			}
			set
			{
				if (_quality == value)
				{
					return;
				}
				_quality = value;
				// The view gets a localized label rather than the enum: value 2 looks up the key
				// quality2.
				this.NotifyProperty("Quality", Mvvm.LocalizationService.Instance.Get("quality" + ((int)value).ToString()));

				SingletonPersistent<Globals>.Instance.deviceQualityLevel = (int)Quality;
				// Passing false tells Unity not to apply expensive changes right away.
				QualitySettings.SetQualityLevel((int)Quality, false);
			}
		}

		public bool IsMobile
		{
			get
			{
				return this._isMobile;
			}

			set
			{
				if (_isMobile == value)
				{
					return;
				}
				_isMobile = value;
				this.NotifyProperty("IsMobile", value);
			}
		}

		public bool FowEffect
		{
			get
			{
				return this._fowEffect;
			}
			set
			{
				if (_fowEffect == value)
				{
					return;
				}
				_fowEffect = value;
				this.NotifyProperty("FowEffect", value);
				SingletonPersistent<Globals>.Instance.useFOWEffect = FowEffect;
			}
		}

		public WaterQuality WaterQuality
		{
			get
			{
				return this._waterQuality;
			}
			set
			{
				if (_waterQuality == value)
				{
					return;
				}
				_waterQuality = value;
				this.NotifyProperty("WaterQuality", value);
				SingletonPersistent<Globals>.Instance.waterQuality = (int)value;
			}
		}

		public float Music
		{
			get
			{
				return this._music;
			}

			set
			{
				// This setter has no equality check, so every assignment notifies the view and
				// updates Globals and MasterAudio.
				this._music = value;
				this.NotifyProperty("Music", value);
				SingletonPersistent<Globals>.Instance.musicVolume = value;
				MasterAudio.PlaylistMasterVolume = value;
			}
		}

		void Start()
		{
			// The setters skip equal values, so a stored value that matches a field's default
			// pushes nothing. For example, a saved quality level of 0 equals the default _quality
			// and does not call SetQualityLevel here.
			this.FowEffect = SingletonPersistent<Globals>.Instance.useFOWEffect;
			this.WaterQuality = (WaterQuality)SingletonPersistent<Globals>.Instance.waterQuality;
			this.Quality = (GraphicsQuality)SingletonPersistent<Globals>.Instance.deviceQualityLevel;
			this.Music = SingletonPersistent<Globals>.Instance.musicVolume;

			this.IsMobile = Application.isMobilePlatform;
		}

		protected override void OnClose()
		{
			base.OnClose();

			PlayerPrefs.SetFloat("musicVolume", this.Music);


			// PlayerPrefs has no bool type, so the flag is stored as 1 or 0.
			if (FowEffect)
			{
				PlayerPrefs.SetInt("fowEffect", 1);
			}
			else
			{
				PlayerPrefs.SetInt("fowEffect", 0);
			}
			
			PlayerPrefs.SetInt("waterQuality", (int)this.WaterQuality);
			PlayerPrefs.SetInt("Quality", (int)this.Quality);
			
			PlayerPrefs.Save();
		}

	}
}
