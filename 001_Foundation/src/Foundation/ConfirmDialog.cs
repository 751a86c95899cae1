using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Mvvm;
using UnityEngine;

namespace Foundation
{
    public class ConfirmDialog : Mvvm.IMessengerObject
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string OkLabel { get; set; }
        public string CancelLabel { get; set; }
        public bool CanOk { get; set; }
        public bool CanCancel { get; set; }
        public bool IsBusy { get; set; }
        public bool Result { get; set; }
        public void Ok() { }
        public void Cancel() { }
        public void Close() { }
        public IEnumerator PublishAsync() { throw new NotImplementedException(); }
    }

}
