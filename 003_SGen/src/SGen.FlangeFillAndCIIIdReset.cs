/*
 * Builds a flange table from the element, rigid and OPT_BMATL tables, and shifts the ID and node
 * numbers of a whole model by a fixed offset. TableFill_CII_FLANGES finds elements whose rigid
 * reference is tagged FLG and has a rating, matches them to OPT_BMATL rows by size and rating, and
 * creates one CII_FLAN_TBL per distinct rigid reference node. It also fills yield values from
 * OPT_FMATL_TBLs. ResetIDsNodesforSGenCII adds numAdd to IDs and node numbers across the CII, PCF
 * and reference tables, stores numAdd in each row's FID field, and then rebuilds REF_NODEMAPP_TBLs
 * from the shifted coordinate nodes. If flanges are filled before the reset, their FLAN_NODE is
 * shifted with everything else.
 */
using System.Linq;
using System.Data;
using System.Data.OleDb;
using RalleTro.Tools;
using System.Windows.Forms;
using System.Collections.Generic;

namespace S_Gen
{
    public partial class SGen
    {
        #region Table Fill

        /// <summary>
        /// Rebuilds CII_FLAN_TBLs from scratch on each call and marks, through EL_FLGAUX, the
        /// element that produced each flange.
        /// </summary>
        public void TableFill_CII_FLANGES(string sOURCE_VER)
        {
            string RIGI_TAG = "#$ FLANGES";
            int FLANGENO = 0;
            // Cleared first so no element keeps a flange number from an earlier fill; afterwards
            // only elements that open a new flange hold a nonzero value.
            foreach (var r in CII_EL_TBLs) r.EL_FLGAUX = 0;
            CII_FLAN_TBLs.Clear();
            // Inner joins: an element is kept only if its EL_RBAUX matches a RIGI_ID whose tag
            // contains FLG and whose rating is positive, and only if an OPT_BMATL row has the same
            // size and rating. A null tag fails the `== true` test. Several matching OPT_BMATL
            // rows would repeat the element. Sorting by EL_REF_SORT fixes which element at a node
            // comes first and so sets the flange numbering.
            var fLanges = (from r1 in CII_EL_TBLs
                           where r1.EL_REF_AVAIL && r1.EL_RBAUX > 0
                           join r2 in CII_RIGID_TBLs
                                on r1.EL_RBAUX equals r2.RIGI_ID
                                where r2.RIGI_REF_TAG?.Contains("FLG") == true && r2.RIGI_REF_RATI > 0
                           select new { r1, r2 })
                           .Join(OPT_BMATL_TBLs, a => new { PSIZE = a.r2.RIGI_REF_PSIZE, RATI = a.r2.RIGI_REF_RATI }, r3 => new { PSIZE = r3.BMATL_PSIZE, RATI = r3.BMATL_RATI }, (a, r3) => new { a, r3 }).OrderBy(a => a.a.r1.EL_REF_SORT)
                           .Select(a => new
                           {
                               EL_TBL = a.a.r1,
                               a.a.r1.EL_MATCODE,
                               a.a.r1.EL_FROM,
                               a.a.r1.EL_TO,
                               a.a.r1.EL_T1,
                               a.a.r1.EL_T2,
                               a.a.r1.EL_T3,
                               a.a.r1.EL_T4,
                               a.a.r1.EL_T5,
                               a.a.r1.EL_T6,
                               a.a.r1.EL_T7,
                               a.a.r1.EL_T8,
                               a.a.r1.EL_T9,
                               a.a.r2.RIGI_REF_NODE,
                               a.a.r2.RIGI_REF_PSIZE,
                               a.a.r2.RIGI_REF_RATI,
                               a.r3.BMATL_BCD,
                               a.r3.BMATL_AREA,
                           }).ToList();

            // Holds the rigid reference nodes that already have a flange. For example, if two
            // elements both reference node 30, only the first in sort order creates a flange and
            // the second is skipped.
            List<int> numConsider = new List<int>();
            // This initial instance is replaced by the list's new last entry before any field is
            // written.
            CII_FLAN_TBL rFlan = new CII_FLAN_TBL();
            foreach (var r1 in fLanges)
            {
                if (!numConsider.Contains(r1.RIGI_REF_NODE))
                {
                    FLANGENO++;
                    // Only the element that opens the flange is tagged; later elements at the same
                    // node keep 0 from the reset above.
                    r1.EL_TBL.EL_FLGAUX = FLANGENO;
                    CII_FLAN_TBLs.Add(new CII_FLAN_TBL());
                    rFlan = CII_FLAN_TBLs.Last();
                    rFlan.FLAN_ID = FLANGENO;
                    rFlan.FLAN_LN_KEY = 1;
                    rFlan.FLAN_PSIZE = r1.RIGI_REF_PSIZE;
                    rFlan.FLAN_RATI = r1.RIGI_REF_RATI;
                    rFlan.FLAN_NODE = r1.RIGI_REF_NODE;
                    numConsider.Add(rFlan.FLAN_NODE);
                    // Face is 0 when the element starts at the flange node and 1 otherwise. For an
                    // element 10→20, a flange at node 10 gives 0 and one at node 20 gives 1.
                    if (r1.EL_FROM == r1.RIGI_REF_NODE) rFlan.FLAN_FACE = 0; else rFlan.FLAN_FACE = 1;
                    rFlan.FLAN_BCD = r1.BMATL_BCD;
                    rFlan.FLAN_AREA = r1.BMATL_AREA;
                    // Each yield value needs an exact match on material and temperature. With no
                    // match, that SYn keeps the value set by the CII_FLAN_TBL constructor.
                    var r = OPT_FMATL_TBLs.Where(a => a.FMATL_PMATCODE == r1.EL_MATCODE && a.FMATL_TEMP == r1.EL_T1).FirstOrDefault();
                    if (r != null) rFlan.FLAN_SY1 = r.FMATL_SY;
                    r = OPT_FMATL_TBLs.Where(a => a.FMATL_PMATCODE == r1.EL_MATCODE && a.FMATL_TEMP == r1.EL_T2).FirstOrDefault();
                    if (r != null) rFlan.FLAN_SY2 = r.FMATL_SY;
                    r = OPT_FMATL_TBLs.Where(a => a.FMATL_PMATCODE == r1.EL_MATCODE && a.FMATL_TEMP == r1.EL_T3).FirstOrDefault();
                    if (r != null) rFlan.FLAN_SY3 = r.FMATL_SY;
                    r = OPT_FMATL_TBLs.Where(a => a.FMATL_PMATCODE == r1.EL_MATCODE && a.FMATL_TEMP == r1.EL_T4).FirstOrDefault();
                    if (r != null) rFlan.FLAN_SY4 = r.FMATL_SY;
                    r = OPT_FMATL_TBLs.Where(a => a.FMATL_PMATCODE == r1.EL_MATCODE && a.FMATL_TEMP == r1.EL_T5).FirstOrDefault();
                    if (r != null) rFlan.FLAN_SY5 = r.FMATL_SY;
                    r = OPT_FMATL_TBLs.Where(a => a.FMATL_PMATCODE == r1.EL_MATCODE && a.FMATL_TEMP == r1.EL_T6).FirstOrDefault();
                    if (r != null) rFlan.FLAN_SY6 = r.FMATL_SY;
                    r = OPT_FMATL_TBLs.Where(a => a.FMATL_PMATCODE == r1.EL_MATCODE && a.FMATL_TEMP == r1.EL_T7).FirstOrDefault();
                    if (r != null) rFlan.FLAN_SY7 = r.FMATL_SY;
                    r = OPT_FMATL_TBLs.Where(a => a.FMATL_PMATCODE == r1.EL_MATCODE && a.FMATL_TEMP == r1.EL_T8).FirstOrDefault();
                    if (r != null) rFlan.FLAN_SY8 = r.FMATL_SY;
                    r = OPT_FMATL_TBLs.Where(a => a.FMATL_PMATCODE == r1.EL_MATCODE && a.FMATL_TEMP == r1.EL_T9).FirstOrDefault();
                    if (r != null) rFlan.FLAN_SY9 = r.FMATL_SY;
                    // The query is deferred, so Count and Max each enumerate OPT_FMATL_TBLs again.
                    var cFlan = OPT_FMATL_TBLs.Where(a => a.FMATL_PMATCODE == r1.EL_MATCODE);
                    // SYC is the highest yield found at any temperature for this material. If there
                    // are no rows, it is left unset.
                    if (cFlan.Count() > 0) rFlan.FLAN_SYC = cFlan.Max(a => a.FMATL_SY);
                }
            }
        }
        #endregion Table Fill

