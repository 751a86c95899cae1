/*
 * Loads a word list from a text resource in Awake, splitting it on CR and LF and dropping empty
 * entries, then uses it two ways: Filter masks each match inside the text, and IsValid rejects any
 * text that contains a listed word. Both read Words, so they depend on Awake having filled it
 * first.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

using System.Linq;

namespace Foundation
{
    [AddComponentMenu("Foundation/Services/CensorService")]
    public class CensorService : LobbyBehaviour, ICensorService
    {
        [SerializeField]
        private bool _enabled;

        public String CensorFileName = "Censor";

        public string[] Words { get; set; }

        public bool Enabled
        {
            get { return this._enabled; }
            set { this._enabled = value; }
        }

        public string[] GetWords()
        {
            return Words;
        }

        public string Filter(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            foreach (var word in Words)
            {
                // Each list entry is used as a regular expression pattern as it stands, matched
                // without regard to case.
                var safeWordRegex = new Regex(word, RegexOptions.IgnoreCase);
                // Each match becomes the word's first letter followed by asterisks, so "spam" is
                // masked as "s***".
                text = safeWordRegex.Replace(text, ToAsterisk(word));
            }

            return text;
        }

        /// <summary>
        /// Do Not Censor
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool IsValid(string text)
        {
            if (string.IsNullOrEmpty(text))
            {

                Debug.LogWarning("String is Null or Empty");
                // Null or empty text passes as valid after a warning, rather than being rejected.
                return true;
            }

            // Only the input is lowercased, and each word is then compared against it ordinally as
            // a substring.
            var input = text.ToLower();
           
            for (int i = 0; i < Words.Length; i++)
            {
                var word = Words[i].Replace("\r", string.Empty);
                // A match anywhere inside the input fails the text, so the word "ass" also rejects
                // "class".
                if (word == input || input.Contains(word))
                {
                    return false;
                }
            }

            return true;
        }

        private string ToAsterisk(string word)
        {
            // Builds the mask by keeping index 0 and adding one asterisk per remaining character;
            // an empty word gives an empty string.
            string text = string.Empty;
            for (int i = 0; i < word.Length; i++)
            {
                if (i == 0)
                {
                    text += word[i];
                    continue;
                }

                text += "*";
            }

            return text;
        }

        protected override void Awake()
        {
            base.Awake();
            // Loads from CensorFileName; the file must exist or Awake throws.
            var file = Resources.Load<TextAsset>(CensorFileName);
            // Splitting on both characters turns each CRLF into an empty entry, which the filter
            // then drops.
            Words = file.text.Split('\r', '\n').Where(o => !string.IsNullOrEmpty(o)).ToArray();
        }
    }
}
