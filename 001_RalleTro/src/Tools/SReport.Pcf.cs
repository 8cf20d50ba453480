/*
 * Builds the text rows of a PCF description for one component per call (an anchor support, a
 * two-ended fitting or an equipment nozzle connection) and appends them to SOURCE_TBLs. Each
 * method takes a running row counter by reference, advances it once per row and stamps it into
 * SOUR_LN, so callers sharing one counter get consecutive row numbers across components. All rows
 * of a call share the given area, line number, spec, fid and component number; only coordinate
 * rows carry a node or size.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public partial class SReport
    {

        /// <summary>
        /// Writes three rows: SUPPORT, CO-ORDS and SKEY ANCH. The same size text both ends the
        /// CO-ORDS row and is parsed into SOUR_PSIZEN.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_01_Anchor(int sOUR_COMP_NO, ref int ii, int aNODE, string nPS_SHOW, string line_area, string line_no, string line_class, int fID, double x, double y, double z)
        {
            // The counter is incremented before each row, so on entry ii is the last row already
            // written, and on return it is that value plus three.
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = "SUPPORT", SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO });
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(x, y, z) + nPS_SHOW, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO, SOUR_NODE = aNODE, SOUR_PSIZEN = nPS_SHOW.ToDouble() });
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "SKEY ANCH", SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO });
        }

        /// <summary>
        /// Writes a two-ended fitting (ELBOW, REDUCER-CONCENTRIC, FLANGE, VALVE) in the record style of
        /// the PIPE and TEE writers, all rows under sOUR_COMP_NO: the keyword row, two END-POINT rows,
        /// each with its own bore and, when given, its end connection (BW, SW, SC, FL), a CENTRE-POINT
        /// row without bore when pT_0 is given (an elbow's tangent intersection), the SKEY row, and for
        /// SELTATOR the two spec rows. rowN ends on the last row written.
        /// </summary>
        private void TableFill_SOURCE_TBL_for_C2PCF_FITTING(int sOUR_COMP_NO, ref int rowN, string cOMPONENT, string sKEY,
            string line_area, string line_no, string line_class, string line_insulspec, int fitting_fid,
            int nODE1, int nODE2, string nPS_SHOW1, string nPS_SHOW2, string eND1, string eND2, Point3D pT_1, Point3D pT_2,
            int cENTRENode = 0, Point3D? pT_0 = null)
        {
            // The add helper pre-increments this local copy, so the first row gets rowN + 1; the
            // copy is written back to rowN at the end.
            int ln = rowN;
            // Rows added without a size get SOUR_PSIZEN 0, and rows without a node keep SOUR_NODE
            // null.
            void add(string contents, int? node = null, string nps = null) => SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = contents, SOUR_LN = ++ln, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid, SOUR_COMP_NO = sOUR_COMP_NO, SOUR_NODE = node, SOUR_PSIZEN = nps == null ? 0 : nps.ToDouble()
            });
            add(cOMPONENT);
            // An empty eND1 adds nothing after the size; "BW" would append four spaces and then
            // BW.
            add(new string(' ', 4) + "END-POINT" + new string(' ', 8) + PCF_COOR(pT_1.X, pT_1.Y, pT_1.Z) + nPS_SHOW1 + (eND1 == "" ? "" : new string(' ', 4) + eND1), nODE1, nPS_SHOW1);
            add(new string(' ', 4) + "END-POINT" + new string(' ', 8) + PCF_COOR(pT_2.X, pT_2.Y, pT_2.Z) + nPS_SHOW2 + (eND2 == "" ? "" : new string(' ', 4) + eND2), nODE2, nPS_SHOW2);
            // This row uses cENTRENode, which is 0 unless passed. No size is given, so its
            // SOUR_PSIZEN is 0.
            if (pT_0.HasValue)
                add(new string(' ', 4) + "CENTRE-POINT" + new string(' ', 8) + PCF_COOR(pT_0.Value.X, pT_0.Value.Y, pT_0.Value.Z), cENTRENode);
            add(new string(' ', 4) + "SKEY " + sKEY);
            if (MyLicense.Company == Companies.SELTATOR)
            {
                add(new string(' ', 4) + "INSULATION-SPEC  " + line_insulspec);
                // A null or empty class prints "-" here, while SOUR_PIPESPEC on every row keeps
                // the original value.
                add(new string(' ', 4) + "PIPING-SPEC  " + (string.IsNullOrEmpty(line_class) ? "-" : line_class));
            }
            // Four rows are always written (keyword, two ends, SKEY), one more with a centre point
            // and two more for SELTATOR. For example, rowN 10 with a centre point and no spec rows
            // ends at 15.
            rowN = ln;
        }

        /// <summary>
        /// Writes three rows: END-CONNECTION-EQUIPMENT, CO-ORDS and CONNECTION-REFERENCE, advancing
        /// ii by three.
        /// </summary>
        private void PreparePCF_Subpart_for_Nozzle(int sOUR_COMP_NO, ref int ii, int aNODE, string nPS_SHOW, string line_area, string line_no, string line_class, int fID, double x, double y, double z, string nozTag)
        {
            // Only tags starting with "NOZ:" are shortened and trimmed; any other tag goes into
            // CONNECTION-REFERENCE exactly as given.
            if (nozTag.StartsWith("NOZ:"))
                nozTag = nozTag.Right(nozTag.Length - 4).Trim();
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = "END-CONNECTION-EQUIPMENT", SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO });
            ii = ii + 1;
            // Unlike the anchor's CO-ORDS row, this one sets a size but no SOUR_NODE.
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(x, y, z) + nPS_SHOW, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO, SOUR_PSIZEN = nPS_SHOW.ToDouble() });
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "CONNECTION-REFERENCE " + nozTag, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO });
        }
    }
}
