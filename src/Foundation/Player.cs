/*
 * Holds one networked player's identity, connection flags and rank state as a bindable object.
 * Most properties with a backing field raise a change notification through NotifyProperty, and
 * only when the new value differs from the stored one. Prestige is the input for rank: the
 * BadgeService subscriber computes a rank from it and writes Badge, RankName, RankNextName,
 * PrestigeNext and IsRankComplete back onto the player. Those five fields, like IsLocalConnection
 * and IsSelf, are kept out of JSON, so only identity, connection, prestige and language data
 * travels.
 */
using System;
using UnityEngine;
using Mvvm;

namespace Foundation
{
    /// <summary>
    /// Represents a Server Connect Client User
    /// </summary>
    [System.Serializable]
    public class Player : BindableObject, IEquatable<Player>, IUserObject, IMessengerObject
    {
        /// <summary>
        /// Player identity used by Equals.
        /// </summary>
        public string PlayerId { get; set; }

        public int ConnectionId { get; set; }

        public bool IsAI { get; set; }

        /// <summary>
        /// JsonExclude keeps this local-only flag out of serialized data.
        /// </summary>
        [JsonExclude]
        public bool IsLocalConnection { get; set; }

        /// <summary>
        /// Unlike the properties below, Rank is a plain auto-property and raises no change
        /// notification when set.
        /// </summary>
        public int Rank { get; set; }
   
        /// <summary>
        /// Is this client also the Host
        /// </summary>
        public bool IsAuthority
        {
            get { return this._isAuthority; }
            set
            {
                // Returning early when the value is unchanged means repeated assignments of the
                // same flag raise no event.
                if (this._isAuthority == value)
                {
                    return;
                }
                this._isAuthority = value;
                // The field is stored before notifying, so a listener that reads IsAuthority
                // during the event sees the new value.
                this.NotifyProperty("IsAuthority", value);
            }
        }
        private bool _isAuthority;

        public int Index
        {
            get { return this._index; }
            set
            {
                if (this._index == value)
                {
                    return;
                }
                this._index = value;
                this.NotifyProperty("Index", value);
            }
        }
        private int _index;

		/// <summary>
		/// Uses the same compare, store, then notify pattern as IsAuthority and Index.
		/// </summary>
		public bool CanKick
		{
			get { return this._canKick; }
			set
			{
				if (this._canKick == value)
				{
					return;
				}
				this._canKick = value;
				this.NotifyProperty("CanKick", value);
			}
		}
		private bool _canKick;

        #region IUserObject

        /// <summary>
        /// UserId is separate from PlayerId; only PlayerId takes part in Equals.
        /// </summary>
        public string UserId { get; set; }

        public string UserName { get; set; }

        [JsonExclude]
        public bool IsSelf { get; set; }

        /// <summary>
        /// BadgeService.CalcRank picks the rank from this value; e.g. 600 yields Gold with next
        /// rank Masters at 1000.
        /// </summary>
        public int Prestige
        {
            get { return this._prestige; }
            set
            {
                if (this._prestige == value)
                {
                    return;
                }
                this._prestige = value;
                this.NotifyProperty("Prestige", value);
            }
        }
        private int _prestige;

        /// <summary>
        /// Serialized with the player as it stands.
        /// </summary>
        public int cD { get; set; }

        public string language { get; set; }

        /// <summary>
        /// Badge and rank fields are derived locally from Prestige, so they are kept out of
        /// serialized data.
        /// </summary>
        [JsonExclude]
        public Texture2D Badge
        {
            get { return _badge; }
            set
            {
                // Texture2D uses Unity's object equality, so assigning the same texture again
                // raises no notification.
                if (this._badge == value)
                {
                    return;
                }

                this._badge = value;
                this.NotifyProperty("Badge", value);
            }
        }

        [JsonExclude]
        public string RankName
        {
            get { return _rankName; }
            set
            {
                // Strings compare by value, so an equal name from a different string instance
                // raises no notification.
                if (this._rankName == value)
                {
                    return;
                }
                this._rankName = value;
                this.NotifyProperty("RankName", value);

            }
        }

        [JsonExclude]
        public string RankNextName
        {
            get { return _rankNextName; }
            set
            {
                if (this._rankNextName == value)
                {
                    return;
                }
                this._rankNextName = value;
                this.NotifyProperty("RankNextName", value);
            }
        }

        /// <summary>
        /// BadgeService sets this to 0 when there is no next rank, together with an empty
        /// RankNextName and IsRankComplete true.
        /// </summary>
        [JsonExclude]
        public int PrestigeNext
        {
            get { return _prestigeNext; }
            set
            {
                if (this._prestigeNext == value)
                {
                    return;
                }
                this._prestigeNext = value;
                this.NotifyProperty("PrestigeNext", value);
            }
        }

        [JsonExclude]
        public bool IsRankComplete
        {
            get { return _isRankComplete; }
            set
            {
                if (this._isRankComplete == value)
                {
                    return;
                }

                this._isRankComplete = value;
                this.NotifyProperty("IsRankComplete", value);
            }
        }

        /// <summary>
        /// The backing fields carry JsonExclude as well as their properties.
        /// </summary>
        [JsonExclude]
        private Texture2D _badge;

        [JsonExclude]
        private string _rankName;

        [JsonExclude]
        private string _rankNextName;

        [JsonExclude]
        private int _prestigeNext;

        [JsonExclude]
        private bool _isRankComplete;

        #endregion


        /// <summary>
        /// Players are equal when their PlayerId matches; other must not be null.
        /// </summary>
        public bool Equals(Player other)
        {
            return other.PlayerId == PlayerId;
        }
    }
}
