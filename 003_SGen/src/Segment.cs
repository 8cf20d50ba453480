using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    /// <summary>
    /// One segment of the model: a run of elements between two ends, held in its REF_SEGM_TBL row
    /// (SEGM_MEMO lists its nodes as "-n1-n2-...-"). SEGM_TYPE is the row's header type: 0 free at
    /// both ends, 1 a branch, 2 a vent/drain, 9/10/19/20/21 support dummies, 100 equipment.
    /// sGen must be set before IsSelected or IsValid is assigned.
    /// </summary>
    public class Segment
    {
        /// <summary>
        /// Nodes where two straight runs cross, refreshed by SGen before its segments are built.
        /// </summary>
        public static List<int> NodesAtCross = new List<int>();

        public SGen sGen;
        public REF_SEGM_TBL SEGM_TBL;
        public string NOZ_From { get; set; } = "";
        public string NOZ_To { get; set; } = "";
        public string SEGM_NAME { get; set; } = "";

        private bool isSelected = false;

        public Segment()
        {
            SEGM_TBL = new REF_SEGM_TBL();
        }

        public Segment(SGen _sgen, REF_SEGM_TBL _sEGM_TBL)
        {
            sGen = _sgen;
            SEGM_TBL = _sEGM_TBL;
            SEGM_NAME = SEGNAME(SEGM_TBL.SEGM_SORT);
        }

        public Segment(SGen _sgen, int sEGM_ID) : this(_sgen, _sgen.REF_SEGM_TBLs.First(r => r.SEGM_ID == sEGM_ID))
        {
        }

        public static string SEGNAME(int sort) => "Segment-" + sort.ToString();

        public int SEGM_ID => SEGM_TBL.SEGM_ID;
        public int SEGM_TYPE => SEGM_TBL.SEGM_HEADERTYPE;
        public int SEGM_SNODE => SEGM_TBL.SEGM_SNODE;
        public int SEGM_ENODE => SEGM_TBL.SEGM_ENODE;
        public int SEGM_STYPE => SEGM_TBL.SEGM_STYPE;
        public int SEGM_ETYPE => SEGM_TBL.SEGM_ETYPE;
        public int SORT => SEGM_TBL.SEGM_SORT;
        public int GROUP => SEGM_TBL.SEGM_PART;

        public List<int> SEGM_NODES => SEGM_TBL.SEGM_MEMO.Split2('-').Select(r => r.ToInt32()).ToList();

        /// <summary>
        /// The nodes of the segment other than its two ends.
        /// </summary>
        private List<int> InnerNodes => SEGM_NODES.Where(r => r != SEGM_SNODE && r != SEGM_ENODE).ToList();

        private IEnumerable<CII_EL_TBL> Elements => sGen.CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == SEGM_ID);

        public Point3D SEGM_SPT => NodePoint(SEGM_SNODE);
        public Point3D SEGM_EPT => NodePoint(SEGM_ENODE);

        private Point3D NodePoint(int node)
        {
            CII_COOR_TBL c = sGen.CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == node);
            return c == null ? new Point3D() : new Point3D(c.COOR_X, c.COOR_Y, c.COOR_Z);
        }

        public double SEGM_SOD => Elements.Where(r => r.EL_FROM == SEGM_SNODE || r.EL_TO == SEGM_SNODE).Select(r => r.EL_OD).FirstOrDefault();
        public double SEGM_EOD => Elements.Where(r => r.EL_FROM == SEGM_ENODE || r.EL_TO == SEGM_ENODE).Select(r => r.EL_OD).FirstOrDefault();

        public Vector3D SEGM_SVT => new Vector3D(SEGM_TBL.SEGM_SVX, SEGM_TBL.SEGM_SVY, SEGM_TBL.SEGM_SVZ);
        public Vector3D SEGM_EVT => new Vector3D(SEGM_TBL.SEGM_EVX, SEGM_TBL.SEGM_EVY, SEGM_TBL.SEGM_EVZ);

        /// <summary>
        /// The full line numbers ([area-]line-spec, as the plot elements carry them) of the
        /// segment's elements, in element order.
        /// </summary>
        public List<string> SEGM_LINENOS
        {
            get
            {
                var fromPlot = sGen.EL_3Ds.Where(r => r.SEGM_ID == SEGM_ID).OrderBy(r => r.SORT).Select(r => r.LINE_NO_FULL).Distinct().ToList();
                if (fromPlot.Count > 0) return fromPlot;
                return Elements.OrderBy(r => r.EL_REF_SORT)
                    .Select(r => (r.EL_REF_AREA != "_" ? r.EL_REF_AREA + "-" : "") + r.EL_REF_LINENO + "-" + r.EL_REF_PIPESPEC)
                    .Select(r => r.Replace('^', '-')).Distinct().ToList();
            }
        }

        public string SEGM_LINENO => SEGM_LINENOS.FirstOrDefault() ?? "";

        public bool IsValid
        {
            get { return SEGM_TBL.SEGM_REF_AVAIL; }
            set
            {
                SEGM_TBL.SEGM_REF_AVAIL = value;
                foreach (EL_3D el in sGen.EL_3Ds.Where(r => r.SEGM_ID == SEGM_ID && r.IsValid != value)) el.IsValid = value;
                foreach (SUPP_3D supp in sGen.SUPP_3Ds.Where(r => r.SEGM_ID == SEGM_ID && r.IsValid != value)) supp.IsValid = value;
                if (sGen.FLOW_3Ds != null)
                    foreach (FLOW_3D flow in sGen.FLOW_3Ds.Where(r => r.SEGM_ID == SEGM_ID && r.IsValid != value)) flow.IsValid = value;
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                foreach (EL_3D el in sGen.EL_3Ds.Where(r => r.SEGM_ID == SEGM_ID)) el.IsSelected = value;
                foreach (SUPP_3D supp in sGen.SUPP_3Ds.Where(r => r.SEGM_ID == SEGM_ID)) supp.IsSelected = value;
                if (sGen.FLOW_3Ds != null)
                    foreach (FLOW_3D flow in sGen.FLOW_3Ds.Where(r => r.SEGM_ID == SEGM_ID)) flow.IsSelected = value;
            }
        }

        public override string ToString() => SEGM_NAME + " " + SEGM_LINENO;

        /// <summary>
        /// Brings the row's ends, sizes, directions and element links up to date with SEGM_MEMO.
        /// </summary>
        public void Update()
        {
            if (SEGM_NODES.Count < 2) return;
            SEGM_TBL.UpdatenFollowUp(sGen.CII_EL_TBLs);
            if (SEGM_NAME == "") SEGM_NAME = SEGNAME(SORT);
        }

        /// <summary>
        /// Takes sEGM_MEMO as the segment's new node list and brings the row up to date.
        /// </summary>
        public void Update(string sEGM_MEMO)
        {
            SEGM_TBL.SEGM_MEMO = sEGM_MEMO;
            Update();
        }

        public void Reverse()
        {
            sGen.Segment_Reverse(SEGM_ID);
        }

        /// <summary>
        /// Joins other to the end of this segment; other's row is removed (the caller drops the
        /// Segment). The two are turned so that this one ends where other starts; with no shared
        /// node, this one's end nearest to other is moved onto other's nearest end.
        /// </summary>
        public void MergeWith(Segment other)
        {
            var ends = new[] { SEGM_SNODE, SEGM_ENODE };
            var otherEnds = new[] { other.SEGM_SNODE, other.SEGM_ENODE };
            int joint = ends.Intersect(otherEnds).FirstOrDefault();
            int thisEnd, otherEnd;
            if (joint != 0)
            {
                thisEnd = joint; otherEnd = joint;
            }
            else
            {
                var pair = (from a in ends from b in otherEnds orderby (NodePoint(a) - NodePoint(b)).Length select new { a, b }).First();
                thisEnd = pair.a; otherEnd = pair.b;
            }
            if (thisEnd == SEGM_SNODE) Reverse();
            if (otherEnd == other.SEGM_ENODE) other.Reverse();
            Point3D at = NodePoint(other.SEGM_SNODE);
            sGen.Segment_Merge(SEGM_ID, other.SEGM_ID, at.X, at.Y, at.Z);
            Update();
        }

        /// <summary>
        /// Splits the segment at node (a tee) into two; the second part becomes a new segment. With
        /// smartReverse both parts are turned to flow away from the tee when it is the inlet, or
        /// towards it when it is the outlet.
        /// </summary>
        public void Split(int node, bool smartReverse, bool isInlet)
        {
            if (!InnerNodes.Contains(node)) return;
            REF_SEGM_TBL.Split(sGen.REF_SEGM_TBLs, sGen.CII_EL_TBLs, SEGM_TBL, node);
            REF_SEGM_TBL newRow = sGen.REF_SEGM_TBLs.Last();
            newRow.SEGM_PART = SEGM_TBL.SEGM_PART;
            newRow.SEGM_SORT = SORT;
            var second = new Segment(sGen, newRow);
            sGen.Segments.Add(second);
            if (smartReverse)
            {
                if (isInlet) Reverse();
                else second.Reverse();
            }
            Update();
            second.Update();
        }

        /// <summary>
        /// Valid segments other than this one that start or end at one of its inner nodes.
        /// </summary>
        private IEnumerable<Segment> Branches
        {
            get
            {
                var inner = InnerNodes;
                return sGen.Segments.Where(r => r.IsValid && r.SEGM_ID != SEGM_ID
                    && (inner.Contains(r.SEGM_SNODE) || inner.Contains(r.SEGM_ENODE)));
            }
        }

        public bool HasValidBranches() => Branches.Any();

        /// <summary>
        /// The inner nodes where the segment can be split: the tees (SIF nodes) on it and the
        /// nodes where branches join it.
        /// </summary>
        public List<int> ReturnTEENodes()
        {
            var inner = InnerNodes;
            return sGen.CII_SIFS_TBLs.Select(r => r.SIFS_REF_NODE).Where(r => inner.Contains(r))
                .Union(Branches.SelectMany(r => new[] { r.SEGM_SNODE, r.SEGM_ENODE }).Where(r => inner.Contains(r)))
                .Distinct().ToList();
        }

        /// <summary>
        /// Branches leaving (starting at an inner node) with this segment's largest size.
        /// </summary>
        public bool HasSameSizeBranchatDownstream()
        {
            var inner = InnerNodes;
            return Branches.Any(r => inner.Contains(r.SEGM_SNODE) && r.SEGM_TBL.SEGM_SPSIZE == SEGM_TBL.SEGM_MAXPSIZE);
        }

        /// <summary>
        /// Branches entering (ending at an inner node).
        /// </summary>
        public bool HasEnteringBranchatDownstream()
        {
            var inner = InnerNodes;
            return Branches.Any(r => inner.Contains(r.SEGM_ENODE) && !inner.Contains(r.SEGM_SNODE));
        }

        /// <summary>
        /// The branches to sort after this segment: those leaving it that are smaller than it,
        /// those of the same size when isSameSize, and those entering it when isEntering.
        /// </summary>
        public List<int> ReturnBranchIDsatDownStream(bool isSameSize, bool isEntering)
        {
            var inner = InnerNodes;
            int maxSize = SEGM_TBL.SEGM_MAXPSIZE.ToInt32();
            var ids = new List<int>();
            foreach (Segment r in Branches)
            {
                bool leaving = inner.Contains(r.SEGM_SNODE);
                if (leaving)
                {
                    int size = r.SEGM_TBL.SEGM_SPSIZE.ToInt32();
                    if (size < maxSize || (isSameSize && size == maxSize)) ids.Add(r.SEGM_ID);
                }
                else if (isEntering)
                {
                    ids.Add(r.SEGM_ID);
                }
            }
            return ids;
        }

        public void Highlight()
        {
            foreach (EL_3D el in sGen.EL_3Ds.Where(r => r.SEGM_ID == SEGM_ID && r.V3D != null)) el.V3D.Fill = Brushes.Magenta;
        }

        public void HighlightCancel()
        {
            // Re-applying the selection state puts back the selection or display colour.
            foreach (EL_3D el in sGen.EL_3Ds.Where(r => r.SEGM_ID == SEGM_ID && r.V3D != null)) el.IsSelected = el.IsSelected;
        }

        /// <summary>
        /// After this segment is reversed, turns the segments crossing it at its inner cross nodes
        /// too, and orders each crossing pair so the one ending at the cross comes first.
        /// </summary>
        public void ReverseAndSortConnectedCrossSegments()
        {
            foreach (int node in InnerNodes.Where(r => NodesAtCross.Contains(r)))
            {
                var crossing = sGen.Segments.Where(r => r.IsValid && r.SEGM_ID != SEGM_ID && (r.SEGM_SNODE == node || r.SEGM_ENODE == node)).ToList();
                foreach (Segment s in crossing) s.Reverse();
                Segment preceding = crossing.FirstOrDefault(r => r.SEGM_ENODE == node);
                Segment succeeding = crossing.FirstOrDefault(r => r.SEGM_SNODE == node);
                if (preceding != null && succeeding != null && preceding.SORT > succeeding.SORT)
                {
                    int sort = preceding.SEGM_TBL.SEGM_SORT;
                    preceding.SEGM_TBL.SEGM_SORT = succeeding.SEGM_TBL.SEGM_SORT;
                    succeeding.SEGM_TBL.SEGM_SORT = sort;
                }
            }
        }

        /// <summary>
        /// Renumbers the sort so that each vent/drain or dummy segment (type other than 0 and 1)
        /// follows the segment it hangs on, in the order of its node along that segment. Ones that
        /// hang on none keep their order at the end.
        /// </summary>
        public static void ReOrder_Vent_Dummy(SGen sGen)
        {
            var mains = sGen.Segments.Where(r => r.SEGM_TYPE == 0 || r.SEGM_TYPE == 1).OrderBy(r => r.SORT).ToList();
            var attached = sGen.Segments.Where(r => r.SEGM_TYPE != 0 && r.SEGM_TYPE != 1).OrderBy(r => r.SORT).ToList();
            var order = new List<Segment>();
            foreach (Segment main in mains)
            {
                order.Add(main);
                List<int> nodes = main.SEGM_NODES;
                var children = attached.Where(r => nodes.Contains(r.SEGM_SNODE) || nodes.Contains(r.SEGM_ENODE))
                    .OrderBy(r => Math.Max(nodes.IndexOf(r.SEGM_SNODE), nodes.IndexOf(r.SEGM_ENODE))).ToList();
                order.AddRange(children);
                attached.RemoveAll(r => children.Contains(r));
            }
            order.AddRange(attached);
            int sort = 0;
            foreach (Segment s in order)
            {
                s.SEGM_TBL.SEGM_SORT = ++sort;
            }
        }
    }
}
