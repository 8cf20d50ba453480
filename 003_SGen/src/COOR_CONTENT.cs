/*
 * Plain record pairing a FID and NODE with text CONTENT and a PSIZEN value.
 */
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
	public class COOR_CONTENT
	{
		public int FID = -1;

		public int NODE = 0;

		public string CONTENT = "";

		public double PSIZEN = 0.0;
	}
}
