/*
 * Posts colored join and leave notices for players other than the local one. It plays a matching
 * clip unless a clip already played within the last PlayDelay seconds, and the shared LastPlay
 * timestamp throttles both clips together.
 */
using Mvvm;
namespace Foundation
{
	using UnityEngine;
	using UnityEngine.UI;

	[AddComponentMenu ("Foundation/Views/BFPlayerNotices")]
	public class BFPlayerNotices : LobbyBehaviour
	{
		public AudioClip ConnectedClip;
		public AudioClip DisconnectedClip;
		
		public Color ConnectColor = Color.green;
		public Color DisconnectColor = Color.yellow;

		protected float LastPlay;

		[Mvvm.Localized("Services_ConnectedText")]
		protected string ConnectedText = "{0} has joined";

		[Mvvm.Localized("Services_DiconnectedText")]
		protected string DiconnectedText = "{0} has left";
		
		public float PlayDelay = 1f;

		[Mvvm.Subscribe]
		public void OnProfileAdded(PlayerAdded m)
		{
			var player = m.Player;

			if (player == null || player.IsSelf)
				return;

			Notice.Custom(string.Format("[{0}]{1}[-]", Notice.EncodeColor(ConnectColor), string.Format(ConnectedText, player.UserName)));

			if (ConnectedClip)
			{
				// The notice is already posted, so this return only skips the sound. With LastPlay
				// 10 and PlayDelay 1, a join at 10.8 is silent, while one at 11.5 plays and moves
				// LastPlay to 11.5.
				if (LastPlay + PlayDelay >= Time.time)
					return;
				
				LastPlay = Time.time;
				
				Mvvm.Audio2DListener.PlayUI(this.ConnectedClip, 1);
			}
		}

		[Mvvm.Subscribe]
		public void OnProfileRemoved(PlayerRemoved m)
		{
			var player = m.Player;

			if (player == null || player.IsSelf)
				return;

			Notice.Custom(string.Format("[{0}]{1}[-]", Notice.EncodeColor(DisconnectColor), string.Format(DiconnectedText, player.UserName)));

			if (DisconnectedClip)
			{
				if (LastPlay + PlayDelay >= Time.time)
					return;
				
				LastPlay = Time.time;
				
				Mvvm.Audio2DListener.PlayUI(this.DisconnectedClip, 1);
			}
		}
	}
}
