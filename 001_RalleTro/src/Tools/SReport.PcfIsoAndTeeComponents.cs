using RalleTro.Extensions;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
// ReSharper disable InconsistentNaming

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Writes a fixed three-row MESSAGE block: the keyword, the iso number between the label
        /// and a trailing "?", and an UNDIMENSIONED line. For example, rowN 10 on entry gives rows
        /// 11, 12 and 13 and leaves rowN at 13. None of these rows sets SOUR_COMP_NO, SOUR_NODE or
        /// SOUR_PSIZEN.
        /// </summary>
        public void TableFill_SOURCE_TBL_for_C2PCF_ISO_NO(ref int rowN, string line_area, string line_no, string line_class,
            int fitting_fid, string isono)
        {
            // Incrementing before the Add means rowN must hold the last number already used;
            // passing the next free number would skip one.
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL()
            {
                SOUR_CONTENTS = "MESSAGE",
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid
            });
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL()
            {
                SOUR_CONTENTS = new string(' ', 4) + "TEXT ISO NO#: " + isono + "?",
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid
            });
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL()
            {
                SOUR_CONTENTS = new string(' ', 4) + "UNDIMENSIONED",
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid
            });
        }


        /// <summary>
        /// Writes a full tee as one component: a header, two run END-POINTs, the CENTRE-POINT, a
        /// BRANCH1-POINT, an optional STATUS line, the SKEY and optional spec lines, so 6 to 9
        /// rows. sOUR_COMP_NO is passed by value and every row gets the same number. For example,
        /// rowN 20 with is_EQ true and another company gives rows 21 to 27 and returns rowN 27.
        /// </summary>
        public void TableFill_SOURCE_TBL_for_C2PCF_WTEE(int sOUR_COMP_NO,
            ref int rowN, string line_area, string line_no, string line_class, string line_insulspec,
            int fitting_fid, int tEENode, int nODEa, int nODEb, int nODEc,
            string nPS_SHOW1, string nPS_SHOW2, string nPS_SHOW3,
            Point3D pT_0, Point3D pT_a, Point3D pT_b, Point3D pT_c, bool is_EQ)
        {
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL()
            {
                SOUR_CONTENTS = "TEE",
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_COMP_NO=sOUR_COMP_NO,
            });
            rowN++;
            // The size string is joined straight onto the coordinate text with no separator in
            // this code. The same string is parsed into SOUR_PSIZEN, so a value that must appear
            // in the text must also parse for the numeric column.
            SOURCE_TBLs.Add(new SOURCE_TBL()
            {
                SOUR_CONTENTS = new string(' ', 4) + "END-POINT" + new string(' ', 8) + PCF_COOR(pT_a.X, pT_a.Y, pT_a.Z) + nPS_SHOW1,
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = nODEa,
                SOUR_COMP_NO = sOUR_COMP_NO,
                SOUR_PSIZEN = nPS_SHOW1.ToDouble()
            });
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL()
            {
                SOUR_CONTENTS = new string(' ', 4) + "END-POINT" + new string(' ', 8) + PCF_COOR(pT_b.X, pT_b.Y, pT_b.Z) + nPS_SHOW2,
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = nODEb,
                SOUR_COMP_NO = sOUR_COMP_NO,
                SOUR_PSIZEN = nPS_SHOW2.ToDouble()
            });
            rowN++;
            // The centre row takes the tee's own node and, unlike the three end rows, carries no
            // size text and no SOUR_PSIZEN.
            SOURCE_TBLs.Add(new SOURCE_TBL()
            {
                SOUR_CONTENTS = new string(' ', 4) + "CENTRE-POINT" + new string(' ', 8) + PCF_COOR(pT_0.X, pT_0.Y, pT_0.Z),
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = tEENode, 
                SOUR_COMP_NO = sOUR_COMP_NO,
            });
            rowN++;
            // The branch end uses its own size string nPS_SHOW3 and node nODEc, so a reducing
            // branch keeps a size different from the run.
            SOURCE_TBLs.Add(new SOURCE_TBL()
            {
                SOUR_CONTENTS = new string(' ', 4) + "BRANCH1-POINT" + new string(' ', 8) + PCF_COOR(pT_c.X, pT_c.Y, pT_c.Z) + nPS_SHOW3,
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = nODEc,
                SOUR_COMP_NO = sOUR_COMP_NO,
                SOUR_PSIZEN = nPS_SHOW3.ToDouble()
            });
            // The STATUS row comes before the SKEY row when is_EQ is true; when it is false the
            // block is one row shorter.
            if (is_EQ)
            {
                rowN++;
                SOURCE_TBLs.Add(new SOURCE_TBL()
                {
                    SOUR_CONTENTS = new string(' ', 4) + "STATUS    DOTTED-DIMENSIONED",
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid,
                    SOUR_COMP_NO = sOUR_COMP_NO,
                });
            }
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL()
            {
                SOUR_CONTENTS = new string(' ', 4) + "SKEY TEBW",
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_COMP_NO = sOUR_COMP_NO,
            });
            // Spec rows are written only when the licence company is SELTATOR; for every other
            // company the block ends at the SKEY row.
            if (MyLicense.Company == Companies.SELTATOR)
            {
                rowN++;
                SOURCE_TBLs.Add(new SOURCE_TBL()
                {
                    SOUR_CONTENTS = new string(' ', 4) + "INSULATION-SPEC  " + line_insulspec,
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid,
                    SOUR_COMP_NO = sOUR_COMP_NO,
                });
                rowN++;
                // A null or empty line_class prints as "-" in the text, but SOUR_PIPESPEC keeps
                // the raw value. The insulation line above has no such substitute and prints
                // line_insulspec as given.
                SOURCE_TBLs.Add(new SOURCE_TBL()
                {
                    SOUR_CONTENTS = new string(' ', 4) + "PIPING-SPEC  " + (string.IsNullOrEmpty(line_class) ? "-" : line_class),
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid,
                    SOUR_COMP_NO = sOUR_COMP_NO,
                });
            }
        }

        /// <summary>
        /// Writes a branch-only tee. tEETYPE 5 gives an OLET block and every other value a TEE-STUB
        /// block: a header, a CENTRE-POINT, a BRANCH1-POINT, an optional STATUS line, the SKEY and
        /// optional spec lines. tEETYPE 1 then adds a three-row REINFORCEMENT-PAD block as a
        /// separate component, which is why sOUR_COMP_NO is passed by ref. For example, comp 7,
        /// rowN 40, is_EQ false and another company give rows 41 to 44 as comp 7 and rows 45 to 47
        /// as comp 8, and the caller gets comp 8 and rowN 47.
        /// </summary>
        public void TableFill_SOURCE_TBL_for_C2PCF_NOT_WTEE(ref int sOUR_COMP_NO,
            ref int rowN, string line_area, string line_no, string line_class, string line_insulspec,
            int fitting_fid, int tEENode, int nODEc,
            string nPS_SHOW1, string nPS_SHOW3,
            Point3D pT_0, Point3D pT_c, bool is_EQ, int tEETYPE)
        {
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL()
            {
                SOUR_CONTENTS = tEETYPE == 5 ? "OLET" : "TEE-STUB",
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_COMP_NO = sOUR_COMP_NO,
            });
            rowN++;
            // Unlike the full tee, this centre row carries the run size nPS_SHOW1 and its parsed
            // SOUR_PSIZEN, since no END-POINT rows are written here.
            SOURCE_TBLs.Add(new SOURCE_TBL()
            {
                SOUR_CONTENTS = new string(' ', 4) + "CENTRE-POINT" + new string(' ', 8) + PCF_COOR(pT_0.X, pT_0.Y, pT_0.Z) + nPS_SHOW1,
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = tEENode,
                SOUR_COMP_NO = sOUR_COMP_NO,
                SOUR_PSIZEN = nPS_SHOW1.ToDouble()
            });
            rowN++;
            // The trailing end token follows the same type test as the header: "SW" for type 5 and
            // "BW" for every other type.
            SOURCE_TBLs.Add(new SOURCE_TBL()
            {
                SOUR_CONTENTS = new string(' ', 4) + "BRANCH1-POINT" + new string(' ', 8) + PCF_COOR(pT_c.X, pT_c.Y, pT_c.Z) + nPS_SHOW3 + (tEETYPE == 5 ? "    SW" : "    BW"),
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = nODEc,
                SOUR_COMP_NO = sOUR_COMP_NO,
                SOUR_PSIZEN = nPS_SHOW3.ToDouble()
            });
            if (is_EQ)
            {
                rowN++;
                SOURCE_TBLs.Add(new SOURCE_TBL()
                {
                    SOUR_CONTENTS = new string(' ', 4) + "STATUS    DOTTED-DIMENSIONED",
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid,
                    SOUR_COMP_NO = sOUR_COMP_NO,
                });
            }
            rowN++;
            // The SKEY text also follows type 5 against all other types, so the header, the branch
            // end token and the SKEY always change together.
            SOURCE_TBLs.Add(new SOURCE_TBL()
            {
                SOUR_CONTENTS = new string(' ', 4) + (tEETYPE == 5 ? "SKEY SKSW" : "SKEY TESO"),
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_COMP_NO = sOUR_COMP_NO,
            });
            if (MyLicense.Company == Companies.SELTATOR)
            {
                rowN++;
                SOURCE_TBLs.Add(new SOURCE_TBL()
                {
                    SOUR_CONTENTS = new string(' ', 4) + "INSULATION-SPEC  " + line_insulspec,
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid,
                    SOUR_COMP_NO = sOUR_COMP_NO,
                });
                rowN++;
                SOURCE_TBLs.Add(new SOURCE_TBL()
                {
                    SOUR_CONTENTS = new string(' ', 4) + "PIPING-SPEC  " + (string.IsNullOrEmpty(line_class) ? "-" : line_class),
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid,
                    SOUR_COMP_NO = sOUR_COMP_NO,
                });
            }
            // Only tEETYPE 1 adds the pad. The component number is raised before the rows are
            // added, so the pad gets its own number while keeping the same fitting id, and the new
            // number goes back to the caller through the ref parameter.
            if (tEETYPE == 1)
            {
                sOUR_COMP_NO++;
                rowN++;
                SOURCE_TBLs.Add(new SOURCE_TBL()
                {
                    SOUR_CONTENTS = "REINFORCEMENT-PAD",
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid,
                    SOUR_COMP_NO = sOUR_COMP_NO,
                });
                rowN++;
                // The pad is placed at the tee centre pT_0 with the run size nPS_SHOW1, but the
                // row takes the branch node nODEc rather than tEENode.
                SOURCE_TBLs.Add(new SOURCE_TBL()
                {
                    SOUR_CONTENTS = new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(pT_0.X, pT_0.Y, pT_0.Z) + nPS_SHOW1,
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid,
                    SOUR_NODE = nODEc,
                    SOUR_COMP_NO = sOUR_COMP_NO,
                    SOUR_PSIZEN = nPS_SHOW1.ToDouble()
                });
                rowN++;
                // Unlike the other SKEY rows in this file, this one also takes a node (nODEc), so
                // both pad attribute rows share the branch node.
                SOURCE_TBLs.Add(new SOURCE_TBL()
                {
                    SOUR_CONTENTS = new string(' ', 4) + "SKEY RPAD",
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid,
                    SOUR_NODE = nODEc,
                    SOUR_COMP_NO = sOUR_COMP_NO,
                });
            }
        }
    }
}
