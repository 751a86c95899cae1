/*
 * Contract for a word filter that can be switched on and off; it lists its words, filters text and
 * checks text.
 */
using UnityEngine;
using Mvvm;

namespace Foundation
{
    public interface ICensorService
    {
        bool Enabled { get; set; }
        string[] GetWords();
        string Filter(string text);
        bool IsValid(string text);
    }
}
