using UnityEngine;

namespace Foundation
{
    /// <summary>
    /// The online host menu; the main menu opens it once the player is signed in.
    /// </summary>
    [AddComponentMenu("Foundation/Views/BFHostMenu")]
    public class BFHostMenu : LobbyViewBase
    {
    }
}
