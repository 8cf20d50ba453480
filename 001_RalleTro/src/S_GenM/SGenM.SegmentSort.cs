using System.Collections.Generic;
using System.Linq;
using RalleTro.Tools;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// Orients the pipe segments and chains them into connected runs through shared nodes.
        /// Writes the run number to SEGM_PART and the export position to SEGM_SORT, with main and
        /// type 1 segments first, then branches by host, then bends.
        /// </summary>
        private void Segments_SEGM_SORT2_M()
        {
            // Junction nodes are the tee (SIF) nodes; bend nodes the bends' reference and end
            // nodes, as SReport's PCF segment fill collects them.
            List<int> _juncNodes = CII_SIFS_TBLs.Select(r => r.SIFS_REF_NODE).Distinct().ToList();
            List<int> _bendNodes = new List<int>();
            foreach (var bend in CII_BEND_TBLs)
            {
                _bendNodes.Add(bend.BEND_REF_NODE);
                if (bend.BEND_NODE1 != 0) _bendNodes.Add(bend.BEND_NODE1);
                if (bend.BEND_NODE2 != 0) _bendNodes.Add(bend.BEND_NODE2);
                if (bend.BEND_NODE3 != 0) _bendNodes.Add(bend.BEND_NODE3);
            }
            SReport.Segments_SEGM_SORT2_C2PCF(REF_SEGM_TBLs, CII_COOR_TBLs, CII_BEND_TBLs, REF_REST_TBLs.Select(r => r.REST_NODE).Distinct().ToList(),
                _juncNodes, _bendNodes, Segment_Reverse_M);
        }
    }
}
