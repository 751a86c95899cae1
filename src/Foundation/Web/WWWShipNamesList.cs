/*
 * Loads ship names once the lobby is ready: from a downloaded CSV when online, and from the
 * ShipNames text asset in Resources when offline or when the download fails. Each row after the
 * header becomes a ShipName holding a faction, a ship class and a name. The resulting array
 * replaces the one in Globals.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mvvm;

namespace Foundation.Web
{ 
	[AddComponentMenu("Foundation/Services/WWWShipNamesList")]
	public class WWWShipNamesList : LobbyBehaviour
	{
		public string Path = "http://gamedata.example/ShipNames.csv";

		protected override System.Collections.IEnumerator OnReadyAsync()
		{
			
			yield return 1;
		
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				ReadLocal();
				yield break;
			}

			var task = new WWW(Path);
			yield return task;
			
			if (!string.IsNullOrEmpty(task.error))
			{
				Debug.LogWarning("Failed To Load ShipNames");
				ReadLocal();
			}
			else
			{
				ReadCsv(task.text);	
				Debug.Log("Loaded ShipNames");	
			}	
			
			yield break;
		}
		
		void ReadLocal()
		{
			TextAsset csvText = Resources.Load<TextAsset>("ShipNames");
			if(csvText == null){ Debug.LogError("ShipNames file not found"); return; }
			ReadCsv(csvText.text);
		}
		
		void ReadCsv(string text)
		{
			List<ShipName> shipNames = new List<ShipName>();
			List<string []> values = CsvReader.ReadCSV(text);
			// The header row is dropped, and each remaining row must have at least three columns.
			values.RemoveAt(0);
			
			foreach(var row in values)
			{
				string[] vals = row.ToArray();

				ShipName shipName = new ShipName
				{
					Faction = ToFactionType( vals[0] ), 
					Type = ToShipType(vals[1]),
					Name = vals[2]
				};
				shipNames.Add(shipName);
			}
			
			// save
			SingletonPersistent<Globals>.Instance.shipNames = shipNames.ToArray();
		}

		private ShipClassType ToShipType(string t)
		{
			// A blank cell gives None; any other text must be an exact ShipClassType name.
			if(string.IsNullOrEmpty(t) || t==" " || t == ",") return ShipClassType.None;
			return (ShipClassType) Enum.Parse( typeof( ShipClassType ), t );
		}

		private FactionType ToFactionType(string t)
		{
			if(string.IsNullOrEmpty(t) || t==" "|| t==",") return FactionType.None;
			return (FactionType) Enum.Parse( typeof(FactionType), t );
		}
	}
}