        #region ResetIDs for Combined Stress Analysis

        /// <summary>
        /// With numAdd = 1000000, node 10 becomes 1000010, and the mapping built at the end gives
        /// NODE_NEW = 1000010 % 1000000 = 10. Every call adds again, so calling it twice shifts
        /// numbers by twice the offset.
        /// </summary>
        public void ResetIDsNodesforSGenCII(int numAdd)
        {
            foreach (var r in VBoxes)
            {
                // For VBoxes only EL_ID, F_ID and EL_TO are shifted.
                r.EL_ID = numAdd + r.EL_ID;
                r.F_ID += numAdd;
                r.EL_TO += numAdd;
            }
            foreach (var r in CII_EL_TBLs)
            {
                // The FID fields are assigned rather than added to, so they always hold the offset
                // of the latest call, while IDs accumulate over calls.
                r.EL_REF_FID = numAdd;
                r.EL_ID += numAdd;
                r.EL_FROM += numAdd;
                r.EL_TO += numAdd;
                r.EL_REF_SEGNO += numAdd;
            }
            foreach (var r in CII_BEND_TBLs)
            {
                r.BEND_FID = numAdd;
                r.BEND_REF_NODE += numAdd;
                // Zero node fields are left at zero, so the shift never turns a zero into a
                // real-looking node number.
                if (r.BEND_NODE1 != 0) r.BEND_NODE1 += numAdd;
                if (r.BEND_NODE2 != 0) r.BEND_NODE2 += numAdd;
                if (r.BEND_NODE3 != 0) r.BEND_NODE3 += numAdd;
            }
            foreach (var r in CII_RIGID_TBLs)
            {
                r.RIGI_FID = numAdd;
                if (r.RIGI_REF_NODE != 0) r.RIGI_REF_NODE += numAdd;
            }
            foreach (var r in CII_REST_TBLs)
            {
                r.REST_FID = numAdd;
                r.REST_NODE += numAdd;
                if (r.REST_CNODE != 0) r.REST_CNODE += numAdd;
            }
            foreach (var r in CII_SIFS_TBLs)
            {
                r.SIFS_FID = numAdd;
                r.SIFS_REF_NODE += numAdd;
            }
            foreach (var r in CII_COOR_TBLs)
            {
                r.COOR_FID = numAdd;
                r.COOR_NODE += numAdd;
            }
            foreach (var r in CII_REDU_TBLs)
            {
                r.REDU_FID = numAdd;
                r.REDU_REF_FROM += numAdd;
                r.REDU_REF_TO += numAdd;
            }
            foreach (var r in REF_NODENAME_TBLs)
            {
                r.NNAM_FID = numAdd;
                r.NNAM_NODE += numAdd;
                // NNAM_NODE_ORG receives the offset itself, not a shifted node.
                r.NNAM_NODE_ORG = numAdd;
            }
            foreach (var r in CII_NOZZ_TBLs)
            {
                r.NOZZ_FID = numAdd;
                r.NOZZ_NODE += numAdd;
                if (r.NOZZ_CNODE != 0) r.NOZZ_CNODE += numAdd;
            }
            // These rows carry no node number here, so only their FID is set.
            foreach (var r in CII_ALLO_TBLs)
            {
                r.ALLO_FID = numAdd;
            }
            foreach (var r in CII_DISP_TBLs)
            {
                r.DISP_FID = numAdd;
                r.DISP_NODE += numAdd;
            }
            foreach (var r in CII_EXPJT_TBLs)
            {
                r.EXPJ_FID = numAdd;
            }
            foreach (var r in CII_EQNL_TBLs)
            {
                r.EQNL_FID = numAdd;
                r.EQNL_NODE += numAdd;
            }
            foreach (var r in CII_FLAN_TBLs)
            {
                r.FLAN_FID = numAdd;
                // Shifting FLAN_NODE keeps flanges on the same renumbered nodes as the elements
                // and rigids filled earlier.
                r.FLAN_NODE += numAdd;
            }
            foreach (var r in CII_FORC_TBLs)
            {
                r.FORC_FID = numAdd;
                r.FORC_NODE += numAdd;
            }
            foreach (var r in CII_OFFS_TBLs)
            {
                r.OFFS_FID = numAdd;
            }
            foreach (var r in CII_UNIF_TBLs)
            {
                r.UNIF_FID = numAdd;
            }
            foreach (var r in CII_WIND_TBLs)
            {
                r.WIND_FID = numAdd;
            }

            // PCF tables get the same shifts as their CII counterparts.
            foreach (var r in PCF_EL_TBLs)
            {
                r.EL_REF_FID = numAdd;
                r.EL_ID += numAdd;
                r.EL_FROM += numAdd;
                r.EL_TO += numAdd;
                r.EL_REF_SEGNO += numAdd;
            }
            foreach (var r in PCF_COOR_TBLs)
            {
                r.COOR_FID = numAdd;
                r.COOR_NODE += numAdd;
            }
            foreach (var r in PCF_BEND_TBLs)
            {
                r.BEND_FID = numAdd;
                r.BEND_REF_NODE += numAdd;
                if (r.BEND_NODE1 != 0) r.BEND_NODE1 += numAdd;
                if (r.BEND_NODE2 != 0) r.BEND_NODE2 += numAdd;
                if (r.BEND_NODE3 != 0) r.BEND_NODE3 += numAdd;
            }
            foreach (var r in PCF_RIGID_TBLs)
            {
                r.RIGI_FID = numAdd;
                // Unlike the CII rigid loop, this one shifts RIGI_REF_NODE even when it is zero.
                r.RIGI_REF_NODE += numAdd;
            }
            foreach (var r in PCF_SEGM_TBLs)
            {
                r.SEGM_FID = numAdd;
                r.SEGM_ID += numAdd;
                r.SEGM_SNODE += numAdd;
                r.SEGM_ENODE += numAdd;
                // An index loop is used because foreach cannot assign to list items; every element
                // ID in the segment is shifted.
                for (int i = 0; i < r.SEGM_ELIDs.Count; i++) r.SEGM_ELIDs[i] += numAdd;
            }
            foreach (var r in CII_HGRD_TBLs)
            {
                r.HGRD_FID = numAdd;
                r.HGRD_NODE += numAdd;
                if (r.HGRD_CNODE != 0) r.HGRD_CNODE += numAdd;
            }
            foreach (var r in REST_NOTE_TBLs)
            {
                r.REST_FID = numAdd;
                r.REST_NODE += numAdd;
            }
            // Rebuilt from the already shifted coordinate nodes, so NODE_OLD is the shifted
            // number; Distinct gives each node only one mapping row.
            REF_NODEMAPP_TBLs.Clear();
            foreach (int r in CII_COOR_TBLs.Select(r => r.COOR_NODE).Distinct())
            {
                REF_NODEMAPP_TBLs.Add(new REF_NODEMAPP_TBL() { NODE_OLD = r, NODE_NEW = r%1000000 });
            }
        }
        #endregion ResetIDs for Combined Stress Analysis
    }
}
