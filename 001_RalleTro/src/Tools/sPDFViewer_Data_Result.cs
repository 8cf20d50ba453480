using Xbim.Common.Geometry;

namespace RalleTro.Tools
{
}
