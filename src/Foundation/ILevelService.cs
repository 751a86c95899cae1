/*
 * Describes levels and a service that loads them. ILevelInfo gives a level's id, scene id, index,
 * main flag and display data. ILevelService tracks a loading flag, the current level, the main
 * level and the level list, and can look up a level by id, load a level or reset it.
 */
using System.Collections.Generic;
using Mvvm;
using UnityEngine;

namespace Foundation {

    public interface ILevelInfo {

        string Id {get;}
        string SceneId {get;}
        int Index { get; }
        bool IsMain { get; }

        [SerializeField]
        string Name { get; }

        [SerializeField]
        bool Enabled { get; }

        [SerializeField]
		string Tags { get; }

        [SerializeField]
        Color Color { get; }

        [SerializeField]
        Texture2D Image { get; }
	}

    public interface ILevelService 
    {
        bool IsLoading { get; set; }
        ILevelInfo Current { get; set; }
        ILevelInfo Main { get; set; }

        List<ILevelInfo> Levels { get; }

        ILevelInfo GetLevel(string levelId);

        void LoadMain();
        void ResetLevel();
        void LoadLevel(ILevelInfo level);
    }
}
