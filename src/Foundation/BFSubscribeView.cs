/*
 * Collects a name and an email and subscribes them to a MailChimp list. SendAsync checks the
 * email, fills blank names with empty strings, marks the view busy, and copies the inspector
 * settings onto the MailChimpCore instance. It hands over a callback that reads the response
 * document and either shows an error message or raises a success notice and closes the view.
 */
using System.Collections.Generic;
using Mvvm;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation
{
	[AddComponentMenu("Foundation/Views/BFSubscribeView")]
	public class BFSubscribeView : LobbyViewBase
	{
		public string apiKey = "YOUR_MAILCHIMP_API_KEY";
		public string listId = "YOUR_MAILCHIMP_LIST_ID";
		public string dataCenter;

		public string groupingsName;
		public string groupValue;

		private string _firstName;
		
		public string FirstName
		{
			get
			{
				return this._firstName;
			}
			set
			{
				if (_firstName == value)
				{
					return;
				}
				_firstName = value;
				this.NotifyProperty("FirstName", value);
			}
		}

		private string _lastName;
		public string LastName
		{
			get
			{
				return this._lastName;
			}
			set
			{
				if (_lastName == value)
				{
					return;
				}
				_lastName = value;
				this.NotifyProperty("LastName", value);
			}
		}

		private string _email;
		public string Email
		{
			get
			{
				return this._email;
			}
			set
			{
				if (_email == value)
				{
					return;
				}
				_email = value;
				this.NotifyProperty("Email", value);
			}
		}

		/// <summary>
		/// SendAsync is an iterator, so none of its body runs until it is started as a coroutine or
		/// enumerated.
		/// </summary>
		public IEnumerator SendAsync()
		{
			if (string.IsNullOrEmpty(Email))
			{
				ErrorMessage = LocalizationService.Instance.Get("mEmailRequired");
				yield break;
			}

			// This turns a null name into an empty string before it is sent.
			if (string.IsNullOrEmpty(LastName))
				LastName = string.Empty;

			if (string.IsNullOrEmpty(FirstName))
				FirstName = string.Empty;

			IsBusy = true;
			BusyContent = LocalizationService.Instance.Get("mSending");

			var mc = MailChimpCore.Instance();
			mc.apiKey = apiKey;
			mc.listId = listId;
			mc.dataCenter = dataCenter;

			mc.groupValue = groupValue;
			mc.groupingsName = groupingsName;

			mc.Subscribe(FirstName, LastName, Email,
				(doc => {
if (mc.isErrored)
        {
				// On error the callback reads the first code element of the response. Code 214
				// gets the already-subscribed message, and every other code gets the general one.
				var nodes = doc.GetElementsByTagName("code");
				var errorCode = 0;
				if(nodes.Count > 0)
				{
					// int.Parse throws on text that is not a number; without a code node, errorCode stays
					// 0 and the general error is shown.
					errorCode = int.Parse(nodes[0].InnerText);
				}

				switch (errorCode)
				{
					case 214:
						ErrorMessage = LocalizationService.Instance.Get("mAlreadySubscribed");
						IsBusy = false;
						break;
					default:
						ErrorMessage = LocalizationService.Instance.Get("mSubscribeError");
						IsBusy = false;
						break;
				}
        }
        else
        {
			Notice.Success(LocalizationService.Instance.Get("mSubscribeSuccess"));
					IsBusy = false;
					Close();
        }
				})
				);
		}

		public void FacebookButtonPressed()
		{
			// Opens a fixed external page through the platform's URL handler.
			Application.OpenURL("http://www.social.example/pages/example-page");
		}
	}
}
