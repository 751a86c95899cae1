/*
 * Base for lobby views that holds the open, hidden and busy state and raises property
 * notifications for binding. Opening runs the OnOpen hook and then starts OnOpenAsync as a
 * coroutine, and closing runs OnClose. Each change to open, hidden or busy calls
 * OnVisibilityChanged. An UnloadLevel lobby state forces the view closed and resets its flags.
 */
using System.Collections;
using Mvvm;
using UnityEngine;

namespace Foundation
{
	public abstract class LobbyViewBase : LobbyBehaviour
	{
		private bool _isOpen;
		private bool _isHidden;
		private string _errorMessage;
		private bool _isBusy;
		private string _busyContent;

		public bool IsOpen
		{
			get { return _isOpen; }
			set {
				if (_isOpen == value) {
					return;
				}
				
				_isOpen = value;

				// OnOpen runs before any notification, so properties a subclass sets there are
				// raised ahead of IsOpen.
				if (value) {
					OnOpen();
					StartCoroutine(OnOpenAsync());
				}
				else {
					OnClose();
				}

				OnVisibilityChanged();
				NotifyProperty("IsOpen", value);
				// IsVisible has no backing field, so it is raised by hand whenever either input
				// changes.
				NotifyProperty("IsVisible", IsVisible);
			}
		}

		public bool IsHidden
		{
			get { return _isHidden; }
			set {
				if (_isHidden == value) {
					return;
				}
				
				_isHidden = value;
				OnVisibilityChanged();
				NotifyProperty("IsHidden", value);
				NotifyProperty("IsVisible", IsVisible);
			}
		}

		public bool IsVisible
		{
			get { return IsOpen && !IsHidden; }
		}

		public string ErrorMessage
		{
			get { return _errorMessage; }
			set {
				// There is no equality check, so setting the same message notifies and logs again,
				// while null or empty only notifies.
				_errorMessage = value;
				NotifyProperty("ErrorMessage", value);

				if (!string.IsNullOrEmpty(value)) {
					Notice.LogError(value);
				}
			}
		}

		public bool IsBusy
		{
			get { return _isBusy; }
			set {
				if (_isBusy == value) {
					return;
				}
				
				_isBusy = value;
				OnVisibilityChanged();
				NotifyProperty("IsBusy", value);
			}
		}

		[Localized("hLoading")]
		public string BusyContent
		{
			get { return _busyContent; }
			set {
				if (_busyContent == value) {
					return;
				}
				
				_busyContent = value;
				NotifyProperty("BusyContent", value);
			}
		}

		/// <summary>
		/// Yields every frame until the view is closed, so a calling coroutine can wait for Close.
		/// </summary>
		public IEnumerator OpenAsync()
		{
			IsOpen = true;

			while (IsOpen) {
				yield return 1;
			}
		}

		protected virtual void OnOpen() { }

		protected virtual IEnumerator OnOpenAsync() { yield return 1; }
		protected virtual void OnClose() { }
		protected virtual void OnVisibilityChanged() { }

		public virtual void Close() {
			IsOpen = false;
		}
		
		public virtual void Open() {
			IsOpen = true;
		}

		public override void OnLobbyState(LobbyState args)
		{
			if (args == LobbyState.UnloadLevel) {
				// Stops this view's coroutines, such as OnOpenAsync, before resetting the flags;
				// setting IsOpen false also runs OnClose.
				StopAllCoroutines();
				IsOpen = false;
				IsHidden = false;
				IsBusy = false;
			}
		}
	}
}
