/*
 * Derives the effective restraint type codes for a segment. It first finds the element row whose
 * file and segment ids match the segment and whose two end nodes both appear in the segment's
 * dash-separated node list. It then maps each restraint type from the restraint table using the
 * header vector and the element's horizontal reference direction. The restraint tags come back
 * through the out parameter with any ":PART-1" to ":PART-4" suffix removed and duplicates dropped.
 * If no element matches, the list and the tags are both empty.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro
{
    public static partial class ModelComparison
    {
        public static List<int> GetSupportsifNOTDummy(Vector3D vHeaderH, REF_SEGM_TBL sEGM_TBL, List<CII_EL_TBL> cII_EL_TBLs, ORI_REST_TBL oRI_REST_TBL, out string tags)
        {
            List<int> liResType = new List<int>();

            tags = "";
            // Node ids are read from the memo, so "12-15" gives [12, 15].
            var nodes = sEGM_TBL.SEGM_MEMO.Split2("-").Select(r => r.ToInt32()).ToList();
            // Only the first matching element is used; with none, t is null and every mapping
            // below is skipped.
            var t = cII_EL_TBLs.Where(r => r.EL_REF_FID == sEGM_TBL.SEGM_FID && r.EL_REF_SEGNO == sEGM_TBL.SEGM_ID && nodes.Contains(r.EL_FROM) && nodes.Contains(r.EL_TO)).FirstOrDefault();
            Vector3D vElbRef;
            if (t != null)
            {
                // The Y component is dropped, so the reference lies in the XZ plane. It is
                // normalized only when non-zero, and a zero length later means there is no
                // reference direction.
                vElbRef = new Vector3D(t.EL_REF_VX, 0, t.EL_REF_VZ);
                if (vElbRef.Length > 0)
                    vElbRef.Normalize();

                // tags is still empty at this point, so the first branch always runs.
                if (tags == "")
                    tags = string.Join(";", oRI_REST_TBL.REST_TAGs);
                else
                    tags += ";" + string.Join(";", oRI_REST_TBL.REST_TAGs);


                foreach (var type in oRI_REST_TBL.REST_TYPEs)
                {
                    // With no reference direction, types 2 and 4 turn into 8 or 9 depending on
                    // which axis the header lies along. For example, type 2 with header (1,0,0)
                    // gives 9. A header along neither X nor Z adds nothing.
                    if (vElbRef.Length == 0)
                    {
                        if (type == 8)
                        {
                            // A zero header keeps only 8; any other header adds both 8 and 9.
                            if (vHeaderH.Length == 0)
                                liResType.Add(8);
                            else
                            {
                                liResType.Add(8);
                                liResType.Add(9);
                            }
                        }
                        else if (type == 2)
                        {
                            if (vHeaderH.X.Abs() > 0.99)
                                liResType.Add(9);
                            else if (vHeaderH.Z.Abs() > 0.99)
                                liResType.Add(8);
                        }
                        else if (type == 4)
                        {
                            if (vHeaderH.Z.Abs() > 0.99)
                                liResType.Add(9);
                            else if (vHeaderH.X.Abs() > 0.99)
                                liResType.Add(8);
                        }
                        else
                            liResType.Add(type);
                    }
                    else
                    {
                        if (type == 8)
                        {
                            if (vHeaderH.Length == 0)
                            {
                                // A reference along X gives 4, one along Z gives 2, and any other
                                // direction keeps 8.
                                if (vElbRef.X.Abs() > 0.99)
                                  liResType.Add(4);
                                else if (vElbRef.Z.Abs() > 0.99)
                                  liResType.Add(2);
                                else
                                  liResType.Add(type);
                            }
                            else
                            {
                                // The reference is a unit vector but the header is not normalized,
                                // so the header's length scales the dot product. A near-parallel
                                // header keeps 8, a perpendicular one gives 9, and anything in
                                // between keeps 8.
                                if (Vector3D.DotProduct(vHeaderH, vElbRef).Abs() > 0.99)
                                    liResType.Add(8);
                                else if (Vector3D.DotProduct(vHeaderH, vElbRef).Abs() < 0.01)
                                    liResType.Add(9);
                                else
                                    liResType.Add(type);
                            }
                        }
                        else if (type == 9)
                        {
                            // This mirrors type 8 with the roles of 2 and 4 swapped.
                            if (vHeaderH.Length == 0)
                            {
                                if (vElbRef.X.Abs() > 0.99)
                                  liResType.Add(2);
                                else if (vElbRef.Z.Abs() > 0.99)
                                  liResType.Add(4);
                                else
                                  liResType.Add(type);
                            }
                            else
                            {
                                // A near-parallel header keeps 9, and a perpendicular one gives 8.
                                if (Vector3D.DotProduct(vHeaderH, vElbRef).Abs() > 0.99)
                                    liResType.Add(9);
                                else if (Vector3D.DotProduct(vHeaderH, vElbRef).Abs() < 0.01)
                                    liResType.Add(8);
                                else
                                    liResType.Add(type);
                            }
                        }
                        else
                            liResType.Add(type);
                    }
                }
            }

            if (tags != "")
            {
                // For example, "A:PART-1;A:PART-2;B" becomes "A;B".
                var ls = tags.Split2(";").ToList();
                tags = string.Join(";", ls.Select(r => r.Replace(":PART-1", "").Replace(":PART-2", "").Replace(":PART-3", "").Replace(":PART-4", "")).Distinct());
            }

            return liResType;
        }
    }
}
