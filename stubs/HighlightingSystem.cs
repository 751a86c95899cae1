// Stand-in for HighlightingSystem: flashing switched on and off, nothing drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class HighlightableObject : MonoBehaviour
{
    public void FlashingOn(Color color1, Color color2, float freq) { }
    public void FlashingOff() { }
}

