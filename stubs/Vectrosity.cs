// Stand-in for Vectrosity: vector lines kept, nothing drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        public VectorLine(string name, Vector3[] points, Color color, Material material, float width) { }
        public int layer { get; set; }
        public void Draw3D() { }
        public void SetColor(Color color) { }
    }

}
