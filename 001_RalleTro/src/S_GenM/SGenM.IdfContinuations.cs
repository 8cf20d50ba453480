/*
 * Rebuilds the continuation table from source rows whose SOUR_CATEN is -30, resolving each to a
 * node and storing that node's coordinates, pipe size and a direction vector rounded to three
 * places. The node comes from the nearest earlier row with SOUR_NODE2, else from the first later
 * row with SOUR_NODE. Size and direction come from the first element touching that node, and
 * position from its coordinate row. Each node is recorded at most once.
 */
using RalleTro.Extensions;
using System.Linq;
namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        private void TableFill_IDF_CONTINUATIONs()
        {
            string sour_contents = "";
            int continue_node = 0;
            double vx= 0;
            double vy = 0;
            double vz  = 0;
            // Cleared first so each call rebuilds the table instead of appending to earlier
            // results.
            CONTINUATION_TBLs.Clear();

            foreach (Tools.SOURCE_TBL row in SOURCE_TBLs.Where(r => r.SOUR_CATEN == -30))
            {
                continue_node = 0;
                // Picks the closest preceding line: with SOUR_NODE2 rows at SOUR_LN 5 and 8 and
                // the -30 row at 10, row 8 wins.
                Tools.SOURCE_TBL s_row = SOURCE_TBLs.Where(r => r.SOUR_NODE2.HasValue && r.SOUR_LN < row.SOUR_LN).OrderByDescending(r => r.SOUR_LN).FirstOrDefault();
                if (s_row!=null)
                {
                    continue_node = s_row.SOUR_NODE2.Value;

                }
                else
                {
                    s_row = SOURCE_TBLs.Where(r => r.SOUR_NODE.HasValue && r.SOUR_LN > row.SOUR_LN).FirstOrDefault();
                    if (s_row != null)
                    {
                        continue_node = s_row.SOUR_NODE.Value;
                    }
                }
                // The node stays 0 when neither lookup finds a row, and such rows add nothing.
                if (continue_node > 0)
                {
                    Tools.CII_EL_TBL celrow = CII_EL_TBLs.Where(r => r.EL_FROM == continue_node || r.EL_TO == continue_node).FirstOrDefault();
                    Tools.CII_COOR_TBL coorrow = CII_COOR_TBLs.Where(r => r.COOR_NODE == continue_node).FirstOrDefault();
                    // Skipping a node that is already present keeps later -30 rows from
                    // duplicating it.
                    if (celrow != null && coorrow!=null && CONTINUATION_TBLs.FirstOrDefault(r=> r.CONTI_NODE == continue_node) == null)
                    {
                        // When the node is the element's start, the reference vector is negated,
                        // so (1,0,0) is stored as (-1,0,0).
                        if (celrow.EL_FROM == continue_node)
                        {
                            vx = - celrow.EL_REF_VX;
                            vy = -celrow.EL_REF_VY;
                            vz = - celrow.EL_REF_VZ;
                        }
                        else
                        {
                            vx = celrow.EL_REF_VX;
                            vy = celrow.EL_REF_VY;
                            vz = celrow.EL_REF_VZ;
                        }
                        sour_contents = row.SOUR_CONTENTS;
                        // Only for one licensed company, and only when both parentheses appear,
                        // the stored text is cut down to what lies between them.
                        if (Tools.MyLicense.Company == Tools.Companies.SELTATOR && sour_contents.Contains('(') && sour_contents.Contains(')'))
                        {
                            sour_contents = sour_contents.EXTBETWEEN("(", ")");
                        }
                        CONTINUATION_TBLs.Add(new Tools.CONTINUATION_TBL()
                        {
                            CONTI_ISO = sour_contents,
                            CONTI_NODE = continue_node,
                            CONTI_PSIZE = celrow.EL_REF_PSIZE,
                            CONTI_VX = vx.Round(3),
                            CONTI_VY = vy.Round(3),
                            CONTI_VZ = vz.Round(3),
                            CONTI_X = coorrow.COOR_X,
                            CONTI_Y = coorrow.COOR_Y,
                            CONTI_Z = coorrow.COOR_Z,
                        });
                    }
                }
            }

        }
    }
}
