/*
 * Appends the text rows for one tee-stub or olet fitting to SOURCE_TBLs, tagging each row with
 * area, line number, pipe spec and fitting id. The shared row counter comes by reference and rises
 * before every row, so the caller's numbering carries on across fittings. Rows go in a fixed
 * order: header, centre point, branch point, optional status, SKEY, optional spec lines, then a
 * pad block for type 1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
namespace RalleTro.Tools
{
    public partial class SReport
    {
        public void TableFill_SOURCE_TBL_for_C2PCF_NOT_WTEE(ref int rowN, string line_area, string line_no, string line_class, string line_insulspec, int fitting_fid, int tEENode, int nODEc, string nPS_SHOW1, string nPS_SHOW3, Point3D pT_0, Point3D pT_c, bool is_EQ, int tEETYPE)
        {
            rowN++;
            // tEETYPE 5 selects the OLET header, the socket-weld end and the SKSW key; every other
            // value gives TEE-STUB, the butt-weld end and TESO.
            SOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_CONTENTS = tEETYPE == 5 ? "OLET" : "TEE-STUB", SOUR_LN = rowN, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fitting_fid });
            rowN++; SOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_CONTENTS = new string(' ', 4) + "CENTRE-POINT" + new string(' ', 8) + PCF_COOR(pT_0.X, pT_0.Y, pT_0.Z) + nPS_SHOW1, SOUR_LN = rowN, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fitting_fid, SOUR_NODE = tEENode });
            rowN++; SOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_CONTENTS = new string(' ', 4) + "BRANCH1-POINT" + new string(' ', 8) + PCF_COOR(pT_c.X, pT_c.Y, pT_c.Z) + nPS_SHOW3 + (tEETYPE == 5 ? "    SW" : "    BW"), SOUR_LN = rowN, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fitting_fid, SOUR_NODE = nODEc });
            // Fittings flagged by is_EQ get a dotted-dimensioned status line, placed before the
            // SKEY line.
            if (is_EQ == true)
            {
                rowN++; SOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_CONTENTS = new string(' ', 4) + "STATUS    DOTTED-DIMENSIONED", SOUR_LN = rowN, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fitting_fid });
            }
            rowN++; SOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_CONTENTS = new string(' ', 4) + (tEETYPE == 5 ? "SKEY SKSW" : "SKEY TESO"), SOUR_LN = rowN, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fitting_fid });
            // These two spec lines are written only for one licensed company; a null or empty
            // line_class prints as a dash.
            if (MyLicense.Company == Companies.SELTATOR) { rowN++; SOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_CONTENTS = new string(' ', 4) + "INSULATION-SPEC  " + line_insulspec, SOUR_LN = rowN, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fitting_fid }); }
            if (MyLicense.Company == Companies.SELTATOR) { rowN++; SOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_CONTENTS = new string(' ', 4) + "PIPING-SPEC  " + ((string.IsNullOrEmpty(line_class)) ? "-" : line_class), SOUR_LN = rowN, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fitting_fid }); }
            // Type 1 adds a reinforcement pad placed at the centre point pT_0 but tagged with the
            // branch node nODEc.
            if (tEETYPE == 1)
            {
                rowN++; SOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_CONTENTS = "REINFORCEMENT-PAD", SOUR_LN = rowN, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fitting_fid });
                rowN++; SOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_CONTENTS = new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(pT_0.X, pT_0.Y, pT_0.Z) + nPS_SHOW1, SOUR_LN = rowN, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fitting_fid, SOUR_NODE = nODEc });
                rowN++; SOURCE_TBLs.Add(new SOURCE_TBL() { SOUR_CONTENTS = new string(' ', 4) + "SKEY RPAD", SOUR_LN = rowN, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fitting_fid, SOUR_NODE = nODEc });
            }
        }
    }
}
