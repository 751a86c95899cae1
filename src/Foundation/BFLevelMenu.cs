/*
 * Shows the enabled, non-main levels from the imported level service as a sorted bindable list,
 * and tracks the chosen level and the loading state. Setting LevelInfo also sets HasLevel.
 * LevelLoading messages set the loading flag and adopt the message's level, and LevelLoaded clears
 * both.
 */
using System.Linq;
using Mvvm;
using UnityEngine;

namespace Foundation
{
	[AddComponentMenu("Foundation/Views/BFLevelMenu")]
	public class BFLevelMenu : LobbyViewBase
	{
		private ILevelInfo[] _levelFilteredInfos;
		private bool _isLoading;
		private ILevelInfo _level;

		[SerializeField]
		private bool _hasLevel;

		
		[Import]
		public ILevelService Service { get; set; }

		public ILevelInfo[] LevelsFiltered
		{
			get { return _levelFilteredInfos; }
			set {
				if (_levelFilteredInfos == value) {
					return;
				}
				
				_levelFilteredInfos = value;
				NotifyProperty("LevelsFiltered", value);
			}
		}

		public bool IsLoading
		{
			get { return _isLoading; }
			set {
				if (_isLoading == value) {
					return;
				}
				
				_isLoading = value;
				NotifyProperty("IsLoading", value);
			}
		}

		public ILevelInfo LevelInfo
		{
			get { return _level; }
			set {
				if (_level == value) {
					return;
				}
				
				_level = value;
				NotifyProperty("LevelInfo", value);
				
				// HasLevel follows LevelInfo, so assigning null from Back or LevelLoaded also
				// raises HasLevel false.
				HasLevel = value != null;
			}
		}

		public bool HasLevel
		{
			get { return _hasLevel; }
			set {
				if (_hasLevel == value) {
					return;
				}
				
				_hasLevel = value;
				NotifyProperty("HasLevel", value);
			}
		}
		
		
		protected override void OnOpen()
		{
			// Sorting by Index turns levels with indices 3, 1, 2 into 1, 2, 3, and the first one
			// becomes the default selection.
			this.LevelsFiltered = Service.Levels
				.Where(o => !o.IsMain && o.Enabled)
				.OrderBy(o => o.Index).ToArray();
				
			this.LevelInfo = this.LevelsFiltered.FirstOrDefault();
			// An empty list leaves LevelInfo null and HasLevel false before the error is logged.
			if (!LevelsFiltered.Any()) {
				Debug.LogError("No Level data found");
			}
		}

		/// <summary>
		/// OnLevelLoading also receives LevelLoading; this handler only sets the flag.
		/// </summary>
		[Subscribe]
		public void OnLevelLoad(LevelLoading m)
		{
			IsLoading = true;
		}

		public void LoadLobby()
		{
			this.IsBusy = true;
			this.Service.LoadMain();
		}

		public void ResetScene()
		{
			this.IsBusy = true;
			this.Service.ResetLevel();
		}

		public void LoadLevel(ILevelInfo l)
		{
			this.LevelInfo = l;
		}

		public void Random()
		{
			// Draws from the list built in OnOpen, so the view must have been opened first.
			var l = this.LevelsFiltered.Random();
			this.LoadLevel(l);
		}

		[Subscribe]
		public void OnLevelLoaded(LevelLoaded m)
		{
			IsLoading = false;
			LevelInfo = null;
		}

		[Subscribe]
		public void OnLevelLoading(LevelLoading m)
		{
			IsLoading = true;
			LevelInfo = m.Level;
		}

		public void Back()
		{
			this.LevelInfo = null;
			Close();
		}

		public void Continue()
		{
			Close();
		}
	}
}
