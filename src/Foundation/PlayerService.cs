/*
 * Keeps the list of lobby players and mirrors it across the network. Local changes go through Add,
 * Remove and Sync, which update the list and then send a sync or remove message to the other
 * connections. Incoming messages come back through OnSyncRPC and OnRemoveRPC. Connection events
 * recompute authority and kick rights and push local players to peers that join. Each change is
 * published locally, as PlayerAdded, PlayerRemoved or the player's own publish.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Mvvm;

namespace Foundation
{
    [AddComponentMenu("Foundation/Services/PlayerService")]
    public class PlayerService : LobbyBehaviour, IPlayerService
    {
		/// <summary>
		/// Sets the GetPlayers order: highest Prestige first when true, lowest first when false.
		/// </summary>
		public bool OrderByDecending = true;
		public string DefaultName = "Player1";
		
		[Import]
		public INetworkService HostService { get; set; }
		[Import]
		public IUserService UserService { get ; set; }
		public bool Connected { get; set; }
		public Player LocalPlayer { get; set; }
		
		protected List<Player> Profiles = new List<Player>();
		
		/// <summary>
		/// These message objects are reused for every publish, so their fields hold whatever was
		/// last sent.
		/// </summary>
		protected PlayerRemoved RMessage = new PlayerRemoved();
		protected PlayerAdded AMessage = new PlayerAdded();
		protected PlayerSyncRPC SyncRPCMessage = new PlayerSyncRPC();
		protected PlayerRemoveRPC RemoveRPCMessage = new PlayerRemoveRPC();

		
		public Player[] GetPlayers()
		{
			return OrderByDecending
						? Profiles.OrderByDescending(o => o.Prestige).ToArray()
						: Profiles.OrderBy(o => o.Prestige).ToArray();
		}
		
		public Player GetPlayer(string playerId)
		{
			return Profiles.FirstOrDefault(o => o.PlayerId == playerId);
		}
		
		public void Add(Player p)
		{
			OnAdd(p);
			SyncRPC(p);
		}
		
		public void Remove(Player p)
		{
			OnRemove(p);
			RemoveRPC(p);
		}
		
		public void Sync(Player p)
		{
			SyncRPC(p);
		}
		
		#region Messaging
		[Subscribe]
		public void OnAuthenticate(IAuthentication auth)
		{
			LocalPlayer.UserId = auth.UserId;
			LocalPlayer.UserName = auth.UserName;
			if(HostService!=null)
			{
				LocalPlayer.ConnectionId = HostService.ConnectionId;
			}
		}
		
		[Subscribe]
		public void OnUserProfile(IUserProfile profile)
		{
			if(!profile.IsSelf )
				return;
			LocalPlayer.Prestige = profile.Prestige;
			LocalPlayer.Badge = profile.Badge;
			LocalPlayer.Publish();
		}
		
		[Subscribe]
		public void OnHostChanged(HostChanged m)
		{
			foreach (Player p in Profiles)
			{
				// Only a human player on the new host's connection becomes authority; a player can
				// be kicked only when this side is authority, and never the authority itself.
				p.IsAuthority = (p.ConnectionId == m.ConnectionId) && !p.IsAI;
				p.CanKick = !p.IsAuthority && HostService.IsAuthority;
			}
		}

		[Subscribe]
		public void OnConnect(HostConnect arg)
		{
			Connected = true; 
			LocalPlayer.IsAuthority = arg.IsAuthority;
			LocalPlayer.CanKick = !arg.IsAuthority && HostService.IsAuthority; 
			// Players on this machine take the new connection id and are sent to the others, since
			// LocalPlayer starts with connection id -1.
			foreach (var p in GetPlayers().Where(o=>o.IsLocalConnection).ToArray())
			{
				p.ConnectionId = HostService.ConnectionId;
				SyncRPC(p);
			}
		}
		
		[Subscribe]
		public void OnDisconnect(HostDisconnect arg)
		{
			Connected = false;
			LocalPlayer.IsAuthority = true;
			LocalPlayer.CanKick = false;
			// Remote players are dropped locally without sending a remove message; local ones stay
			// and take the current connection id.
			foreach (var p in GetPlayers().ToArray())
			{
				if(!p.IsLocalConnection)
				{
					OnRemove(p);
					continue;
				}
				p.ConnectionId = HostService.ConnectionId;
				p.Publish();
			}
		}
		
		[Subscribe]
		public void OnPlayerConnect(ClientConnected arg)
		{
			if(arg.IsSelf) return;
			foreach (var p in GetPlayers().Where(o=>o.IsLocalConnection).ToArray())
			{
				// A newcomer is sent each local player directly, without a broadcast to everyone.
				SyncRPC(p, arg.ConnectionId);
			}
		}
		
		[Subscribe]
		public void OnPlayerDisconnect(ClientDisconnected arg)
		{
			if(arg.IsSelf) return;
			foreach (var p in GetPlayers().Where(o=>o.ConnectionId==arg.ConnectionId).ToArray())
			{
				OnRemove(p);
			}
		}
		
		[Subscribe]
		public void OnRemoveRPC(PlayerRemoveRPC m)
		{

			Player p = GetPlayer (m.PlayerId);
			if(p!=null)
			{
				OnRemove(p);
			}
		}
		
		[Subscribe]
		public void OnSyncRPC(PlayerSyncRPC m)
		{
		
			// A sync for a known PlayerId updates the cached object in place and republishes it,
			// so existing references stay current; an unknown PlayerId is added. CanKick is
			// recomputed on this side rather than taken from the sender.
			Player p = Serializer.Deserialize<Player>(m.Data);
			p.CanKick = HostService.IsAuthority && !p.IsAuthority;
			Player cached = GetPlayer(p.PlayerId);
			if(cached==null)
			{
				OnAdd(p);
			}
			else
			{
				Serializer.CopyInto(cached, p);
				cached.Publish();
			}
		}
		#endregion

		protected override void Awake()
		{
			// LocalPlayer is built before base.Awake runs, and a fresh GUID gives it a PlayerId
			// unique to this run.
			LocalPlayer = new Player()
			{
				IsSelf = true,
				IsLocalConnection = true,
				UserName = DefaultName,
				IsAuthority = true,
				CanKick = false,
				ConnectionId = -1,
				PlayerId = Guid.NewGuid().ToString()
			};
			
			base.Awake();
		}
		
		protected override void OnReady()
		{
			base.OnReady();
			Add(LocalPlayer);
		}

        void OnAdd(Player p)
        {
			// A duplicate PlayerId is logged and ignored, so a repeated sync never adds a second
			// entry.
			if (Profiles.Any(o=>o.PlayerId==p.PlayerId))
			{
				Debug.LogError("User already added!"); 
				return;
			}
			Profiles.Add(p);
			p.Publish();
			
			AMessage.Player = p;
			AMessage.Publish();

        }
		
		protected void OnRemove(Player p)
		{
			Profiles.Remove(p);
			p.RemoveCache();
			RMessage.Player = p;
			RMessage.Publish();
		}
        
		protected void SyncRPC(Player p)
		{
			// With no network service or no connection the send is skipped silently, while the
			// caller has already changed the list.
			if(HostService==null) {  return; }
			if(!HostService.IsConnected) { return; }
			
			SyncRPCMessage.Data = Serializer.Serialize(p);
            HostService.Publish(NetworkTarget.Others, SyncRPCMessage); 
		}
		protected void SyncRPC(Player p, int connectionId)
		{
			// Nothing is sent to this side's own connection.
			if(connectionId==HostService.ConnectionId)  { return;  }
			if(!HostService.IsConnected) { return; }
			
			SyncRPCMessage.Data = Serializer.Serialize(p);
            HostService.Publish(connectionId, SyncRPCMessage); 
		}

		private void RemoveRPC(Player p)
		{
			if(HostService==null) { return; }
			if(!HostService.IsConnected) { return; }
			RemoveRPCMessage.PlayerId = p.PlayerId;
            HostService.Publish(NetworkTarget.Others, RemoveRPCMessage); 

		}

       	public class PlayerSyncRPC : IMessengerObject
		{
			public string Data;
		}
		
		public class PlayerRemoveRPC : IMessengerObject
		{
			public string PlayerId;
		}

    }

}
