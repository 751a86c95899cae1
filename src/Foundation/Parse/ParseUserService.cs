/*
 * Loads the signed-in player's profile during lobby loading, and when Parse has none it creates,
 * welcomes and saves a new one. It then serves profile lookups and saves for the rest of the game.
 * Every request follows one pattern: clear a shared UnityTask, mark it busy, start a coroutine
 * that polls a Parse task once per frame, then fill the UnityTask with a result or an error. Awake
 * registers ParseProfile so queries return that type. LoadAsync has to finish first, because Save,
 * SaveNowAsync and the prestige ranking read the cached profile.
 */
namespace Foundation.Parse
{
    using System;
    using System.Collections;
    using System.Linq;
    using Mvvm;
    using UnityEngine;
    using global::Parse;

    /// <summary>
    /// Gets a list of top profiles using Parse.
    /// </summary>
    [AddComponentMenu("Foundation/Services/ParseUserService")]
    public class ParseUserService : LobbyBehaviour, IRequireLoad, IUserService
    {
        /// <summary>
        /// The signed-in user's profile, exposed through Profile; it is null until LoadServiceAsync
        /// finishes and again after UnLoad.
        /// </summary>
        protected ParseProfile InnerProfile;

        /// <summary>
        /// Error name from Localization file.
        /// </summary>
        [Localized("Services_ConnectionError")]
        protected string ErrorDescription = "Failed to connect with database !";
        
        /// <summary>
        /// Error name from Localization file (not important as its rare).
        /// </summary>
        [Localized("Services_TimeoutError")]
        [HideInInspector]
        public string ServicesTimeoutError = "Service timed out.";

        /// <summary>
        /// Chooses the Prestige sort direction for GetProfiles(take, skip), where true lists the
        /// highest first.
        /// </summary>
        public bool OrderScoresDescending = true;

        /// <summary>
        /// Each request method clears and reuses one of these shared task objects, so a new call
        /// resets the same instance an earlier caller may still hold.
        /// </summary>
        public UnityTask<IUserProfile> GetTask = new UnityTask<IUserProfile>();
        public UnityTask<IUserProfile[]> LoadTask = new UnityTask<IUserProfile[]>();


        /// <summary>
        /// Authentication service providing the current user's name and registration state.
        /// </summary>
        [Import]
        public IAuthentication Authentication { get; set; }

        [Import]
        public ICensorService Censor { get; set; }
        
        /// <summary>
        /// Passed back from NavigationView after LoadAsync finished.
        /// </summary>
        public UnityTask LoadServiceTask = new UnityTask();


        /// <summary>
        /// Unity only supports Awake on MonoBehaviours.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            
            // we want transparent access from our client to the object id fields, we need to register
            global::Parse.ParseObject.RegisterSubclass<ParseProfile>();
        }

        /// <summary>
        /// True once the profile has been loaded.
        /// </summary>
        public bool IsLoaded { get; set; }

        /// <summary>
        /// position for the service in list 
        /// </summary>
        public int LoadIndex
        {
            get { return 1; }
        }

        /// <summary>
        /// check loginstate and loads profile
        /// </summary>
        public UnityTask LoadAsync()
        {
            // start task
            LoadServiceTask.Clear();
            LoadServiceTask.IsBusy = true;
            // The coroutine finishes LoadServiceTask with either an error or a plain return, and
            // callers watch the returned task.
            StartCoroutine(LoadServiceAsync());
            return LoadServiceTask;
        }

