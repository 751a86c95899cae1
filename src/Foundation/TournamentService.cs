/*
 * Saves match records to Parse and reads them back in pages, either all matches or one player's
 * matches, both newest first. WriteDto and ReadDto map between TournamentRecord and an untyped
 * TournamentDetail row. Player ids are stored twice: as a comma-joined string for filtering, and
 * inside a JSON copy of the player list. Each public call resets one of two UnityTask objects
 * built in Awake, starts a coroutine that polls the Parse task each frame, and hands that task
 * back for the caller to watch.
 */
namespace Foundation
{
    using System.Collections;
    using System.Linq;
    using Mvvm;
    using Mvvm.Plugins;
    using UnityEngine;
    using global::Parse;

    /// <summary>
    /// Gets a list of top matches using Parse.
    /// </summary>
    [AddComponentMenu("Foundation/Services/TournamentService")]
    public class TournamentService : LobbyBehaviour , ITournamentService
    {
        /// <summary>
        /// service reports back to async caller who is waiting for request to come back.
        /// </summary>
        public UnityTask<TournamentRecord[]> LoadTask;
        public UnityTask                     SaveTask;

        /// <summary>
        /// Unity only supports Awake on MonoBehaviours.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            
            // Both task objects are created here and reused by every call, so Save and the loads
            // need Awake to have run first.
            SaveTask = new UnityTask();
            LoadTask = new UnityTask<TournamentRecord[]>();
        }
        
        
        public UnityTask Save(TournamentRecord record)
        {
            // The record is converted before the task is reset, so a throw from WriteDto leaves
            // SaveTask as it was.
            var dto = WriteDto(record);

            // start task
            SaveTask.Clear();
            SaveTask.IsBusy = true;
            // The coroutine starts after SaveTask is cleared, as a save that finishes at once
            // returns the task before StartCoroutine does.
            StartCoroutine(SaveAsync(dto));
            return SaveTask;
        }

        private IEnumerator SaveAsync(ParseObject dto)
        {
            // load asynchronously
            var task = dto.SaveAsync();
            while (!task.IsCompleted)
            {
                yield return 1;
            }

            // Only a faulted save reports an error; any other completion returns success to the
            // caller.
            if (task.IsFaulted)
            {
                SaveTask.ReturnError("Save Tournament Failed");
                Debug.LogError("Save Tournament Failed");
                Debug.LogException(task.Exception);
            }
            else
            {
                Debug.Log("Saved Tournament");
                SaveTask.Return();
            }
        }


        /// <summary>
        /// Takes query from screen.
        /// </summary>
        public UnityTask<TournamentRecord[]> GetPlayerMatches(string userId, int take, int skip)
        {
            // start task
            LoadTask.Clear();
            LoadTask.IsBusy = true;
            StartCoroutine(GetPlayerMatchesAsync( userId, take, skip));
            return LoadTask;
        }

        /// <summary>
        /// Each match stores its players' ids as one comma-separated string. The query therefore
        /// finds rows whose UserIds text contains userId, newest StartedOn first, paged by skip and
        /// take.
        /// </summary>
        private IEnumerator GetPlayerMatchesAsync( string userId, int take, int skip)
        {
            // load asynchronously
            var task = ParseObject.GetQuery("TournamentDetail")
                .WhereContains("UserIds", userId)
                .OrderByDescending("StartedOn")
                .Skip(skip)
                .Limit(take)
                .FindAsync();

            while (!task.IsCompleted)
            {
                yield return 1;
            }

            if (task.IsFaulted)
            {
                LoadTask.ReturnError("Load Tournament Failed");
                Debug.LogError("Load Tournament Failed");
                Debug.LogException(task.Exception);
            }
            else
            {
                Debug.Log("Load Tournament");
                // Read into an array, the type LoadTask.Result casts to.
                var result = task.Result.Select(o => ReadDto(o)).ToArray();
                LoadTask.Return(result);
            }
        }

        /// <summary>
        /// Takes query from screen.
        /// </summary>
        public UnityTask<TournamentRecord[]> GetAllMatches(int take, int skip)
        {
            // start task
            LoadTask.Clear();
            // GetAllMatches and GetPlayerMatches share LoadTask, so starting one clears the task
            // the other returned.
            LoadTask.IsBusy = true;
            StartCoroutine(GetAllMatchesAsync(take, skip));
            return LoadTask;
        }

        /// <summary>
        /// Uses the same paging and newest-first order as the player query, without the user
        /// filter.
        /// </summary>
        private IEnumerator GetAllMatchesAsync(int take, int skip)
        {
            // load asynchronously
            var task = ParseObject.GetQuery("TournamentDetail")
                .OrderByDescending("StartedOn")
                .Skip(skip)
                .Limit(take)
                .FindAsync();

            while (!task.IsCompleted)
            {
                yield return 1;
            }

            if (task.IsFaulted)
            {
                LoadTask.ReturnError("Load Tournament Failed");
                Debug.LogError("Load Tournament Failed");
                Debug.LogException(task.Exception);
            }
            else
            {
                Debug.Log("Load Tournament");
                var result = task.Result.Select(o => ReadDto(o)).ToArray();
                LoadTask.Return(result);
            }
        }

        /// <summary>
        /// Maps a record onto an untyped TournamentDetail row; each key written here is the key
        /// ReadDto reads back.
        /// </summary>
        private ParseObject WriteDto(TournamentRecord record)
        {
            var obj = new ParseObject("TournamentDetail");
            obj["MatchId"] = record.MatchId;
            obj["WinnerId"] = record.WinnerId;
            obj["IsTie"] = record.IsTie;
            obj["MapName"] = record.MapName;
            obj["Turns"] = record.Turns;
            obj["TurnLimit"] = record.TurnLimit;
            obj["Prestige"] = record.Prestige;
            obj["StartedOn"] = record.StartedOn;
            obj["EndedOn"] = record.EndedOn;
            obj["BattleLength"] = record.BattleLength;
            // Record.Players must be non-null; players with ids "a" and "b" are stored as "a,b"
            // for the UserIds filter.
            var userIds = record.Players.Select(o => o.UserId).ToArray();
            obj["UserIds"] = string.Join(",", userIds);
            // The full player list is kept as one JSON string field, from which ReadDto restores
            // the TournamentPlayer objects.
            var usersdata = JsonMapper.ToJson( record.Players.ToArray());
            obj["UserData"] = usersdata;
            return obj;
        }

        /// <summary>
        /// Rebuilds a TournamentRecord from a fetched row, reading each field by the same key and
        /// type that WriteDto wrote.
        /// </summary>
        private TournamentRecord ReadDto(ParseObject obj)
        {
            var result = new TournamentRecord();
            result.MatchId = obj.Get<string>("MatchId");
            result.WinnerId = obj.Get<string>("WinnerId");
            result.IsTie = obj.Get<bool>("IsTie");
            result.MapName = obj.Get<string>("MapName");
            result.Turns = obj.Get<int>("Turns");
            result.TurnLimit = obj.Get<int>("TurnLimit");
            result.Prestige = obj.Get<int>("Prestige");
            result.StartedOn = obj.Get<System.DateTime>("StartedOn");
            result.EndedOn = obj.Get<System.DateTime>("EndedOn");
            result.BattleLength = obj.Get<int>("BattleLength");
            var usersdata = obj.Get<string>("UserData");
            // The UserData JSON is parsed back into a TournamentPlayer array, reversing the
            // JsonMapper.ToJson call in WriteDto.
            result.Players = JsonMapper.ToObject<TournamentPlayer[]>(usersdata);
            return result;
        }

    }
}
