using RalleTro;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using HelixToolkit.Wpf;
using System.Drawing;
using System.Windows.Controls;
using Color = System.Drawing.Color;
using GridLength = System.Windows.GridLength;

namespace RalleTro.Tools
{
}
