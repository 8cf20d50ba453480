/*
 * Brings the model tables into line with catalogue data and builds display boxes, all within one
 * shared SGen instance. The slip-on flange step looks up each flange's catalogue length. It
 * rewrites the flange element, its rigid entry and the single neighbouring element so that they
 * meet that length. The displacement step turns displacement rows into text lines that use the
 * renumbered node IDs. The box step rebuilds the VBoxes list from element and coordinate rows.
 * Each step reads and writes the shared CII_* collections in place, so the tables hold the changed
 * geometry after the call.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Dsafa.WpfColorPicker;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

using static RalleTro.Tools.EL_PRITERO;
using static RalleTro.Tools.MyFunctions;

namespace S_Gen
{
    public partial class SGen
    {
        #region Slip-On Flange 

        public void TableUpdate_for_SlipOn_Flanges()
        {
            // The catalogue length (mm) is scaled by 1/25.4 when the model unit is inch. Otherwise
            // it is used unchanged.
            double R1 = UNIT_L == Unit_Ls.inch ? 0.03937007874015748 : 1.0;

            // Keeps only flange rigids whose elements have a component number above zero, a
            // catalogue row with the same size and rating and a non-null RB_REF2, and a coordinate
            // row for the rigid's reference node. Any rigid that fails a join is skipped without
            // notice.
            var query = CII_RIGID_TBLs
                .Where(r => r.RIGI_REF_TAG == "FLG" && r.RIGI_REF_CONN == "SO")
                .Join(CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO > 0),
                    r1 => r1.RIGI_ID,
                    r2 => r2.EL_RBAUX,
                    (r1, r2) => new { r1, r2 })
                .Join(LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == "FLG" && r.RB_CONN == "SO" && r.RB_REF2.HasValue),
                    a => new { a.r1.RIGI_REF_PSIZE, a.r1.RIGI_REF_RATI },
                    r3 => new { RIGI_REF_PSIZE = r3.RB_PSIZE, RIGI_REF_RATI = r3.RB_RATI },
                    (a, r3) => new { a, r3 })
                .Join(CII_COOR_TBLs,
                    a => a.a.r1.RIGI_REF_NODE,
                    r4 => r4.COOR_NODE,
                    (a, r4) => new
                    {
                        RIGI_ID = a.a.r1.RIGI_ID,
                        RIGI_REF_NODE = a.a.r1.RIGI_REF_NODE,
                        RIGI_REF_PSIZE = a.a.r1.RIGI_REF_PSIZE,
                        RIGI_REF_RATI = a.a.r1.RIGI_REF_RATI,
                        a.a.r2.EL_FROM,
                        a.a.r2.EL_TO,
                        a.a.r2.EL_REF_RBL,
                        a.a.r2.EL_ID,
                        a.a.r2.EL_DX,
                        a.a.r2.EL_DY,
                        a.a.r2.EL_DZ,
                        a.r3.RB_REF1,
                        a.r3.RB_REF2,
                        a.a.r2.EL_REF_VX, a.a.r2.EL_REF_VY, a.a.r2.EL_REF_VZ,
                        r4.COOR_X, r4.COOR_Y, r4.COOR_Z
                    });

            foreach (var v in query)
            {
                int nODE_W = 0;
                // Example: in inch mode, RB_REF2 = 127 gives lex = 5.0.
                double lex = R1 * v.RB_REF2.Value;

                // The row is fetched again by ID so that its fields can be written back. The query
                // only gives a projection.
                var elTbl = CII_EL_TBLs.First(r => r.EL_ID == v.EL_ID);
                double len1 = Len(elTbl.EL_DX, elTbl.EL_DY, elTbl.EL_DZ);

                // nODE_W is the element end that is not the rigid's reference node.
                if (v.RIGI_REF_NODE == v.EL_FROM)
                    nODE_W = v.EL_TO;
                else
                    nODE_W = v.EL_FROM;

                // Every other element that touches nODE_W is a candidate for taking up the change
                // in length.
                var r2 = CII_EL_TBLs.Where(r => r.EL_ID != v.EL_ID && (r.EL_FROM == nODE_W || r.EL_TO == nODE_W));

                // Unless exactly one other element meets nODE_W, the flange is
                // left as it is.
                if (r2.Count() != 1) 
                    continue; 

                var el2 = r2.First();
                double len2 = Len(el2.EL_DX, el2.EL_DY, el2.EL_DZ);

                // The new length must lie between len1 and len1 + len2, so the neighbour keeps a
                // length of zero or more. Example: len1 = 4, len2 = 3 and lex = 5 passes, while
                // lex = 8 or lex = 3 is skipped.
                if (lex > len1 + len2) continue; 
                if(lex < len1) continue; 


                // With a neighbour that runs the same way as the flange, the free end nODE_W is
                // moved outward by (lex - len1) along the flange direction. The neighbour's delta
                // is then rebuilt from the moved coordinate.
                if (el2.EL_TO == nODE_W)
                {
                    // First throws if the node has no coordinate row. When lex > len1, the factor
                    // (len1 - lex) is negative, so with lex = 5 and len1 = 4 this node moves by -1
                    // times the reference vector.
                    var coor = CII_COOR_TBLs.Where(r => r.COOR_NODE == elTbl.EL_FROM).First();
                    coor.COOR_X += (len1 - lex) * elTbl.EL_REF_VX;
                    coor.COOR_Y += (len1 - lex) * elTbl.EL_REF_VY;
                    coor.COOR_Z += (len1 - lex) * elTbl.EL_REF_VZ;
                    var scoor = CII_COOR_TBLs.Where(r => r.COOR_NODE == el2.EL_FROM).First();
                    el2.EL_DX = coor.COOR_X - scoor.COOR_X;
                    el2.EL_DY = coor.COOR_Y - scoor.COOR_Y;
                    el2.EL_DZ = coor.COOR_Z - scoor.COOR_Z;
                }
                else
                {
                    // Subtracting the negative factor moves el2's FROM node forward along the
                    // reference vector by (lex - len1). El2's delta is then taken to its TO node.
                    var coor = CII_COOR_TBLs.Where(r => r.COOR_NODE == el2.EL_FROM).First();
                    coor.COOR_X -= (len1 - lex) * elTbl.EL_REF_VX;
                    coor.COOR_Y -= (len1 - lex) * elTbl.EL_REF_VY;
                    coor.COOR_Z -= (len1 - lex) * elTbl.EL_REF_VZ;
                    var scoor = CII_COOR_TBLs.Where(r => r.COOR_NODE == el2.EL_TO).First();
                    el2.EL_DX = scoor.COOR_X - coor.COOR_X;
                    el2.EL_DY = scoor.COOR_Y - coor.COOR_Y;
                    el2.EL_DZ = scoor.COOR_Z - coor.COOR_Z;
                }

                // The flange delta becomes lex times the reference vector, for example 5 × (1,0,0)
                // = (5,0,0). This holds the stated length only when that vector has unit length.
                elTbl.EL_DX = lex * elTbl.EL_REF_VX;
                elTbl.EL_DY = lex * elTbl.EL_REF_VY;
                elTbl.EL_DZ = lex * elTbl.EL_REF_VZ;
                elTbl.EL_REF_RBL = lex;

                // The matching rigid gets the same length, so both tables agree.
                var rigTbl = CII_RIGID_TBLs.Where(r => r.RIGI_ID == v.RIGI_ID).First();
                rigTbl.RIGI_REF_RBL = lex;
            }
        }

        #endregion

        #region DISPLACEMENT 

        public void TableUpdate_CII_DISPLACEMENT(string sOURCE_VER)
        {
            // Nothing is changed unless the version string starts with "OUT".
            if (sOURCE_VER.Left(3) == "OUT")
            {
                // Only IDs that have exactly one row are expanded. Each gets ten new rows with sub
                // indices 0–9 and line keys 11–20. ToList evaluates the grouping before rows are
                // added to the collection that is being grouped.
                var query1 = CII_DISP_TBLs.GroupBy(r => r.DISP_ID).Where(g => g.Count() == 1).Select(g => g.Key);
                var ids = query1.ToList();

                foreach (int i1 in ids)
                {
                    for (int i2 = 11; i2 <= 20; i2++)
                    {
                        CII_DISP_TBLs.Add(new CII_DISP_TBL()
                        {
                            DISP_ID = i1,
                            DISP_ID_SUB = i2 - 11,
                            DISP_LN_KEY = i2,
                        });
                    }
                }

                // This is an inner join on the old node number, so rows whose ID has no mapping
                // keep their old contents. An ID that maps more than once is written once per
                // mapping, and the last write wins.
                var query = CII_DISP_TBLs
                    .Join(REF_NODEMAPP_TBLs,r => (long)r.DISP_ID, r => (long)r.NODE_OLD,(r, r2) => new { Row1 = r, Row2 = r2 });

                foreach (var v in query)
                {
                    // A sub-index 0 row carries the new node number, and every other row carries
                    // the six displacement and rotation values.
                    if (v.Row1.DISP_ID_SUB == 0)
                    {
                        v.Row1.DISP_CONTENTS = new string(' ', 2) + CFormat(2, v.Row2.NODE_NEW);
                    }
                    else
                    {
                        v.Row1.DISP_CONTENTS = new string(' ', 2) + CFormat(2, v.Row1.DX) + CFormat(2, v.Row1.DY) + CFormat(2, v.Row1.DZ) +
                            CFormat(2, v.Row1.RX) + CFormat(2, v.Row1.RY) + CFormat(2, v.Row1.RZ);
                    }
                }
            }
        }

        #endregion

        #region ALLOWABLE 

        public void TableUpdate_CII_ALLOWABLES(double cII_SOURCE_VER, double c2_TARGET_VER)
        {
        }

        #endregion

        #region VBOX 

        public void CreateVBoxes()
        {
            // The list is rebuilt from scratch on each call, so earlier boxes never remain.
            VBoxes.Clear();

            // Elements whose PSIZE is "-1" are left out. So are elements that have no coordinate
            // row for either end, because both joins are inner joins.
            var query = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE != "-1")
                .Join(CII_COOR_TBLs, r1 => r1.EL_FROM, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
                .Join(CII_COOR_TBLs, a => a.r1.EL_TO, r3 => r3.COOR_NODE, (a, r3) =>
                new
                {
                    EL_REF_FID = a.r1.EL_REF_FID,
                    EL_ID = a.r1.EL_ID,
                    EL_OD = a.r1.EL_OD,
                    EL_REF_VX = a.r1.EL_REF_VX,
                    EL_REF_VY = a.r1.EL_REF_VY,
                    EL_TO = a.r1.EL_TO,
                    EL_REF_VZ = a.r1.EL_REF_VZ,
                    X1 = a.r2.COOR_X,
                    Y1 = a.r2.COOR_Y,
                    Z1 = a.r2.COOR_Z,
                    PSIZE = a.r1.EL_REF_PSIZE,
                    X2 = r3.COOR_X,
                    Y2 = r3.COOR_Y,
                    Z2 = r3.COOR_Z,
                });

            foreach (var v in query)
            {
                VBOX vBOX = new VBOX(config_SGen.NORTH_DIR, v.EL_REF_FID, v.EL_ID, v.PSIZE.PSize_NPS_INCH(),
                new Point3D(v.X1, v.Y1, v.Z1), new Point3D(v.X2, v.Y2, v.Z2), v.EL_OD, v.EL_TO);
                VBoxes.Add(vBOX);
            }

            // The whole rebuilt list is passed in only after every box has been added.
            VBox.Update(VBoxes);
        }

        #endregion 
    }

}
