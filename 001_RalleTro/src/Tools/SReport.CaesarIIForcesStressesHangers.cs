using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Rebuilds OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs from the report's global element forces
        /// section: the extended report (code 7, eleven columns a node line: node, axial, shear,
        /// bending, torsion, FX, FY, FZ, MX, MY, MZ, as C2ExcelReport reads the Excel form) when it is
        /// there, else the plain report (code 6, seven columns: node, FX, FY, FZ, MX, MY, MZ). Each
        /// element is a from-node line followed by its to-node line under a "CASE n (...)" line. From
        /// the plain report the axial force, torsion and bending moment at each end are taken along
        /// the element's direction (CII_EL_TBLs' EL_REF_VX/VY/VZ).
        /// </summary>
        public void TableFill_OUTPUT_GLOBAL_ELEMENT_FORCES_CAESARII(List<string> textlines, ref string errMsg)
        {
            OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Clear();
            int startline = 0, endline = 0;
            _ReturnRange(7, ref startline, ref endline);
            bool isExtended = true;
            if (startline == 0)
            {
                _ReturnRange(6, ref startline, ref endline);
                isExtended = false;
            }
            if (startline == 0) return;

            string caseLine = "";
            // The from-node row waiting for its to-node line; a new CASE line drops it.
            OUTPUT_GLOBAL_ELEMENT_FORCES_TBL pending = null;
            for (int i = startline; i <= endline && i < textlines.Count; i++)
            {
                string textline = textlines[i].Replace("********", "99999999");
                if (textline.Trim().Left(4) == "CASE")
                {
                    caseLine = textline.Trim();
                    pending = null;
                    continue;
                }

                var cLine = textline.Split(new string[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (cLine.Length == 1) cLine = textline.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                if (cLine.Length != (isExtended ? 11 : 7)) continue;

                // A node printed as "Number (Name)" is cut to its number.
                var n1 = StringExtensions.InStr(cLine[0], "(");
                if (n1 > 0) { cLine[0] = StringExtensions.Left(cLine[0], n1 - 1).Trim(); }
                if (cLine.Any(r => !r.Trim().IsNumeric())) continue;
                var v = cLine.Select(r => double.Parse(r.Trim())).ToArray();

                if (pending == null)
                {
                    pending = new OUTPUT_GLOBAL_ELEMENT_FORCES_TBL
                    {
                        JOBNAME = JOBNAME,
                        UPDATE_TIME = FDate,
                        CASE = caseLine,
                        LCASE_NUM = StringExtensions.Split2(caseLine, "(").ToList()[0].Replace("CASE", "").Trim().ToInt32(),
                        FROM_NODE = (int)v[0]
                    };
                    if (isExtended)
                    {
                        pending.AXIAL_FORCEF = v[1]; pending.Bending_MomentF = v[3]; pending.Torsion_MomentF = v[4];
                        pending.FXF = v[5]; pending.FYF = v[6]; pending.FZF = v[7]; pending.MXF = v[8]; pending.MYF = v[9]; pending.MZF = v[10];
                    }
                    else
                    {
                        pending.FXF = v[1]; pending.FYF = v[2]; pending.FZF = v[3]; pending.MXF = v[4]; pending.MYF = v[5]; pending.MZF = v[6];
                    }
                }
                else
                {
                    pending.TO_NODE = (int)v[0];
                    if (isExtended)
                    {
                        pending.AXIAL_FORCET = v[1]; pending.Bending_MomentT = v[3]; pending.Torsion_MomentT = v[4];
                        pending.FXT = v[5]; pending.FYT = v[6]; pending.FZT = v[7]; pending.MXT = v[8]; pending.MYT = v[9]; pending.MZT = v[10];
                    }
                    else
                    {
                        pending.FXT = v[1]; pending.FYT = v[2]; pending.FZT = v[3]; pending.MXT = v[4]; pending.MYT = v[5]; pending.MZT = v[6];
                        var el = CII_EL_TBLs.FirstOrDefault(r => r.EL_FROM == pending.FROM_NODE && r.EL_TO == pending.TO_NODE);
                        if (el != null)
                        {
                            var u = new System.Windows.Media.Media3D.Vector3D(el.EL_REF_VX, el.EL_REF_VY, el.EL_REF_VZ);
                            if (u.Length > 0)
                            {
                                u.Normalize();
                                _AxialTorsionBending(u, pending.FXF, pending.FYF, pending.FZF, pending.MXF, pending.MYF, pending.MZF, out double aF, out double tF, out double bF);
                                _AxialTorsionBending(u, pending.FXT, pending.FYT, pending.FZT, pending.MXT, pending.MYT, pending.MZT, out double aT, out double tT, out double bT);
                                pending.AXIAL_FORCEF = aF; pending.Torsion_MomentF = tF; pending.Bending_MomentF = bF;
                                pending.AXIAL_FORCET = aT; pending.Torsion_MomentT = tT; pending.Bending_MomentT = bT;
                            }
                        }
                    }
                    OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Add(pending);
                    pending = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds STRESSES_TBLs from the report's code compliance section (code 12): under each
        /// "CASE n (...)" line, every node line (a node number, "Number (Name)" cut to the number,
        /// then numbers) gives one row whose last three numbers are the code stress, the allowable
        /// stress and the ratio (%); a trailing piping-code name is skipped. The case's definition
        /// comes from LCASES_TBLs. Without that section the table stays empty.
        /// </summary>
        public void TableFill_STRESSES_CAESARII(List<string> textlines, ref string errMsg)
        {
            STRESSES_TBLs.Clear();
            int startline = 0, endline = 0;
            _ReturnRange(12, ref startline, ref endline);
            if (startline == 0) return;

            string caseLine = "";
            int lcaseNum = 0;
            string lcase = "";
            int dateInt = FDate.ToInt();
            for (int i = startline; i <= endline && i < textlines.Count; i++)
            {
                string textline = textlines[i].Replace("********", "99999999");
                if (textline.Trim().Left(4) == "CASE")
                {
                    caseLine = textline.Trim();
                    lcaseNum = StringExtensions.Split2(caseLine, "(").ToList()[0].Replace("CASE", "").Trim().ToInt32();
                    int p1 = caseLine.IndexOf('(');
                    int p2 = caseLine.IndexOf(')');
                    lcase = p1 >= 0 && p2 > p1 ? caseLine.Substring(p1, p2 - p1 + 1) : "";
                    continue;
                }
                if (caseLine == "") continue;

                var cLine = textline.Split(new string[] { "\t" }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Trim()).ToList();
                if (cLine.Count == 1) cLine = textline.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (cLine.Count == 0) continue;
                var n1 = StringExtensions.InStr(cLine[0], "(");
                if (n1 > 0) { cLine[0] = StringExtensions.Left(cLine[0], n1 - 1).Trim(); }
                if (!cLine[0].IsNumeric()) continue;
                if (!cLine.Last().IsNumeric()) cLine.RemoveAt(cLine.Count - 1);
                // The node and at least the three stress columns; every one numeric.
                if (cLine.Count < 4 || cLine.Any(r => !r.IsNumeric())) continue;

                var lc = LCASES_TBLs.FirstOrDefault(r => r.LCASE_NUM == lcaseNum);
                STRESSES_TBLs.Add(new STRESSES_TBL
                {
                    NODE = int.Parse(cLine[0]),
                    CODE_STRESS = double.Parse(cLine[cLine.Count - 3]),
                    ALLOW_STRESS = double.Parse(cLine[cLine.Count - 2]),
                    RATIO = double.Parse(cLine[cLine.Count - 1]),
                    LCASE_NUM = lcaseNum,
                    LCASE = lc != null ? lc.LCASE : lcase,
                    LCASEDESC = lc != null ? lc.LCASEDESC : "",
                    LCASEDESC2 = lc != null ? lc.LCASEDESC2 : "",
                    DATE_INT = dateInt
                });
            }
        }

        /// <summary>
        /// Rebuilds CII_VERS_TBLs, the title-page rows S-Gen writes back as the input file's version
        /// block, from the report's "Job Description:" section (code 131): each of its lines in
        /// order, keyed from 1, up to the next section's title. The program's own version
        /// (C2_SOURCE_VER, PGMVer) was read by TableFill_Ready_CAESARII from the page headers. A
        /// report without a job description leaves the table empty.
        /// </summary>
        public void TableFill_VERSIONS_CAESARII(List<string> textlines, ref string errMsg)
        {
            CII_VERS_TBLs.Clear();
            int startline = 0, endline = 0;
            _ReturnRange(131, ref startline, ref endline);
            if (startline == 0) return;

            // A section's range runs one line past the next section's title, so the title is cut off.
            var next = CAESARIICates.Where(r => r.SLN > startline).OrderBy(r => r.SLN).FirstOrDefault();
            if (next != null && next.SLN - 1 < endline) endline = next.SLN - 1;

            int key = 0;
            for (int i = startline + 1; i <= endline && i < textlines.Count; i++)
            {
                key++;
                CII_VERS_TBLs.Add(new CII_VERS_TBL { VERS_LN_KEY = key, VERS_CONTENTS = textlines[i] });
            }
        }

        /// <summary>
        /// Upgrades L_HANGERS_TBLs for the chosen spring hot load cases. The chosen cases are marked
        /// LCASE_ISFORSPRHOT and named in each hanger's HOT_LOAD_CASE (one case by its LCASE_SHOW,
        /// several as "MULTI: (2, 3) FOR T1,T2"). A hanger with a line in the
        /// report's hanger table (HANGER REPORT, code 121: node, number required, figure, size,
        /// vertical movement, hot load, theoretical installed load, actual installed load, spring
        /// rate, horizontal movement) takes those values and is flagged HGR_ISREPORT_*. Any other
        /// hanger gets its hot load and movements from the restraint output of the chosen cases at its
        /// node (relative to its connecting node when it has one): the per-hanger load furthest from
        /// the cold load, the largest vertical movement by size with its sign, the largest plan
        /// movement.
        /// </summary>
        public void TableUpgrade_HANGERS_CAESARII(List<string> textlines, List<int> springHotLoadCaseNums, ref string errMsg)
        {
            var lcases = LCASES_TBLs.Where(r => springHotLoadCaseNums.Contains(r.LCASE_NUM)).ToList();
            foreach (LCASES_TBL lc in LCASES_TBLs) lc.LCASE_ISFORSPRHOT = springHotLoadCaseNums.Contains(lc.LCASE_NUM);
            string hotCase = springHotLoadCaseNums.Count == 1 && lcases.Count == 1 ? lcases[0].LCASE_SHOW
                : L_HANGERS_TBL.GetMultipleHotLoadCaseDesc(string.Join(", ", springHotLoadCaseNums), string.Join(", ", lcases.Select(r => r.LCASE_SHOW)));
            foreach (L_HANGERS_TBL h in L_HANGERS_TBLs) h.HOT_LOAD_CASE = hotCase;

            int startline = 0, endline = 0;
            _ReturnRange(121, ref startline, ref endline);
            if (startline != 0)
            {
                var next = CAESARIICates.Where(r => r.SLN > startline).OrderBy(r => r.SLN).FirstOrDefault();
                if (next != null && next.SLN - 1 < endline) endline = next.SLN - 1;
            }
            for (int i = startline + 1; startline != 0 && i <= endline && i < textlines.Count; i++)
            {
                var cLine = textlines[i].Split(new string[] { "\t" }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Trim()).ToList();
                if (cLine.Count == 1) cLine = textlines[i].Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (cLine.Count < 8) continue;
                var n1 = StringExtensions.InStr(cLine[0], "(");
                if (n1 > 0) { cLine[0] = StringExtensions.Left(cLine[0], n1 - 1).Trim(); }
                int c = cLine.Count;
                if (!cLine[0].IsNumeric() || !cLine[1].IsNumeric() || cLine.Skip(c - 6).Any(r => !r.IsNumeric())) continue;

                int node = int.Parse(cLine[0]);
                foreach (L_HANGERS_TBL h in L_HANGERS_TBLs.Where(r => r.NODE == node))
                {
                    var figSize = cLine.Skip(2).Take(c - 8).ToList();
                    if (figSize.Count > 0)
                    {
                        h.FIGSTR = figSize[0];
                        h.SIZESTR = figSize.Count > 1 ? figSize[1] : "";
                        h.HGR_ISREPORT_FIGSIZE = true;
                    }
                    int numreq = cLine[1].ToDouble().ToInt32();
                    if (numreq > 0) h.NUMREQ = numreq;
                    h.VER_MOVE = double.Parse(cLine[c - 6]); h.HGR_ISREPORT_VMOVE = true;
                    h.HOT_LOAD = double.Parse(cLine[c - 5]); h.HGR_ISREPORT_HLOAD = true;
                    h.COLD_LOAD_THE = double.Parse(cLine[c - 4]); h.HGR_ISREPORT_CLOAD_THE = true;
                    h.COLD_LOAD_WNC = double.Parse(cLine[c - 3]); h.HGR_ISREPORT_CLOAD_WNC = true;
                    h.SPRING_RATE = double.Parse(cLine[c - 2]); h.HGR_ISREPORT_SR = true;
                    h.HOR_MOVE = double.Parse(cLine[c - 1]); h.HGR_ISREPORT_HMOVE = true;
                    if (h.HOT_LOAD > 0) h.LOAD_VARI_AC = (100 * (h.HOT_LOAD - h.COLD_LOAD_THE).Abs() / h.HOT_LOAD).Round(1);
                }
            }

            foreach (L_HANGERS_TBL h in L_HANGERS_TBLs.Where(r => r.HGR_ISREPORT_HLOAD == false))
            {
                var restrs = OUTPUT_RESTRAINTS_TBLs.Where(r => springHotLoadCaseNums.Contains(r.LCASE_NUM) && r.NODE == h.NODE).ToList();
                if (restrs.Count == 0) continue;
                double hor = 9999, ver = 9999, hot = h.COLD_LOAD_THE;
                foreach (OUTPUT_RESTRAINTS_TBL r1 in restrs)
                {
                    double dx0 = 0, dy0 = 0, dz0 = 0;
                    bool hasRef = h.CNODE == 0;
                    if (h.CNODE != 0)
                    {
                        // The connecting node's displacement row first, else its restraint row.
                        var d2 = OUTPUT_DISPLACEMENTS_TBLs.FirstOrDefault(r => r.LCASE_NUM == r1.LCASE_NUM && r.NODE == h.CNODE);
                        var r3 = OUTPUT_RESTRAINTS_TBLs.FirstOrDefault(r => r.LCASE_NUM == r1.LCASE_NUM && r.NODE == h.CNODE);
                        if (d2 != null) { dx0 = d2.DX; dy0 = d2.DY; dz0 = d2.DZ; hasRef = true; }
                        else if (r3 != null) { dx0 = r3.DX; dy0 = r3.DY; dz0 = r3.DZ; hasRef = true; }
                    }
                    if (hasRef)
                    {
                        double hroi = Math.Pow(Math.Pow(r1.DX - dx0, 2) + Math.Pow(r1.DZ - dz0, 2), 0.5);
                        if (hor == 9999 || hroi > hor) hor = hroi;
                        double vroi = (r1.DY - dy0).Round(3);
                        if (ver == 9999 || vroi.Abs() > ver.Abs()) ver = vroi;
                    }
                    double load = r1.FY.Abs() / Math.Max(1, h.NUMREQ);
                    if (load > 0 && (load - h.COLD_LOAD_THE).Abs() > (hot - h.COLD_LOAD_THE).Abs()) hot = load;
                }
                h.HOR_MOVE = hor.Round(3);
                h.VER_MOVE = ver.Round(3);
                h.HOT_LOAD = hot;
                h.HGR_ISCALC_HLOAD = true;
                if (h.HOT_LOAD > 0) h.LOAD_VARI_AC = (100 * (h.HOT_LOAD - h.COLD_LOAD_THE).Abs() / h.HOT_LOAD).Round(1);
            }
        }

        /// <summary>
        /// Splits an end's global force and moment along the element's unit direction u: the axial
        /// force and the torsion are the components along u, the bending moment is the size of the
        /// moment's part across it.
        /// </summary>
        private static void _AxialTorsionBending(System.Windows.Media.Media3D.Vector3D u, double fx, double fy, double fz, double mx, double my, double mz,
            out double axial, out double torsion, out double bending)
        {
            axial = fx * u.X + fy * u.Y + fz * u.Z;
            torsion = mx * u.X + my * u.Y + mz * u.Z;
            bending = Math.Sqrt(Math.Max(0, mx * mx + my * my + mz * mz - torsion * torsion));
        }
    }
}
