/*
 * Lets the player pick a campaign save. Opening copies the list from the campaign save service and
 * clears Selected, and Select stores the choice and closes the view.
 */
using System.Collections.Generic;
using Mvvm;
using UnityEngine;

namespace Foundation
{
	public class BFLoadCampaignMenu : LobbyViewBase
	{
		private bool _isLoad;
		private List<CampaignSave> _saves;
		
		[Import] 
		public ICampaignSaveService CampaignService { get; set; }
		
		public bool IsLoad
		{
			get { return _isLoad; }
			set {
				if (_isLoad == value) {
					return;
				}
				
				_isLoad = value;
				NotifyProperty("IsLoad", value);
			}
		}

		public List<CampaignSave> Saves
		{
			get { return _saves; }
			set {
				if (_saves == value) {
					return;
				}
				
				_saves = value;
				NotifyProperty("Saves", value);
			}
		}

		/// <summary>
		/// Stays null when the view is closed without Select, so a caller can tell that no save was
		/// picked.
		/// </summary>
		public CampaignSave Selected;
		
		protected override void OnOpen()
		{
			base.OnOpen();

			this.Saves = this.CampaignService.Saves;
			Selected = null;
		}


		public void Select(CampaignSave save)
		{
			Selected = save;
			Close();
		}
	}
}
