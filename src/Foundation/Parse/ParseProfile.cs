namespace Foundation.Parse
{
    using Mvvm;
    using UnityEngine;
    using global::Parse;
    
    /// <summary>
    /// Basic row for userprofile.
    /// Class name will be the name of the table in the DB
    /// </summary>
    [ParseClassName("UserProfile")]
    public class ParseProfile : ParseObject, IUserObject, IUserProfile, IMessengerObject
    {

        /// <summary>
        /// Optional props showing rank status in UI.
        /// Json Exclude means they are not written to db.
        /// </summary>
        [JsonExclude]
        public Texture2D Badge { get; set; }

        /// <summary>
        /// Rank display fields are filled in on the client from Prestige and are never saved.
        /// </summary>
        [JsonExclude]
        public string RankName { get; set; }

        /// <summary>
        /// Set true only for the signed-in player's own profile, so lists can pick it out.
        /// </summary>
        [JsonExclude]
        public bool IsSelf { get; set; }
       
        [JsonExclude]
        public string RankNextName { get; set; }
        
        [JsonExclude]
        public int PrestigeNext { get; set; }

        [JsonExclude]
        public bool IsRankComplete { get; set; }

        /// <summary>
        /// Holds the owning ParseUser object id; lookups of a user's profile filter on this field.
        /// </summary>
        [ParseFieldName("UserId")]
        public string UserId
        {
            get { return GetProperty<string>("UserId"); }
            set { SetProperty(value, "UserId"); } 
        }

        /// <summary>
        /// Rank is now determined Server Side
        /// </summary>
        public int Rank { get; set; }

        
        [ParseFieldName("UserName")]
        public string UserName
        {
            get { return GetProperty<string>("UserName"); }
            set { SetProperty(value, "UserName"); }
        }

        /// <summary>
        /// Prestige is the leaderboard score; profile lists sort on this field.
        /// </summary>
        [ParseFieldName("Prestige")]
        public int Prestige
        {
            get { return GetProperty<int>("Prestige"); }
            set { SetProperty(value, "Prestige"); }
        }

        /// <summary>
        /// Filled from Globals.Instance.cD, cast to int, on profile creation and on every Save.
        /// </summary>
        [ParseFieldName("cD")]
        public int cD
        {
            get { return GetProperty<int>("cD"); }
            set { SetProperty(value, "cD"); }
        }

        /// <summary>
        /// Stored as the Unity SystemLanguage enum name, for example "English", not a culture code.
        /// </summary>
        [ParseFieldName("language")]
        public string language
        {
            get { return GetProperty<string>("language"); }
            set { SetProperty(value, "language"); }
        }
        
    }
}
