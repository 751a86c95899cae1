using System.Linq;
using UnityEngine;

namespace Mvvm.Components
{
    /// <summary>
    /// Names the model of the binding elements on this object and below it: the model set in code,
    /// else the DataInstance set in the scene, else a bindable component on this object.
    /// </summary>
    [AddComponentMenu("Mvvm/Components/BindingContext")]
    public class BindingContext : MonoBehaviour
    {
        public MonoBehaviour DataInstance;

        private IBindable _model;

        public IBindable Model
        {
            get
            {
                if (_model != null && !FrameworkState.IsDestroyed(_model))
                {
                    return _model;
                }
                if (DataInstance is IBindable)
                {
                    return (IBindable)DataInstance;
                }
                return GetComponents<MonoBehaviour>().OfType<IBindable>().FirstOrDefault();
            }
            set { _model = value; }
        }
    }
}
