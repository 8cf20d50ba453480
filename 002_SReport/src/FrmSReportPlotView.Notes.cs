/*
 * Builds the 3D text labels for the loaded report's restraint input notes, element notes and
 * rigid-element tag numbers, and places them in the sort viewport. Each method first takes the
 * labels from its previous call, with their leader lines, out of both the main and the sort
 * viewport and clears its list. It then rebuilds the labels by joining the report's tables to the
 * coordinate table on node numbers. Positions and pipe diameters are multiplied by EL_PRITERO.GPS
 * before they reach the label constructors. Both methods return at once when no report is loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;

namespace S_Report
{
    //*********************************************************************************
    public partial class FrmSReportPlotView : Window
    {

        //*****************************************************************************
        public void Show_Rest_Notes_Plot()
        {
            if (sReport == null) return;
                      
            // The nozzle tables are refreshed and REST_NOTE_TBL is filled before the query below
            // is built, because that query reads REST_NOTE_TBLs.
            frmSReport.UpdateL_NOZZLES_TBLs();
            sReport.TableFill_REST_NOTE_TBL(false);

            double gps = (COOR_UNIT_L == Unit_Ls.m ? 1000.0 : 39.37007874015748) * EL_PRITERO.GPS;
            // Inner join: an input note survives only if its node has a coordinate row. A node
            // with several coordinate rows yields one label per match.
            var joinedRowsCOORs = (from r1 in sReport.REST_NOTE_TBLs.Where(r => r.IsInputNote)                                  
                                  join r2 in sReport.CII_COOR_TBLs
                                  on   r1.REST_NODE equals r2.COOR_NODE 
                                  select new {r1.REST_NODE, r1.REST_MERGED_INPUTNOTE, r2.COOR_REF_PSIZEN, r2.COOR_X9, r2.COOR_Y9, r2.COOR_Z9, r2.COOR_VH });


            // Old labels and leader lines are removed from both viewports before the list is
            // cleared, so repeated calls do not stack duplicate labels.
            foreach (var restNote in RESTNOTE_3Ds)
            {
                MainViewPort.Children.Remove(restNote.T_V3D);
                SortViewPort.Children.Remove(restNote.T_V3D);
                if (restNote.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(restNote.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(restNote.T_V3D.LeaderLine);
                }
            }
            RESTNOTE_3Ds.Clear();
            foreach (var r in joinedRowsCOORs)
            {
                double d = 0;
                // The outside diameter is derived from the node's nominal size. If that text is
                // not numeric, d stays 0. In inch units the value is divided by 25.4, e.g. "168.3"
                // gives 6.626 before scaling by GPS.
                string noz = r.COOR_REF_PSIZEN.ToString().ODfromNPS();
                if (noz.IsNumeric())
                {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        d = noz.ToDouble() / 25.4 * EL_PRITERO.GPS;
                    else
                        d = noz.ToDouble() * EL_PRITERO.GPS;
                }

                // Commas in the merged note become line breaks, so each merged part shows on its
                // own line of the label.
                string REST_MERGED_INPUTNOTE = r.REST_MERGED_INPUTNOTE.Replace(",", "\r\n");
                // Nodes whose merged note is empty get no label.
                if (REST_MERGED_INPUTNOTE != "")
                {
                    // The label is anchored at the scaled node coordinates. The constructor is
                    // also told whether the node is in BendNodes, and the node number and report
                    // are passed for reference.
                    RESTNOTE_3D restNote = new RESTNOTE_3D(REST_MERGED_INPUTNOTE, r.COOR_X9* EL_PRITERO.GPS, r.COOR_Y9 * EL_PRITERO.GPS, r.COOR_Z9 * EL_PRITERO.GPS, d, r.COOR_VH,  sReport.BendNodes.Contains(r.REST_NODE), 1.0, r.REST_NODE, sReport);
                    RESTNOTE_3Ds.Add(restNote);
                    SortViewPort.Children.Add(restNote.T_V3D);
                    if (restNote.T_V3D.LeaderLine != null)
                    {
                        SortViewPort.Children.Add(restNote.T_V3D.LeaderLine);
                    }
                }
            }
        }
        //*****************************************************************************
        public void Show_EL_Notes()
        {
            if (sReport == null) return;

            foreach (var elNote in ELNOTE_3Ds)
            {
                MainViewPort.Children.Remove(elNote.T_V3D);
                SortViewPort.Children.Remove(elNote.T_V3D);
                if (elNote.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(elNote.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(elNote.T_V3D.LeaderLine);
                }
            }
            ELNOTE_3Ds.Clear();
            // Collects the IDs of elements with a non-empty note. The query below selects every
            // element row carrying one of those IDs, so a row sharing an ID with a noted row is
            // included even if its own note is empty.
            var elIDs = sReport.CII_EL_TBLs.Where(r => r.EL_NOTE != "").Select(r => r.EL_ID).ToList();
            // Each element is joined twice to the coordinate table, once for its from-node and
            // once for its to-node. Elements lacking either coordinate row are dropped.
            var joinedELNOTEs = (from r1 in sReport.CII_EL_TBLs.Where(r => elIDs.Contains(r.EL_ID))
                                  join r2 in sReport.CII_COOR_TBLs
                                  on r1.EL_FROM equals r2.COOR_NODE
                                  join r3 in sReport.CII_COOR_TBLs
                                  on r1.EL_TO   equals r3.COOR_NODE
                                  select new {
                                      r1.EL_FROM,
                                      r1.EL_NOTE, 
                                      vDir = new Vector3D(r1.EL_REF_VX, r1.EL_REF_VY, r1.EL_REF_VZ),
                                      r2.COOR_REF_PSIZEN,
                                      X91 = r2.COOR_X9, Y91 = r2.COOR_Y9, Z91 = r2.COOR_Z9,
                                      X92 = r3.COOR_X9, Y92 = r3.COOR_Y9, Z92 = r3.COOR_Z9
                                  });

            foreach (var r in joinedELNOTEs)
            {
                double d = 0;
                // The diameter comes from the from-node's coordinate row, with the same inch
                // conversion as for restraint notes.
                string noz = r.COOR_REF_PSIZEN.ToString().ODfromNPS();
                if (noz.IsNumeric())
                {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        d = noz.ToDouble() / 25.4 * EL_PRITERO.GPS;
                    else
                        d = noz.ToDouble() * EL_PRITERO.GPS;
                }
                // The label sits at the element midpoint. For example, X91 = 0 and X92 = 2 give
                // X99 = 1 × GPS.
                double X99 = 0.5 * (r.X91 + r.X92) * EL_PRITERO.GPS;
                double Y99 = 0.5 * (r.Y91 + r.Y92) * EL_PRITERO.GPS;
                double Z99 = 0.5 * (r.Z91 + r.Z92) * EL_PRITERO.GPS;
                // The element direction vector is passed so the label can follow the element, and
                // the label is keyed by the from-node.
                ELNOTE_3D elNote = new ELNOTE_3D(r.EL_NOTE, X99, Y99, Z99, d, r.vDir, 1.0, r.EL_FROM, sReport);
                ELNOTE_3Ds.Add(elNote);
                SortViewPort.Children.Add(elNote.T_V3D);
                if (elNote.T_V3D.LeaderLine != null)
                {
                    SortViewPort.Children.Add(elNote.T_V3D.LeaderLine);
                }
            }
            // Second pass for rigid elements that have an engineering tag number, linked to their
            // element through EL_RBAUX. These labels go into the same ELNOTE_3Ds list, so the next
            // call also removes them.
            var joinedELNOTEs2 = (from r1 in sReport.CII_RIGID_TBLs.Where(r => r.RIGI_ENG_TAGNO != "")
                                 join r2 in sReport.CII_EL_TBLs
                                 on r1.RIGI_ID equals r2.EL_RBAUX
                                 join r3 in sReport.CII_COOR_TBLs
                                 on r2.EL_FROM equals r3.COOR_NODE
                                 join r4 in sReport.CII_COOR_TBLs
                                 on r2.EL_TO equals r4.COOR_NODE
                                  select new
                                 {
                                     r2.EL_FROM,
                                     r1.RIGI_ENG_TAGNO,
                                     vDir = new Vector3D(r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ),
                                     r3.COOR_REF_PSIZEN,
                                     X91 = r3.COOR_X9, Y91 = r3.COOR_Y9, Z91 = r3.COOR_Z9,
                                     X92 = r4.COOR_X9, Y92 = r4.COOR_Y9, Z92 = r4.COOR_Z9
                                 });

            foreach (var r in joinedELNOTEs2)
            {
                double d = 0;
                string noz = r.COOR_REF_PSIZEN.ToString().ODfromNPS();
                if (noz.IsNumeric())
                {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        d = noz.ToDouble() / 25.4 * EL_PRITERO.GPS;
                    else
                        d = noz.ToDouble() * EL_PRITERO.GPS;
                }
                double X99 = 0.5 * (r.X91 + r.X92) * EL_PRITERO.GPS;
                double Y99 = 0.5 * (r.Y91 + r.Y92) * EL_PRITERO.GPS;
                double Z99 = 0.5 * (r.Z91 + r.Z92) * EL_PRITERO.GPS;
                // The tag number is the label text. Position and diameter follow the same midpoint
                // and size rules as the element notes above.
                ELNOTE_3D elNote = new ELNOTE_3D(r.RIGI_ENG_TAGNO, X99, Y99, Z99, d, r.vDir, 1.0, r.EL_FROM, sReport);
                ELNOTE_3Ds.Add(elNote);
                SortViewPort.Children.Add(elNote.T_V3D);
                if (elNote.T_V3D.LeaderLine != null)
                {
                    SortViewPort.Children.Add(elNote.T_V3D.LeaderLine);
                }
            }
        }
    }
    //*************************************************
}
