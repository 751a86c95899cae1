/*
 * Contract that exposes a list of campaign saves, with save, load and delete-all operations.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Foundation
{
    public interface ICampaignSaveService
    {
        List<CampaignSave> Saves { get; }
        void Save();
        void Load();
        void DeleteAll();
    }
}
