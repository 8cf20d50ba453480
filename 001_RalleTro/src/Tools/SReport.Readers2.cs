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
