/*
 * Plain data record pairing an integer node with a continuation string, both defaulted so a fresh
 * instance holds 0 and an empty string.
 */
using System.Windows;
using RalleTro.Extensions;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media.Media3D;
using System.Windows.Markup;
using Matrix = System.Windows.Media.Matrix;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.ModelGeometry.Scene;
using Xbim.Ifc4.PropertyResource;

namespace RalleTro.Tools
{
    public class C2PCF_NODE_E
    {
        public int NODE { get; set; } = 0;

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string CONTINUATION { get; set; } = "";
    }
}
