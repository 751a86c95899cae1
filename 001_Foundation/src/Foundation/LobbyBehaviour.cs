using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Mvvm;
using UnityEngine;

namespace Foundation
{
    public abstract class LobbyBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnReady() { }
        protected virtual IEnumerator OnReadyAsync() { throw new NotImplementedException(); }
        public virtual void OnLobbyState(LobbyState args) { }
        public virtual void OnLocalization(LocalizationService s) { }
        protected void NotifyProperty(string memberName, object paramater) { }
    }

}
