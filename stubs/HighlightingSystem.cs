// Stand-in for HighlightingSystem: flashing switched on and off, nothing drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>Keeps whether the object flashes, between which colours and how fast.</summary>
public class HighlightableObject : MonoBehaviour
{
    public bool flashing { get; private set; }
    public Color flashingColor1 { get; private set; }
    public Color flashingColor2 { get; private set; }
    public float flashingFrequency { get; private set; }

    public void FlashingOn(Color color1, Color color2, float freq)
    {
        flashing = true;
        flashingColor1 = color1;
        flashingColor2 = color2;
        flashingFrequency = freq;
    }

    public void FlashingOff()
    {
        flashing = false;
    }
}
