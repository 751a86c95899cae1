/*
 * Hosts the fleet set-up screen. Opening it spawns a fleet-manager prefab and starts it with the
 * current prestige points and faction. Closing it copies the chosen ships, tears the prefab down
 * and closes any pending confirm dialog. Back either steps out of turret selection or asks whether
 * to leave the match, disconnecting on exit. Done closes with IsComplete set, but only when at
 * least one ship is chosen.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Mvvm;

namespace Foundation
{
	// The Fleet Manager Class
	// Controls the entire Fleet Manager.
	
    [AddComponentMenu("Foundation/Views/BFFleetMenu")]
	public class BFFleetMenu : LobbyViewBase
	{
	
		public GameObject FleetManagerPrefab;
		protected int PlayersDone;
        protected GameObject FleetSetup;
		protected FleetSetupMenuManager FleetSetupMenu;

        [Import]
        public INetworkService NetworkService { get; set; }

        [Import]
        public IPlayerService PlayerService { get; set; }

        public bool IsComplete { get; set; }

        public ObjectStats[] ShipsSelected;

		FactionType _faction;
		public FactionType Faction
		{
			get { return _faction; }
			set
			{
				if (_faction == value) return;
				_faction = value;
				NotifyProperty("Faction", value);
			}
		}

		int _prestigePoints;
		public int PrestigePoints
		{
			get { return _prestigePoints; }
			set
			{
				if (_prestigePoints == value) return;
				_prestigePoints = value;
				NotifyProperty("PrestigePoints", value);
			}
		}
		
		protected override void OnOpen()
		{
			base.OnOpen();
			// PlayersDone starts at 1 and IsComplete at false on every open; only Done sets
			// IsComplete to true.
			PlayersDone = 1;
			IsComplete = false;
			IsBusy = false;

            FleetSetup = Instantiate(FleetManagerPrefab) as GameObject;
            FleetSetupMenu = FleetSetup.GetComponent<FleetSetupMenuManager>();

			// Everything is set up, we can start the fleet manger
			FleetSetupMenu.StartFleetSetup(PrestigePoints, Faction);
        }

		protected override void OnClose()
		{
			base.OnClose();
			// Ships are read before the prefab is destroyed, and empty slots are dropped, so
			// ShipsSelected holds only chosen ships.
			ShipsSelected = FleetSetupMenu.selectedShips.Where(o => o != null).ToArray();
            FleetSetupMenu.BackButtonPressed();
            FleetSetupMenu.CloseFleetSetup();
			Destroy(FleetSetup);

			// A dialog still open when the view closes is closed along with it.
			if (dialog!=null && dialog.IsBusy)
			{
				dialog.Close();
				dialog = null;
			}
		}

		ConfirmDialog dialog;
        public IEnumerator Back()
        {

            // In turret selection, Back only steps the fleet manager back one stage and shows no
            // dialog.
            if (FleetSetupMenu.currentMenuStage == FleetSetupMenuManager.FleetSetupMenuStages.TurretSelection)
            {
                FleetSetupMenu.BackButtonPressed();
                yield break;
            }

            dialog = new ConfirmDialog
			{
				Title = LocalizationService.Instance.Get("mAreYouSure"),
				Description = LocalizationService.Instance.Get("mEndMatch"),
				CanOk = true,
				CanCancel = true,
				OkLabel = LocalizationService.Instance.Get("bStayInGame"),
				CancelLabel =  LocalizationService.Instance.Get("bExitGame")
			};

			yield return StartCoroutine( dialog.PublishAsync() );

			// The OK label is the stay option, so a false result means the player chose to exit:
			// the connection is dropped and the view closes with IsComplete false.
			if (!dialog.Result)
			{
				IsComplete = false;
				var cloud = Injector.GetFirst<INetworkService>();
				if(cloud.IsConnected) cloud.Disconnect();
				Close();
			}
			dialog = null;
		}

        public void Done()
        {
			// Done reads the shared FleetSetupMenuManager instance rather than the field, and will
			// not close while every slot is empty.
			if(FleetSetupMenuManager.Instance.selectedShips.All(o=>o==null))
			{
				Notice.Warning(LocalizationService.Instance.Get("mNoShips"));
				return;
			}
			IsComplete = true;
			Close();
        }
	}
}
