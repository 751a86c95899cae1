/*
 * Contract for objects that load asynchronously and unload, with a loaded flag and a load index.
 */
namespace Foundation
{
    public interface IRequireLoad
    {
        bool IsLoaded { get; }
        int LoadIndex { get; }

        UnityTask LoadAsync();
        void UnLoad();
    }
}
