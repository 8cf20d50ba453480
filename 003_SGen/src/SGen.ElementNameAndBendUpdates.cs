/*
 * Normalises element names in the CII tables and recomputes bend angles.
 * TableUpdate_CII_EL_NAME_CII fills empty line references in EL_ID order when none are set. It
 * then splits each non-empty EL_NAME into a name, a tag and a note, stores them on the linked
 * rigid or expansion-joint row and on EL_NOTE, and rebuilds EL_NAME from them.
 * TableUpdate_CII_BEND builds three points around each bend from the coordinate table and stores
 * the Get_Bend_DEG result in BEND_DEG. Both methods change the shared table collections in place.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System.Linq;

namespace S_Gen
{
    public partial class SGen
    {
        public void TableUpdate_CII_EL_NAME_CII()
        {
            //RESTART UP (REFER TO PREVIOUS LINENO)
            if (CII_EL_TBLs.Where(r => r.EL_REF_LINENO == null).Count() == CII_EL_TBLs.Count())
            {
                // These values persist across rows: a row without '*' inherits whatever was last
                // parsed at a lower EL_ID, and rows before the first parse get nothing because the
                // line number stays empty.
                string _EL_REF_LINENO = "";
                string _EL_REF_AREA = "_";
                string _EL_REF_PIPESPEC = "_";
                foreach (CII_EL_TBL row in CII_EL_TBLs.OrderBy(r => r.EL_ID))
                {
                    // Only the segment after the first '*', cut at the first '@', '!' or space,
                    // goes to SplitShowLineNo, which updates the three carried values by ref.
                    if (row.EL_NAME.Contains("*"))
                        CII_EL_TBL.SplitShowLineNo(row.EL_NAME.Split('*')[1].Trim().Split(new char[] { '@', '!', ' ' })[0], true, ref _EL_REF_AREA, true, ref _EL_REF_PIPESPEC, ref _EL_REF_LINENO);
                    if (_EL_REF_LINENO != "" && (row.EL_REF_LINENO == null | row.EL_REF_LINENO == "" | row.EL_REF_LINENO == "UNKNOWN"))
                    {
                        row.EL_REF_LINENO = _EL_REF_LINENO;
                        row.EL_REF_AREA = _EL_REF_AREA;
                        row.EL_REF_PIPESPEC = _EL_REF_PIPESPEC;
                    }
                }
            }
        
            //EL_NAME(CII) -> CII_RIGID_TBL.RIGI_RB_NAME
            //EL_NAME(CII) -> CII_RIGID_TBL.RIGI_ENG_TAGNO or CII_EXPJT_TBL.EXPJ_ENG_TAGNO
            //-->EL_NAME
            var CII_EL_NAME_CII = CII_EL_TBLs.Where(r => r.EL_NAME != "").GroupJoin(CII_RIGID_TBLs, r1 => r1.EL_RBAUX, r2 => r2.RIGI_ID, (r1, r2D) => new { r1 = r1, r2D = r2D })
                .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a = a, r2 = r2 })
                .GroupJoin(CII_EXPJT_TBLs, a => a.a.r1.EL_EJAUX, r3 => r3.EXPJ_ID, (a, r3D) => new { a = a, r3D = r3D })
                .SelectMany(a => a.r3D.DefaultIfEmpty(), (a, r3) => new { cII_EL_TBL = a.a.a.r1, cII_RIGID_TBL = a.a.r2, cII_EXPJT_TBL = r3 });
            foreach (var z in CII_EL_NAME_CII)
            {
                // For "VALVE (V-101) @HOLD", rbName[0] is "VALVE ", which is stored trimmed as the
                // rigid name.
                string[] rbName = z.cII_EL_TBL.EL_NAME.Split(new char[] { '(', '@', '*' });
                if (rbName[0] != "" && z.cII_RIGID_TBL != null)
                    z.cII_RIGID_TBL.RIGI_RB_NAME = rbName[0].Trim();
                string tagno = z.cII_EL_TBL.EL_NAME.EXTBETWEEN("(", ")").Trim();
                if (tagno != "")
                {
                    // When a rigid row is linked it takes the tag, and the expansion joint gets it
                    // only when no rigid row exists.
                    if (z.cII_RIGID_TBL != null)
                        z.cII_RIGID_TBL.RIGI_ENG_TAGNO = tagno;
                    else if (z.cII_EXPJT_TBL != null)
                        z.cII_EXPJT_TBL.EXPJ_ENG_TAGNO = tagno;
                }
                if (z.cII_EL_TBL.EL_NAME.Contains("@"))
                {
                    // The note is the text after the first '@' up to the next '(', '@' or '*', so
                    // "@HOLD" gives EL_NOTE "HOLD".
                    tagno = z.cII_EL_TBL.EL_NAME.Split('@')[1].Split(new char[] { '(', '@', '*' })[0].Trim();
                    if (tagno != "")
                        z.cII_EL_TBL.EL_NOTE = tagno;
                }
                // The name is cleared before rebuilding, so if every stored part is empty the
                // element is left with an empty name.
                z.cII_EL_TBL.EL_NAME = "";
                if (z.cII_RIGID_TBL != null && (z.cII_RIGID_TBL.RIGI_RB_NAME != "" || z.cII_RIGID_TBL.RIGI_ENG_TAGNO != "") || (z.cII_EXPJT_TBL != null && z.cII_EXPJT_TBL.EXPJ_ENG_TAGNO != "") || z.cII_EL_TBL.EL_NOTE != "")
                {
                    // The rebuild reads the stored fields, so values already on the rigid or
                    // expansion-joint row are used even if this name did not supply them; "VALVE",
                    // tag "V-101" and note "HOLD" give "VALVE (V-101) @HOLD".
                    if (z.cII_RIGID_TBL != null && z.cII_RIGID_TBL.RIGI_RB_NAME != "")
                        tagno = z.cII_RIGID_TBL.RIGI_RB_NAME;
                    else
                        tagno = "";
                    if (z.cII_RIGID_TBL != null && z.cII_RIGID_TBL.RIGI_ENG_TAGNO != "")
                    {
                        if (tagno != "")
                            tagno += " (" + z.cII_RIGID_TBL.RIGI_ENG_TAGNO + ")";
                        else
                            tagno = "(" + z.cII_RIGID_TBL.RIGI_ENG_TAGNO + ")";
                    }
                    else if (z.cII_EXPJT_TBL != null && z.cII_EXPJT_TBL.EXPJ_ENG_TAGNO != "")
                    {
                        if (tagno != "")
                            tagno += " (" + z.cII_EXPJT_TBL.EXPJ_ENG_TAGNO + ")";
                        else
                            tagno = "(" + z.cII_EXPJT_TBL.EXPJ_ENG_TAGNO + ")";
                    }
                    if (z.cII_EL_TBL.EL_NOTE != "")
                    {
                        if (tagno != "")
                            tagno += " @" + z.cII_EL_TBL.EL_NOTE;
                        else
                            tagno = "@" + z.cII_EL_TBL.EL_NOTE;
                    }
                    if (tagno != "")
                        z.cII_EL_TBL.EL_NAME = tagno;
                }
            }
        }

        public void TableUpdate_CII_BEND(double sOURCE_VER)
        {
            // All joins are inner, so a bend is skipped when it lacks the element at EL_ID + 1 or
            // any of the looked-up coordinate nodes.
            var CII_BEND_UPDATESs = (from r0 in CII_BEND_TBLs
                                     join r1 in CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0) on r0.BEND_ID equals r1.EL_BENDAUX
                                     join r2 in CII_EL_TBLs on r1.EL_ID + 1 equals r2.EL_ID
                                     join r3 in CII_COOR_TBLs on r1.EL_FROM equals r3.COOR_NODE
                                     join r4 in CII_COOR_TBLs on r1.EL_TO equals r4.COOR_NODE
                                     join r5 in CII_COOR_TBLs on r2.EL_TO equals r5.COOR_NODE
                                     select new
                                     {
                                         // X0 is the end node of the bend element. X1 steps back
                                         // by BEND_R along that element's reference vector, and X2
                                         // steps forward along the next element's vector. For
                                         // example, node (0,0,0), R 100 and vectors (1,0,0) and
                                         // (0,1,0) give X1 (-100,0,0) and X2 (0,100,0).
                                         EL_BENDAUX = r1.EL_BENDAUX,
                                         X1 = r4.COOR_X - r0.BEND_R * r1.EL_REF_VX,
                                         Y1 = r4.COOR_Y - r0.BEND_R * r1.EL_REF_VY,
                                         Z1 = r4.COOR_Z - r0.BEND_R * r1.EL_REF_VZ,
                                         X0 = r4.COOR_X,
                                         Y0 = r4.COOR_Y,
                                         Z0 = r4.COOR_Z,
                                         X2 = r4.COOR_X + r0.BEND_R * r2.EL_REF_VX,
                                         Y2 = r4.COOR_Y + r0.BEND_R * r2.EL_REF_VY,
                                         Z2 = r4.COOR_Z + r0.BEND_R * r2.EL_REF_VZ
                                     });
            foreach (var r1_3 in CII_BEND_UPDATESs)
            {
                // If several bend rows share a BEND_ID, only the first one is updated.
                var _CII_BEND_TBL = CII_BEND_TBLs.FirstOrDefault(r => r.BEND_ID == r1_3.EL_BENDAUX);
                if (_CII_BEND_TBL != null)
                {
                    _CII_BEND_TBL.BEND_DEG = CII_BEND_TBL.Get_Bend_DEG(r1_3.X1, r1_3.Y1, r1_3.Z1, r1_3.X2, r1_3.Y2, r1_3.Z2, r1_3.X0, r1_3.Y0, r1_3.Z0);
                }
            }
        }
    }
}
