/*
 * Adds rest supports where horizontal steel beams cross pipe elements, and splits an element at
 * the crossing when it falls inside that element. Each pass joins the elements with their end
 * coordinates and with any bends at their ends. It then asks each qualifying beam for the crossing
 * distance from the start point, and either reuses an end node or inserts a new node and element
 * there. Any new support ends the scan of beams for that element and forces another full pass, so
 * the tables are re-read until a pass adds nothing. Elements, coordinates, sort order, segment
 * memos and restraints are edited in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using System.Windows.Media.Animation;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Windows;
using System.Windows.Media;

using Forms = System.Windows.Forms;
using Drawing = System.Drawing;
using RalleTro.Tools;
using RalleTro.Steel;
using RalleTro.Extensions;


namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// new_Els receives each element created by a split together with the shortened original
        /// element.
        /// </summary>
        public void TableUpdate_to_Split_ElementnAddSupportPerSteels(List<StrSteel> strSteels, List<CII_EL_TBL> new_Els)
        {
            // This is the snapping tolerance, 3 mm: with UNIT_L set to inch it is 0.3/2.54, about
            // 0.118; otherwise it is 3. A crossing closer than this to an element end reuses that
            // end node instead of splitting.
            double d_lim = EL_PRITERO.UNIT_L == Unit_Ls.inch? 0.3d/2.54d: 3;
            // This is a deferred query, so it is re-evaluated each time it is enumerated, once per
            // element and pass.
            var result = strSteels.Where(r => r.IsHoriBeam);

            // This stays a deferred query so that each Contains sees supports added earlier in
            // this call. With a snapshot, the end-node branches would add the same node again on
            // every pass and the loop would not end.
            var exstingSuppNodes = REF_REST_TBLs.Select(r => r.REST_NODE);
            // New component numbers count down from the smallest existing one, or from 0 when none
            // is set or all are positive. For example, with a minimum of -3 the new elements get
            // -4, -5 and so on.
            int m_CompNo = Math.Min(0, CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue).Count() == 0 ? 0 : CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue).Min(r => r.EL_REF_COMP_NO.Value));
            // New nodes are numbered in steps of 10 above the highest existing node, and new
            // elements one above the highest id. Max throws if either table is empty.
            int M_NODE = CII_COOR_TBLs.Max(r => r.COOR_NODE);
            int M_ELNO = CII_EL_TBLs.Max(r => r.EL_ID);
            bool AddSupport = false;
            // Whole passes repeat while the last pass added a support.
            do
            {
                AddSupport = false;
                // The list is rebuilt on every pass because a split changes element ends and
                // coordinates. Elements with a nonzero EL_RBAUX or EL_EJAUX are skipped. The
                // GroupJoin and DefaultIfEmpty pairs are left joins, so an end without a bend
                // yields radius and angle 0.
                var tmps = CII_EL_TBLs.Where(r => r.EL_RBAUX == 0 && r.EL_EJAUX == 0).Join(CII_COOR_TBLs, r1 => r1.EL_FROM, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 }).Join(CII_COOR_TBLs, a => a.r1.EL_TO, r3 => r3.COOR_NODE, (a, r3) => new { a, r3 })
                    .GroupJoin(CII_BEND_TBLs, a => a.a.r1.EL_FROM, r4 => r4.BEND_REF_NODE, (a, r4D) => new { a, r4D }).SelectMany(a => a.r4D.DefaultIfEmpty(), (a, r4) => new { a, r4 })
                    .GroupJoin(CII_BEND_TBLs, a => a.a.a.a.r1.EL_TO, r5 => r5.BEND_REF_NODE, (a, r5D) => new { a, r5D }).SelectMany(a => a.r5D.DefaultIfEmpty(), (a, r5) => new { a, r5 })
                    .Select(a => new { EL_TBL = a.a.a.a.a.a.r1, COOR_PT1 = new Point3D(a.a.a.a.a.a.r2.COOR_X, a.a.a.a.a.a.r2.COOR_Y, a.a.a.a.a.a.r2.COOR_Z), COOR_PT2 = new Point3D(a.a.a.a.a.r3.COOR_X, a.a.a.a.a.r3.COOR_Y, a.a.a.a.a.r3.COOR_Z), BEND_R1 = a.a.a.r4 == null ? 0 : a.a.a.r4.BEND_R, BEND_DEG1 = a.a.a.r4 == null ? 0 : a.a.a.r4.BEND_DEG, BEND_R2 = a.r5 == null ? 0 : a.r5.BEND_R, BEND_DEG2 = a.r5 == null ? 0 : a.r5.BEND_DEG }).ToList();
                foreach (var r1_1A in tmps)
                {
                    // Only beams with a flange width from 50 up to, but not including, 200 are
                    // considered.
                    foreach (var strSteel in result.Where(b => b.FlangeWidth >= 50 && b.FlangeWidth < 200))
                    {
                        
                     
                        var r = r1_1A.EL_TBL;
                        double d = strSteel.GetDistanceFromPT1ForNewSupport(r1_1A.COOR_PT1, r1_1A.COOR_PT2);
                        // A distance of zero or less is treated as no crossing.
                        if (d > 0)
                        {
                          
                            // A crossing within d_lim of the start reuses the start node, unless
                            // that node already carries a support or a bend sits there. In that
                            // case it falls through to the later branches, where the d > d_lim
                            // test prevents a split.
                            if (d < d_lim && !exstingSuppNodes.Contains(r.EL_FROM) && r1_1A.BEND_R1 == 0)
                            {
                                // The restraint direction is the element direction with its Y
                                // component dropped, normalized when not zero. For example, (0.6,
                                // 0.8, 0) becomes (1, 0, 0), and an element along Y gives a zero
                                // vector.
                                Vector3D axx = new Vector3D(r.EL_REF_VX, 0, r.EL_REF_VZ);
                                if (axx.Length > 0d) axx.Normalize();
                                REF_REST_TBLs.Add(new REF_REST_TBL());
                                var lrr = REF_REST_TBLs.Last();
                                lrr.REST_NODE = r.EL_FROM;
                                lrr.REST_TAG = "*REST*";
                                lrr.REST_TYPE = (EL_PRITERO.IsZUp ? 4 : 3);
                                lrr.REST_MU = DEFAULT_MU;
                                lrr.REST_REF_FID = r.EL_REF_FID;
                                lrr.REST_VHH = new Vector3D(axx.X, axx.Y, axx.Z);
                                AddSupport = true;
                                // The break leaves only the beam loop, so the remaining elements
                                // of this pass are still checked.
                                break;
                            
                            }
                            else if (Math.Abs(r.EL_LEN - d) < d_lim && !exstingSuppNodes.Contains(r.EL_TO) && r1_1A.BEND_R2== 0)
                            {
                                Vector3D axx = new Vector3D(r.EL_REF_VX, 0, r.EL_REF_VZ);
                                if (axx.Length > 0d) axx.Normalize();
                                REF_REST_TBLs.Add(new REF_REST_TBL());
                                var lrr = REF_REST_TBLs.Last();
                                lrr.REST_NODE = r.EL_TO;
                                lrr.REST_TAG = "*REST*";
                                lrr.REST_TYPE = (EL_PRITERO.IsZUp ? 4 : 3);
                                lrr.REST_MU = DEFAULT_MU;
                                lrr.REST_REF_FID = r.EL_REF_FID;
                                lrr.REST_VHH = new Vector3D(axx.X, axx.Y, axx.Z);
                                AddSupport = true;
                                break;
                            }
                            else if (d> d_lim && Math.Abs(r.EL_LEN - d) > d_lim && d > r1_1A.BEND_R1 * Math.Tan(0.5 * r1_1A.BEND_DEG1 *Math.PI/180) 
                                && r.EL_LEN - d > r1_1A.BEND_R2 * Math.Tan(0.5 * r1_1A.BEND_DEG2 * Math.PI / 180))
                            
                            {

                                
                                // Reaching here means the crossing is more than d_lim from both
                                // ends and past the bend tangent length R*tan(θ/2) at each end.
                                // For example, a 90° bend of radius 152.4 needs d above
                                // 152.4*tan(45°) = 152.4.
                                var lcoor = CII_COOR_TBLs.First(c => c.COOR_NODE == r.EL_FROM);
                                int m_ELSort = r.EL_REF_SORT;
                                string m_ElementsNo = String.Format("-{0}-{1}-", r.EL_FROM, r.EL_TO);
                                string m_FromMemo = String.Format("-{0}-", r.EL_FROM);
                                var len = r.EL_LEN;
                                // Every element after the split one moves down one place, freeing
                                // the next sort slot for the remaining part.
                                foreach (var elTbl in CII_EL_TBLs.Where(e => e.EL_REF_SORT > m_ELSort).ToList())
                                {
                                    elTbl.EL_REF_SORT = elTbl.EL_REF_SORT + 1;

                                }

                                var rr = r.EL_FROM;

                                // For example, if the highest node is 120, the first split creates
                                // node 130 and the next creates 140.
                                M_NODE = M_NODE + 10;
                                M_ELNO = M_ELNO + 1;
                                m_CompNo = m_CompNo - 1;

                                CII_EL_TBLs.Add(new CII_EL_TBL());
                                var newEl = CII_EL_TBLs.Last();
                                // The new element copies every field from the original, then takes
                                // the start node, the new node, and a delta of d along the
                                // reference direction.
                                CII_EL_TBL.CopyFieldValues(r, newEl);
                                newEl.EL_ID = M_ELNO;
                                newEl.EL_FROM = rr;
                                newEl.EL_TO = M_NODE;
                                newEl.EL_DX = d * r.EL_REF_VX;
                                newEl.EL_DY = d * r.EL_REF_VY;
                                newEl.EL_DZ = d * r.EL_REF_VZ;
                                newEl.EL_REF_CLASS = "PIPE";
                                
                                newEl.EL_REF_COMP_NO = m_CompNo;
                                newEl.EL_REF_BRAN = 0;
                                // newEl always starts at the original start node, so this only
                                // checks whether the original was a branch element before
                                // recomputing the flag at that node.
                                if (r.EL_REF_BRAN == 1 && newEl.EL_FROM == r.EL_FROM)
                                {
                                    newEl.EL_REF_BRAN = CII_EL_TBL.CheckIfBranch(CII_EL_TBLs, newEl.EL_FROM, newEl.EL_REF_VX, newEl.EL_REF_VY, newEl.EL_REF_VZ);
                                }
                                newEl.EL_BENDAUX = 0;
                                newEl.EL_REF_SORT = m_ELSort;
                                new_Els.Add(newEl);
                                m_FromMemo += String.Format("{0}-", newEl.EL_TO);
                                m_ELSort = m_ELSort + 1;

                                //support node add
                                rr = M_NODE;
                                // The new node takes its FID and pipe size from the start node and
                                // lies d along the reference direction from it.
                                CII_COOR_TBLs.Add(new CII_COOR_TBL()
                                {
                                    COOR_NODE = M_NODE,
                                    COOR_FID = lcoor.COOR_FID,
                                });
                                var newCoor = CII_COOR_TBLs.Last();
                                newCoor.COOR_X = lcoor.COOR_X + d * r.EL_REF_VX;
                                newCoor.COOR_Y = lcoor.COOR_Y + d * r.EL_REF_VY;
                                newCoor.COOR_Z = lcoor.COOR_Z + d * r.EL_REF_VZ;
                                newCoor.COOR_REF_PSIZEN = lcoor.COOR_REF_PSIZEN;
                                // The original element becomes the remaining part: it keeps its id
                                // and end node, now starts at the new node, and its delta shrinks
                                // to len - d.
                                r.EL_FROM = M_NODE;
                                r.EL_DX = (len - d) * r.EL_REF_VX;
                                r.EL_DY = (len - d) * r.EL_REF_VY;
                                r.EL_DZ = (len - d) * r.EL_REF_VZ;
                                if (r.EL_REF_BRAN == 1)
                                {
                                    r.EL_REF_BRAN = CII_EL_TBL.CheckIfBranch(CII_EL_TBLs, r.EL_TO, r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ);
                                }
                                // The first part takes the original sort slot, and the rest takes
                                // the slot freed just after it.
                                r.EL_REF_SORT = m_ELSort;
                                new_Els.Add(r);
                                m_FromMemo += String.Format("{0}-", r.EL_TO);

                              
                                

                                // The segment memo lists nodes between dashes. For example,
                                // splitting 10 to 20 at new node 30 turns -10-20- into -10-30-20-.
                                // First throws if no segment matches EL_REF_SEGNO.
                                var m_Segm_Tbl = REF_SEGM_TBLs.First(s => s.SEGM_ID == r.EL_REF_SEGNO);
                                m_Segm_Tbl.SEGM_MEMO = m_Segm_Tbl.SEGM_MEMO.Replace(m_ElementsNo, m_FromMemo);


                                Vector3D axx = new Vector3D(r.EL_REF_VX, 0, r.EL_REF_VZ);
                                if (axx.Length > 0d) axx.Normalize();
                                REF_REST_TBLs.Add(new REF_REST_TBL());
                                var lrr = REF_REST_TBLs.Last();
                                // The support goes on the inserted node.
                                lrr.REST_NODE = rr;
                                lrr.REST_TAG = "*REST*";
                                lrr.REST_TYPE = (EL_PRITERO.IsZUp ? 4 : 3);
                                lrr.REST_MU = DEFAULT_MU;
                                lrr.REST_REF_FID = r.EL_REF_FID;
                                lrr.REST_VHH = new Vector3D(axx.X, axx.Y, axx.Z);
                                AddSupport = true;
                                break;
                            }
                        }
                    }
                }
            } while (AddSupport == true);
           
            return;
        }
    }
}
