using System;
using Mvvm.Components;

namespace Mvvm
{
    /// <summary>
    /// A plain model object that tells its bindings when a member changes.
    /// </summary>
    public class BindableObject : IBindable
    {
        public event Action<BindingMessage> OnBindingMessage;

        protected void NotifyProperty(string memberName, object value)
        {
            if (OnBindingMessage != null)
            {
                OnBindingMessage(new BindingMessage(memberName, value));
            }
        }
    }
}
