/*
 * Loads territory data from a CSV once the lobby is ready. It downloads the file when allowed and
 * reachable, and otherwise reads the Territories text asset. Each row after the header becomes a
 * TerritoryStats, with numbers, the neighbor list and starting ground forces parsed by the helpers
 * below. The array replaces the territory list in Globals, and blank cells map to zero, false or
 * an empty array.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mvvm;

namespace Foundation.Web
{ 
	[AddComponentMenu("Foundation/Services/WWWTerritoryList")]
	public class WWWTerritoryList : LobbyBehaviour
	{
		public string Path = "http://gamedata.example/Territories.csv";
		/// <summary>
		/// True by default; while it is true, OnReadyAsync returns before reading anything,
		/// including the local file.
		/// </summary>
		public bool DisableDownload = true;
		
		protected override System.Collections.IEnumerator OnReadyAsync()
		{

			yield return 1;
			if(DisableDownload)  yield break;
			if (Application.internetReachability == NetworkReachability.NotReachable) { ReadLocal(); yield break; }

			var task = new WWW(Path);
			yield return task;
			
			if (!string.IsNullOrEmpty(task.error))
			{
				Debug.LogWarning("Failed To Load Territories");
				ReadLocal();
			}
			else
			{
				ReadCsv(task.text);
				Debug.Log("Loaded Territories");	
			}	
			

		}
		
		void ReadLocal()
		{
			TextAsset csvText = Resources.Load<TextAsset>("Territories");
			if(csvText == null){ Debug.LogError("Territories file not found"); return; }
			ReadCsv(csvText.text);

		}
		
		void ReadCsv(string text)
		{
			List<TerritoryStats> territoryStats = new List<TerritoryStats>();
			List<string []> values = CsvReader.ReadCSV(text);
			// Columns run name, index, owner, prestige, AI importance, neighbors, terrain and base
			// flag, then ground forces in the tenth column; the ninth column is not read.
			values.RemoveAt(0);
			
			foreach(var row in values)
			{
				string[] vals = row.ToArray();
	
				TerritoryStats tStats = new TerritoryStats
				{
					territoryName = vals[0],
					territoryIndex = ToInt(vals[1]),
					territoryOwnerIndex = ToInt(vals[2]),
					territoryPrestigeValue = ToInt(vals[3]),
					aiSpecialImportanceValue = ToInt(vals[4]),
					territoryNeighbors = ToIntArray(vals[5]),
					territoryTerrainName = vals[6],
					territoryHasBase = ToBool(vals[7]),
					territoryStartingGroundForces = ToObjectType(vals[9])
				};
				territoryStats.Add(tStats);
			}
			
			// save
			SingletonPersistent<Globals>.Instance.loadedTerritoryList = territoryStats.ToArray();
		}
		
		private int ToInt(string s)
		{
			// Only an empty string or a single space counts as blank; any other text must be a
			// valid integer.
			if( string.IsNullOrEmpty(s) || s == " ") return 0;
			return int.Parse(s);
		}
		
		
		private bool ToBool(string s)
		{
			if( string.IsNullOrEmpty(s) || s == " ") return false;
			// bool.Parse accepts true or false in any case, so "TRUE" works but "1" throws.
			return bool.Parse(s);
		}

		private int[] ToIntArray(string t)
		{
			// Splits on commas: "3,7,12" gives [3,7,12], while "3,,12" keeps a 0 in the empty
			// slot, so the length is always the comma count plus one.
			if(string.IsNullOrEmpty(t) || t==" "|| t==",") return new int[0];
			string[] sa = t.Split(',');
			int[] ia = new int[sa.Length];
			for ( int i = 0; i < sa.Length; i++)
			{
				if(string.IsNullOrEmpty(sa[i])) continue;
				ia[i]=int.Parse(sa[i]);
			}
			return ia;
		}
		
		private ShipClassType[] ToShipClassArray(string t)
		{
			if(string.IsNullOrEmpty(t) || t==" "|| t==",") return new ShipClassType[0];
			string[] sa = t.Split(',');
			ShipClassType[] ca = new ShipClassType[sa.Length];
			for ( int i = 0; i < sa.Length; i++)
			{
				if(string.IsNullOrEmpty(sa[i])) continue;
				ca[i] = (ShipClassType) Enum.Parse( typeof( ShipClassType ), sa[i] );
			}
			return ca;
		}
		
		private ObjectType[] ToObjectType(string t)
		{
			if(string.IsNullOrEmpty(t) || t==" "|| t==",") return new ObjectType[0];
			string[] sa = t.Split(',');
			ObjectType[] ca = new ObjectType[sa.Length];
			for ( int i = 0; i < sa.Length; i++)
			{
				// Empty entries are left at the enum's default value rather than removed.
				if(string.IsNullOrEmpty(sa[i])) continue;
				ca[i] = (ObjectType) Enum.Parse( typeof( ObjectType ), sa[i] );
			}
			return ca;
		}
		

	}
}
