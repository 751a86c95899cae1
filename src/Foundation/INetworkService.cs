/*
 * Contract for multiplayer networking: finding, joining, reconnecting to and starting hosted games
 * as UnityTask operations, registering the local game, and reporting the authority id, own id and
 * connection ids. It also controls a message queue and buffer, and publishes messages.
 */
namespace Foundation
{
    public interface INetworkService
    {
        bool IsConnected { get; }

        bool IsClient { get; }
        bool IsAuthority { get; }

        //Game Management
        UnityTask<HostGame[]> FindGames();
        UnityTask Connect(HostGame model);
        UnityTask ConnectRandom();
        UnityTask Reconnect();
        UnityTask StartGame();

        void Disconnect();

        void RegisterGame();
        void UnregisterGame();

        int AuthorityId { get; }
        int ConnectionId {get;}
        int[] Connections { get; }

        //Network Controll
        void EnableQueue();
        void DisableQueue();

        void ClearBuffer();

        void SetPrefix(int prefix);

        //Publishing
        void Publish(NetworkTarget mode, object message);
        /// <summary>
        /// Sends to one connection id instead of a NetworkTarget group.
        /// </summary>
        void Publish(int clientId, object message);

        void SetCloudRegion(CloudServerRegion region);
    }
}
