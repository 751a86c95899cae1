/*
 * Turns host connect and disconnect events into colored notices and UI sounds. Each subscribed
 * handler takes a localized text field, wraps it in the encoded color with a closing [-] tag, and
 * passes it to Notice.Custom. PublishNotice and PublishSound gate the text and the sound
 * independently.
 */
using Mvvm;
namespace Foundation
{
	using UnityEngine;
	using UnityEngine.UI;

	[AddComponentMenu ("Foundation/Views/BFNetworkNotices")]
	public class BFNetworkNotices : LobbyBehaviour
	{
		public AudioClip Connected;
		public AudioClip Disconnected;

		public bool PublishNotice = true;
		public bool PublishSound = true;

		public Color ConnectColor = Color.green;
		public Color DisconnectColor = Color.yellow;

		[Mvvm.Localized("Services_HostConnectedText")]
		protected string ConnectedText = "Connected to Network";
		[Mvvm.Localized("Services_HostConnectionLostText")]
		protected string ConnectionLostText = "Connection Lost";
		[Mvvm.Localized("Services_HostDisconnectedText")]
		protected string DisconnectedText = "Network Disconnected";

		[Mvvm.Subscribe]
		public void OnHostConnected(HostConnect args)
		{
			// Authority and non-authority hosts get the same connected text and color.
			if (args.IsAuthority)
			{
				if (PublishNotice)
				{
					Notice.Custom(string.Format("[{0}]{1}[-]", Notice.EncodeColor(ConnectColor), ConnectedText));
				}
			}
			else
			{
				if (PublishNotice)
				{
					Notice.Custom(string.Format("[{0}]{1}[-]", Notice.EncodeColor(ConnectColor), ConnectedText));
				}
			}

			// The sound plays whether or not the notice was published.
			if (PublishSound)
			{
				Mvvm.Audio2DListener.PlayUI(this.Connected, 1);
			}
		}

		[Mvvm.Subscribe]
		public void OnHostDiconnected(HostDisconnect args)
		{
			// A lost connection and a plain disconnect share the color and the sound, and only the
			// text differs.
			if (args.LostConnection)
			{
				if (PublishNotice)
				{
					Notice.Custom(string.Format("[{0}]{1}[-]", Notice.EncodeColor(DisconnectColor), ConnectionLostText));
				}
			}
			else
			{
				if (PublishNotice)
				{
					Notice.Custom(string.Format("[{0}]{1}[-]", Notice.EncodeColor(DisconnectColor), DisconnectedText));
				}
			}

			if (PublishSound)
			{
				Mvvm.Audio2DListener.PlayUI(this.Disconnected, 1);
			}
		}


		[Mvvm.Subscribe]
		public override void OnLocalization(LocalizationService s)
		{
			base.OnLocalization(s);
		}

	}
}
