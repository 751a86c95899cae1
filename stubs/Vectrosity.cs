// Stand-in for Vectrosity: vector lines kept, nothing drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Vectrosity
{
    /// <summary>A line through its points: name, points, colour, material, width and layer are kept; Draw3D draws nothing.</summary>
    public class VectorLine
    {
        public VectorLine(string name, Vector3[] points, Color color, Material material, float width)
        {
            this.name = name;
            points3 = points;
            this.color = color;
            this.material = material;
            lineWidth = width;
        }

        public string name { get; set; }
        public Vector3[] points3 { get; }
        public Color color { get; private set; }
        public Material material { get; }
        public float lineWidth { get; }
        public int layer { get; set; }

        public void Draw3D() { }

        public void SetColor(Color color)
        {
            this.color = color;
        }
    }

}
