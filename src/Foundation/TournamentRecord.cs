using System;

namespace Foundation
{
    /// <summary>
    /// Data Stream for Tournament Match Result
    /// </summary>
    public class TournamentRecord
    {
        /// <summary>
        /// Result of one tournament match, with one entry per player.
        /// </summary>
        public string MatchId { get; set; }

        public string WinnerId { get; set; }

        public bool IsTie { get; set; }

        /// <summary>
        /// The Map Name
        /// </summary>
        public string MapName { get; set; }

        /// <summary>
        /// Turns played, checked against TurnLimit.
        /// </summary>
        public int Turns { get; set; }

        public int TurnLimit { get; set; }
     
        public int Prestige { get; set; }

        /// <summary>
        /// Started On
        /// </summary>
        public DateTime StartedOn { get; set; }

        /// <summary>
        /// Finished On
        /// </summary>
        public DateTime EndedOn { get; set; }

        /// <summary>
        /// Length of battle in Seconds.
        /// </summary>
        public int BattleLength { get; set; }
      
        /// <summary>
        /// All of the players that participated in the Tournament
        /// </summary>
        public TournamentPlayer[] Players { get; set; }
    }

    /// <summary>
    /// One player's result within a tournament match, matched to it by MatchId.
    /// </summary>
    public class TournamentPlayer
    {
        public string MatchId { get; set; }

        public string UserId { get; set; }

        public bool IsWinner { get; set; }

        public int Prestige { get; set; }

        public int Rank { get; set; }

        /// <summary>
        /// Prestige gained from this match, kept apart from the total.
        /// </summary>
        public int PrestigeEarned { get; set; }

        public FactionType Faction { get; set; }
    }
}
