namespace Mvvm
{
    public static class MessengerExtensions
    {
        /// <summary>
        /// Sends the message to the handlers of its runtime type, base types and interfaces.
        /// </summary>
        public static void Publish(this IMessengerObject message)
        {
            MessageBus.Publish(typeof(IMessengerObject), message);
        }

        /// <summary>
        /// Forgets the message, so later subscribers are not given it.
        /// </summary>
        public static void RemoveCache(this IMessengerObject message)
        {
            MessageBus.RemoveCache(message);
        }
    }
}
