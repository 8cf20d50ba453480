/*
 * Reclassifies GUIDE and LINESTOP support type codes as LINESTOP_TOTAL or LINESTOP_BOTH, based on
 * the X and Z parts of a node's COOR_VH vector and, for oblique vectors, the restraint's X/Z
 * direction. GetGuideOrLineStopfromXorZ applies these rules to one CII_REST_TBL row and returns
 * the resulting code. ConverSupportsToGuideAndLineStop applies them in place to the REST_TYPEs of
 * ORI_REST_TBL rows, which it matches by FID and node against the coordinate, restraint, element
 * and segment tables. The batch runs in a fixed order: a GUIDE pass, then a LINESTOP pass, then
 * LINESTOP_BOTH is split back into GUIDE plus LINESTOP at zero-vector nodes, then two
 * vessel/astricted pairs are collapsed.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using DocumentFormat.OpenXml.Drawing.Diagrams;
using DocumentFormat.OpenXml.ExtendedProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Wordprocessing;
using PDFtoImage;
using SkiaSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Media3D;

namespace RalleTro
{
    public static partial class ModelComparison
    {
        /// <summary>
        /// Returns a support type code without changing the row. Only GUIDE and LINESTOP rows can
        /// change; any other REST_TYPE comes back as it is. The thresholds are 0.98 for a near-axis
        /// vector, 0.02 for a near-zero horizontal part, and 0.99 / 0.01 for a parallel /
        /// perpendicular restraint direction.
        /// </summary>
        public static int GetGuideOrLineStopfromXorZ(CII_REST_TBL cII_REST_TBL, Vector3D cOOR_VH)
        {
            // The default result, returned when no rule below matches. That happens when both |X|
            // and |Z| are at most 0.02, or when the oblique dot product falls between 0.01 and
            // 0.99.
            var nWhat = cII_REST_TBL.REST_TYPE;

            // For GUIDE, a vector close to Z gives LINESTOP_BOTH and a vector close to X gives
            // LINESTOP_TOTAL. The LINESTOP branch below swaps these two axis tests.
            if (cII_REST_TBL.REST_TYPE == (int)Basics.ENUM_SUPPORT_TYPES.GUIDE)
            {

                // Z is tested before X. Only one of them can exceed 0.98 when the vector has
                // roughly unit length, but with a longer vector the Z test wins.
                if (DoubleExtensions.Abs(cOOR_VH.Z) > 0.98)
                {
                    nWhat = (int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_BOTH;
                }
                else if(DoubleExtensions.Abs(cOOR_VH.X) > 0.98)
                {
                    nWhat = (int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_TOTAL;
                }
                else if (DoubleExtensions.Abs(cOOR_VH.X) > 0.02 || DoubleExtensions.Abs(cOOR_VH.Z) > 0.02)
                {
                    // Horizontal dot product of the restraint direction with the vector. Example:
                    // VH (0.6, 0, 0.8) with REST_DIR (0.6, 0.8) gives 0.36 + 0.64 = 1.0 > 0.99, so
                    // the result is LINESTOP_TOTAL. With REST_DIR (0.8, -0.6) the dot is 0, so the
                    // result is LINESTOP_BOTH.
                    if (DoubleExtensions.Abs(cII_REST_TBL.REST_DIR_X * cOOR_VH.X + cII_REST_TBL.REST_DIR_Z * cOOR_VH.Z) > 0.99)
                    {
                        // GUIDE is X
                        nWhat = (int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_TOTAL;
                    }
                    else if (DoubleExtensions.Abs(cII_REST_TBL.REST_DIR_X * cOOR_VH.X + cII_REST_TBL.REST_DIR_Z * cOOR_VH.Z) < 0.01)
                    {
                        // GUIDE is Z
                        nWhat = (int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_BOTH;
                    }
                }
                
            }
            else if (cII_REST_TBL.REST_TYPE == (int)Basics.ENUM_SUPPORT_TYPES.LINESTOP)
            {
                // Here the axes are the other way round: close to X gives LINESTOP_BOTH and close
                // to Z gives LINESTOP_TOTAL. The oblique dot product test, however, maps the same
                // way as for GUIDE.
                if (DoubleExtensions.Abs(cOOR_VH.X) > 0.98)
                {
                    nWhat = (int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_BOTH;
                }
                else if (DoubleExtensions.Abs(cOOR_VH.Z) > 0.98)
                {
                    nWhat = (int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_TOTAL;
                }
                else if (DoubleExtensions.Abs(cOOR_VH.X) > 0.02 || DoubleExtensions.Abs(cOOR_VH.Z) > 0.02)
                {
                    if (DoubleExtensions.Abs(cII_REST_TBL.REST_DIR_X * cOOR_VH.X + cII_REST_TBL.REST_DIR_Z * cOOR_VH.Z) > 0.99)
                    {
                        nWhat = (int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_TOTAL;
                    }
                    else if (DoubleExtensions.Abs(cII_REST_TBL.REST_DIR_X * cOOR_VH.X + cII_REST_TBL.REST_DIR_Z * cOOR_VH.Z) < 0.01)
                    {
                        nWhat = (int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_BOTH;
                    }
                }
            }
            return nWhat;
        }


        /// <summary>
        /// Changes the REST_TYPEs of oRI_REST_TBLs in place and returns nothing. The other lists
        /// are only read, to look up matching rows by FID and node. Every lookup that finds nothing
        /// skips that support and leaves its types untouched.
        /// </summary>
        public static void ConverSupportsToGuideAndLineStop(List<CII_EL_TBL> cII_EL_TBLs,
                                                            List<CII_REST_TBL> cII_REST_TBLs,
                                                            List<ORI_REST_TBL> oRI_REST_TBLs,
                                                            List<CII_BEND_TBL> cII_BEND_TBLs,
                                                            List<CII_COOR_TBL> cII_COOR_TBLs,
                                                            List<REF_SEGM_TBL> rEF_SEGM_TBLs)
        {
            //From Supports to Guide and Linestop
            foreach (var r1 in oRI_REST_TBLs.Where(r => r.REST_TYPEs.Contains((int)Basics.ENUM_SUPPORT_TYPES.GUIDE)).ToList())
            {
                // Takes the first coordinate row at the support's FID and node. Later duplicates
                // are ignored.
                var r2 = cII_COOR_TBLs.Where(r => r.COOR_FID == r1.REST_FID && r.COOR_NODE == r1.REST_NODE).FirstOrDefault();
                if (r2 == null) continue;
                
                // Each conversion adds the new code and then removes GUIDE, so the support stays
                // in the snapshot taken by ToList above even though it no longer contains GUIDE.
                if (DoubleExtensions.Abs(r2.COOR_VH.Z) > 0.98)
                {
                    r1.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_BOTH);
                    r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.GUIDE);
                }
                else if (DoubleExtensions.Abs(r2.COOR_VH.X) > 0.98)
                {
                    r1.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_TOTAL);
                    r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.GUIDE);
                }
                else if (DoubleExtensions.Abs(r2.COOR_VH.X) > 0.02 || DoubleExtensions.Abs(r2.COOR_VH.Z) > 0.02)
                {

                    // The restraint direction is taken only from a CII_REST_TBL row of GUIDE type
                    // at the same FID and node. Without such a row, the oblique support keeps
                    // GUIDE.
                    var r3 = cII_REST_TBLs.Where(r => r.REST_FID == r1.REST_FID && r.REST_NODE == r1.REST_NODE && r.REST_TYPE == (int)Basics.ENUM_SUPPORT_TYPES.GUIDE).FirstOrDefault();
                    if (r3 == null) continue;

                    // The dot product here is the same as in GetGuideOrLineStopfromXorZ. Values
                    // between 0.01 and 0.99 fall through and leave GUIDE in place.
                    if (DoubleExtensions.Abs(r3.REST_DIR_X * r2.COOR_VH.X + r3.REST_DIR_Z * r2.COOR_VH.Z) > 0.99)
                    {
                        // GUIDE is X
                        r1.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_TOTAL);
                        r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.GUIDE);
                        continue;
                    }
                    else if(DoubleExtensions.Abs(r3.REST_DIR_X * r2.COOR_VH.X + r3.REST_DIR_Z * r2.COOR_VH.Z) < 0.01)
                    {
                        // GUIDE is Z
                        r1.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_BOTH);
                        r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.GUIDE);
                        continue;
                    }
                }
                else
                {
                    // Reached when both |X| and |Z| are at most 0.02. It finds elements of the
                    // same FID that start or end at this node and whose |EL_REF_VY| exceeds 0.99.
                    var r3 = cII_EL_TBLs.Where(r => r.EL_REF_FID == r1.REST_FID && 
                                                 (r.EL_FROM == r1.REST_NODE || r.EL_TO == r1.REST_NODE) && 
                                                  DoubleExtensions.Abs(r.EL_REF_VY) > 0.99);

                    // Count() runs the query. Only exactly two such elements, together with a
                    // LINESTOP that is also present, merge GUIDE and LINESTOP into a single
                    // LINESTOP_BOTH. One element or three leave the support unchanged.
                    if (r3.Count() == 2)
                    {
                        if (r1.REST_TYPEs.Contains((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP))
                        {
                            r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.GUIDE);
                            r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP);
                            r1.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_BOTH);
                        }
                    }
                }

            }
            
            // Runs after the GUIDE pass. A support that had both GUIDE and a non-vertical LINESTOP
            // therefore gets both of its codes converted, one in each pass.
            foreach (var r1 in oRI_REST_TBLs.Where(r => r.REST_TYPEs.Contains((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP)))
            {
                var r2 = cII_COOR_TBLs.Where(r => r.COOR_FID == r1.REST_FID && r.COOR_NODE == r1.REST_NODE).FirstOrDefault();
                if (r2 == null) continue;

                // The axis roles are swapped compared with the GUIDE pass: close to X gives
                // LINESTOP_BOTH and close to Z gives LINESTOP_TOTAL.
                if (DoubleExtensions.Abs(r2.COOR_VH.X) > 0.98)
                {
                    r1.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_BOTH);
                    r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP);
                }
                else if (DoubleExtensions.Abs(r2.COOR_VH.Z) > 0.98)
                {
                    r1.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_TOTAL);
                    r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP);
                }
                else if (DoubleExtensions.Abs(r2.COOR_VH.X) > 0.02 || DoubleExtensions.Abs(r2.COOR_VH.Z) > 0.02)
                {
                    // The restraint direction comes from the CII_REST_TBL row of LINESTOP type. As
                    // in the GUIDE pass, a missing row skips the support.
                    var r3 = cII_REST_TBLs.Where(r => r.REST_FID == r1.REST_FID && r.REST_NODE == r1.REST_NODE && r.REST_TYPE == (int)Basics.ENUM_SUPPORT_TYPES.LINESTOP).FirstOrDefault();
                    if (r3 == null) continue;

                    if (DoubleExtensions.Abs(r3.REST_DIR_X * r2.COOR_VH.X + r3.REST_DIR_Z * r2.COOR_VH.Z) > 0.99)
                    {
                        r1.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_TOTAL);
                        r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP);
                        continue;
                    }
                    else if(DoubleExtensions.Abs(r3.REST_DIR_X * r2.COOR_VH.X + r3.REST_DIR_Z * r2.COOR_VH.Z) < 0.01)
                    {
                        r1.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_BOTH);
                        r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP);
                        continue;
                    }
                }
                else
                {
                    // Same vertical element test as in the GUIDE pass. Here the merge needs GUIDE
                    // to be present alongside LINESTOP.
                    var r3 = cII_EL_TBLs.Where(r => r.EL_REF_FID == r1.REST_FID &&
                                                 (r.EL_FROM == r1.REST_NODE || r.EL_TO == r1.REST_NODE) &&
                                                  DoubleExtensions.Abs(r.EL_REF_VY) > 0.99);

                    // Exactly two matching elements are needed before the GUIDE and LINESTOP pair
                    // is replaced by LINESTOP_BOTH.
                    if (r3.Count() == 2)
                    {
                        if (r1.REST_TYPEs.Contains((int)Basics.ENUM_SUPPORT_TYPES.GUIDE))
                        {
                            r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.GUIDE);
                            r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP);
                            r1.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_BOTH);
                        }
                    }
                }
            }


            //Map LINESTOP_BOTH to rigid at off-angle 
            var r44 = from r1 in oRI_REST_TBLs.Where(r => r.REST_TYPEs.Contains((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_BOTH))
                      join r2 in cII_COOR_TBLs.Where(r => r.COOR_VH.Length == 0) on new { FID = r1.REST_FID, NODE = r1.REST_NODE } equals new { FID = r2.COOR_FID, NODE = r2.COOR_NODE }
                      join r3 in rEF_SEGM_TBLs.Where(r => new int[] { (int)Basics.ENUM_SEGMENT_TYPES_TBL.TUBING, 
                                                                      (int)Basics.ENUM_SEGMENT_TYPES_TBL.DUCTING, 
                                                                      (int)Basics.ENUM_SEGMENT_TYPES_TBL.CABLE_TRAY,
                                                                      (int)Basics.ENUM_SEGMENT_TYPES_TBL.STEEL_STRUCTURE_RECTANGULAR,
                                                                      (int)Basics.ENUM_SEGMENT_TYPES_TBL.STEEL_STRUCTURE_ROUND,
                                                                      (int)Basics.ENUM_SEGMENT_TYPES_TBL.WIND_TUNNEL }.Contains(r.SEGM_HEADERTYPE))
                                                            on new { FID = r1.REST_FID, NODE = r1.REST_NODE } equals new { FID = r3.SEGM_FID, NODE = r3.SEGM_ENODE } into rs3
                      from r3 in rs3.DefaultIfEmpty()
                      where (r3 != null)
                      select new { r1.REST_FID, r1.REST_NODE};

            // Each pair comes from a LINESTOP_BOTH support at a node whose COOR_VH has zero length
            // and that is the SEGM_ENODE of a segment of one of the listed header types. The left
            // join followed by r3 != null keeps only nodes with such a segment. Several matching
            // coordinate or segment rows yield the same pair more than once.
            foreach (var r2 in r44)
            {
                // Acts on the first ORI_REST_TBL row with this FID and node.
                var r1r = oRI_REST_TBLs.Where(r => r.REST_FID == r2.REST_FID && r.REST_NODE == r2.REST_NODE).FirstOrDefault();
                if (r1r != null)
                {
                    // The Contains guards stop a repeated pair from adding GUIDE or LINESTOP
                    // twice. After the first pass over a pair, LINESTOP_BOTH is gone, so the
                    // Remove has nothing left to do.
                    if (!r1r.REST_TYPEs.Contains((int)Basics.ENUM_SUPPORT_TYPES.GUIDE)) r1r.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.GUIDE);
                    if (!r1r.REST_TYPEs.Contains((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP)) r1r.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP);
                    r1r.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_BOTH);
                }
            }


            // Both codes must be present. A support with LOAD_VESSEL alone, or GUIDE_ASTRICTED
            // alone, keeps its codes unchanged.
            foreach (var r1 in oRI_REST_TBLs.Where(r => r.REST_TYPEs.Contains((int)Basics.ENUM_SUPPORT_TYPES.LOAD_VESSEL)
                                                     && r.REST_TYPEs.Contains((int)Basics.ENUM_SUPPORT_TYPES.GUIDE_ASTRICTED)).ToList())
            {
                r1.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.GUIDE);
                r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.LOAD_VESSEL);
                r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.GUIDE_ASTRICTED);
            }

            // Same pattern as above: VESSEL_LINESTOP_TOTAL together with LINESTOP_ASTRICTED
            // becomes a plain LINESTOP, and either code alone is left as it is.
            foreach (var r1 in oRI_REST_TBLs.Where(r => r.REST_TYPEs.Contains((int)Basics.ENUM_SUPPORT_TYPES.VESSEL_LINESTOP_TOTAL)
                                                     && r.REST_TYPEs.Contains((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_ASTRICTED)).ToList())
            {
                r1.REST_TYPEs.Add((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP);
                r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.VESSEL_LINESTOP_TOTAL);
                r1.REST_TYPEs.Remove((int)Basics.ENUM_SUPPORT_TYPES.LINESTOP_ASTRICTED);
            }
        }
    }
}
