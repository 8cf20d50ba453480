
namespace RalleTro.Tools
{
}
