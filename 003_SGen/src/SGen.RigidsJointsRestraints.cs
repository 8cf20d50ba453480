/*
 * Fills and exports the support-related tables of the partial SGen class. Rigid rows take their
 * availability flag from matching element rows. When Get_RB_NAME yields a name, it goes to the
 * element linked through EL_RBAUX. Expansion joint rows are rebuilt either from "#$ EXPJT" source
 * lines or as zero-stiffness rows linked back to elements. Restraint candidates from reference
 * restraints, hangers and anchors are mapped to new node numbers and coordinates, then written per
 * file ID as semicolon-separated text; CFormat pads numbers into fixed-width text by flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Tools;
using RalleTro.Extensions;
using Microsoft.WindowsAPICodePack.Dialogs;
using static RalleTro.Tools.SGen_Functions;

namespace S_Gen
{

    public partial class SGen
    {
        #region Table_Definition
       
        #endregion

        public void TableFill_CII_RIGID(string sOURCE_VER)
        {
            // Pairs element rows with rigid rows of the same component number whose availability
            // flags disagree; the query is lazy and runs inside the loop below.
            var NAME_CARDs = from r1 in CII_EL_TBLs
                             join r2 in CII_RIGID_TBLs on r1.EL_REF_COMP_NO equals r2.RIGI_REF_COMP_NO
                             where r1.EL_REF_AVAIL != r2.RIGI_REF_AVAIL
                             select new { r1.EL_REF_AVAIL, r1.EL_REF_COMP_NO };

            // Only the first rigid row with that component number takes the element's flag, so
            // later duplicates keep their own value.
            foreach (var r1 in NAME_CARDs)
                CII_RIGID_TBLs.Where(r => r.RIGI_REF_COMP_NO == r1.EL_REF_COMP_NO).First().RIGI_REF_AVAIL = r1.EL_REF_AVAIL;

            // Only available rigid rows are named; an empty name from Get_RB_NAME leaves both the
            // rigid row and its element untouched.
            foreach (var r in CII_RIGID_TBLs.Where(r => r.RIGI_REF_AVAIL))
            {
                string RB_NAME = r.Get_RB_NAME();
                if (RB_NAME != "")
                {
                    r.RIGI_RB_NAME = RB_NAME;
                    // The element is found by EL_RBAUX holding this rigid row's ID; only the first
                    // such element is renamed, and none if no element points here.
                    var r1 = CII_EL_TBLs.Where(el => el.EL_RBAUX == r.RIGI_ID).FirstOrDefault();
                    if (r1 != null)
                    {
                        r1.EL_NAME = RB_NAME;
                    }
                }
            }
        }

        public void TableFill_CII_EXPJT(string sOURCE_VER)
        {
            var Txt = "";
            var cATE = "";
            var Val1 = "";
            var Val2 = "";
            var Val3 = "";
            var Val4 = "";
            var Val5 = "";
            var Val6 = "";



            // The table is cleared and Cnt restarts at zero, so IDs run 1, 2, 3 in insertion order
            // on every call.
            CII_EXPJT_TBLs.Clear();
            int Cnt = 0;

            // The first three characters of the source version choose the path: "CII" parses text
            // lines, anything else builds rows from elements.
            switch (sOURCE_VER.Left(3))
            {
                case "CII":
                    {
                        cATE = "#$ EXPJT";

                        // EXPJT lines are taken in source line order, skipping the header line
                        // that itself starts with the category marker.
                        var SOURs = SOURCE_TBLs.Where(r => r.SOUR_CATE == cATE && !r.SOUR_CONTENTS.StartsWith(cATE)).OrderBy(r => r.SOUR_LN);
                        foreach (var gr in SOURs)
                        {
                            Cnt += 1;
                            CII_EXPJT_TBLs.Add(new CII_EXPJT_TBL());
                            Txt = gr.SOUR_CONTENTS;

                            CII_EXPJT_TBLs[CII_EXPJT_TBLs.Count - 1].EXPJ_ID = Cnt;

                            // Get6Val splits the line into fields; the first five go in order to
                            // the axial, transverse, bending and torsional stiffness and the
                            // effective diameter.
                            Get6Val(Txt, ref Val1, ref Val2, ref Val3, ref Val4, ref Val5, ref Val6);

                            CII_EXPJT_TBLs[CII_EXPJT_TBLs.Count - 1].EXPJ_AX_STIFF = Val1.Val();
                            CII_EXPJT_TBLs[CII_EXPJT_TBLs.Count - 1].EXPJ_TRANS_STIFF = Val2.Val();
                            CII_EXPJT_TBLs[CII_EXPJT_TBLs.Count - 1].EXPJ_BEND_STIFF = Val3.Val();
                            CII_EXPJT_TBLs[CII_EXPJT_TBLs.Count - 1].EXPJ_TOR_STIFF = Val4.Val();
                            CII_EXPJT_TBLs[CII_EXPJT_TBLs.Count - 1].EXPJ_EFF_DIA = Val5.Val();

                        }
                    }
                    break;
                default:
                    {
                        // The null check runs before StartsWith, so elements without a reference
                        // class are skipped rather than failing; matches are taken in EL_REF_SORT
                        // order.
                        var gr = CII_EL_TBLs.Where(r => r.EL_REF_CLASS != null && r.EL_REF_CLASS.StartsWith("AT_EXPJOINT")).OrderBy(r => r.EL_REF_SORT);

                        foreach (var ii in gr)
                        {

                            Cnt += 1;
                            CII_EXPJT_TBLs.Add(new CII_EXPJT_TBL());

                            CII_EXPJT_TBLs[CII_EXPJT_TBLs.Count - 1].EXPJ_ID = Cnt;
                            CII_EXPJT_TBLs[CII_EXPJT_TBLs.Count - 1].EXPJ_AX_STIFF = 0;
                            CII_EXPJT_TBLs[CII_EXPJT_TBLs.Count - 1].EXPJ_TRANS_STIFF = 0;
                            CII_EXPJT_TBLs[CII_EXPJT_TBLs.Count - 1].EXPJ_BEND_STIFF = 0;
                            CII_EXPJT_TBLs[CII_EXPJT_TBLs.Count - 1].EXPJ_TOR_STIFF = 0;
                            CII_EXPJT_TBLs[CII_EXPJT_TBLs.Count - 1].EXPJ_EFF_DIA = 0;

                            // Links the element to its joint row, e.g. the third matching element
                            // gets EL_EJAUX 3 and a row with EXPJ_ID 3 and all values zero.
                            ii.EL_EJAUX = Cnt;

                        }
                    }
                    break;
            }
        }

        public void TableFill_ORI_REST_TBL_PerExistingTables()
        {
            ORI_REST_TBLs.Clear();

            // Every hanger row gives a hanger node.
            List<int> HGRD = CII_HGRD_TBLs.Select(r => r.HGRD_NODE).Distinct().ToList();
            // A node counts as fixed when it carries an anchor (restraint type 1).
            List<int> FIXED = CII_REST_TBLs.Where(r => r.REST_TYPE == 1
                               ).Select(r => r.REST_NODE).Distinct().ToList();


            // Candidates are old node numbers from non-null reference restraints, hanger nodes and
            // anchor nodes, each visited once.
            foreach (int r1 in REF_REST_TBLs.Where(r => r.REST_NODE != null).Select(r => (int)r.REST_NODE).Union(HGRD).Union(FIXED).Distinct())
            {
                //Add Node Coord
                var nc = REF_NODEMAPP_TBLs.Where(r => r.NODE_OLD == r1).Join(CII_COOR_TBLs, a => a.NODE_NEW, b => b.COOR_NODE,
                  (a, b) => new { a.NODE_NEW, b.COOR_X, b.COOR_Y, b.COOR_Z, b.COOR_REF_PSIZEN }).FirstOrDefault();

                // Nodes with no mapping to a new number or no coordinate row produce no restraint.
                if (nc != null)
                {
                    int n = nc.NODE_NEW;

                    var r2 = REF_REST_TBLs.Where(r => r.REST_NODE == r1).FirstOrDefault();
                    // Fid -1 marks a node known only from hangers or anchors, without a reference
                    // restraint row.
                    int Fid = r2 != null ? (int)r2.REST_REF_FID : -1;

                    bool IsBend = CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == r1).Count() > 0;
                    // A node referenced by a bend is stored one below its mapped number, e.g.
                    // mapped node 40 becomes 39.
                    if (IsBend) n -= 1;

                    double VX = 0, VY = 0, VZ = 0;

                    // Without a reference restraint, the file ID and direction come from the first
                    // element ending at this old node; if there is none, Fid stays -1 and the
                    // vector stays zero.
                    if (Fid == -1)
                    {
                        var r3 = CII_EL_TBLs.Where(r => r.EL_TO == r1).FirstOrDefault();
                        if (r3 != null)
                        {
                            Fid = r3.EL_REF_FID;
                            VX = r3.EL_REF_VX;
                            VY = r3.EL_REF_VY;
                            VZ = r3.EL_REF_VZ;
                        }
                    }
                    else
                    {
                        // Restraints match elements whose EL_REF_FID equals REST_FID times ten
                        // plus one, e.g. REST_FID 7 matches 71; with no match the vector stays
                        // zero.
                        var r3 = CII_REST_TBLs.Where(r => r.REST_NODE == r1).Join(CII_EL_TBLs, a => a.REST_FID * 10 + 1, b => b.EL_REF_FID, (a, b) =>
                                 new { b.EL_REF_VX, b.EL_REF_VY, b.EL_REF_VZ }).FirstOrDefault();
                        if (r3 != null)
                        {
                            VX = r3.EL_REF_VX;
                            VY = r3.EL_REF_VY;
                            VZ = r3.EL_REF_VZ;
                        }
                    }

                    List<string> StringNames = REF_REST_TBLs.Where(r => r.REST_NODE == r1).Select(r => r.REST_TAG).Distinct().ToList();

                    // Falls back to the first original node name when no reference restraint
                    // supplies a tag.
                    if (StringNames.Count() == 0)
                    {
                        var r5 = REF_NODENAME_TBLs.Where(r => r.NNAM_NODE == r1).FirstOrDefault();
                        if (r5 != null)
                        {
                            StringNames.Add(r5.NNAM_ORG);
                        }
                    }

                    List<int> RSTTypes = CII_REST_TBLs.Where(r => r.REST_NODE == r1).Select(r => r.REST_TYPE).Distinct().ToList();

                    // -1000 marks a hanger node in the type list and is added only once.
                    if (HGRD.Contains(r1) && !RSTTypes.Contains(-1000)) RSTTypes.Add(-1000);    //Hanger Node
 
                    if (FIXED.Contains(r1) && !RSTTypes.Contains(1)) RSTTypes.Add(1);  //Fixed Support Node

                    // Type 14 is dropped when type 3 or type 1 is present, e.g. {3, 14} becomes
                    // {3}.
                    if (RSTTypes.Contains(3) && RSTTypes.Contains(14)) RSTTypes.Remove(14);
                    if (RSTTypes.Contains(1) && RSTTypes.Contains(14)) RSTTypes.Remove(14);

                    // Nodes with neither a tag nor a type are not written.
                    if (StringNames.Count > 0 || RSTTypes.Count > 0)
                    {
                        ORI_REST_TBLs.Add(new ORI_REST_TBL
                        {
                            REST_NODE = n,
                            REST_FID = Fid,
                            REST_TAGs = StringNames,
                            REST_TYPEs = RSTTypes,
                            REST_X = nc.COOR_X,
                            REST_Y = nc.COOR_Y,
                            REST_Z = nc.COOR_Z,
                            REST_PSIZEN = nc.COOR_REF_PSIZEN,
                            REST_EL_VX = VX,
                            REST_EL_VY = VY,
                            REST_EL_VZ = VZ
                        });
                    }
                }
            }
        }
        public void ReturnDatafromTableforSPDF(int fILE_ID, ref string strData)
        {
            var SupportLines = new List<string>();
            string Columns = "REST_NODE;REST_X;REST_Y;REST_Z";
            SupportLines.Add("****ORI_REST_TBL");

            var Col = Columns.Split(new char[] { ';' }).ToList();
            // Only rows whose REST_FID equals the requested ID are written, so rows left at -1
            // appear only for fILE_ID -1.
            foreach (var gr in ORI_REST_TBLs.Where(r => r.REST_FID == fILE_ID))
            {

                string Line = "";

                foreach (var c in Col)
                {
                    // Columns are read by name through reflection, so each name must be a public
                    // property of ORI_REST_TBL; a null value becomes an empty field.
                    var PropertyInfo = typeof(ORI_REST_TBL).GetProperty(c);

                    Line += PropertyInfo.GetValue(gr)?.ToString() + ";";

                }

                // Tags and types are tab-separated inside their field so the semicolon stays the
                // field delimiter; e.g. types {3, -1000} give "3\t-1000".
                Line += string.Join("\t", gr.REST_TAGs) + ";";
                Line += string.Join("\t", gr.REST_TYPEs) + ";";
                Line += gr.REST_PSIZEN.ToString() + ";";
                // Direction components keep three decimals, e.g. 0.7071 becomes 0.707.
                Line += gr.REST_EL_VX.ToString("0.000") + ";";
                Line += gr.REST_EL_VY.ToString("0.000") + ";";
                Line += gr.REST_EL_VZ.ToString("0.000");

                SupportLines.Add(Line);
            }
            SupportLines.Add("****END");

            // The block is framed by the ****ORI_REST_TBL and ****END lines and joined with CRLF;
            // with no matching rows only the two markers remain.
            strData = string.Join("\r\n", SupportLines);
        }


        /// <summary>
        /// Converts the value to double, then formats it according to the flag. Flags 1 and 20 and
        /// the fallback give 13 characters, and flag 10 gives 5.
        /// </summary>
        private string CFormat(int flag, object cValue)
        {
            string retVal = "";
            string[] strSplit;
            string strSci = "";


            double v = 0, d5 = 0;

            v = Convert.ToDouble(cValue);
            d5 = Math.Abs(v);

            switch (flag)
            {
                case 1:
                    // Convert.ToInt32 rounds to the nearest integer, with halves going to even,
                    // and the text is right-aligned in 13 columns; flag 10 does the same in 5.
                    retVal = Convert.ToInt32(v).ToString();
                    return new string(' ', 13 - retVal.Length) + retVal;
                case 10:
                    retVal = Convert.ToInt32(v).ToString();
                    return new string(' ', 5 - retVal.Length) + retVal;
                case 20:
                    // The "E-00" pattern prints no sign for a positive exponent, so an
                    // 11-character result gets "+" inserted, e.g. 1234.56 becomes 1.234560E03,
                    // then " 1.234560E+03".
                    strSci = d5.ToString("0.000000E-00");

                    if (strSci.Length == 11) { strSci = strSci.Replace("E", "E+"); }

                    strSplit = strSci.Split(new char[] { 'E' });
                    // A leading space or minus restores the sign that Math.Abs removed.
                    return Convert.ToDouble(cValue) > 0d ? " " + strSci : "-" + strSci;
                case 2:
                    if (d5 == 0)
                    {
                        return "     0.000000";
                    }
                    else
                    {
                        // Small values are shifted to a 0.xxxxxx mantissa by dividing by ten and
                        // raising the exponent by one, e.g. 0.0123 gives 1.230000E-02, then "
                        // 0.123000E-01".
                        if (d5 > 0 && d5 < .1)
                        {
                            strSci = d5.ToString("0.000000E-00");
                            strSplit = strSci.Split(new char[] { 'E' });
                            return Convert.ToDouble(cValue) > 0d ? " " + (strSplit[0].ToDouble() / 10).ToString("0.000000") + "E" + (strSplit[1].ToDouble() + 1).ToString("00") : "-" + (strSplit[0].ToDouble() / 10).ToString("0.000000") + "E" + (strSplit[1].ToDouble() + 1).ToString("00");
                        }
                        else
                        {
                            // Values from 0.1 up to 1 use fixed notation plus four trailing
                            // spaces, e.g. 0.1234 gives " 0.123400    ".
                            if (d5 >= .1 & d5 < 1)
                            {
                                return Convert.ToDouble(cValue) > 0d ? " " + d5.ToString("0.000000") + new string(' ', 4) : "-" + d5.ToString("0.000000") + new string(' ', 4);
                            }
                            else
                            {
                                // From one million up, the same shift is used with an explicit
                                // plus, e.g. 2500000 gives " 0.250000E+07".
                                if (d5 >= Math.Pow(10d, 6d))
                                {
                                    strSci = d5.ToString("0.000000E+00");
                                    strSplit = strSci.Split(new char[] { 'E' });
                                    return Convert.ToDouble(cValue) > 0d ? " " + (strSplit[0].ToDouble() / 10).ToString("0.000000") + "E+" + (strSplit[1].ToDouble() + 1).ToString("00") : "-" + (strSplit[0].ToDouble() / 10).ToString("0.000000") + "E+" + (strSplit[1].ToDouble() + 1).ToString("00");
                                }
                                else
                                {
                                    // Values from 1 up to one million get a two-character sign
                                    // field, a seven-character slice taken by Left and four
                                    // trailing spaces.
                                    return (v > 0 ? new string(' ', 2) : " -") + d5.ToString("0.00000").Left(7) + new string(' ', 4);
                                }
                            }
                        }
                    }

            }

            // Any flag other than 1, 10, 20 or 2 falls through to three decimals right-aligned in
            // 13 columns, e.g. 3.14159 gives "        3.142".
            retVal = v.ToString("0.000");
            return new string(' ', 13 - retVal.Length) + retVal;
        }


    }

}
