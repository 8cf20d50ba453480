/*
 * Groups piping elements by the pressure value of each load case into rows that show or hide their
 * elements in the 3D view. TableFill must run first because it stores the report in a static field
 * that every instance's IsVisible setter reads, so the latest fill serves all rows. Toggling a row
 * changes its own elements, then recomputes which support models are shown from the nodes of all
 * elements still visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools {
    public class REVIEW_PRES_TBL {
        static SReport sReport;
        public System.Windows.Media.Brush RColor { get; set; }
        public string PRES_STR { get { return PRES.ToString("0"); } }
        public bool IsVisible {
            get { return isVisible; }
            set {
                isVisible = value;
                // Only elements whose ID is in this row's group change; elements in other groups
                // keep their current state.
                foreach (var r in sReport.EL_3DMs.Where(r => PRES_ELIDs.Contains(r.EL_ID))) {
                    r.V3D.Visible = isVisible;
                }
                List<int> nlist = new List<int>();
                // Nodes come from every visible element, not just this row's, so a support shared
                // with another visible group stays shown.
                nlist.AddRange(sReport.EL_3DMs.Where(r => r.V3D.Visible == true).Select(r => r.EL_FROM));
                nlist.AddRange(sReport.EL_3DMs.Where(r => r.V3D.Visible == true).Select(r => r.EL_TO));
                nlist = nlist.Distinct().ToList();

                // Bend nodes count too: each visible element with a bend reference above zero is
                // joined to the bend table by ID, and its positive bend nodes join the list.
                // Duplicates added here don't affect the Contains check below.
                var bends = sReport.EL_3DMs.Where(r => r.V3D.Visible == true && r.EL_TBL.EL_BENDAUX > 0).Select(r => r.EL_TBL.EL_BENDAUX).Join(sReport.CII_BEND_TBLs, r1 => r1, r2 => r2.BEND_ID, (r1, r2) => new { r2.BEND_NODE1, r2.BEND_NODE2, r2.BEND_NODE3 });
                foreach (var bend in bends) {
                    if (bend.BEND_NODE1 > 0) nlist.Add(bend.BEND_NODE1);
                    if (bend.BEND_NODE2 > 0) nlist.Add(bend.BEND_NODE2);
                    if (bend.BEND_NODE3 > 0) nlist.Add(bend.BEND_NODE3);
                }

                foreach (var r in sReport.SUPP_3DMs) {
                    if (nlist.Contains(r.NODE)) {
                        foreach (var v in r.V3Ds) { v.Visible = true; }
                    } else {
                        foreach (var v in r.V3Ds) { v.Visible = false; }
                    }
                }
            }
        }
        public static void TableFill(SReport _sReport, List<REVIEW_PRES_TBL> rEVIEW_PRES_TBLs, bool isExcludeRefModel) {
            sReport = _sReport;

            rEVIEW_PRES_TBLs.Clear();
            var r__1 = _sReport.CII_EL_TBLs;
            if (isExcludeRefModel) {
                r__1 = _sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != -1).ToList();
            }
            // P1 rows are added even when every value is zero, unlike P2 to P9. Values 10, 10 and
            // 15 give two rows: 10 with two element IDs and 15 with one.
            foreach (var r1 in r__1.Select(r => r.EL_P1).Distinct()) {
                rEVIEW_PRES_TBLs.Add(new REVIEW_PRES_TBL { CASE = "P1", PRES = r1 });
                rEVIEW_PRES_TBLs.Last().PRES_ELIDs = r__1.Where(r => r.EL_P1 == r1).Select(r => r.EL_ID).ToList();
            }
            for (int k1 = 2; k1 < 10; k1++) {
                // The element type must expose a public double field with this name for the
                // reflection and casts below to work.
                var caseP = "EL_P" + k1.ToString();
                // An empty element list, for example when every element is excluded, skips the
                // case too.
                if (r__1.All(r => (double)r.GetType().GetField(caseP).GetValue(r) == 0)) continue;

                foreach (var r1 in r__1.Select(r => (double)r.GetType().GetField(caseP).GetValue(r)).Distinct()) {
                    // The case label drops the prefix, so EL_P3 becomes P3.
                    rEVIEW_PRES_TBLs.Add(new REVIEW_PRES_TBL { CASE = caseP.Replace("EL_", ""), PRES = r1 });
                    rEVIEW_PRES_TBLs.Last().PRES_ELIDs = r__1.Where(r => (double)r.GetType().GetField(caseP).GetValue(r) == r1).Select(r => r.EL_ID).ToList();
                }
            }
            foreach (var r1 in r__1.Select(r => r.EL_HP).Distinct()) {
                rEVIEW_PRES_TBLs.Add(new REVIEW_PRES_TBL { CASE = "HP", PRES = r1 });
                rEVIEW_PRES_TBLs.Last().PRES_ELIDs = r__1.Where(r => r.EL_HP == r1).Select(r => r.EL_ID).ToList();
            }
        }
        public double PRES { get; set; } = 0;
        public string CASE { get; set; } = "T1";
        public List<int> PRES_ELIDs = new List<int>();
        private bool isVisible = true;
    }
}
