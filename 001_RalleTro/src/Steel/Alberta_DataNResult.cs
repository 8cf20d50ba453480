using System.Xml.Serialization;
using HelixToolkit.Wpf;
using RalleTro.Tools;

namespace RalleTro.Steel
{
}
