using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DocumentFormat.OpenXml.Office.Word;
using HelixToolkit.Wpf;
using static System.Net.Mime.MediaTypeNames;
using System.Windows.Media.Effects;
using RalleTro.Tools;

using System.Windows.Media.Media3D;
using Microsoft.WindowsAPICodePack.Dialogs;
using RalleTro;
using System.Windows.Threading;
using System.Reflection.Emit;
using Dsafa.WpfColorPicker;
using OxyPlot;
using RalleTro.Steel;
using RalleTro.Extensions;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMergedPlotView.xaml
    /// </summary>
    public partial class FrmMergedPlotView : Window
    {
        private void MainViewPort_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hit testing runs once per click; the result decides whether a model object or a text
            // label is picked.
            Point position = e.GetPosition(MainViewPort);

            MeshElement3D hit = GetHitResult(position);

            bool hitToSelected = false;

            EL_PRITERO eL_3D = null;
            EL_PRITERO eL_00_3D = null;
            SUPP_PRITERO sUPP_3D = null;
            SteelMember3D steelMember3D = null;

            int Line_SEGM_ID = 0;
            int Line_GROUP_ID = 0;
            string Line_NO = "";
            SPDF line_sPDF=null;
            
            if (hit != null)
            {
                //Found Line OBJ3D
                foreach (var r in EL_3DMs)
                {
                    if (r.V3D == hit)
                    {
                        eL_3D = r;

                        Line_SEGM_ID = eL_3D.SEGM_ID;
                        if (eL_3D.sPDF != null)
                            line_sPDF = (SPDF)eL_3D.sPDF;
                        Line_NO = eL_3D.LINE_NO;

                        // Compares only the last six characters of the brush strings, i.e. the
                        // colour digits, so the alpha part set by transparency does not prevent
                        // recognising a line already painted in its selected colour.
                        if (r.V3D.Fill.ToString().Right(6) == eL_3D.SColor.ToString().Right(6))
                        {
                            hitToSelected = true;
                        }

                        break;
                    }
                }
                //If current found Element is  not a line then check Support OBJ3D
                if (eL_3D == null)
                {
                    // A support owns several meshes, so every mesh of every support is searched;
                    // the inner break leaves only the inner loop, and later supports are still
                    // scanned after a match.
                    foreach (var sUPP_3DA in SUPP_3DMs)
                    {
                        foreach (var r in sUPP_3DA.V3Ds)
                        { 
                            if (r == hit)
                            {
                                sUPP_3D = sUPP_3DA;
                                
                                Line_SEGM_ID = sUPP_3DA.SEGM_ID;
                                if (sUPP_3DA.sPDF != null)
                                    line_sPDF = (SPDF)sUPP_3DA.sPDF;
                                Line_NO = sUPP_3DA.LINE_NO;

                                // Support brushes are compared by reference, not by colour text,
                                // so this holds only when the shared SUPP_PRITERO.SColor brush
                                // instance is the one assigned to the mesh.
                                if (r.Fill == SUPP_PRITERO.SColor)
                                {
                                    hitToSelected = true;
                                }

                                break;
                            }
                        }
                    }
                }
                //If current found Element is  not a Support then check Expansion Joint OBJ3D
                if (eL_3D == null && sUPP_3D == null)
                {
                    foreach (var r in EL_PRITEROHs)
                    {
                        if (r.V3D == hit)
                        {
                            eL_00_3D = r;

                            Line_SEGM_ID = eL_00_3D.SEGM_ID;
                            if (eL_00_3D.sPDF != null)
                                line_sPDF = (SPDF)eL_00_3D.sPDF;
                            Line_NO = eL_00_3D.LINE_NO;

                            if (r.V3D.Fill.ToString().Right(6) == eL_00_3D.SColor.ToString().Right(6))
                            {
                                hitToSelected = true;
                            }

                            break;
                        }
                    }
                }
                //If current found Element is  not a Support a or Expansion Joint then check Steel Member OBJ3D
                if (eL_3D == null && sUPP_3D == null && eL_00_3D == null)
                {
                    // Steel members are matched only when the hit is exactly a
                    // MeshGeometryVisual3D; a derived type never matches here.
                    if (hit.GetType() == typeof(MeshGeometryVisual3D))
                    {
                        foreach (var dd in SteelMember3Ds)
                        {
                            if (dd.V3D == (MeshGeometryVisual3D)hit) //STEEL MEMBER SELECTED
                            {
                                steelMember3D = dd;
                                break;
                            }
                        }

                    }
                }

                // Steel member selection is independent of lines and supports: clicking a selected
                // member clears it, otherwise it becomes the only selected member, whatever the
                // Shift state.
                if (steelMember3D != null)
                {
                    if (steelMember3D.IsSelected)
                    {
                        steelMember3D.IsSelected = false;
                    }
                    else
                    {
                        // ToList copies the selected members first, since changing IsSelected
                        // while enumerating the Where query could alter the sequence being read.
                        foreach (SteelMember3D dd in SteelMember3Ds.Where(f => f.IsSelected).ToList())
                        {
                            dd.IsSelected = false;
                        }
                        steelMember3D.IsSelected = true;
                    }
                }
                else if (eL_3D != null && eL_3D.EL_TBL != null && eL_3D.EL_ID > 0 )
                {
                    if (hitToSelected)
                    {
                        //Selecting a line that already selected 
                        if (EL_3DMs.Where(r => r.IsSelected).Count() == 1) //The line is selected alone
                        {
                            //Deselect current Line 
                            eL_3D.IsSelected = false; 
                        }
                        else
                        {
                            // With Shift held, clicking a line that is already selected removes it
                            // from a multi-selection.
                            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) //LeftShift or RightShift
                            {
                                eL_3D.IsSelected = false;
                            }
                            else //Select alone if not Left shift
                            {
                                //Lines
                                foreach (EL_PRITERO r in EL_3DMs.Where(r => r.IsSelected))
                                {
                                    //Deselect all other lines, set color of all Lines to their origin color
                                    r.IsSelected = false;
                                    // Deselected lines get their fill rebuilt with the current
                                    // transparency so they return to their normal look.
                                    r.V3D.Fill = (r.V3D.Fill as SolidColorBrush).ApplyTranspancy(ViewOptions.Transparency);
                                }
                                foreach (var r in EL_PRITEROHs.Where(r => r.IsSelected))
                                {
                                    r.IsSelected = false;
                                }
                                //Select current line, select color changed to selected
                                eL_3D.IsSelected = true;
                            }
                        }
                    }
                    else //Hit a line while has not been selected 
                    {
                        // Without Shift a plain click on an unselected line clears lines,
                        // expansion joints and supports first, so the clicked line ends up
                        // selected alone; with Shift it is added to the selection.
                        if (!(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) //LeftShift or RightShift
                        {
                            //Not Left shift i.e. both Lines and Supports must be unselect alone
                            //Lines
                            foreach (EL_PRITERO r in EL_3DMs.Where(r => r.IsSelected))
                            {
                                //Deselect all other lines, set color of all Lines to their origin color
                                r.IsSelected = false;
                                r.V3D.Fill = (r.V3D.Fill as SolidColorBrush).ApplyTranspancy(ViewOptions.Transparency);
                            }
                            foreach (var r in EL_PRITEROHs.Where(r => r.IsSelected))
                            {
                                r.IsSelected = false;
                            }
                            foreach (SUPP_PRITERO r in SUPP_3DMs.Where(r => r.IsSelected))
                            {
                                r.IsSelected = false;
                                foreach (MeshSupport3D r1 in r.V3Ds)
                                {
                                    r1.Fill = (r1.Fill as SolidColorBrush).ApplyTranspancy(ViewOptions.Transparency);
                                }
                            } 
                        }
                        //Select current line, select color changed to selected
                        
                        eL_3D.IsSelected = true;
                    }
                    //Set Origin Color and select color will be defined
                    eL_3D.V3D.Fill = (eL_3D.V3D.Fill as SolidColorBrush).ApplyTranspancy(ViewOptions.Transparency);
                }
                else if (eL_00_3D != null && eL_00_3D.EL_TBL != null && eL_00_3D.EL_ID > 0 )
                {
                    // Expansion joints follow the same toggle rules as lines, but their fills are
                    // not reapplied here.
                    if (hitToSelected)
                    {
                        //Selecting a line that already selected 
                        if (EL_PRITEROHs.Where(r => r.IsSelected).Count() == 1) //The line is selected alone
                        {
                            //Deselect current Line                             
                            eL_00_3D.IsSelected = false;
                        }
                        else
                        {
                            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) //LeftShift or RightShift
                            {
                                eL_00_3D.IsSelected = false;
                            }
                            else //Select alone if not Left shift 
                            {
                                foreach (var r in EL_3DMs.Where(r => r.IsSelected))
                                {
                                    //Deselect all other lines
                                    r.IsSelected = false;
                                }
                                foreach (var r in EL_PRITEROHs.Where(r => r.IsSelected))
                                {
                                    r.IsSelected = false;
                                }
                                //Select current Expansion Joint, select color changed to selected
                                eL_00_3D.IsSelected = true;
                            }
                        }
                    }
                    else //Hit a line while has not been selected 
                    {
                        if (!(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) //LeftShift or RightShift
                        {
                            //Not Left shift i.e. both Lines and Supports must be unselect alone
                            foreach (var r in EL_PRITEROHs.Where(r => r.IsSelected))
                            {
                                r.IsSelected = false;
                            }
                            foreach (var r in EL_3DMs.Where(r => r.IsSelected))
                            {
                                //Deselect all other lines
                                r.IsSelected = false;
                            }
                            foreach (SUPP_PRITERO r in SUPP_3DMs.Where(r => r.IsSelected))
                            {
                                r.IsSelected = false;
                            }
                        }
                        //Select current Expansion Joint, select color changed to selected
                        eL_00_3D.IsSelected = true;
                    }
                }
                else if (sUPP_3D != null )
                {
                    if (hitToSelected)
                    {
                        //Selecting a Support that already selected 
                        if (SUPP_3DMs.Where(r => r.IsSelected).Select(r1 => r1.NODE).Distinct().Count() == 1) //The Support is selected alone
                        {
                            // Clears every selected support, not only the clicked one, because all
                            // of them share the same node.
                            foreach (var r in SUPP_3DMs.Where(r => r.IsSelected).ToList())
                            {
                                //DeSelect current support only, color of all supports changed to origin color
                                r.IsSelected = false;
                            }
                        }
                        else
                        {
                            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) //LeftShift or RightShift
                            {
                                foreach (var r in SUPP_3DMs.Where(r => r.IsSelected).ToList())
                                {
                                    //DeSelect current support only, color of all supports changed to origin color
                                    r.IsSelected = false;
                                }
                            }
                            else //Select alone if not Left shift 
                            {
                                // Without Shift, clicking an already selected support among
                                // several clears all supports and then selects the clicked one.
                                foreach (var r in SUPP_3DMs.Where(r => r.IsSelected))
                                {
                                    //Deselect all other Supports, set color of all Supports to their origin color
                                    r.IsSelected = false;
                                }
                                sUPP_3D.IsSelected = true;
                            }
                        }
                    }
                    else //Hit a support while has not been selected 
                    {
                        // Without Shift a plain click on an unselected support clears lines,
                        // expansion joints and supports before selecting it.
                        if (!(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) //LeftShift or RightShift
                        {
                            //Not Left shift i.e. both Lines and Supports must be unselect alone
                            foreach (var r in EL_3DMs.Where(r => r.IsSelected))
                            {
                                //Deselect all other lines
                                r.IsSelected = false;
                            }
                            foreach (var r in EL_PRITEROHs.Where(r => r.IsSelected))
                            {
                                r.IsSelected = false;
                            }
                            foreach (SUPP_PRITERO r in SUPP_3DMs.Where(r => r.IsSelected))
                            {
                                r.IsSelected = false;
                            }
                        }
                        //Select current support, select color changed to selected
                        sUPP_3D.IsSelected = true;
                    }
                }

                //Change Tab
                if ((sUPP_3D != null && sUPP_3D.IsSelected) || (eL_3D != null && eL_3D.IsSelected) || (eL_00_3D != null && eL_00_3D.IsSelected))
                    tbcLine_BeamInfo.SelectedItem = tbLineInfo; 
                else if (steelMember3D != null)
                    if (steelMember3D.IsSelected)
                        tbcLine_BeamInfo.SelectedItem = tbSteelMemberInfo;


                
                // Beam info is refreshed on every hit, even when no line data was found.
                Show_Beam_Info();



                // The ISO, support, load, displacement and dimension panels need the SPDF the hit
                // object came from; objects without one leave those panels as they were.
                if (line_sPDF != null)
                {
                    Show_ISO_Info();
                    Show_Support_Info();
                    //Load Loads   
                    Show_Loads_Data();
                    //Show Results Displacement
                    Show_Displacements_Data();
                    //Show DIM
                    Show_Dim();
                    //Show CII Dim
                    Show_ColDIM3D(sUPP_3D);
                }
            }
            else
            {
                //hit nothing
                bool rptFound = false;
                // Any previous text label selection is dropped before testing for a new label.
                TEXT_RELO_TBL.SelectedText = null;
                if (eL_3D == null && sUPP_3D == null )
                {                     
                    TextVisual3D_JS tV3D = null;
                    Point position_2 = e.GetPosition(MainViewPort);
                    // Searches the text visuals under the cursor, in node, load, coordinate, note,
                    // dimension and displacement labels, for the one to pick.
                    TEXT_RELO_TBL.GetTV_3D(MainViewPort.Viewport, position_2, nODE_3Ds, sLOADS_3Ds, cOOR_3Ds, rESTNOTE_3Ds, eLNOTE_3Ds, dIM_3Ds, (List<TextVisual3D_JS>)null, dISPL_3Ds,  out tV3D);
                     
                    if (tV3D != null)
                    {
                        // Finds the report that owns the picked label so later label moves act on
                        // that report.
                        SPDF sPDF_L = SelsPDFs.Where(q => TEXT_RELO_TBL.IsExisting(q.sReport.TEXT_RELO_TBLs, tV3D, out _)).FirstOrDefault();
                        if (sPDF_L != null)
                        {
                            sReport_TEXT_RELO = sPDF_L.sReport;
                            rptFound = true;
                            TEXT_RELO_TBL.SelectedText = tV3D; 
                            TEXT_RELO_TBL.SelectedText.IsSelected = true;
                        }
                    }
                }
                if (!rptFound)
                {
                    // When no label was picked, the time is set to one second from now; the shown
                    // code only stores it.
                    cmfrozenbyTime = DateTime.Now.AddMilliseconds(1000);
                }

            }
        }

        /// <summary>
        /// Rebuilds the dimension arrows: the old ones are removed from the viewport before new
        /// ones are added, so repeated clicks do not stack them.
        /// </summary>
        private void Show_Dim()
        {
            //Remove Old Dim
            if (dIM_3D != null)
            {
                foreach (MeshElement3D arrow in dIM_3D.V3Ds)
                {
                    MainViewPort.Children.Remove(arrow);
                }
                foreach (TextVisual3D_JS TextV31 in dIM_3D.T_V3Ds)
                {
                    MainViewPort.Children.Remove(TextV31);
                }
            }
            //If One Line Selected Show EL_PRITERO 
            if (EL_3DMs.Where(r => r.IsSelected).Count() > 0)
            {
                // Pairs every selected line's start point with every selected line's end point and
                // keeps the pair farthest apart, so the dimension spans the whole selection. With
                // one line selected it pairs with itself, giving its own length. Each pairing
                // costs n squared for n selected lines.
                var fromToSPDF = EL_3DMs.Where(r => r.IsSelected).Select(r => new { PT_FROM = r.PT_FROM, EL_TBL = r.EL_TBL, sPDF = (object)r.sPDF }).SelectMany(r1 => EL_3DMs.Where(r => r.IsSelected).Select(r => new { PT_TO = r.PT_TO, EL_TBL = r.EL_TBL, sPDF = (object)r.sPDF }), (r1, r2) => new { r1, r2 }).OrderByDescending(e => (e.r1.PT_FROM - e.r2.PT_TO).Length).Select(e => new { EL_TBL1 = e.r1.EL_TBL, EL_TBL2 = e.r2.EL_TBL, sPDF1 = e.r1.sPDF, sPDF2 = e.r2.sPDF }).First();
                
                var COOR_TBL = new List<CII_COOR_TBL>();
                // Coordinates come from the report when one exists, otherwise from the general
                // model of the same SPDF.
                if ((fromToSPDF.sPDF1 as SPDF).sReport != null)
                    COOR_TBL.AddRange((fromToSPDF.sPDF1 as SPDF).sReport.CII_COOR_TBLs);
                else
                    COOR_TBL.AddRange((fromToSPDF.sPDF1 as SPDF).sGenM.CII_COOR_TBLs);
                
                // The second model's coordinates are added only when the two ends belong to
                // different files, so one file's table is never added twice.
                if (fromToSPDF.EL_TBL1.EL_REF_FID != fromToSPDF.EL_TBL2.EL_REF_FID)
                {
                    if ((fromToSPDF.sPDF2 as SPDF).sReport != null)
                        COOR_TBL.AddRange((fromToSPDF.sPDF2 as SPDF).sReport.CII_COOR_TBLs);
                    else
                        COOR_TBL.AddRange((fromToSPDF.sPDF2 as SPDF).sGenM.CII_COOR_TBLs);
                }
                // The new dimension is kept in dIM_3D so the next call can remove its arrows and
                // labels.
                dIM_3D = new DIM_3D(fromToSPDF.EL_TBL1, fromToSPDF.EL_TBL2, COOR_TBL, MyPrograms.sPDFViewer);
                foreach (MeshElement3D arrow in dIM_3D.V3Ds)
                {
                    MainViewPort.Children.Add(arrow);
                }
                foreach (TextVisual3D_JS TextV31 in dIM_3D.T_V3Ds)
                {
                    MainViewPort.Children.Add(TextV31);
                }
            }
        }
    }
}
