using System.Xml.Serialization;
using HelixToolkit.Wpf;
using Xbim.Common.Geometry;
using RalleTro.Tools;

namespace RalleTro.Steel
{
}
