using System;
using System.Collections.Generic;
using UnityEngine;
using Mvvm;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Foundation
{
    /// <summary>
    /// Represents a Campaign Background Service
    /// </summary>
    public class CampaignService : LobbyBehaviour, ICampaignSaveService
    {
        /// <summary>
        /// Number of save slots the list is padded up to after loading.
        /// </summary>
        public int Slots = 5;

        /// <summary>
        /// A List of Campaign Saves
        /// </summary>
        public List<CampaignSave> Saves { get { return _saves; } }
        private List<CampaignSave> _saves = new List<CampaignSave>();

        protected override void Awake()
        {
            base.Awake();
            Load();
        }

        /// <summary>
        /// Saves the Current Campaign Configuration
        /// </summary>
        public void Save()
        {
            string current = Serializer.Serialize(Saves);
            // All slots are stored together as one serialized string under a single protected key.
            ObscuredPrefs.SetString("CampaignService.Saves", current);
            ObscuredPrefs.Save();
        }

        /// <summary>
        /// Loads the Current Campaign Configuration
        /// </summary>
        public void Load()
        {
            var o = ObscuredPrefs.GetString("CampaignService.Saves");
            // With no stored data, the slots are rebuilt as empty ones with ids 0 to Slots-1.
            if (string.IsNullOrEmpty(o))
            {
                _saves.Clear();
                for (int i = 0; i < Slots; i++)
                {
                    _saves.Add(new CampaignSave() { Id = i, IsEmpty = true });
                }
                return;
            }

            try
            {
                _saves = Serializer.Deserialize<List<CampaignSave>>(o);
            }
            catch (Exception e)
            {
                // On a parse failure the data is wiped and DeleteAll reloads, which rebuilds the
                // empty slots.
                for (int i = 0; i < Slots; i++)
                {
                    _saves.Add(new CampaignSave() { Id = i, IsEmpty = true });
                }
                Debug.LogError("Failed to Load Campaign Saves");
                Debug.LogError(e);
                DeleteAll();
            }

            // Pads short lists so there are always at least Slots entries; existing entries are
            // kept, and the padding ids follow theirs.
            if (Saves.Count < Slots)
            {
                var maxAdd = Slots - Saves.Count;
                for (int i = 0; i < maxAdd; i++)
                {
                    _saves.Add(new CampaignSave() { Id = _saves.Count, IsEmpty = true });
                }
            }
        }

        /// <summary>
        /// Deletes all Campaign Game Saves
        /// </summary>
        [ContextMenu("DeleteAll")]
        public void DeleteAll()
        {
            Saves.Clear();
            // The key is removed before reloading, so Load takes the empty-data path.
            ObscuredPrefs.DeleteKey("CampaignService.Saves");
            ObscuredPrefs.Save();
            Load();
        }
    }
}
