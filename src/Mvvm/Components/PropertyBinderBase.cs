using UnityEngine;

namespace Mvvm.Components
{
    /// <summary>
    /// Listens to one member of the model of the nearest BindingContext while enabled, and passes
    /// each new value of it to OnValue.
    /// </summary>
    public abstract class PropertyBinderBase : MonoBehaviour, IBindingElement
    {
        /// <summary>
        /// The model member listened to.
        /// </summary>
        public string MemberName;

        private BindingContext _context;
        private IBindable _model;

        public BindingContext Context
        {
            get { return _context ? _context : (_context = MonoBehaviourExt.GetComponenetInParent<BindingContext>(this)); }
        }

        public IBindable Model
        {
            get { return _model; }
            set
            {
                if (_model != null)
                {
                    _model.OnBindingMessage -= OnBindingMessage;
                }
                _model = value;
                if (_model != null)
                {
                    _model.OnBindingMessage += OnBindingMessage;
                }
            }
        }

        protected virtual void OnEnable()
        {
            Model = Context ? Context.Model : null;
        }

        protected virtual void OnDisable()
        {
            Model = null;
        }

        public void OnBindingMessage(BindingMessage message)
        {
            if (message.MemberName == MemberName)
            {
                OnValue(message.Value);
            }
        }

        protected virtual void OnValue(object value) { }
    }
}
