using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RalleTro.Tools
{
    public partial class SReport
    {

        /// <summary>
        /// This writes three lines, SUPPORT, CO-ORDS and SKEY ANCH. ii is raised before each line,
        /// so it ends on the last line number written.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_01_Anchor(int sOUR_COMP_NO, ref int ii, int aNODE, string nPS_SHOW, string line_area, string line_no, string line_class, int fID, double x, double y, double z)
        {
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = "SUPPORT", SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO });
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(x, y, z) + nPS_SHOW, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO, SOUR_NODE = aNODE, SOUR_PSIZEN = nPS_SHOW.ToDouble() });
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "SKEY ANCH", SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO });
        }

        private void PreparePCF_Subpart_for_Nozzle(int sOUR_COMP_NO, ref int ii, int aNODE, string nPS_SHOW, string line_area, string line_no, string line_class, int fID, double x, double y, double z, string nozTag)
        {
            // The "NOZ:" prefix is dropped so that only the tag follows CONNECTION-REFERENCE.
            if (nozTag.StartsWith("NOZ:"))
                nozTag = nozTag.Right(nozTag.Length - 4).Trim();
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = "END-CONNECTION-EQUIPMENT", SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO });
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(x, y, z) + nPS_SHOW, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO, SOUR_PSIZEN = nPS_SHOW.ToDouble() });
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "CONNECTION-REFERENCE " + nozTag, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO });
        }
    }
}
