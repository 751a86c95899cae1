/*
 * Loads captain data once the lobby is ready. It downloads a CSV when the internet is reachable,
 * and falls back to the Captains text asset in Resources when it is not or when the download
 * fails. Each row after the header becomes a CaptainStats, and the array replaces the one held by
 * Globals.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Mvvm;

namespace Foundation.Web
{ 
	[AddComponentMenu("Foundation/Services/WWWCaptList")]
	public class WWWCaptList : LobbyBehaviour
	{
		public string Path = "http://gamedata.example/captains.csv";

		protected override System.Collections.IEnumerator OnReadyAsync()
		{
			
			// Waits one frame before doing any work.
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
				Debug.LogWarning("Failed To Load Captains");
				ReadLocal();
			}
			else
			{
				ReadCsv(task.text);
				Debug.Log("Loaded Captains");	
			}	
			
			yield break;
		}
		
		void ReadLocal()
		{
			TextAsset csvText = Resources.Load<TextAsset>("Captains");
			if(csvText == null){ Debug.LogError("Captains file not found"); return; }
			ReadCsv(csvText.text);

		}
		
		void ReadCsv(string text)
		{
			List<CaptainStats> cstats = new List<CaptainStats>();
			List<string []> values = CsvReader.ReadCSV(text);
			// The first row is the header and is skipped; the columns are faction, experience,
			// name and the single-battle flag.
			values.RemoveAt(0);
			
			foreach(var row in values)
			{
				string[] vals = row.ToArray();
				bool availableForSingleBattles = false;
				
				// An unparsable flag stays false: "yes" gives false, while "TRUE" is lowered to
				// "true" and gives true.
				bool.TryParse(vals[3].ToLower(), out availableForSingleBattles);
				CaptainStats cstat = new CaptainStats
				{
					faction = ToFactionType(vals[0]),
					captainExperience = int.Parse(vals[1]),
					captainName = vals[2],
					availableForSingleBattles = availableForSingleBattles
				};
				
				cstat.captainPerks = new List<CaptainPerkType>();
				
				cstats.Add(cstat);
			}
			
			// save
			SingletonPersistent<Globals>.Instance.captainStats = cstats.ToArray();
		}

		private FactionType ToFactionType(string t)
		{
			// A blank cell, a single space or a lone comma maps to None; any other text must
			// exactly match a FactionType name or Enum.Parse throws.
			if(string.IsNullOrEmpty(t) || t==" "|| t==",") return FactionType.None;
			return (FactionType) Enum.Parse( typeof(FactionType), t );
		}
	}
}
