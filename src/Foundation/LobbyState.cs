/*
 * Enumerates lag levels from one to four bars plus unknown, and lobby states from offline to
 * unloading a level.
 */
using Mvvm;

namespace Foundation
{
    public enum LagEnum
    {
        OneBar,
        TwoBar,
        ThreeBar,
        FourBar,
        Unknowen
    }

    [CachedMessage(OnePerType = true)]
    public enum LobbyState
    {
        Offline,
        Ready,
        MainLevel,
        GameLevel,
        UnloadLevel
    }
}
