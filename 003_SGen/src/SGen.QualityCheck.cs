/*
 * Keeps the CII element and coordinate tables consistent with the configured north direction,
 * checks that the CII tables agree with one another, and maps direction words or codes to unit
 * vectors. _TableUpdate_forCIICreatationPerTagetVersion rotates the rows of CII_EL_TBLs and
 * CII_COOR_TBLs in place, then records the applied convention in config_SGen.NORTH_DIR_USED.
 * Quality_Check only reads these tables and the REF tables, adds one line for each failed check to
 * the text passed in through msg, and writes the result back. GetVectorDummmy is static and uses
 * only its arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class SGen
    {




        /// <summary>
        /// Only sources whose Left(3) prefix is PXF, PCF or IDF are rotated. Of the parameters,
        /// only sOURCE_VER is read. The rotation is about the Y axis: X and Z are swapped with one
        /// sign flip, and Y is never changed.
        /// </summary>
        public void _TableUpdate_forCIICreatationPerTagetVersion(string sOURCE_VER, double c2_TARGET_VER, string pGM_VER)
        {

            double dbl = 0;

            if (sOURCE_VER.Left(3) == "PXF" || sOURCE_VER.Left(3) == "PCF" || sOURCE_VER.Left(3) == "IDF")
            {
                if (config_SGen.NORTH_DIR_USED != config_SGen.NORTH_DIR && sOURCE_VER.Left(3) != "OUT")
                {
                    // This case maps (X, Z) to (Z, -X). For example, an element delta of DX=1,
                    // DZ=0 becomes DX=0, DZ=-1.
                    if (config_SGen.NORTH_DIR_USED == "-Z" && config_SGen.NORTH_DIR == "-X")
                    {
                        // The rows are modified in place, so each one must be a reference-type
                        // row. The old DX is held in dbl before it is overwritten.
                        foreach (var r in CII_EL_TBLs.Select(r => r))
                        {
                            dbl = r.EL_DX;
                            r.EL_DX = r.EL_DZ;
                            r.EL_DZ = dbl * -1;
                        }

                        foreach (var r in CII_COOR_TBLs.Select(r => r))
                        {
                            dbl = r.COOR_X;
                            r.COOR_X = r.COOR_Z;
                            r.COOR_Z = dbl * -1;
                        }
                    }
                    else if (config_SGen.NORTH_DIR_USED == "-X" && config_SGen.NORTH_DIR == "-Z")
                    {
                        foreach (var r in CII_EL_TBLs.Select(r => r))
                        {
                            dbl = r.EL_DX;
                            r.EL_DX = r.EL_DZ * -1;
                            r.EL_DZ = dbl;
                        }

                        foreach (var r in CII_COOR_TBLs.Select(r => r))
                        {
                            dbl = r.COOR_X;
                            r.COOR_X = r.COOR_Z * -1;
                            r.COOR_Z = dbl;
                        }
                    }

                    // This runs even when the pair of directions matches neither branch. In that
                    // case the new convention is recorded without any rotation.
                    config_SGen.NORTH_DIR_USED = config_SGen.NORTH_DIR;
                }
            }

        }

        /// <summary>
        /// Each check that fails adds a line to ss, starting from the incoming msg. Lines are
        /// separated by "\r". If no check fails, msg comes back unchanged. aP chooses which node
        /// key is checked for duplicates and turns the dummy-support check off.
        /// </summary>
        public void Quality_Check(bool aP, SGenRunModes sGenRunModes, ref string msg)
        {
            int i1 = 0;
            int i2 = 0;

            string ss=msg;

            string s1 = "";
            string s2 = "";

            int count1 = 0;
            int count2 = 0;
            int count3 = 0;
            int count4 = 0;
            int count5 = 0;
            int count6 = 0;

            // The highest EL_RESAUX stands in for the support count. Elements with reference FID
            // -100, -101 or -10 are counted even when EL_REF_AVAIL is false. DefaultIfEmpty gives
            // 0 when no element qualifies, so an empty table compares equal to an empty restraint
            // table.
            i1 = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL || new int[] { -100, -101,-10 }.Contains( r.EL_REF_FID )).Select(r => r.EL_RESAUX).DefaultIfEmpty().Max(); //Equipment elements are included when counting supports
            if (CII_REST_TBLs.Count > 0)
            {
                // The highest REST_ID is likewise used as a count. For example, if the largest
                // EL_RESAUX is 5 and the largest REST_ID is 5, no line is added.
                i2 = CII_REST_TBLs.Max(r => r.REST_ID);
            }
            else
            {
                i2 = 0;
            }
            
            if (i1 != i2)
            {
                s1 = "# of Supports @ CII_EL_TBL: " + i1.ToString();
                s2 = "# of Supports @ CII_REST_TBL: " + i2.ToString();
            }
            else
            {
                s1 = "";
                s2 = "";
            }
            if (s1 != "")
            {
                // Each paired message is padded to 38 columns so the element-table figure and the
                // other table's figure line up as two columns. The padding needs each string to be
                // at most 38 characters, or new string throws.
                if (ss == "")
                    ss = s1 + new string(' ', 38 - s1.Length) + s2 + new string(' ', 38 - s2.Length);
                else
                    ss = ss + "\r" + s1 + new string(' ', 38 - s1.Length) + s2 + new string(' ', 38 - s2.Length);
            }

            // Rigid-body elements are counted with the same FID exception as supports. Each one is
            // compared with the rigid rows whose RIGI_REF_AVAIL is set.
            count3 = CII_EL_TBLs.Where(r => r.EL_RBAUX > 0 && (r.EL_REF_AVAIL || new int[] { -100, -101, -10 }.Contains(r.EL_REF_FID))).Count();
            count4 = CII_RIGID_TBLs.Where(r => r.RIGI_REF_AVAIL).Count();
            if (count3 != count4)
            {
                s1 = "# of RB @ CII_EL_TBL: " + count3.ToString();
                s2 = "# of RB @ CII_RIGID_TBL: " + count4.ToString();
            }
            else
            {
                s1 = "";
                s2 = "";
            }
            if (s1 != "")
            {
                if (ss == "")
                    ss = s1 + new string(' ', 38 - s1.Length) + s2 + new string(' ', 38 - s2.Length);
                else
                    ss = ss + "\r" + s1 + new string(' ', 38 - s1.Length) + s2 + new string(' ', 38 - s2.Length);
            }

            count1 = CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && r.EL_REF_AVAIL).Count();
            // Only bend rows with a positive BEND_ID are counted.
            count2 = CII_BEND_TBLs.Where(r => r.BEND_ID > 0).Count();
            if (count1 != count2)
            {
                s1 = "# of Bends @ CII_EL_TBL: " + count1.ToString();
                s2 = "# of Bends @ CII_BEND_TBL: " + count2.ToString();
            }
            else
            {
                s1 = "";
                s2 = "";
            }
            if (s1 != "")
            {
                if (ss == "")
                    ss = s1 + new string(' ', 38 - s1.Length) + s2 + new string(' ', 38 - s2.Length);
                else
                    ss = ss + "\r" + s1 + new string(' ', 38 - s1.Length) + s2 + new string(' ', 38 - s2.Length);
            }
            
            count5 = CII_EL_TBLs.Where(r => r.EL_INTERSAUX > 0 && r.EL_REF_AVAIL).Count();
            // Rows are counted by distinct SIFS_ID, so several rows for one SIF count once. For
            // example, rows with IDs 3, 3 and 4 that all have a positive reference node and
            // non-null contents give 2.
            count6 = CII_SIFS_TBLs.Where(r => r.SIFS_REF_NODE > 0 && r.SIFS_CONTENTS != null).Select(r => new { SIFS_ID = r.SIFS_ID }).Distinct().Count();
            if (count5 != count6)
            {
                s1 = "# of SIFs @ CII_EL_TBL: " + count5.ToString();
                s2 = "# of SIFs @ CII_SIFS_TBL: " + count6.ToString();
            }
            else
            {
                s1 = "";
                s2 = "";
            }
            if (s1 != "")
            {
                if (ss == "")
                    ss = s1 + new string(' ', 38 - s1.Length) + s2 + new string(' ', 38 - s2.Length);
                else
                    ss = ss + "\r" + s1 + new string(' ', 38 - s1.Length) + s2 + new string(' ', 38 - s2.Length);
            }

            //Dummy support
            if (aP == false)
            {
                // In the PCF run modes, the segments are read from PCF_SEGM_TBLs instead.
                List<REF_SEGM_TBL> REF_SEGM_TBLs3 = REF_SEGM_TBLs;
                if (sGenRunModes==SGenRunModes.PCF_3DModel || sGenRunModes== SGenRunModes.PCF_OutputReport)
                {
                    REF_SEGM_TBLs3 = PCF_SEGM_TBLs;
                }
                // Any segment with header type 9 or 19 whose start node is a multiple of 10 is
                // treated as a dummy-support modeling error.
                var r1 = REF_SEGM_TBLs3.Where(r => (r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 19) && r.SEGM_SNODE %10 == 0);
                if (r1.Count() > 0)
                {
                    s1 = "There are some errors in dummy support modeling.";
                    s2 = "";
                }
                else
                {
                    s1 = "";
                    s2 = "";
                }
                if (s1 != "")
                {
                    if (ss == "")
                        ss = s1;
                    else
                        ss = ss + "\r" + s1;
                }
            }

            //Equipment
            var e1 = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL == false && r.EL_REF_SORT < 0);
            if (e1.Count() > 0)
            {
                s1 = "There are some errors in creating equipment model.";
                s2 = "";
            }
            else
            {
                s1 = "";
                s2 = "";
            }
            if (s1 != "")
            {
                if (ss == "")
                    ss = s1;
                else
                    ss = ss + "\r" + s1;
            }
            int i8 = 0;
            if (aP)
            {
                // In aP mode, duplicates are found by NODE_NEW_NTL; otherwise by NODE_NEW. A key
                // used by two or more mapping rows makes i8 positive.
                i8 = REF_NODEMAPP_TBLs.GroupBy(r => r.NODE_NEW_NTL).Where(gr => gr.Count() > 1).Count();
            }
            else
            {
                i8 = REF_NODEMAPP_TBLs.GroupBy(r => r.NODE_NEW).Where(gr => gr.Count() > 1).Count();
            }
            if (i8 > 0)
            {
                s1 = "There are duplicate node numbers.";
                s2 = "";
            }
            else
            {
                s1 = "";
                s2 = "";
            }
            if (s1 != "")
            {
                if (ss == "")
                    ss = s1 + new string(' ', 38 - s1.Length) + s2 + new string(' ', 38 - s2.Length);
                else
                    ss = ss + "\r" + s1 + new string(' ', 38 - s1.Length) + s2 + new string(' ', 38 - s2.Length);
            }


            //element thk=0
            var b1 = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && r.EL_THK == 0);
            if (b1.Count() > 0)
            {
                s1 = "There are elements with zero thickness.";
                s2 = "";
            }
            else
            {
                s1 = "";
                s2 = "";
            }
            if (s1 != "")
            {
                if (ss == "")
                    ss = s1;
                else
                    ss = ss + "\r" + s1;
            }

            //equipment MATERIAL
            var d1=CII_EL_TBLs.Where(r => r.EL_REF_FID ==-10 && r.EL_MATCODE == -1);

            if (d1.Count() > 0)
            {
                s1 = "There are equipment elements with EL_MATCODE = -1.";
                s2 = "";
            }
            else
            {
                s1 = "";
                s2 = "";
            }
            if (s1 != "")
            {
                if (ss == "")
                    ss = s1;
                else
                    ss = ss + "\r" + s1;
            }

            //RIGI_UNIT_WEIGHT
            var f1 = CII_RIGID_TBLs.Select(r =>new { RIGI_UNIT_WEIGHT=r.RIGI_UNIT_WEIGHT}).Distinct();

            if (f1.Count() > 1)
            {
                s1 = "There is an error in unit conversion of Rigid Body";
                s2 = "";
            }
            else
            {
                s1 = "";
                s2 = "";
            }
            if (s1 != "")
            {
                if (ss == "")
                    ss = s1;
                else
                    ss = ss + "\r" + s1;
            }

            // msg is assigned only here, after every check has run.
            msg = ss;

            
        }



        /// <summary>
        /// Gives a unit direction vector with Y as up. Each direction is matched by its name or by
        /// either of two numeric codes. A string that matches none, including null, falls to the
        /// default, which points opposite to NORTH. The "-X" set equals the other set rotated by
        /// the (X, Z) to (Z, -X) mapping used in the table update. For example, NORTH (0,0,-1)
        /// becomes (-1,0,0).
        /// </summary>
        public static Vector3D GetVectorDummmy(string north_Dir, string sOUR_DIR)
        {
            if (north_Dir == "-X")
            {
                switch (sOUR_DIR)
                {
                    case "NORTH":
                    case "102":
                    case "1102":
                        {
                            return new Vector3D(-1, 0, 0);
                        }
                    case "EAST":
                    case "302":
                    case "1302":
                        {
                            return new Vector3D(0, 0, -1);
                        }
                    case "WEST":
                    case "402":
                    case "1402":
                        {
                            return new Vector3D(0, 0, 1);
                        }
                    case "UP":
                    case "502":
                    case "1502":
                        {
                            return new Vector3D(0, 1, 0);
                        }
                    case "DOWN":
                    case "602":
                    case "1602":
                        {
                            return new Vector3D(0, -1, 0);
                        }
                    default:
                        {
                            return new Vector3D(1, 0, 0);
                        }
                }
            }


            // Every north_Dir other than "-X" uses this set, where NORTH is -Z and EAST is +X.
            switch (sOUR_DIR)
            {
                case "NORTH":
                case "102":
                case "1102":
                    {
                        return new Vector3D(0, 0, -1);
                    }
                case "EAST":
                case "302":
                case "1302":
                    {
                        return new Vector3D(1, 0, 0);
                    }
                case "WEST":
                case "402":
                case "1402":
                    {
                        return new Vector3D(-1, 0, 0);
                    }
                case "UP":
                case "502":
                case "1502":
                    {
                        return new Vector3D(0, 1, 0);
                    }
                case "DOWN":
                case "602":
                case "1602":
                    {
                        return new Vector3D(0, -1, 0);
                    }
                default:
                    {
                        return new Vector3D(0, 0, 1);
                    }
            }
        }

    }
}
