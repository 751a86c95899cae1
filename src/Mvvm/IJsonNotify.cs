/*
 * Contract with two parameterless hooks, one for JSON serialization and one for deserialization.
 */
namespace Mvvm
{
    public interface IJsonNotify
    {
        void OnSerialize();
        void OnDeserialize();
    }
}
