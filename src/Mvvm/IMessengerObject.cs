/*
 * Declares no members, so implementing it adds only the type.
 */
using UnityEngine;

namespace Mvvm
{
    public interface IMessengerObject
    {
    }

}
