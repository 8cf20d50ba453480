/*
 * Reattaches free segment ends to nearby nodes that carry stress-intensification (SIFS) rows, and
 * reports a per-segment size figure. Segments_SEGM_CONNECT_UTEE chains deferred LINQ queries that
 * pair each free segment end with an element node that has a SIFS row. For each pair whose
 * directions are not nearly parallel, it moves the segment end and stretches the segment's element
 * to reach that node, then queues a new SIFS row. Return_SEGM_VOL sums OD squared times length
 * over a segment's elements, and the static comparer ranks underscore-separated numeric strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using RalleTro.Tools;
using ADODB;
using HelixToolkit.Wpf;
using System.Windows;

namespace S_Gen
{
    public partial class SGen
    {
        void Segments_SEGM_CONNECT_UTEE()
        {
            double EL_LEN_00 = 0, EL_LEN_CHK = 0;
            int EL_ID = 0;
            int nPIPEID = 0;
            double EL_OD = 0;

            List<CII_SIFS_TBL> SIFS_TBLs_e = new List<CII_SIFS_TBL>();

            // Candidate ends come from segments with more than one element whose start (DIR 0) or
            // end (DIR 1) type is 0, each carrying the direction vector stored for that end.
            var TEMP1 = (REF_SEGM_TBLs.Where(r1 => r1.SEGM_STYPE == 0 && r1.SEGM_NUMEL > 1).Select(r1 => new { DIR = 0, SEGM_ID = r1.SEGM_ID, NODE = r1.SEGM_SNODE, VX1 = r1.SEGM_SVX, VY1 = r1.SEGM_SVY, VZ1 = r1.SEGM_SVZ })
            .Union(REF_SEGM_TBLs.Where(r2 => r2.SEGM_ETYPE == 0 && r2.SEGM_NUMEL > 1).Select(r2 => new { DIR = 1, SEGM_ID = r2.SEGM_ID, NODE = r2.SEGM_ENODE, VX1 = r2.SEGM_EVX, VY1 = r2.SEGM_EVY, VZ1 = r2.SEGM_EVZ })));

            // Takes both end nodes of each element whose EL_REF_BRAN is 0, together with the
            // element's OD and reference direction.
            var TEMP2 = (CII_EL_TBLs.Where(r1 => r1.EL_REF_BRAN == 0).Select(r1 => new { NODE = r1.EL_FROM, EL_OD = r1.EL_OD, VX2 = r1.EL_REF_VX, VY2 = r1.EL_REF_VY, VZ2 = r1.EL_REF_VZ })
            .Union(CII_EL_TBLs.Where(r2 => r2.EL_REF_BRAN == 0).Select(r2 => new { NODE = r2.EL_TO, EL_OD = r2.EL_OD, VX2 = r2.EL_REF_VX, VY2 = r2.EL_REF_VY, VZ2 = r2.EL_REF_VZ })));

            var TEMP3 = CII_COOR_TBLs.Select(r => new { NODE1 = r.COOR_NODE, X1 = r.COOR_X, Y1 = r.COOR_Y, Z1 = r.COOR_Z });

            // Keeps only those element nodes that have a SIFS row and a coordinate record.
            var TEMP4 = from r1 in CII_SIFS_TBLs
                        join r2 in TEMP2 on r1.SIFS_REF_NODE equals r2.NODE
                        join r3 in CII_COOR_TBLs on r2.NODE equals r3.COOR_NODE
                        select new { r1, r2, r3 };

            // An end is matched to a different node lying closer than 0.55 × that element's OD;
            // for example, with OD 200 the gap must be under 110.
            var TEMP5 = from r1 in TEMP1
                        join r2 in TEMP3 on r1.NODE equals r2.NODE1
                        from r3 in TEMP4
                        where r1.NODE != r3.r2.NODE && MyFunctions.Dis(r2.X1, r2.Y1, r2.Z1, r3.r3.COOR_X, r3.r3.COOR_Y, r3.r3.COOR_Z) < 0.55 * r3.r2.EL_OD

                        select new
                        {
                            r1.SEGM_ID, r1.DIR, r1.VX1, r1.VY1, r1.VZ1,
                            NODE1 = r2.NODE1, X1 = r2.X1, Y1 = r2.Y1, Z1 = r2.Z1,
                            NODE2 = r3.r2.NODE, VX2 = r3.r2.VX2, VY2 = r3.r2.VY2, VZ2 = r3.r2.VZ2, X2 = r3.r3.COOR_X, Y2 = r3.r3.COOR_Y, Z2 = r3.r3.COOR_Z
                        };

            foreach (var r1 in TEMP5)
            {
                // Acts only when the absolute dot product of the two direction vectors is below
                // 0.99.
                if (Math.Abs(r1.VX1 * r1.VX2 + r1.VY1 * r1.VY2 + r1.VZ1 * r1.VZ2) < 0.99)
                {
                    // Moves the matched segment end to the new node and sets its end type to 1.
                    var Temp_r = REF_SEGM_TBLs.Where(r => r.SEGM_ID == r1.SEGM_ID).FirstOrDefault();
                    if (Temp_r != null)
                    {
                        switch (r1.DIR)
                        {
                            case 0:
                                Temp_r.SEGM_SNODE = r1.NODE2;
                                Temp_r.SEGM_STYPE = 1;
                                break;
                            default:
                                Temp_r.SEGM_ENODE = r1.NODE2;
                                Temp_r.SEGM_ETYPE = 1;
                                break;
                        }
                        // Node numbers in the memo are replaced only when wrapped in dashes; for
                        // example, "-120-" becomes "-135-".
                        Temp_r.SEGM_MEMO = Temp_r.SEGM_MEMO.Replace("-" + r1.NODE1.ToString() + "-", "-" + r1.NODE2.ToString() + "-");  // MEMO 내용 변경 해 줘야 한다. 
                    }

                    // Redirects this segment's element that touches the old node.
                    var Temp_r2 = CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == r1.SEGM_ID && (r.EL_FROM == r1.NODE1 || r.EL_TO == r1.NODE1)).FirstOrDefault();
                    if (Temp_r2 != null)
                    {
                        EL_ID = Temp_r2.EL_ID;
                        EL_OD = Temp_r2.EL_OD;
                        if (Temp_r2.EL_FROM == r1.NODE1)
                        {
                            Temp_r2.EL_FROM = r1.NODE2;
                        }
                        else
                        {
                            Temp_r2.EL_TO = r1.NODE2;
                        }
                        // Scales DX, DY and DZ by (length + gap) / length, which keeps the
                        // direction while closing the gap; for example, length 100 and gap 5 give
                        // a factor of 1.05.
                        EL_LEN_00 = MyFunctions.Len(Temp_r2.EL_DX, Temp_r2.EL_DY, Temp_r2.EL_DZ);
                        EL_LEN_CHK = EL_LEN_00 + MyFunctions.Dis(r1.X1, r1.Y1, r1.Z1, r1.X2, r1.Y2, r1.Z2);
                        Temp_r2.EL_DX = EL_LEN_CHK / EL_LEN_00 * Temp_r2.EL_DX;
                        Temp_r2.EL_DY = EL_LEN_CHK / EL_LEN_00 * Temp_r2.EL_DY;
                        Temp_r2.EL_DZ = EL_LEN_CHK / EL_LEN_00 * Temp_r2.EL_DZ;
                        Temp_r2.EL_REF_BRAN = 1;
                    }

                    // New IDs continue after the current maximum plus the rows already queued; for
                    // example, with a maximum of 40 and two rows queued, the ID is 43.
                    nPIPEID = CII_SIFS_TBLs.Max(r => r.SIFS_ID) + 1 + SIFS_TBLs_e.Count;
                    SIFS_TBLs_e.Add(new CII_SIFS_TBL()
                    {
                        SIFS_ID = nPIPEID,
                        SIFS_REF_NODE = r1.NODE2,
                        SIFS_BR_ELID = EL_ID,
                        SIFS_BR_OD = EL_OD,
                        SIFS_REF_TYPECODE = 2,
                        SIFS_COMP_NO = -1
                    });

                }
            }

            // TEMP5 is a deferred query that reads CII_SIFS_TBLs, so the queued rows are added
            // only after the loop has finished enumerating it.
            if (SIFS_TBLs_e.Count > 0)
            {
                for (int i = 0; i < SIFS_TBLs_e.Count; i++)
                {
                    CII_SIFS_TBLs.Add(SIFS_TBLs_e[i]);
                }
            }

        }

        double Return_SEGM_VOL( int SEGM_ID)
        {
            double dRes = 0;
            // Sums OD² × element length over the segment, divided by 10⁹.
            dRes = CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == SEGM_ID).Sum(r => Math.Pow(r.EL_OD, 2) * MyFunctions.Len(r.EL_DX, r.EL_DY, r.EL_DZ)/ (1000 * 1000 * 1000));
            string UnitMin = CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == SEGM_ID).Min(r => (r.EL_UNIT_L));
            string UnitMax = CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == SEGM_ID).Max(r => (r.EL_UNIT_L));

            // If the segment's elements use mixed length units, the method returns -1.
            if (UnitMin == UnitMax)
            {
                // The comparison ignores case; "MM" and "MM." keep the divided sum.
                switch (UnitMin.ToUpper())
                {
                    case "MM":
                    case "MM.":
                        break;
                    default:
                        // For any other unit, this undoes the 10⁹ division and divides the raw sum
                        // by 12³ = 1728 instead.
                        dRes = dRes * Math.Pow(10, 9) / Math.Pow(12, 3);
                        break;
                }
            }
            else
            {
                dRes = -1;
            }

            return dRes;
        }

        static bool CONNECT_Compare_conn1_Bigger_conn2_BackUp(string conn1, string conn2)
        {
            string[] split_conn1, split_conn2;
            int LoopCnt = 0;
            decimal down_conn1 = 0;
            decimal down_conn2 = 0;

            // Every part must parse as a decimal, or Convert.ToDecimal throws.
            split_conn1 = conn1.Split('_');
            split_conn2 = conn2.Split('_');


            LoopCnt = split_conn1.Length;
            if (split_conn2.Length > split_conn1.Length)
                LoopCnt = split_conn2.Length;

            // Part i is weighted by 10^(-4i), so "12_3" gives 12.0003 and "12_10" gives 12.001,
            // and the comparison of "12_3" against "12_10" returns false.
            for (int i = 0; i < split_conn1.Length; i++)
            {
                down_conn1 += Convert.ToDecimal(split_conn1[i]) * Convert.ToDecimal(Math.Pow(10, -4 * i));
            }

            for (int i = 0; i < split_conn2.Length; i++)
            {
                down_conn2 += Convert.ToDecimal(split_conn2[i]) * Convert.ToDecimal(Math.Pow(10, -4 * i));
            }

            return down_conn1 > down_conn2;
        }
    }
}
