/*
 * Declares user contracts. IUserService holds the current profile, saves it and pages profile
 * lookups with take and skip. IUserObject carries identity, language, rank and prestige data.
 * IUserWelcome has an index and a routine that shows a welcome UI for a profile.
 */
using Mvvm;

namespace Foundation {

    public interface IUserService
	{
        IUserProfile Profile { get; }

        void Save();
        UnityTask<IUserProfile[]> GetProfiles(string query, int take, int skip);
        UnityTask<IUserProfile[]> GetProfiles(int take, int skip);
        UnityTask<IUserProfile> GetProfile(string userId);
    }

}
namespace Foundation
{
    public interface IUserObject {
        string UserId { get; set; }
        string UserName { get; set; }

        [JsonExclude]
        bool IsSelf { get; set; }
        int Prestige { get; set; }
        int Rank { get; set; }
        int cD { get; set; }
        string language { get; set; }

        UnityEngine.Texture2D Badge { get; set; }
        string RankName { get; set; }
        bool IsRankComplete { get; set; }
        string RankNextName { get; set; }
        int PrestigeNext { get; set; }

    }
}
namespace Foundation
{
    public interface IUserWelcome {
        int Index { get; }

        /// <summary>
        /// Returns an IEnumerator, so a caller can step it, for example as a Unity coroutine.
        /// </summary>
        System.Collections.IEnumerator ShowWelcomeUI(IUserProfile profile);
    }
}
