/*
 * Messenger payload for a displayed notice. Static helpers build a Notice from a message, a style
 * and an optional callback, and publish it at once. Each helper fixes the style, and only Raise
 * and the two-argument Custom pass a callback through. EncodeColor forwards to NGUIText.
 */
using Mvvm;
using System;
using UnityEngine;

namespace Foundation
{
    /// <summary>
    /// Raised when a Notice needs to be displayed. 
    /// </summary>
    [Serializable]
    public class Notice : IMessengerObject
    {
        /// <summary>
        /// A Notice constructed directly, without the helpers, keeps the System style.
        /// </summary>
        public NoticeStyle Style = NoticeStyle.System;

        public static void Raise(NoticeStyle style, string message, Action callback)
        {
            // Raise publishes the notice itself and returns nothing, so callers keep no reference
            // to it.
            new Notice() { Message = message, Style = style, Callback = callback }.Publish();
        }

        public static void Log(string message)
        {
            Notice.Raise(NoticeStyle.System, message, null);
        }

        public static void Warning(string message)
        {
            Notice.Raise(NoticeStyle.Warning, message, null);
        }

        public static void LogError(string message)
        {
            Notice.Raise(NoticeStyle.Error, message, null);
        }

        public static void Success(string message)
        {
            Notice.Raise(NoticeStyle.Success, message, null);
        }

        public static void Custom(string message)
        {
            Raise(NoticeStyle.None, message, null);
        }

        public static void Custom(string message, Action callback)
        {
            Raise(NoticeStyle.None, message, callback);
        }

        public static string EncodeColor(Color color)
        {
            return NGUIText.EncodeColor(color);
        }

        public string Message { get; set; }

        public Action Callback { get; set; }
    }
}
