using Mvvm;

namespace Foundation
{
    /// <summary>
    /// Published when a host connection is made.
    /// </summary>
    public class HostConnect : IMessengerObject
    {
        /// <summary>
        /// Is this a local host
        /// </summary>
		public bool IsAuthority { get; set; }
    }

    /// <summary>
    /// Host Disconnected
    /// </summary>
    public class HostDisconnect : IMessengerObject
    {
        /// <summary>
        /// True when the host went away through a lost connection rather than a normal disconnect.
        /// </summary>
        public bool LostConnection { get; set; }
    }

    /// <summary>
    /// Host Changed
    /// </summary>
    public class HostChanged : IMessengerObject
    {
        /// <summary>
        /// True when the new host is this machine.
        /// </summary>
        public bool IsLocal { get; set; }

        public int ConnectionId { get; set; }
    }

    /// <summary>
    /// Client Connected to the Host
    /// </summary>
    public class ClientConnected : IMessengerObject
    {
        /// <summary>
        /// Is this client the local client
        /// </summary>
		public bool IsSelf { get; set; }

        /// <summary>
        /// Is this client also the host
        /// </summary>
        public bool IsAuthority { get; set; }

        /// <summary>
        /// The Client Id
        /// </summary>
        public int ConnectionId { get; set; }
    }

    /// <summary>
    /// Client Disconnected From the Host
    /// </summary>
    public class ClientDisconnected : IMessengerObject
    {
        /// <summary>
        /// True when the disconnected client is the local one.
        /// </summary>
        public bool IsSelf { get; set; }

        public int ConnectionId { get; set; }
    }

    /// <summary>
    /// Represents a Host Game
    /// </summary>
    public class HostGame : BindableObject
    {
        /// <summary>
        /// Opaque host payload passed through untouched by this class.
        /// </summary>
        public object HostData { get; set; }

        /// <summary>
        /// Current Player Count
        /// </summary>
		public int PlayerCount { get; set; }

        /// <summary>
        /// Maximum Player Count
        /// </summary>
        public int PlayerMaximum { get; set; }

        /// <summary>
        /// Free slots; goes negative if PlayerCount exceeds PlayerMaximum.
        /// </summary>
        public int PlayerSpace
        {
            get { return PlayerMaximum - PlayerCount; }
        }

        public string PlayerInfo { get; set; }

        public bool IsFull
        {
            get
            {
                // Uses less-or-equal so an overfilled game still counts as full.
                return this.PlayerSpace <= 0;
            }
        }

        /// <summary>
        /// Is this Game in the Lobby
        /// </summary>
        public bool IsLobby
        {
            get { return this._isLobby; }
            set
            {
                // Setters skip unchanged values so bindings are not notified without a real
                // change.
                if (this._isLobby == value)
                {
                    return;
                }
                this._isLobby = value;
                this.NotifyProperty("IsLobby", value);
            }
        }
        private bool _isLobby;

        public string MapName
        {
            get { return this._mapName; }
            set
            {
                if (this._mapName == value)
                {
                    return;
                }
                this._mapName = value;
                this.NotifyProperty("MapName", value);
            }
        }

        public string PrestigePoints
        {
            get { return this._prestigePoints; }
            set
            {
                if (this._prestigePoints == value)
                {
                    return;
                }
                this._prestigePoints = value;
                this.NotifyProperty("PrestigePoints", value);
            }
        }

        public string HostName
        {
            get { return this._hostName; }
            set
            {
                if (this._hostName == value)
                {
                    return;
                }

                this._hostName = value;
                this.NotifyProperty("HostName", value);
            }
        }

        /// <summary>
        /// Map Name
        /// </summary>
        private string _mapName;

        /// <summary>
        /// Prestige
        /// </summary>
        private string _prestigePoints;

        /// <summary>
        /// Host Name
        /// </summary>
        private string _hostName;
    }

    /// <summary>
    /// Published with a client's lag reading and the icon and colour used to show it.
    /// </summary>
    public class ClientLag : IMessengerObject
    {
        public bool IsSelf { get; set; }

        public int ConnectionId { get; set; }

        public int Time { get; set; }

        public LagEnum Code { get; set; }

        public UnityEngine.Texture2D Icon { get; set; }

        public UnityEngine.Color Color { get; set; }
    }

    public class PlayerAdded : IMessengerObject
    {
        /// <summary>
        /// Published when a player joins.
        /// </summary>
        public Player Player;
    }

    public class PlayerRemoved : IMessengerObject
    {
       /// <summary>
       /// Published when a player leaves.
       /// </summary>
       public Player Player; 
    }
}