        private IEnumerator LoadServiceAsync()
        {
            //wait one frame for auth to start and verify login
            yield return 1;

            // The query below finds the row whose UserId equals the current Parse user's object
            // id, so ParseUser.CurrentUser has to be set by this point.
            Debug.Log("Loading User Profile");

            // get the profile in a task
            var task = new ParseQuery<ParseProfile>().WhereEqualTo("UserId", ParseUser.CurrentUser.ObjectId).FirstOrDefaultAsync();
            while (!task.IsCompleted)
            {
                yield return 1;
            }

            // A failed query ends loading with the localized connection error and leaves IsLoaded
            // false.
            if (task.IsCanceled || task.IsFaulted)
            {
                // show error 
                Debug.LogError("Failed to load profile");
                LoadServiceTask.ReturnError(ErrorDescription);
                yield break;
            }

            // create profile if it doesnt exist
            if (task.Result == null)
            {
                Debug.Log("Creating User Profile");
                // With no row yet, a fresh profile is built from the authentication name, the
                // current global cD and the system language, starting at zero prestige.
                InnerProfile = new ParseProfile
                {
                    UserId = ParseUser.CurrentUser.ObjectId,
                    UserName = Authentication.UserName,
                    IsSelf = true,
                    Prestige = 0,
                    cD = Globals.Instance.cD,
                    language = Application.systemLanguage.ToString()
                };

                // only registerd users have acl
                if (Authentication.IsRegistered)
                {
                    // Registered users get an ACL that gives them access as owner and gives
                    // everyone read access; guest profiles are saved without one.
                    InnerProfile.ACL = new global::Parse.ParseACL(ParseUser.CurrentUser)
                    {
                        PublicReadAccess = true
                    };
                }

                // publish immediately 
                Profile.Publish();
                // The profile is published just above so UI bound to it can show it while the
                // welcome screens run; every IUserWelcome then runs in ascending Index order, each
                // coroutine finishing before the next starts.
                var welcomes = Injector.GetAll<IUserWelcome>();
                foreach (var welcome in welcomes.OrderBy(o=>o.Index))
                {
                    yield return StartCoroutine(welcome.ShowWelcomeUI(Profile));
                }
                // The new profile is written to Parse only after all welcome screens are done.
                yield return StartCoroutine(SaveNowAsync());
                
            }
            else
            {
                Debug.Log("Loaded User Profile");
                InnerProfile = task.Result;
            }

            // IsSelf is excluded from JSON, so a profile fetched from the server arrives with it
            // false and it must be set here.
            InnerProfile.IsSelf = true;
            InnerProfile.Publish();
            IsLoaded = true;
            // IsLoaded is set before returning, so code reacting to the finished task already sees
            // the loaded state.
            LoadServiceTask.Return();
        }


        /// <summary>
        /// Drops the cached profile, so Profile returns null until LoadAsync runs again.
        /// </summary>
        public void UnLoad()
        {
            IsLoaded = false;
            InnerProfile = null;
        }

        public IUserProfile Profile
        {
            get { return InnerProfile; }
        }

        /// <summary>
        /// Takes query from screen.
        /// </summary>
        public UnityTask<IUserProfile[]> GetProfiles(string query, int take, int skip)
        {
            // start task
            LoadTask.Clear();
            LoadTask.IsBusy = true;
            StartCoroutine(GetProfilesAsync(LoadTask, query, take, skip));
            return LoadTask;
        }

        /// <summary>
        /// This name search keeps only rows whose UserName contains the query, sorts them by name
        /// and pages them by skip and take; for example, take 20 and skip 40 return the third page
        /// of 20.
        /// </summary>
        private IEnumerator GetProfilesAsync(UnityTask<IUserProfile[]> task, string query, int take, int skip)
        {

            // load asynchronously
            var parsequery = new ParseQuery<ParseProfile>()
                .WhereExists("UserName")
                .WhereContains("UserName", query)
                .OrderBy("UserName")
                .Skip(skip)
                .Limit(take)
                .FindAsync();

            while (!parsequery.IsCompleted)
            {
                yield return 1;
            }

            if (parsequery.IsCanceled || parsequery.IsFaulted)
            {
                // The Parse task wraps its failures in an AggregateException, so each inner
                // exception is logged before the task is marked as an error.
                foreach (var e in parsequery.Exception.InnerExceptions)
                {
                    Debug.LogError(e);
                }
                task.Error = true;
                task.Message = ServicesTimeoutError;
            }
            else
            {
                // Each returned profile is published so bound views update; IsSelf is not
                // recomputed on this path.
                task.Result = parsequery.Result.Cast<IUserProfile>().ToArray();
                foreach (var profile in task.Result)
                {
                    profile.Publish();
                }
            }
            task.IsBusy = false;
        }

        /// <summary>
        /// Load all profiles, sorted by best score.
        /// </summary>
        public UnityTask<IUserProfile[]> GetProfiles(int take, int skip)
        {
            // start task
            LoadTask.Clear();
            LoadTask.IsBusy = true;
            StartCoroutine(GetProfilesAsync(LoadTask, take, skip));
            return LoadTask;
        }

