using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using System.Windows;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace RalleTro.Tools; 
public partial class SReport {

    /// <summary>
    /// Fills OUTPUT_DISPLACEMENTS_TBLs from the report text lines in the range returned for
    /// WF.out_displecements. It then derives the DA and DL displacement components from coordinate
    /// and bend data, and finally tags support, bend and spring nodes in CATE.
    /// </summary>
    public void TableFill_OUTPUT_DISPLACEMENTS_CAESARII(List<string> textlines, ref string errMsg, System.Windows.Controls.ProgressBar probar) {
        string lcase = "";
        string[] vline;
        int i = 0; int sR = 0; int eR = 0;

        List<int> disnodes = new List<int>();
        // t is the index of the last added row, so it starts at -1 and the first Add lands at
        // index 0.
        int m = 0; int t = -1;

        OUTPUT_DISPLACEMENTS_TBLs.Clear();
        // sR and eR come back by ref and are used as an inclusive range, hence the <= in the loop.
        _ReturnRange(WF.out_displecements, ref sR, ref eR);
        _ReturnDISNodes(disnodes);
        for (i = sR; i <= eR; i++) { //出力文件中此行開始
            // A CASE line sets the load case label, which is carried onto every data row that
            // follows until the next CASE line.
            if (textlines[i].Left(4) == "CASE") {
                lcase = textlines[i];
            }

            vline = textlines[i].Split(new string[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);
            // Only lines that split into exactly seven tab-separated fields pass: the node plus
            // DX, DY, DZ, RX, RY, RZ.
            if (vline.Length - 1 != 6) continue;
            // The node field can carry a parenthesised suffix, which is cut off here so the field
            // can be parsed as an int.
            m = vline[0].InStr("(");
            if (m > 0) vline[0] = vline[0].Left(m - 1);
            // Rows with any non-numeric field, such as headers or labels, add nothing.
            if ((vline[0].IsNumeric() && vline[1].IsNumeric() && vline[2].IsNumeric()
            && vline[3].IsNumeric() && vline[4].IsNumeric() && vline[5].IsNumeric() && vline[6].IsNumeric())
            ) {
                t++;
                OUTPUT_DISPLACEMENTS_TBLs.Add(new OUTPUT_DISPLACEMENTS_TBL());
                OUTPUT_DISPLACEMENTS_TBLs[t].JOBNAME = JOBNAME;
                OUTPUT_DISPLACEMENTS_TBLs[t].UPDATE_TIME = FDate;
                OUTPUT_DISPLACEMENTS_TBLs[t].CASE = lcase;
                // The case number is the text before the first "(" with "CASE" removed, e.g. "CASE
                // 3 (OPE)" gives "CASE 3 ", then " 3 ", then 3.
                OUTPUT_DISPLACEMENTS_TBLs[t].LCASE_NUM = lcase.Split2("(").ToList()[0].Replace("CASE", "").Trim().ToInt32();
                OUTPUT_DISPLACEMENTS_TBLs[t].NODE = int.Parse(vline[0]);
                OUTPUT_DISPLACEMENTS_TBLs[t].DX = double.Parse(vline[1]);
                OUTPUT_DISPLACEMENTS_TBLs[t].DY = double.Parse(vline[2]);
                OUTPUT_DISPLACEMENTS_TBLs[t].DZ = double.Parse(vline[3]);
                OUTPUT_DISPLACEMENTS_TBLs[t].RX = double.Parse(vline[4]);
                OUTPUT_DISPLACEMENTS_TBLs[t].RY = double.Parse(vline[5]);
                OUTPUT_DISPLACEMENTS_TBLs[t].RZ = double.Parse(vline[6]);
            }
        }

        // This is an inner join on node, so rows without a coordinate entry keep their default DA
        // and DL.
        foreach (var r in OUTPUT_DISPLACEMENTS_TBLs
        .Join(CII_COOR_TBLs, r1 => r1.NODE, r2 => r2.COOR_NODE,
        (r1, r2) => new { OUTPUT_DISPLACEMENTS_TBL = r1, r2.COOR_VH })
        ) {
            // Without a horizontal direction, DA is |DY| and DL is the horizontal size, e.g. DX=3,
            // DZ=4 gives DL=5. With a direction, DA is the projection on (X,Z) and DL the
            // projection on its perpendicular (Z,-X). For example, VH=(1,0,0), DX=2, DZ=-5 gives
            // DA=2 and DL=5.
            if (r.COOR_VH.Length == 0) {
                r.OUTPUT_DISPLACEMENTS_TBL.DA = Math.Abs(r.OUTPUT_DISPLACEMENTS_TBL.DY);
                r.OUTPUT_DISPLACEMENTS_TBL.DL = Math.Pow(Math.Pow(r.OUTPUT_DISPLACEMENTS_TBL.DX, 2) + Math.Pow(r.OUTPUT_DISPLACEMENTS_TBL.DZ, 2), 0.5);
            } else {
                r.OUTPUT_DISPLACEMENTS_TBL.DA = Math.Abs(r.OUTPUT_DISPLACEMENTS_TBL.DX * r.COOR_VH.X + r.OUTPUT_DISPLACEMENTS_TBL.DZ * r.COOR_VH.Z);
                r.OUTPUT_DISPLACEMENTS_TBL.DL = Math.Abs(r.OUTPUT_DISPLACEMENTS_TBL.DX * r.COOR_VH.Z + r.OUTPUT_DISPLACEMENTS_TBL.DZ * -r.COOR_VH.X);
            }
        }

        // Finds nearly horizontal elements (|VY|<0.1) that carry a bend, joined to the next
        // element by EL_ID+1, which must also be nearly horizontal. This yields the directions of
        // the legs before and after each bend.
        var qes = CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && Math.Abs(r.EL_REF_VY) < 0.1)
            .Join(CII_BEND_TBLs, r1 => r1.EL_BENDAUX, r2 => r2.BEND_ID, (r1, r2) => new { r1, r2 })
            .Join(CII_EL_TBLs.Where(r => Math.Abs(r.EL_REF_VY) < 0.1), a => a.r1.EL_ID + 1, r3 => r3.EL_ID,
             (a, r3) => new {
                 a.r1.EL_TO, a.r2.BEND_NODE1, a.r2.BEND_NODE2, a.r2.BEND_NODE3,
                 VX1 = a.r1.EL_REF_VX, VZ1 = a.r1.EL_REF_VZ, VX2 = r3.EL_REF_VX, VZ2 = r3.EL_REF_VZ
             });
        foreach (var dr in qes) {
            // Y is dropped, so the legs are compared as horizontal unit vectors only.
            Vector3D vtm1 = new Vector3D(dr.VX1, 0, dr.VZ1); vtm1.Normalize();
            Vector3D vtm2 = new Vector3D(dr.VX2, 0, dr.VZ2); vtm2.Normalize();
            List<int> bendNodes = new List<int> { dr.EL_TO, dr.BEND_NODE1, dr.BEND_NODE2, dr.BEND_NODE3 };
            // These rows overwrite the DA and DL set by the coordinate pass above.
            var qs = OUTPUT_DISPLACEMENTS_TBLs.Where(r => bendNodes.Contains(r.NODE));
            foreach (var r in qs) {
                double m1 = Math.Abs(r.DX * vtm1.X + r.DZ * vtm1.Z);
                double m2 = Math.Abs(r.DX * vtm2.X + r.DZ * vtm2.Z);
                // Both values take the larger of the two legs. For legs along X and Z with DX=2,
                // DZ=-5: m1=2 and m2=5, so DA=5; m1B=5 and m2B=2, so DL=5.
                r.DA = Math.Max(m1, m2);
                double m1B = Math.Abs(r.DX * vtm1.Z - r.DZ * vtm1.X); // 1法線方向の変位
                double m2B = Math.Abs(r.DX * vtm2.Z - r.DZ * vtm2.X); // 2法線方向の変位
                r.DL = Math.Max(m1B, m2B);
            }
        }

        // The order matters because later assignments overwrite CATE: SPR wins over BEND, which
        // wins over SUPP.
        foreach (var r in OUTPUT_DISPLACEMENTS_TBLs.Where(r => RestNodes.Contains(r.NODE))) r.CATE = "SUPP";
        foreach (var r in OUTPUT_DISPLACEMENTS_TBLs.Where(r => BendNodes.Contains(r.NODE))) r.CATE = "BEND";

        List<int> hangerNodes = L_HANGERS_TBLs.Select(r => r.NODE).ToList();
        foreach (var r in OUTPUT_DISPLACEMENTS_TBLs.Where(r => hangerNodes.Contains(r.NODE))) r.CATE = "SPR";


    }
    /// <summary>
    /// The first pass walks elements in EL_ID order. Area, line number and pipe spec parsed from a
    /// "*" name stay in effect for all following elements until the next "*" name. The second pass
    /// splits each remaining name into rigid name, tag number and note, then rebuilds EL_NAME from
    /// them.
    /// </summary>
    public void TableUpgrade_EL_NAME_CAESARII() {
        string lineno = "";
        // "_" means no area has been parsed yet, so EL_REF_AREA is left alone.
        string areaname = "_";
        string pipespec = "";

        foreach (var r in CII_EL_TBLs.OrderBy(r => r.EL_ID)) {
            if (r.EL_NAME.Contains("*")) { // This CII_EL_TBL need special treatment for report
                // Takes the text after the first "*", trimmed and cut at the first '@', '!' or
                // space, e.g. "X*10-P-01@N" gives "10-P-01".
                var txt = r.EL_NAME.Split('*')[1].Trim().Split(new char[] { '@', '!', ' ' })[0];
                CII_EL_TBL.SplitShowLineNo(txt, IsAreaUsedAsKey, ref areaname, IsPipeSpecUsedAsKey, ref pipespec, ref lineno);
            }
            if (areaname != "_" && areaname != r.EL_REF_AREA) r.EL_REF_AREA = areaname;
            if (lineno != "" && (r.EL_REF_LINENO == null || r.EL_REF_LINENO == "UNKNOWN" || lineno != r.EL_REF_LINENO)) r.EL_REF_LINENO = lineno;
            if (pipespec != "" && (r.EL_REF_PIPESPEC == null || r.EL_REF_PIPESPEC == "UNKNOWN" || pipespec != r.EL_REF_PIPESPEC)) r.EL_REF_PIPESPEC = pipespec;
        }

        // These are left joins: the rigid or expansion joint is null when no aux record matches,
        // and several matches yield several rows.
        var aEL_NAME = from r1 in CII_EL_TBLs.Where(r => r.EL_NAME != "")
                       from r2D in
                           CII_RIGID_TBLs.Where(r => r.RIGI_ID == r1.EL_RBAUX).DefaultIfEmpty()
                       from r3D in
                           CII_EXPJT_TBLs.Where(r => r.EXPJ_ID == r1.EL_EJAUX).DefaultIfEmpty()
                       select new { cII_EL_TBL = r1, cII_RIGID_TBL = r2D, cII_EXPJT_TBL = r3D };

        foreach (var r in aEL_NAME) {
            // tmpCC[0] is the text before the first '(', '@' or '*', and it becomes the rigid
            // name.
            string[] tmpCC = r.cII_EL_TBL.EL_NAME.Split(new char[] { '(', '@', '*' });
            if (tmpCC[0] != "" && r.cII_RIGID_TBL != null) {
                r.cII_RIGID_TBL.RIGI_RB_NAME = tmpCC[0].Trim();
            }
            // The text inside the parentheses is the tag number, given to the rigid if present,
            // otherwise to the expansion joint.
            string resT = r.cII_EL_TBL.EL_NAME.EXTBETWEEN("(", ")").Trim();
            if (resT != "") {
                if (r.cII_RIGID_TBL != null) r.cII_RIGID_TBL.RIGI_ENG_TAGNO = resT;
                else if (r.cII_EXPJT_TBL != null) r.cII_EXPJT_TBL.EXPJ_ENG_TAGNO = resT;
            }
            if (r.cII_EL_TBL.EL_NAME.Contains("@")) {
                // The note is the text after the first '@', up to the next '(', '@' or '*'.
                resT = r.cII_EL_TBL.EL_NAME.Split('@')[1].Split(new char[] { '(', '@', '*' })[0].Trim();
                if (resT != "") {
                    r.cII_EL_TBL.EL_NOTE = resT;
                }


            }
            // EL_NAME is cleared and rebuilt only from parsed parts. For example, name "V1", tag
            // "XV-01" and note "N" give "V1 (XV-01) @N". It stays empty if none of the parts
            // exist.
            r.cII_EL_TBL.EL_NAME = "";
            if ((r.cII_RIGID_TBL != null && (r.cII_RIGID_TBL.RIGI_RB_NAME != "" || r.cII_RIGID_TBL.RIGI_ENG_TAGNO != ""))
                || (r.cII_EXPJT_TBL != null && r.cII_EXPJT_TBL.EXPJ_ENG_TAGNO != "")
                || r.cII_EL_TBL.EL_NOTE != "") {
                if (r.cII_RIGID_TBL != null && r.cII_RIGID_TBL.RIGI_RB_NAME != "") resT = r.cII_RIGID_TBL.RIGI_RB_NAME;
                else resT = "";
                if (r.cII_RIGID_TBL != null && r.cII_RIGID_TBL.RIGI_ENG_TAGNO != "") {
                    if (resT != "") resT = resT + " (" + r.cII_RIGID_TBL.RIGI_ENG_TAGNO + ")";
                    else resT = "(" + r.cII_RIGID_TBL.RIGI_ENG_TAGNO + ")";
                } else if (r.cII_EXPJT_TBL != null && r.cII_EXPJT_TBL.EXPJ_ENG_TAGNO != "") {
                    if (resT != "") resT = resT + " (" + r.cII_EXPJT_TBL.EXPJ_ENG_TAGNO + ")";
                    else resT = "(" + r.cII_EXPJT_TBL.EXPJ_ENG_TAGNO + ")";
                }
                if (r.cII_EL_TBL.EL_NOTE != "") {
                    if (resT != "") resT = resT + " @" + r.cII_EL_TBL.EL_NOTE;
                    else resT = "@" + r.cII_EL_TBL.EL_NOTE;
                }


                if (resT != "") r.cII_EL_TBL.EL_NAME = resT;
            }

        }
    }

}
