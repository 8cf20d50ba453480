using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using HelixToolkit.Wpf;
using System.Xml.Serialization;
using System.Windows.Media.Media3D;
using System.Windows.Controls;

namespace RalleTro.Tools
{
}