        private IEnumerator GetProfilesAsync(UnityTask<IUserProfile[]> task, int take, int skip)
        {

            // load asynchronously
            var query = OrderScoresDescending ? 
                new ParseQuery<ParseProfile>().OrderByDescending("Prestige") : 
                new ParseQuery<ParseProfile>().OrderBy("Prestige");

            // The ranking is sorted by Prestige, descending when OrderScoresDescending is true,
            // and then paged the same way as the name search.
            var parsequery = query.Skip(skip)
                .Limit(take)
                .FindAsync();

            while (!parsequery.IsCompleted)
            {
                yield return 1;
            }

            if (parsequery.IsCanceled || parsequery.IsFaulted)
            {
                foreach (var e in parsequery.Exception.InnerExceptions)
                {
                    Debug.LogError(e);
                }
                task.Error = true;
                task.Message = ServicesTimeoutError;
            }
            else
            {
                task.Result = parsequery.Result.Cast<IUserProfile>().ToArray();
                foreach (var profile in task.Result)
                {
                    // Marks the row of the signed-in user, which relies on Profile being loaded
                    // before this runs.
                    profile.IsSelf = profile.UserId == Profile.UserId;
                    profile.Publish();
                }
            }
            task.IsBusy = false;
        }

        public UnityTask<IUserProfile> GetProfile(string userId)
        {
            // start task
            GetTask.Clear();
            GetTask.IsBusy = true;
            StartCoroutine(GetProfileAsync(GetTask, userId));
            return GetTask;
        }

        private IEnumerator GetProfileAsync(UnityTask<IUserProfile> task, string userId)
        {

            // load asynchronously
            var parsequery = new ParseQuery<ParseProfile>()
                .WhereEqualTo("UserId", userId)
                .FirstOrDefaultAsync();

            while (!parsequery.IsCompleted)
            {
                yield return 1;
            }

            if (parsequery.IsCanceled || parsequery.IsFaulted)
            {
                foreach (var e in parsequery.Exception.InnerExceptions)
                {
                    Debug.LogWarning(e);
                }
                task.Error = true;
                task.Message = "Failed to load user";
            }
            else if (parsequery.Result != null)
            {
                // With no match, Result stays unset and Error stays false, so callers see a
                // finished task with no profile.
                task.Result = parsequery.Result;
                task.Result.Publish();
            }
            task.IsBusy = false;
        }

        /// <summary>
        /// Needs a loaded profile. It refreshes cD and language, starts the save without waiting
        /// for it, reports Prestige to the multiplayer leaderboard and republishes the profile.
        /// </summary>
        public void Save()
        {
            // update local stuff, cd
            Profile.cD = Globals.Instance.cD;
            Profile.language  = Application.systemLanguage.ToString();

            // save it
            StartCoroutine(SaveNowAsync());

            // save leaderboards
            LeaderboardManager.Instance.ReportScore(LeaderboardTypes.MultiplayerScore, Profile.Prestige);

            // update popups
            Profile.Publish();
        }

        public IEnumerator SaveNowAsync()
        {
            // Skips saving when there is no profile or no authenticated Parse user, so nothing is
            // written for signed-out sessions.
            if (InnerProfile == null || ParseUser.CurrentUser == null || !ParseUser.CurrentUser.IsAuthenticated)
                yield break;

            Debug.Log("Saving User Profile");

            // write async
            var task = InnerProfile.SaveAsync();
            while (!task.IsCompleted)
            {
                yield return 1;
            }

            // A successful save ends here; only failed or cancelled saves reach the error
            // reporting below.
            if (!task.IsCanceled && !task.IsFaulted)
                yield break;

            // highest level error that can come back over apis so only worry about this one.
            foreach (var e in task.Exception.InnerExceptions)
            {
                // Each inner exception is read as a ParseException for its code and message, and
                // the message is also shown through Notice.
                var p = (ParseException)e;
                
                // handle all error codes here.
                Debug.Log("Error message " + p.Message);
                Debug.Log("Error code: " + p.Code);
                Notice.LogError(p.Message);
            }
        }

        protected override void OnReady()
        {
            base.OnReady();
        }

    }
}
