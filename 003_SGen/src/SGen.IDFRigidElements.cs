using RalleTro.Tools;
using System;
using System.Linq;

namespace S_Gen
{
    // Compare rigid elements to set up proper reference to rigid support element number
    public partial class SGen
    {
        private void TableFill_IDF_ELEMENTS_RIGID(string sOURCE_VER, string uNITS_WEIGHT)
        {
            // i numbers rows from 1 and is written both to RIGI_ID and back into EL_RBAUX; every
            // later join on RIGI_ID == EL_RBAUX depends on the two staying equal.
            int i = 0;
            string t_Ref_Class = "";
            string u_Ref_Conn = "";
            string q = "";
            string p = "";
            string z = "";
            int x = 0;
            string ael = "";
            string n = "";
            string q2Lc = "";
            string v = "";

            // Both joins are left joins, so an element with no material source row still gets a
            // rigid row with weight 0, empty description and tag, and rating 0; such a row joins
            // the catalogue with keys -1 and -1 instead of a null. A null EL_REF_COMP_NO fails the
            // > 0 test, which lets .Value be read below. An element matching several source rows
            // yields one row per match.
            var a_CII_EL_TBLs = from r1 in CII_EL_TBLs
                                where r1.EL_RBAUX > 0 && r1.EL_REF_COMP_NO > 0
                                join r2 in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID > 0) on r1.EL_REF_COMP_NO equals (int?)r2.SOUR_COMP_NO into r2D
                                from r2 in r2D.DefaultIfEmpty()
                                join r3 in REF_MATL_TBLs on new { FID = r2 != null ? r2.SOUR_FID : -1, MATL_ID = r2 != null ? r2.SOUR_MATL_ID : -1 } equals new { FID = r3.MATL_FID, MATL_ID = r3.MATL_ID } into r3D
                                from r3 in r3D.DefaultIfEmpty()
                                orderby r1.EL_ID
                                select new
                                {
                                    EL_ID = r1.EL_ID,
                                    EL_REF_CLASS = r1.EL_REF_CLASS,
                                    EL_REF_COMP_NO = r1.EL_REF_COMP_NO,
                                    EL_REF_PSIZE = r1.EL_REF_PSIZE,
                                    EL_REF_AVAIL = r1.EL_REF_AVAIL,
                                    EL_REF_RBL = r1.EL_REF_RBL,
                                    SOUR_CATEN = r2 != null ? r2.SOUR_CATEN : 0,
                                    SOUR_WGT = r2 != null ? r2.SOUR_WGT : 0d,
                                    //attribute Weight
                                    MATL_DESC = r3 != null ? r3.MATL_DESC : "",
                                    MATL_RATI = r3 != null ? r3.MATL_RATI : 0,
                                    //attribute Rating
                                    MATL_TAG = r3 != null ? r3.MATL_TAG : "",
                                    //Tagno
                                };
            foreach (var r1 in a_CII_EL_TBLs)
            {
                t_Ref_Class = r1.EL_REF_CLASS;
                n = r1.MATL_DESC ?? "";
                x = r1.MATL_RATI;
                v = r1.MATL_TAG == null ? "" : r1.MATL_TAG;

                // An element visited more than once keeps the last number in EL_RBAUX.
                i += 1;

                // Assign the rigid reference number to the element
                var r_El = CII_EL_TBLs.Where(r => r.EL_ID == r1.EL_ID).FirstOrDefault();
                if (r_El is object)
                {
                    // Only positive numbers are written, so the EL_RBAUX > 0 filters below still
                    // select every renumbered element.
                    r_El.EL_RBAUX = i;
                }
                // For these classes the connection comes from SOUR_CATEN: 75 or 90 give "IN", any
                // other value, including 0 for a missing source row, gives "OUT". Other classes
                // pass an empty connection.
                string[] LTags = new[] { "AVBW", "AVFL", "AVSW", "ARBW", "ARFL", "RAFL", "AXFL", "CABW", "CAFL", "ARSC", "XASC", "XAFL", "SAFL" };
                u_Ref_Conn = "";
                // Only do this for the below reference classes
                if (LTags.Contains(t_Ref_Class))
                {
                    switch (r1.SOUR_CATEN)
                    {
                        case 75:
                        case 90:
                            {
                                u_Ref_Conn = "IN";
                                break;
                            }

                        default:
                            {
                                u_Ref_Conn = "OUT";
                                break;
                            }
                    }
                }
                // q, p, z and ael are declared outside the loop, so any output this call leaves
                // unassigned keeps the previous row's value.
                SplitIntoTagnConn_IDF(t_Ref_Class, n, u_Ref_Conn, v, ref q, ref p, ref z, ref ael);
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_ID = i;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_COMP_NO = r1.EL_REF_COMP_NO.Value;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_CLASS = z;
                // Empty tag, connection and face are stored as null, so the later "FLG" and "W"
                // tests never match such rows.
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_TAG = q == "" ? null : q;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_CONN = p == "" ? null : p;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_PSIZE = r1.EL_REF_PSIZE;
                // A rating of 0 means no rating is known yet and is what both fill passes below
                // look for.
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_RATI = x;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_RBL = r1.EL_REF_RBL;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_DESC = n;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_AVAIL = r1.EL_REF_AVAIL;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_WGT_SOUR = r1.SOUR_WGT;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_FACE = ael == "" ? null : ael;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_ENG_TAGNO = v;
            }
            // Start work on field attribute "RIGI_REF_RATI". Only run when Rating value is zero.
            var q_RIGID_FLG_RATI_REV = from r in CII_RIGID_TBLs
                                       where r.RIGI_REF_TAG == "FLG" && r.RIGI_REF_CONN == "W" && r.RIGI_REF_RATI == 0
                                       select new
                                       {
                                           r.RIGI_REF_TAG,
                                           r.RIGI_REF_CONN,
                                           r.RIGI_REF_PSIZE,
                                           r.RIGI_REF_RBL
                                       };
            // q2Lc picks the library column compared with RIGI_REF_RBL: RB_RBL for "MM", RB_RB
            // otherwise.
            q2Lc = "MM";
            // Distinct collapses rows with equal tag, connection, size and RBL, so the library is
            // queried once per key.
            foreach (var r1 in q_RIGID_FLG_RATI_REV.Distinct())
            {
                // get ref_rating from LIB_RB_TBL
                var qRBTBLs = from rb in RalleTro.Tools.LIB_RB_TBL.DB_RB_TBLs
                              where rb.RB_TAG == r1.RIGI_REF_TAG & rb.RB_CONN == r1.RIGI_REF_CONN & rb.RB_PSIZE == r1.RIGI_REF_PSIZE
                              select rb;
                switch (q2Lc)
                {
                    case "MM":
                        {
                            qRBTBLs = from rb in qRBTBLs
                                      // The catalogue's length is RB_REF2, in mm; the rigid's
                                      // length may differ by rounding, as SGen.ElementFilterClosures allows 1.5.
                                      where rb.RB_REF2.HasValue && Math.Abs(rb.RB_REF2.Value - r1.RIGI_REF_RBL) < 1.5
                                      select rb;
                            break;
                        }   // End work on unit category "MM"

                    default:
                        {
                            qRBTBLs = from rb in qRBTBLs
                                      // Other units give the rigid's length in inches: compared in mm.
                                      where rb.RB_REF2.HasValue && Math.Abs(rb.RB_REF2.Value - r1.RIGI_REF_RBL * 25.4) < 1.5
                                      select rb;
                            break;
                        }
                }
                // Check for a unique row
                if (qRBTBLs.Count() == 1)
                {
                    // Only a single library match is taken; no match or several leave the ratings
                    // at 0 for the neighbour pass.
                    RalleTro.Tools.DB_RB_TBL r = qRBTBLs.FirstOrDefault();
                    // Start update all rows with unique update
                    var qUpdates = from r2 in CII_RIGID_TBLs
                                   where r2.RIGI_REF_TAG == r1.RIGI_REF_TAG & r2.RIGI_REF_CONN == r1.RIGI_REF_CONN & r2.RIGI_REF_PSIZE == r1.RIGI_REF_PSIZE & r2.RIGI_REF_RBL == r1.RIGI_REF_RBL
                                   select r2;
                    // Every row with the same key is written, not only those still at 0.
                    foreach (var r2 in qUpdates)
                        r2.RIGI_REF_RATI = r.RB_RATI;
                    // End update all rows with unique update
                } // End check for a unique row
            }
            // End work on field attribute "RIGI_REF_RATI"
            // Start fix reverse flange pairs connection assignments for Rating value
            // First reverse pair, update connection with lower _RIGI_ID
            // Second reverse pair, update connection with higher RIGI_REF_RATI value
            // Loop twice
            for (int r1 = 1, Loop_To = 2; r1 <= Loop_To; r1++)
            {
                // Find reverse flange pairs connection with assigned Rating value
                // get all CII_RIGID_TBL where RIGI_REF_RATI == 0
                var qRigids1 = from r in CII_RIGID_TBLs
                               where r.RIGI_REF_RATI == 0
                               select new
                               {
                                   RIGI_ID = r.RIGI_ID
                               };
                // Get valid primitives
                var qEls1 = from r in CII_EL_TBLs
                            where r.EL_RBAUX > 0 && r.EL_REF_AVAIL
                            select new
                            {
                                EL_RBAUX = r.EL_RBAUX,
                                EL_FROM = r.EL_FROM,
                                EL_TO = r.EL_TO
                            };

                // Unrated rigid rows with their element's end nodes. Only elements with
                // EL_REF_AVAIL set take part on either side of the pairing.
                var q_Find_Rigid_AUX1 = from r1_Rigids in qRigids1
                                        join r2_Els in qEls1 on r1_Rigids.RIGI_ID equals r2_Els.EL_RBAUX
                                        select new
                                        {
                                            r1_Rigids.RIGI_ID,
                                            NODE1 = r2_Els.EL_FROM,
                                            NODE2 = r2_Els.EL_TO
                                        };
                //Get RIGI_REF references from CII_RIGID_TBL where RIGI_REF_RATI is > 0
                var qRigids2 = from r in CII_RIGID_TBLs
                               where r.RIGI_REF_RATI > 0
                               select new
                               {
                                   r.RIGI_ID,
                                   r.RIGI_REF_RATI
                               };
                var qEls2 = from r in CII_EL_TBLs
                            where r.EL_RBAUX > 0 && r.EL_REF_AVAIL
                            select new
                            {
                                r.EL_RBAUX,
                                r.EL_FROM,
                                r.EL_TO
                            };
                var q_Find_Rigid_AUX2A = from r1_Rigids in qRigids2
                                         join r2_Els in qEls2 on r1_Rigids.RIGI_ID equals r2_Els.EL_RBAUX
                                         select new
                                         {
                                             r1_Rigids.RIGI_REF_RATI,
                                             NODE1 = r2_Els.EL_FROM,
                                             NODE2 = r2_Els.EL_TO
                                         };
                // Find reverse flange pairs
                var q_Find_Rigid_Rev_Pairs = from r1_Set1 in q_Find_Rigid_AUX1
                                             from r2_Set2 in q_Find_Rigid_AUX2A
                                             where (r1_Set1.NODE1 == r2_Set2.NODE1 | r1_Set1.NODE2 == r2_Set2.NODE2 | r1_Set1.NODE1 == r2_Set2.NODE2) | r1_Set1.NODE2 == r2_Set2.NODE1
                                             select new
                                             {
                                                 // A rated and an unrated flange are paired when any
                                                 // end node of one equals any end node of the other.
                                                 // When an unrated row touches several rated ones,
                                                 // the last pair enumerated sets its rating.
                                                 r1_Set1.RIGI_ID,
                                                 r2_Set2.RIGI_REF_RATI
                                             };
                // Update references with Rating value
                foreach (var r2 in q_Find_Rigid_Rev_Pairs)
                {
                    // These queries are deferred and read CII_RIGID_TBLs while it is being
                    // updated. A rating copied earlier in a pass can therefore already feed later
                    // rows of the same pass, and the second pass reaches rows whose rated
                    // neighbour was only rated after them.
                    var q_Update_Rigid_Aux_Rat = from r in CII_RIGID_TBLs
                                                 where r.RIGI_ID == r2.RIGI_ID
                                                 select r;
                    foreach (var r3 in q_Update_Rigid_Aux_Rat)
                        r3.RIGI_REF_RATI = r2.RIGI_REF_RATI;
                }
            }
            // End Loop twice
            // End fix reverse flange pairs connection assignments for Rating value
            // Work on Rigid element reference nodes
            // Get CII_RIGID_TBL where flange RIGI_REF_TAG is "FLG" or "FLG_BLD"
            var qt_RigidFLG = from r in CII_RIGID_TBLs
                              where r.RIGI_REF_TAG == "FLG" | r.RIGI_REF_TAG == "FLG_BLD"
                              select new
                              {
                                  RIGI_ID = r.RIGI_ID
                              };
            // Get Aux elements with Node list
            var qt_AuxEls = from r in CII_EL_TBLs
                            where r.EL_RBAUX > 0
                            select new
                            {
                                EL_RBAUX = r.EL_RBAUX,
                                EL_FROM = r.EL_FROM,
                                EL_TO = r.EL_TO
                            };
            // Find Aux pairs as RIGI_ID
            var qt_FlgPairs = from r1_Rigids in qt_RigidFLG
                              join r2_Els in qt_AuxEls on r1_Rigids.RIGI_ID equals r2_Els.EL_RBAUX
                              select new
                              {
                                  // Flange rows, FLG or FLG_BLD, with the from and to nodes of
                                  // their element.
                                  RIGI_ID = r1_Rigids.RIGI_ID,
                                  EL_FROM = r2_Els.EL_FROM,
                                  EL_TO = r2_Els.EL_TO
                              };
            // Work on Vessel Nozzle reverse flange "Node To" assignments to RalleTro sub node Elements.
            foreach (var r3 in qt_FlgPairs)
            {
                // Check if nozzle id has a vessel nodeset and break from each to assign from node based on to node.
                var r_dr = SOURCE_TBLs.Where(r4 => r4.SOUR_NODE == r3.EL_TO & r4.SOUR_MATL_ID < 0).FirstOrDefault();
                // Has a vessel nodeset
                if (r_dr is object)
                {
                    // A negative SOUR_MATL_ID marks a vessel nodeset row, so a flange whose
                    // to-node is such a nozzle takes its to-node. The lookup by RIGI_ID always
                    // finds a row because the ID came from CII_RIGID_TBLs.
                    CII_RIGID_TBLs.Where(r4 => r4.RIGI_ID == r3.RIGI_ID).FirstOrDefault().RIGI_REF_NODE = r3.EL_TO;
                }
                else
                // Does not have a vessel nodeset
                {
                    // Check if to node has a support frame
                    var r4_Node = CII_EL_TBLs.Where(r4 => r4.EL_TO == r3.EL_TO).FirstOrDefault();
                    if (r4_Node is null)
                    {
                        // to node does not
                        CII_RIGID_TBLs.Where(r5 => r5.RIGI_ID == r3.RIGI_ID).FirstOrDefault().RIGI_REF_NODE = r3.EL_TO;
                    }
                    else
                    {
                        // to node has a support frame
                        var r_Sup = CII_EL_TBLs.Where(r_1 => r_1.EL_FROM == r3.EL_TO).FirstOrDefault();
                        // A flange whose to-node starts another element takes the to-node. One at
                        // the end of a run, where nothing starts at the to-node, takes its
                        // from-node.
                        if (r_Sup is object)
                        {
                            CII_RIGID_TBLs.Where(r5 => r5.RIGI_ID == r3.RIGI_ID).FirstOrDefault().RIGI_REF_NODE = r3.EL_TO;
                        }
                        // Not an issue with terminator from node
                        else
                            CII_RIGID_TBLs.Where(r5 => r5.RIGI_ID == r3.RIGI_ID).FirstOrDefault().RIGI_REF_NODE = r3.EL_FROM;
                    }
                }
            }
        }
    }
}
