/*
 * Contract for an element bound to a model within a context, which receives binding messages.
 */
namespace Mvvm.Components
{
    public interface IBindingElement
    {
        BindingContext Context { get; }
        IBindable Model { get; set; }

        void OnBindingMessage(BindingMessage message);
    }
}
