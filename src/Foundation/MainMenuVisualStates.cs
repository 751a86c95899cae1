/*
 * Enumerates main menu screens; the trailing comments give each value's implicit ordinal, so
 * inserting a member shifts every later number.
 */
using Mvvm.Components;
using UnityEngine;

namespace Foundation
{
    public enum MainMenuVisualStates 
    {
        Main, // 0
        SingleToggle, // 1
        SingleToggleDemo, // 2
        MultiToggle, // 3
        MultiToggleDemo, // 4
        CampaignSelectToggle, // 5
        CampaignDifficultyToggle, // 6
        QuickBattle, // 7
        CustomBattle, // 8
        HotSeat, // 9
    }
}
