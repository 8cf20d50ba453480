/*
 * Declares, inside the static partial class MyIFC, a five-member enumeration that names section
 * shapes: a circle, a rectangle and three polygons. The file holds no logic, only these names and
 * their implied integer values.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;

using System.IO;
using System.Windows.Media.Media3D;
using System.Windows.Annotations;
using System.CodeDom;
using System.Windows.Controls;
using System.Windows.Media;


using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.UtilityResource;
using Xbim.Ifc4.QuantityResource;
using Xbim.Ifc4.ExternalReferenceResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.MeasureResource;
using Ifc4 = Xbim.Ifc4;

using Xbim.Ifc;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Common.Step21;
using RalleTro.Tools;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Common;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.HvacDomain;
using System.Windows;
using HelixToolkit.Wpf;
using DocumentFormat.OpenXml.Presentation;
using Xbim.Ifc4.MaterialResource;
using static RalleTro.IFC.MyIFC;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;
using CheckBox = System.Windows.Controls.CheckBox;
using Path = System.IO.Path;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Media.Animation;
using Matrix3D = System.Windows.Media.Media3D.Matrix3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using System.Windows.Media.Converters;
using Xbim.Ifc4.DateTimeResource;
using Microsoft.Win32;
using System.Reflection.Emit;
using System.Net.WebSockets;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Office2010.Word;
using ADODB;
using System.Windows.Documents.DocumentStructures;
using DocumentFormat.OpenXml.Drawing.Diagrams;
using System.ComponentModel.DataAnnotations;
using static System.Console;
using Xbim.Ifc4.ActorResource;
using System.Windows.Shapes;
using Vector = System.Windows.Vector;
using BrushConverter = System.Windows.Media.BrushConverter;
using DocumentFormat.OpenXml.Bibliography;
using System.Windows.Controls.Primitives;
using Point = System.Windows.Point;
using System.Windows.Media.TextFormatting;
using Xbim.Ifc4.RepresentationResource;

namespace RalleTro.IFC {
    public static partial class MyIFC {
        /// <summary>
        /// No member has an explicit value, so C# numbers them in declaration order from zero,
        /// giving Circle 0 through Octagon 4. Inserting or reordering members shifts those numbers
        /// and changes the meaning of any integer already stored as, or cast from, this type.
        /// Because it is public and nested, code outside the class refers to it as
        /// MyIFC.IFCSections.
        /// </summary>
        public enum IFCSections {
            /// <summary>
            /// Circle is 0, so an uninitialised field or default(IFCSections) reads as Circle.
            /// </summary>
            Circle,
            Rectangle,
            /// <summary>
            /// The values do not match side counts: Pentagon is 2, Hexagon 3 and Octagon 4. A side
            /// count cannot be obtained by casting the value.
            /// </summary>
            Pentagon,
            Hexagon,
            Octagon
        }
    }
}
