/*
 * Contract for saving tournament records and paging through them, for one user or for all, with
 * take and skip counts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Foundation
{
    public interface ITournamentService {
        UnityTask Save(TournamentRecord record);
        UnityTask<TournamentRecord[]> GetPlayerMatches(string userId, int take, int skip);
        UnityTask<TournamentRecord[]> GetAllMatches(int take, int skip);
    }
}
