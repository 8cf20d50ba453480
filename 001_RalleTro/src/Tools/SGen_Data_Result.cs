using System.Xml.Serialization;
using Xbim.Ifc4;

namespace RalleTro.Tools
{
}
