using System;
using System.Linq;

using Mvvm;
using UnityEngine;

namespace Foundation
{
    [AddComponentMenu("Foundation/Services/BadgeService")]
    public class BadgeService : LobbyBehaviour
    {
        [Import]
        public IAuthentication Authentication { get; set; }

        [Import]
        public IUserService UserService { get; set; }
      
        [Serializable]
        public class RankInfo
        {
            public int Id;

            public Texture2D Image;

            public string Name;

            public string NameKey;

            public bool IsLocalized;

            public int Prestige;
        }

        /// <summary>
        /// Ranks are listed in Inspector order with Id equal to array position; Bronze has Id 0 and
        /// needs 0 prestige.
        /// </summary>
        [SerializeField]
        public RankInfo[] Ranks = new RankInfo[] 
            {
                new RankInfo{ Name = "Bronze" },
                new RankInfo{ Id = 1, Name = "Silver", Prestige = 200}, 
                new RankInfo{ Id = 2, Name = "Gold", Prestige = 500}, 
                new RankInfo{ Id = 3, Name = "Masters", Prestige = 1000}
            };

		/// <summary>
		/// Rank id at which progression stops; compared against earned.Id.
		/// </summary>
		public int highestRankID = 14;
        /// <summary>
        /// Gets a Rank Info
        /// </summary>
        /// <param name="rankId"></param>
        /// <returns></returns>
        private RankInfo GetRank(int rankId)
        {
            // Returns null when no rank has this id.
            return Ranks.FirstOrDefault(o => o.Id == rankId);
        }

        /// <summary>
        /// Calcs the Rank of an Prestige and Returns the Rank Id
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public RankInfo CalcRank(int points)
        {
            // Picks the highest threshold not above points; e.g. 600 points gives Gold (500).
            // Points below every threshold fall back to index 0.
            int id = 0;
            int highestPrestige = 0;
            for (int i = 0; i < Ranks.Length; i++)
            {
                if (Ranks[i].Prestige <= points &&
                    Ranks[i].Prestige >= highestPrestige)
                {
                    id = i;
                    highestPrestige = Ranks[i].Prestige;                    
                }
            }

            // Returns by array index, not Id, so Ranks must be non-empty.
            return Ranks[id];
        }

        /// <summary>
        /// Gets the Rank Badge Image for the specified Rank ID
        /// </summary>
        /// <param name="rankId"></param>
        /// <returns></returns>
        public Texture2D GetRankImage(int rankId)
        {
            // Throws if no rank has the given id.
            return GetRank(rankId).Image;
        }

        [Subscribe]
        public void GetRank(IUserObject user)
        {
            var earned = CalcRank(user.Prestige);
            user.Badge = earned.Image;
            user.RankName = earned.Name;
			// At the top rank, or with no rank above the earned one, there is no next rank, so the
			// next-rank fields are cleared.
			if (earned.Id == this.highestRankID || GetRank(earned.Id + 1) == null)
            {
                user.IsRankComplete = true;
                user.PrestigeNext = 0;
                user.RankNextName = string.Empty;
            }
            else
            {
                // The next rank is found by Id plus one.
                var next = Ranks.FirstOrDefault(o => o.Id == earned.Id + 1);
                user.IsRankComplete = false;
                user.PrestigeNext = next.Prestige;
                user.RankNextName = next.Name;
            }
        }

        [Subscribe]
        public override void OnLocalization(LocalizationService s)
        {
            foreach (var rank in Ranks)
            {
                if (rank.IsLocalized)
                {
                    // Only ranks marked localized get a translated name; others keep their
                    // Inspector name.
                    rank.Name = s.Get(rank.NameKey);
                }
            }
        }
    }
}
