/*
 * Contract for the local player and the known players, with add, remove and sync operations.
 */
namespace Foundation
{
    public interface IPlayerService
    {
        Player LocalPlayer { get; }

        Player[] GetPlayers();
        Player GetPlayer(string playerId);

        void Add(Player p);
        void Remove(Player p);
        void Sync(Player p);
    }
}
