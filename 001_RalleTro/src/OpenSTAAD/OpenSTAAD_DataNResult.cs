using System.Xml.Serialization;
using RalleTro.Tools;

namespace RalleTro.OpenSTAAD
{
}
