/*
 * Appends the rows for one straight pipe component to SOURCE_TBLs: a PIPE header, two END-POINT
 * rows, then an optional STATUS row and optional spec rows. All rows of one call share the
 * component number, area, line number, spec and fid. The caller's counter rowN rises once per row,
 * so SOUR_LN stays consecutive across calls.
 */
using RalleTro.Extensions;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public partial class SReport
    {

        #region TableFill_SOURCE_TBL_for_C2PCF_PIPE_Trpl_with_Node

        /// <summary>
        /// rowN is both input and output: on entry it holds the last row number used, and on return
        /// it holds the number of the last row added. With rowN at 10, a pipe with is_EQ false and
        /// the licence block skipped adds rows 11 to 13 and returns 13. With is_EQ true and the
        /// licence block taken, it adds rows 11 to 16.
        /// </summary>
        public void TableFill_SOURCE_TBL_for_C2PCF_PIPE(int sOUR_COMP_NO,
            ref int rowN, string line_area, string line_no, string line_class, string line_insulspec, int fitting_fid,
            int nODE1, int nODE2, string nPS_SHOW1, Point3D pT_1, Point3D pT_2, bool is_EQ)
        {
            rowN = rowN + 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = "PIPE",
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_COMP_NO = sOUR_COMP_NO
            });

            // Both end-point rows append nPS_SHOW1 to the text and use it for SOUR_PSIZEN. Only
            // these two rows carry a node: nODE1 goes with pT_1 and nODE2 with pT_2. The PIPE
            // header row leaves SOUR_NODE and SOUR_PSIZEN unset.
            rowN = rowN + 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = $"{new string(' ', 4)}END-POINT{new string(' ', 8)}" + PCF_COOR(pT_1.X, pT_1.Y, pT_1.Z) + nPS_SHOW1,
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = nODE1,
                SOUR_COMP_NO = sOUR_COMP_NO,
                SOUR_PSIZEN = nPS_SHOW1.ToDouble()
            });

            rowN = rowN + 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = $"{new string(' ', 4)}END-POINT{new string(' ', 8)}" + PCF_COOR(pT_2.X, pT_2.Y, pT_2.Z) + nPS_SHOW1,
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = nODE2,
                SOUR_COMP_NO = sOUR_COMP_NO,
                SOUR_PSIZEN = nPS_SHOW1.ToDouble()
            });

            // The STATUS row comes after both end points and before any spec rows, so its row
            // number is always rowN on entry plus 4.
            if (is_EQ)
            {
                rowN = rowN + 1;
                SOURCE_TBLs.Add(new SOURCE_TBL
                {
                    SOUR_CONTENTS = $"{new string(' ', 4)}STATUS    DOTTED-DIMENSIONED",
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid,
                    SOUR_COMP_NO = sOUR_COMP_NO
                });
            }

            // SELTATOR only. The insulation spec is written as given, even when empty. An empty or
            // null piping spec becomes "-", so the PIPING-SPEC row always has a value.
            if (MyLicense.Company == Companies.SELTATOR)
            {
                rowN = rowN + 1;
                SOURCE_TBLs.Add(new SOURCE_TBL
                {
                    SOUR_CONTENTS = $"{new string(' ', 4)}INSULATION-SPEC  {line_insulspec}",
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid,
                    SOUR_COMP_NO = sOUR_COMP_NO
                });

                rowN = rowN + 1;
                SOURCE_TBLs.Add(new SOURCE_TBL
                {
                    SOUR_CONTENTS = $"{new string(' ', 4)}PIPING-SPEC  {(string.IsNullOrEmpty(line_class) ? "-" : line_class)}",
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid,
                    SOUR_COMP_NO = sOUR_COMP_NO
                });
            }
        }
        #endregion

    }
}
