namespace Mvvm.Components
{
    /// <summary>
    /// A model member that changed, with its new value.
    /// </summary>
    public class BindingMessage
    {
        public BindingMessage(string memberName, object value)
        {
            MemberName = memberName;
            Value = value;
        }

        public string MemberName { get; private set; }

        public object Value { get; private set; }
    }
}
