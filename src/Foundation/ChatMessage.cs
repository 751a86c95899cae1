/*
 * Pairs a chat text with the Player who sent it.
 */
namespace Foundation
{
    public class ChatMessage
    {
        public Player Player;
        public string Message;

    }
}
