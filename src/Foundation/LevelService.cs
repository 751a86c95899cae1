using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mvvm;
using UnityEngine;

namespace Foundation
{
    /// <summary>
    /// Loads levels: the exported ILevelInfos are the levels, the IsMain one the main level. A load
    /// announces LevelLoading and LobbyState.UnloadLevel, loads the level's scene, then announces
    /// LevelLoaded and LobbyState.MainLevel or GameLevel.
    /// </summary>
    [AddComponentMenu("Foundation/Services/LevelService")]
    public class LevelService : LobbyBehaviour, ILevelService
    {
        private ILevelInfo _main;

        public bool IsLoading { get; set; }

        public ILevelInfo Current { get; set; }

        public ILevelInfo Main
        {
            get { return _main ?? Levels.FirstOrDefault(o => o.IsMain); }
            set { _main = value; }
        }

        public List<ILevelInfo> Levels
        {
            get { return Injector.GetAll<ILevelInfo>().ToList(); }
        }

        public ILevelInfo GetLevel(string levelId)
        {
            return Levels.FirstOrDefault(o => o.Id == levelId);
        }

        public void LoadMain()
        {
            LoadLevel(Main);
        }

        public void ResetLevel()
        {
            LoadLevel(Current);
        }

        public void LoadLevel(ILevelInfo level)
        {
            StartCoroutine(LoadAsync(level));
        }

        /// <summary>
        /// The lobby starts in the main level's scene: announce it once the lobby is ready.
        /// </summary>
        protected override void OnReady()
        {
            base.OnReady();
            Current = Levels.FirstOrDefault(o => o.SceneId == Application.loadedLevelName) ?? Main;
            Messenger<LobbyState>.Publish(Current != null && Current.IsMain ? LobbyState.MainLevel : LobbyState.GameLevel);
        }

        private IEnumerator LoadAsync(ILevelInfo level)
        {
            IsLoading = true;
            new LevelLoading { Level = level }.Publish();
            Messenger<LobbyState>.Publish(LobbyState.UnloadLevel);

            // The scene is replaced at the end of this frame.
            Application.LoadLevel(level.SceneId);
            yield return null;

            Current = level;
            IsLoading = false;
            new LevelLoaded { Level = level }.Publish();
            Messenger<LobbyState>.Publish(level.IsMain ? LobbyState.MainLevel : LobbyState.GameLevel);
        }
    }
}
