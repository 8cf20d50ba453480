/*
 * Splits pipe, fixed-pipe and tee elements in the in-memory element table at the support nodes
 * that share their component number, so that those supports sit at element ends. Restraints of
 * type 11 or 13 are matched to elements through the component number, and restraints on bend
 * reference nodes are ignored. For each matched element, the supports are taken in order of
 * distance from its FROM node, and a chain of new elements FROM→support→…→TO is built. Each new
 * element copies the original's properties and gets a new ID from mAXELID and a new negative
 * component number. New elements are collected in a side list and applied only after enumeration
 * ends; then the split originals are removed and FLAG_PIPE_SPLITTED_BY_SUPPORT_OR_OLET is set.
 */
using RalleTro.Tools;
using Dsafa.WpfColorPicker;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using System;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using ADODB;
using PdfSharp.Pdf;
using PdfSharp.Drawing;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// mAXELID is passed by ref, so the caller sees it raised by one for each inserted element.
        /// It should enter as at least the largest existing EL_ID, so that new IDs never match an
        /// ID in DEL_EL_IDs and are not removed at the end.
        /// </summary>
        private void TableFill_PCF_ELEMENTS_SPLIT_BY_REST(ref int mAXNODE, ref int mAXELID, int flag_COORD, string uNITS_BORE, string uNITS_CO_ORDS)
        {
            int COUNT_SPLITTED_AT_SUPPORT_OR_OLET = 0;
            double x1 = 0;
            double y1 = 0;
            double z1 = 0;
            int new_nODE = 0;
            // Starting value for the new component numbers. It is the smaller of 0 and the lowest
            // existing component number, and it is decremented before each use. For example, with
            // existing numbers 5 and 12 it starts at 0 and the new pieces get -1, -2 and so on;
            // with a lowest existing number of -3, the first new piece gets -4.
            int MIN_REF_COMP_NO = Math.Min(0, CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue).Count() == 0 ? 0 : CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue).Min(r => r.EL_REF_COMP_NO.Value));
            List<int> DEL_EL_IDs = new List<int>();
            List<CII_EL_TBL> INS_CII_EL_TBLs = new List<CII_EL_TBL>();
            // Reference nodes of bends. Restraints on these nodes are excluded from both queries
            // below, so they never cause a split.
            List<int> node_bend = CII_BEND_TBLs.Select(r => r.BEND_REF_NODE).ToList();

            // Elements to split: one row per PIPE, PIPE-FIXED or TEE element whose component
            // number matches at least one qualifying restraint. The restraint side is made
            // distinct on component number, so several supports on one component still give only
            // one row here. Rows are ordered by component number.
            var qEL_RSTs = (from r1 in (from r in CII_EL_TBLs where r.EL_REF_CLASS == "PIPE" || r.EL_REF_CLASS == "PIPE-FIXED" || r.EL_REF_CLASS == "TEE" select r)
                            join r2 in REF_REST_TBLs.Where(r => !node_bend.Contains(r.REST_NODE) && (r.REST_MCOMP_TYPE == 11 || r.REST_MCOMP_TYPE == 13)).Select(r => new { r.REST_MCOMP_NO }).Distinct() on r1.EL_REF_COMP_NO equals r2.REST_MCOMP_NO
                            select new { r1.EL_ID, r1.EL_REF_COMP_NO }).OrderBy(a => a.EL_REF_COMP_NO);
            // Inserts and removals are only collected during this loop. Both queries read
            // CII_EL_TBLs lazily, and changing that list while they are being enumerated would
            // throw.
            using (var enumer = qEL_RSTs.AsEnumerable().GetEnumerator())
                while (enumer.MoveNext())
                {
                    var EL_RST_TBL = enumer.Current;
                    COUNT_SPLITTED_AT_SUPPORT_OR_OLET += 1;
                    // One row for this element and each support node on its component number.
                    // Rows are sorted by distance from the element's FROM node, so the pieces
                    // chain from start to end. Rows whose FROM, TO or support node has no
                    // coordinates drop out.
                    var qSPLITTEDs = (from r1 in (from r in CII_EL_TBLs where r.EL_ID == EL_RST_TBL.EL_ID select r)
                                      join r2 in REF_REST_TBLs.Where(r => !node_bend.Contains(r.REST_NODE) && (r.REST_MCOMP_TYPE == 11 || r.REST_MCOMP_TYPE == 13)).Select(r => new { REST_NODE = r.REST_NODE, r.REST_MCOMP_NO }).Distinct() on r1.EL_REF_COMP_NO equals r2.REST_MCOMP_NO
                                      join r3 in CII_COOR_TBLs on r1.EL_FROM equals r3.COOR_NODE
                                      join r4 in CII_COOR_TBLs on r1.EL_TO equals r4.COOR_NODE
                                      join r5 in CII_COOR_TBLs on r2.REST_NODE equals r5.COOR_NODE
                                      where r1.EL_REF_CLASS != "TEE" || RalleTro.S_GenM.SGenM.IsOnTeeRun(r3.COOR_X, r3.COOR_Y, r3.COOR_Z, r5.COOR_X, r5.COOR_Y, r5.COOR_Z, r4.COOR_X, r4.COOR_Y, r4.COOR_Z)
                                      orderby MyFunctions.Dis(r3.COOR_X, r3.COOR_Y, r3.COOR_Z, r5.COOR_X, r5.COOR_Y, r5.COOR_Z)
                                      select new
                                      {
                                          r1.EL_FROM,
                                          r1.EL_TO,
                                          r1.EL_REF_FID,
                                          r1.EL_MATCODE,
                                          r1.EL_OD,
                                          r1.EL_THK,
                                          r1.EL_REF_CLASS,
                                          r1.EL_REF_PIPESPEC,
                                          r1.EL_REF_PSIZE,
                                          r1.EL_REF_PSCH,
                                          r1.EL_REF_LINENO,
                                          r1.EL_REF_AREA,
                                          r1.EL_REF_BRAN,
                                          r1.EL_REF_VX,
                                          r1.EL_REF_VY,
                                          r1.EL_REF_VZ,
                                          r1.EL_UNIT_L,
                                          NEW_NODE = r2.REST_NODE,
                                          X1 = r3.COOR_X,
                                          Y1 = r3.COOR_Y,
                                          Z1 = r3.COOR_Z,
                                          X2 = r5.COOR_X,
                                          Y2 = r5.COOR_Y,
                                          Z2 = r5.COOR_Z,
                                          X3 = r4.COOR_X,
                                          Y3 = r4.COOR_Y,
                                          Z3 = r4.COOR_Z
                                      });
                    // Count() and First() each run the query again. They return the same rows
                    // every time because CII_EL_TBLs is not changed until the loop ends.
                    if (qSPLITTEDs.Count() > 0)
                    {
                        int jj = 0;
                        // Cursor for the chain: the node and coordinates where the next piece
                        // starts. It begins at the element's FROM node.
                        new_nODE = qSPLITTEDs.First().EL_FROM;
                        x1 = qSPLITTEDs.First().X1;
                        y1 = qSPLITTEDs.First().Y1;
                        z1 = qSPLITTEDs.First().Z1;
                        foreach (var SPLITTED in qSPLITTEDs)
                        {
                            // For a tee, a support is kept only if it lies between FROM and TO
                            // along the run direction. The vectors are FROM→TO (v1) and
                            // FROM→support (v2).
                            if (SPLITTED.EL_REF_CLASS == "TEE")
                            {
                                Vector3D v1 = new Vector3D(SPLITTED.X3 - SPLITTED.X1, SPLITTED.Y3 - SPLITTED.Y1, SPLITTED.Z3 - SPLITTED.Z1);
                                Vector3D v2 = new Vector3D(SPLITTED.X2 - SPLITTED.X1, SPLITTED.Y2 - SPLITTED.Y1, SPLITTED.Z2 - SPLITTED.Z1);
                                // The support is farther from FROM than TO is, so it lies beyond
                                // the run's end.
                                if (v2.Length > v1.Length) continue;
                                if (v1.Length > 0) v1.Normalize();
                                if (v2.Length > 0) v2.Normalize();
                                // After normalising, the dot product is the cosine of the angle
                                // between the vectors. A value below 0.99 (roughly 8 degrees)
                                // means the support is off the run line. If either vector has zero
                                // length, it stays unnormalised, the dot product is 0, and the row
                                // is skipped.
                                if (Vector3D.DotProduct(v1, v2) < 0.99) continue;
                            }
                            jj += 1;
                            // The original element ID is added once for each kept row, so the same
                            // ID can appear several times. RemoveAll still removes the element
                            // only once.
                            DEL_EL_IDs.Add(EL_RST_TBL.EL_ID);
                            // A support that sits on the current cursor node adds no piece. This
                            // covers a support at the FROM node or a repeated node, but the row
                            // still counts toward jj.
                            if (new_nODE != SPLITTED.NEW_NODE)
                            {
                                mAXELID += 1;
                                INS_CII_EL_TBLs.Add(new CII_EL_TBL());
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_ID = mAXELID;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_FROM = new_nODE;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_TO = SPLITTED.NEW_NODE;
                                MIN_REF_COMP_NO -= 1;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_COMP_NO = MIN_REF_COMP_NO;
                                // The piece's deltas run from the cursor to the support. For
                                // example, a pipe from (0,0,0) to (6000,0,0) with supports at 2000
                                // and 4500 along X gives DX 2000, then 2500, and the closing piece
                                // below gives 1500.
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_DX = SPLITTED.X2 - x1;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_DY = SPLITTED.Y2 - y1;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_DZ = SPLITTED.Z2 - z1;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_FID = SPLITTED.EL_REF_FID;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_MATCODE = SPLITTED.EL_MATCODE;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_OD = SPLITTED.EL_OD;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_THK = SPLITTED.EL_THK;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_CLASS = SPLITTED.EL_REF_CLASS;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_PIPESPEC = SPLITTED.EL_REF_PIPESPEC;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_PSIZE = SPLITTED.EL_REF_PSIZE;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_PSCH = SPLITTED.EL_REF_PSCH;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_LINENO = SPLITTED.EL_REF_LINENO;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_AREA = SPLITTED.EL_REF_AREA;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_BRAN = SPLITTED.EL_REF_BRAN;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_VX = SPLITTED.EL_REF_VX;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_VY = SPLITTED.EL_REF_VY;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_VZ = SPLITTED.EL_REF_VZ;
                                INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_UNIT_L = SPLITTED.EL_UNIT_L;
                                // Advance the cursor to the support, so the next piece starts
                                // where this one ended.
                                x1 = SPLITTED.X2;
                                y1 = SPLITTED.Y2;
                                z1 = SPLITTED.Z2;
                                new_nODE = SPLITTED.NEW_NODE;
                            }
                            // The closing piece to EL_TO is written when jj reaches the row count.
                            // Tee rows off the run are already left out of the query, so the last
                            // row always gets here.
                            if (jj == qSPLITTEDs.Count())
                            {
                                // If the last support sits on EL_TO, the chain already ends there
                                // and no closing piece is added.
                                if (new_nODE != SPLITTED.EL_TO)
                                {
                                    mAXELID += 1;
                                    INS_CII_EL_TBLs.Add(new CII_EL_TBL());
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_ID = mAXELID;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_FROM = new_nODE;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_TO = SPLITTED.EL_TO;
                                    MIN_REF_COMP_NO -= 1;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_COMP_NO = MIN_REF_COMP_NO;
                                    // The closing piece's deltas run from the last support, or
                                    // from FROM if no piece was made, to the TO coordinates (X3,
                                    // Y3, Z3).
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_DX = SPLITTED.X3 - x1;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_DY = SPLITTED.Y3 - y1;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_DZ = SPLITTED.Z3 - z1;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_FID = SPLITTED.EL_REF_FID;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_MATCODE = SPLITTED.EL_MATCODE;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_OD = SPLITTED.EL_OD;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_THK = SPLITTED.EL_THK;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_CLASS = SPLITTED.EL_REF_CLASS;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_PIPESPEC = SPLITTED.EL_REF_PIPESPEC;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_PSIZE = SPLITTED.EL_REF_PSIZE;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_PSCH = SPLITTED.EL_REF_PSCH;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_LINENO = SPLITTED.EL_REF_LINENO;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_AREA = SPLITTED.EL_REF_AREA;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_BRAN = SPLITTED.EL_REF_BRAN;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_VX = SPLITTED.EL_REF_VX;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_VY = SPLITTED.EL_REF_VY;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_REF_VZ = SPLITTED.EL_REF_VZ;
                                    INS_CII_EL_TBLs[INS_CII_EL_TBLs.Count - 1].EL_UNIT_L = SPLITTED.EL_UNIT_L;
                                }
                            }
                        }
                    }
                }
            // New pieces are added before the originals are removed. Removal matches only the
            // EL_IDs gathered above, so the added pieces stay as long as their IDs differ from
            // those.
            if (INS_CII_EL_TBLs.Count() > 0)
            {
                CII_EL_TBLs.AddRange(INS_CII_EL_TBLs);
                // Set only when at least one piece was inserted. If every support sat on an
                // element end, nothing is inserted and the flag stays as it was.
                FLAG_PIPE_SPLITTED_BY_SUPPORT_OR_OLET = true;
            }
            if (DEL_EL_IDs.Count() > 0)
            {
                // Originals are removed even when no pieces were inserted for them. For example, a
                // support at the FROM node of an element whose last support sits on EL_TO leaves
                // that span with no pieces at all.
                CII_EL_TBLs.RemoveAll(r => DEL_EL_IDs.Contains(r.EL_ID));
            }
        }

    }


}
