/*
 * Shows notices as a timed list with a color and a sound for each style. Each Notice that reaches
 * the subscribed handler has its message rewritten with its style's color markup and plays that
 * style's clip if one is set. It is then added to Notices and removed by a coroutine after a
 * length-based delay, or earlier through CallAndRemove. Awake also routes Unity log errors and
 * warnings into notices, so they take the same path.
 */
using System.Collections;
using System.Collections.Generic;
using Mvvm;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation
{
	using System;
	using System.Linq;

	[AddComponentMenu("Foundation/Views/BFNoticeView")]
	public class BFNoticeView : LobbyViewBase
	{
		public AudioClip NormalClip;
		public AudioClip ErrorClip;
		public AudioClip WarningClip;
		public AudioClip SuccessClip;

		public Color NormalColor = Color.white;

		public Color ErrorColor = Color.red;

		public Color WarningColor = ColorExt.HexToColor("FF9900");

		public Color SuccessColor = Color.green;

		protected float RemoveTimeMin = 3;
		protected float RemoveTimePerChar = 0.06f;

		public ObservableCollection<Notice> Notices = new ObservableCollection<Notice>();

		protected override void Awake()
		{
			base.Awake();
			Application.RegisterLogCallback(HandleLog);
		}

		[Mvvm.Subscribe]
		public void OnNotice(Notice m)
		{
			// Styles other than these four keep their text uncolored and play no clip, but they
			// are still listed and timed out.
			switch (m.Style)
			{
				case NoticeStyle.System:
					m.Message = string.Format("[{0}]{1}[-]", Notice.EncodeColor(NormalColor), m.Message);
					
					if (NormalClip)
					{
						Mvvm.Audio2DListener.PlayUI(NormalClip, 1);
					}
					
					break;
				case NoticeStyle.Success:
					m.Message = string.Format("[{0}]{1}[-]", Notice.EncodeColor(SuccessColor), m.Message);
					
					if (SuccessClip)
					{
						Mvvm.Audio2DListener.PlayUI(SuccessClip, 1);
					}
					
					break;
				case NoticeStyle.Warning:
					m.Message = string.Format("[{0}]{1}[-]", Notice.EncodeColor(WarningColor), m.Message);
					
					if (WarningClip)
					{
						Mvvm.Audio2DListener.PlayUI(WarningClip, 1);
					}
					
					break;
				case NoticeStyle.Error:
					m.Message = string.Format("[{0}]{1}[-]", Notice.EncodeColor(ErrorColor), m.Message);

					if (ErrorClip)
					{
						Mvvm.Audio2DListener.PlayUI(ErrorClip, 1);
					}
					
					break;
			}

			Notices.Add(m);

			StartCoroutine(RemoveAsync(m));
		}

		IEnumerator RemoveAsync(Notice m)
		{
			// The length includes the color markup added above. With the defaults, a 30-character
			// message gets max(3, 1.8) = 3 seconds and a 100-character one gets 6.
			var time = Mathf.Max(RemoveTimeMin, m.Message.Length*RemoveTimePerChar);
			yield return new WaitForSeconds(time);

			Notices.Remove(m);
		}


		/// <summary>
		/// Runs the notice's callback, if there is one, before dropping the notice from the list.
		/// The timeout coroutine started for it is not stopped.
		/// </summary>
		public void CallAndRemove(Notice m)
		{
			if (m.Callback != null)
			{
				m.Callback();
			}

			Notices.Remove(m);
		}

		[ContextMenu("DebugTest")]
		public void Debug()
		{
			// Random.Range with integer bounds excludes the upper one, so this picks a style value
			// from 0 to 4.
			var style = (NoticeStyle)UnityEngine.Random.Range(0, 5);

			Notice.Raise(style, "Hello World, Hello World" + DateTime.UtcNow.ToLongDateString(), null);
		}

		[ContextMenu("Debug5")]
		public void Debug5()
		{
			for (var i = 0; i < 5; i ++)
			{
 				Debug();
			}
		}

		public override void OnLobbyState(LobbyState args)
		{
		}

		void HandleLog(string logString, string stackTrace, LogType type)
		{
			// Other log types, such as exceptions, asserts and plain logs, raise no notice.
			switch (type)
			{
				case LogType.Error:
					Notice.LogError(logString);
					break;
				case LogType.Warning:
					Notice.Warning(logString);
					break;
			}
		}
	}
}
