/*
 * Small classes that each hold one captured value and offer bool tests on SOURCE_TBL or
 * REF_SEGM_TBL rows, in a shape that fits a Where filter.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media.Media3D;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using ADODB;

namespace S_Gen
{
	public partial class SGen
	{
		private partial class awq
		{
			/// <summary>
			/// True only when the row's category equals cATE and its SOUR_CONTENTS text does not
			/// contain cATE; any other category gives false.
			/// </summary>
			internal bool IsUnmatchedSource(SOURCE_TBL r)
			{
				if (r.SOUR_CATE == cATE)
				{
					return !r.SOUR_CONTENTS.Contains(cATE);
				}
				return false;
			}
		}

		private class SegmentMatch
		{
			public bo<int> segment;

			internal bool IsSameSegment(REF_SEGM_TBL r)
			{
				return r.SEGM_ID == segment.SEGM_ID;
			}
		}

		private class SegmentPairMatch
		{
			public ez<int, int, string, int, int, int, string, int> segmentPair;

			/// <summary>
			/// The two tests compare a row's SEGM_ID against one end of the captured pair, SEGMID2
			/// here and SEGMID1 below.
			/// </summary>
			internal bool IsSecondSegment(REF_SEGM_TBL r)
			{
				return r.SEGM_ID == segmentPair.SEGMID2;
			}

			internal bool IsFirstSegment(REF_SEGM_TBL r)
			{
				return r.SEGM_ID == segmentPair.SEGMID1;
			}
		}
	}
}
