using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mvvm;
using UnityEngine;

namespace Foundation
{
    /// <summary>
    /// The online host menu; the main menu opens it once the player is signed in.
    /// </summary>
    [AddComponentMenu("Foundation/Views/BFHostMenu")]
    public class BFHostMenu : LobbyViewBase
    {
        HostGame[] _games = new HostGame[0];

        [Import]
        public INetworkService NetworkService { get; set; }

        [Import]
        public IPlayerService PlayerService { get; set; }

        public HostGame[] Games
        {
            get { return _games; }
            set
            {
                if (_games == value) return;
                _games = value;
                NotifyProperty("Games", value);
            }
        }

        /// <summary>
        /// The players in the game, this peer's among them.
        /// </summary>
        public Player[] Players
        {
            get { return PlayerService.GetPlayers(); }
        }

        public IEnumerator Refresh()
        {
            var task = NetworkService.FindGames();
            yield return StartCoroutine(Run(task));
            Games = task.Result ?? new HostGame[0];
        }

        /// <summary>
        /// Lists this peer's game, making it first if not in one.
        /// </summary>
        public void Host()
        {
            NetworkService.RegisterGame();
        }

        public IEnumerator Join(HostGame game)
        {
            return Run(NetworkService.Connect(game));
        }

        public IEnumerator JoinRandom()
        {
            return Run(NetworkService.ConnectRandom());
        }

        public void Back()
        {
            NetworkService.UnregisterGame();
            NetworkService.Disconnect();
            Close();
        }

        /// <summary>
        /// By the host with the opponent in the game: a quick battle's setup on the level picked,
        /// the host player one and the opponent player two, sent to the opponent in one message.
        /// </summary>
        public IEnumerator StartBattle()
        {
            if (Players.Length < 2)
            {
                Notice.Warning("The opponent is missing.");
                yield break;
            }
            var task = NetworkService.StartGame();
            yield return StartCoroutine(Run(task));
            if (task.Error)
                yield break;

            // The level, as for a quick battle
            IsHidden = true;
            var levelMenu = this.Resolve<BFLevelMenu>();
            yield return StartCoroutine(levelMenu.OpenAsync());
            IsHidden = false;
            if (null == levelMenu.LevelInfo)
                yield break;

            this.Resolve<BFMainMenu>().SetUpQuickBattle();
            Globals.Instance.currentGameType = GameType.MultiPlayerOnline;
            Globals.Instance.currentMission.terrainName = levelMenu.LevelInfo.SceneId;
            var players = Players.OrderBy(o => !o.IsSelf).ToArray();
            for (int i = 0; i < players.Length; i++)
            {
                var stats = Globals.Instance.playerList[i];
                stats.playerType = OwnerType.Player;
                stats.playerName = players[i].UserName;
                stats.connectionId = players[i].ConnectionId;
                // LevelSetupManager places online ships on these markers of their group.
                for (int j = 0; j < stats.playerShips.size; j++)
                    stats.playerShips[j].objectPositionID = j;
            }

            var setup = new BattleSetupRPC { Mission = Globals.Instance.currentMission, Players = Globals.Instance.playerList };
            NetworkService.Publish(NetworkTarget.Others, setup);
            OnBattleSetup(setup);
        }

        /// <summary>
        /// The host's setup, on the host as sent and on the opponent as received: into Globals, this
        /// peer's player found by its connection, and the level loaded.
        /// </summary>
        [Subscribe]
        public void OnBattleSetup(BattleSetupRPC m)
        {
            Globals.Instance.currentGameType = GameType.MultiPlayerOnline;
            Globals.Instance.currentMission = m.Mission;
            Globals.Instance.playerList = m.Players;
            PlayerService.LocalPlayer.Index = m.Players.FindIndex(o => o.connectionId == NetworkService.ConnectionId);
            var levels = this.Resolve<ILevelService>();
            levels.LoadLevel(levels.GetLevel(m.Mission.terrainName));
        }

        /// <summary>
        /// Waits for a network task; its error is shown as a notice.
        /// </summary>
        private IEnumerator Run(UnityTask task)
        {
            yield return StartCoroutine(task);
            if (task.Error)
                ErrorMessage = task.Message;
        }

        public class BattleSetupRPC : IMessengerObject
        {
            public MissionStats Mission;
            public List<PlayerStats> Players;
        }
    }
}
