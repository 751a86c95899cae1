using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

public static class CsvReader
{
    public static List<string[]> ReadCSV(string text) { throw new NotImplementedException(); }
}

