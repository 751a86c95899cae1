/*
 * Two messenger payload types, each carrying one ILevelInfo as Level.
 */
using Mvvm;

namespace Foundation
{
    public class LevelLoading : IMessengerObject
    {
        public ILevelInfo Level { get; set; }
    }

    public class LevelLoaded : IMessengerObject
    {
        public ILevelInfo Level { get; set; }
    }
}
