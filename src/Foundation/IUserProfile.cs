/*
 * Combines IUserObject and IMessengerObject into one profile type with no members.
 */
using Mvvm;
using UnityEngine;

namespace Foundation
{
    public interface IUserProfile : Foundation.IUserObject, Mvvm.IMessengerObject
    {
    }

}
