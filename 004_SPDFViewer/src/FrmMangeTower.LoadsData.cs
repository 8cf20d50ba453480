/*
 * Fills the support-loads panel of the tower window from the selected 3D support rows. The first
 * selected row with an SPDF supplies the node whose loads are listed. Units, number format and
 * column layout are decided across every distinct SPDF among the selected rows. That node's load
 * rows are left-joined with the LOADS_VG_TBLs entries on file id, node and load-case number,
 * flattened into display rows and bound to grdLoads. The grid's columns are cleared and rebuilt on
 * every call, and the panel is collapsed when nothing qualifying is selected.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SPDFViewer
{
    public partial class FrmMangeTower : Window
    {
        /// <summary>
        /// Shows loads for one node only, but units, format and layout come from all selected
        /// reports. So a mixed selection can show one node's loads with "Various" headers or a
        /// Cartesian layout chosen by another report.
        /// </summary>
        private void Show_Loads_Data()
        {
            // Only selected rows that already carry an SPDF take part, so rows without a report
            // never decide the node or the units.
            List<SUPP_PRITERO> listPDF = SUPP_3DMs.Where(r => r.IsSelected == true && r.sPDF != null).ToList();
            // Distinct uses SPDF's equality to merge duplicates, so several selected rows from the
            // same report count once when units and display options are compared below.
            List<SPDF> listPDFall = listPDF.Where(r => r.sPDF != null).Select(r => (SPDF)r.sPDF).Distinct().ToList();

            // The order of SUPP_3DMs decides which selected row is shown, because only its node
            // and report feed the grid and the title.
            SUPP_PRITERO rComp3D = listPDF.FirstOrDefault();
            if (rComp3D == null)
            {
                // Returning here leaves grdLoads and txtSupport as the previous call left them;
                // they are only hidden.
                grpSupports.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            else
            {
                grpSupports.Visibility = System.Windows.Visibility.Visible;

                List<string> s_suppLoad = (rComp3D.sPDF as SPDF).sReport.LOADS_TBLs.Where(r => r.NODE == rComp3D.NODE).Select(r => r.TYPE).ToList();
                // 999 is a sentinel for no matching LOADS_VG_TBL row. It is checked below, so no
                // real angle is ever printed as 999.
                double supportNorthDEG = 999;
                double supportRadialDis = 0;
                // The match uses the row's FILE_ID against ISO_FID together with the node. If
                // several rows match, the first one gives the angle and radial distance.
                LOADS_VG_TBL l_VG2 = LOADS_VG_TBLs.Where(r => r.ISO_FID == rComp3D.FILE_ID && r.NODE == rComp3D.NODE).FirstOrDefault();
                if (l_VG2 != null)
                {
                    supportNorthDEG = l_VG2.NorthDEG;
                    supportRadialDis = l_VG2.RadialDis;
                }
                s_suppLoad = s_suppLoad.Distinct().ToList();
                LOADS_TBL l_1D = (rComp3D.sPDF as SPDF).sReport.LOADS_TBLs.Where(r => r.NODE == rComp3D.NODE).FirstOrDefault();

                // The type comes from the node's first load row in the report. When the report has
                // no load row for this node, the title falls back to "ANC".
                string supportxTitle = "Support Data (Node: " + rComp3D.NODE_S + "; Type: " + (l_1D != null ? l_1D.TYPE : "ANC") + ")";

                // The angle and distance are appended only when a LOADS_VG_TBL row was found.
                // Example: NorthDEG 45.26 and RadialDis 1250.7 add "; Deg @North: 45.3°; Radial
                // Dis.: " followed by the whole-number distance.
                if (supportNorthDEG != 999)
                {
                    supportxTitle = supportxTitle + string.Format("; Deg @North: {0}°", supportNorthDEG.Round(1));
                    supportxTitle = supportxTitle + string.Format("; Radial Dis.: {0}", supportRadialDis.ToInt32());
                }

                //Distancia desde CL de MTU y Deg a North            
                supportxTitle = supportxTitle + ")";
                txtSupport.Text = supportxTitle;

                // The grid shows computed read-only rows, so adding and deleting rows in the UI
                // are turned off.
                grdLoads.CanUserAddRows = false;
                grdLoads.CanUserDeleteRows = false;
                // These are the same per-node rows used for the title, now kept whole to build the
                // table.
                List<LOADS_TBL> l_1 = (rComp3D.sPDF as SPDF).sReport.LOADS_TBLs.Where(r => r.NODE == rComp3D.NODE).ToList();

                // This is a left outer join: every load row except CASE "N/A" is kept, and r2 is
                // null where no LOADS_VG_TBL row shares its ISO_FID, NODE and LCASE_NUM. The
                // result is ordered by SORT.
                var l_2 = from r1 in l_1.Where(r => r.CASE != "N/A").OrderBy(r => r.SORT)
                          join r2 in LOADS_VG_TBLs on new { a = r1.ISO_FID, b = r1.NODE, c = r1.LCASE_NUM }
                                equals new { a = r2.ISO_FID, b = r2.NODE, c = r2.LCASE_NUM } into r2D
                          from r2 in r2D.DefaultIfEmpty()
                          orderby r1.SORT
                          select new { r1, r2 };

                string fFormat;

                // One kN report anywhere in the selection switches every numeric column to one
                // decimal. Example: kN plus another unit gives "0.0", while no kN report gives
                // "0".
                if (listPDFall.Count(r => r.sReport.FUNITS2 == "kN") > 0) { fFormat = "0.0"; } else { fFormat = "0"; }

                // Fr, Fc and Fl are turned into strings here with fFormat, or "-" when the join
                // found no match. Their columns therefore get no StringFormat, unlike the
                // FX/FY/FZ/FN/FE columns, which format numbers through the binding.
                var l3 = l_2.Select(e => new
                {
                    CASE = e.r1.CASE,
                    FX = e.r1.FX,
                    FY = e.r1.FY,
                    FZ = e.r1.FZ,
                    FX_ = e.r1.FX_,
                    FY_ = e.r1.FY_,
                    FZ_ = e.r1.FZ_,

                    FN = e.r1.FN,
                    FE = e.r1.FE,
                    FN_ = e.r1.FN_,
                    FE_ = e.r1.FE_,
                    FRD = e.r2 != null ? e.r2.FRD.ToString(fFormat) : "-",
                    FRD_ = e.r2 != null ? e.r2.FRD_ : "-",
                    FCD = e.r2 != null ? e.r2.FCD.ToString(fFormat) : "-",
                    FCD_ = e.r2 != null ? e.r2.FCD_ : "-",
                    FLD = e.r2 != null ? e.r2.FLD.ToString(fFormat) : "-",
                    FLD_ = e.r2 != null ? e.r2.FLD_ : "-",
                }).ToList();

                // The list is bound before the columns are rebuilt. The columns added below bind
                // by property name to the fields of this anonymous type, so renaming a field here
                // breaks those bindings without a compile error.
                grdLoads.ItemsSource = l3;
                string strUnitsLoads = "";

                // The old columns are cleared because the layout can change between Cartesian and
                // vertical/north/east from one call to the next.
                grdLoads.Columns.Clear();

                // listPDFall cannot be empty here, because rComp3D came from listPDF, so index 0
                // is valid. One shared FUNITS2 value becomes the header unit. Example: kN and kN
                // give "kN", while kN and another unit give "Various".
                if (listPDFall.Select(r => r.sReport.FUNITS2).Distinct().Count() == 1)
                {
                    strUnitsLoads = listPDFall[0].sReport.FUNITS2;
                }
                else
                {
                    strUnitsLoads = "Various";
                }

                // The Cartesian layout wins as soon as any selected report has DisplayOpt 1 or 11.
                // Otherwise the vertical/north/east layout is used.
                int optLoad = 2;
                if (listPDFall.Where(r => r.sReport.DisplayOpt == 1 || r.sReport.DisplayOpt == 11).Count() > 0) { optLoad = 1; }

                DataGridTextColumn l_col;
                // optLoad is only ever 1 or 2, so the value 2 falls through to the default branch.
                switch (optLoad)
                {
                    //Cartesian
                    case 1:
                    case 11:
                        l_col = new DataGridTextColumn();
                        // "\r" puts the unit on a second header line, for example "Fx" over
                        // "[kN]". With "Various", the header carries only the force name.
                        l_col.Header = "Fx" + (strUnitsLoads != "Various" ? "\r[" + strUnitsLoads + "]" : "");
                        if (strUnitsLoads != "Various")
                        {
                            // A single shared unit binds the numeric field and applies fFormat.
                            l_col.Binding = new Binding("FX");
                            l_col.Binding.StringFormat = fFormat;
                        }
                        else
                        {
                            // With mixed units the column binds the underscore field as it stands,
                            // with no StringFormat.
                            l_col.Binding = new Binding("FX_");
                        }

                        RalleTro.Tools.MyFunctions.SetStyleHorizontalAlignmentforDataGrid(l_col, HorizontalAlignment.Right);

                        grdLoads.Columns.Add(l_col);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

                        l_col = new DataGridTextColumn();
                        l_col.Header = "Fy" + (strUnitsLoads != "Various" ? "\r[" + strUnitsLoads + "]" : "");
                        if (strUnitsLoads != "Various")
                        {
                            l_col.Binding = new Binding("FY");
                            l_col.Binding.StringFormat = fFormat;
                        }
                        else
                        {
                            l_col.Binding = new Binding("FY_");
                        }

                        RalleTro.Tools.MyFunctions.SetStyleHorizontalAlignmentforDataGrid(l_col, HorizontalAlignment.Right);
                        grdLoads.Columns.Add(l_col);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

                        l_col = new DataGridTextColumn();
                        l_col.Header = "Fz" + (strUnitsLoads != "Various" ? "\r[" + strUnitsLoads + "]" : "");
                        if (strUnitsLoads != "Various")
                        {
                            l_col.Binding = new Binding("FZ");
                            l_col.Binding.StringFormat = fFormat;
                        }
                        else
                        {
                            l_col.Binding = new Binding("FZ_");
                        }

                        RalleTro.Tools.MyFunctions.SetStyleHorizontalAlignmentforDataGrid(l_col, HorizontalAlignment.Right);
                        grdLoads.Columns.Add(l_col);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);


                        // Fr, Fc and Fl come from the joined LOADS_VG_TBL row and read "-" when a
                        // load case had no match.
                        l_col = new DataGridTextColumn();
                        l_col.Header = "Fr" + (strUnitsLoads != "Various" ? "\r[" + strUnitsLoads + "]" : "");
                        if (strUnitsLoads != "Various")
                        {
                            // FRD is already a formatted string, so no StringFormat is set.
                            l_col.Binding = new Binding("FRD");
                        }
                        else
                        {
                            l_col.Binding = new Binding("FRD_");
                        }

                        RalleTro.Tools.MyFunctions.SetStyleHorizontalAlignmentforDataGrid(l_col, HorizontalAlignment.Right);
                        grdLoads.Columns.Add(l_col);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

                        l_col = new DataGridTextColumn();
                        l_col.Header = "Fc" + (strUnitsLoads != "Various" ? "\r[" + strUnitsLoads + "]" : "");
                        if (strUnitsLoads != "Various")
                        {
                            l_col.Binding = new Binding("FCD");
                        }
                        else
                        {
                            l_col.Binding = new Binding("FCD_");
                        }

                        RalleTro.Tools.MyFunctions.SetStyleHorizontalAlignmentforDataGrid(l_col, HorizontalAlignment.Right);
                        grdLoads.Columns.Add(l_col);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

                        l_col = new DataGridTextColumn();
                        l_col.Header = "Fl" + (strUnitsLoads != "Various" ? "\r[" + strUnitsLoads + "]" : "");
                        if (strUnitsLoads != "Various")
                        {
                            l_col.Binding = new Binding("FLD");
                        }
                        else
                        {
                            l_col.Binding = new Binding("FLD_");
                        }

                        RalleTro.Tools.MyFunctions.SetStyleHorizontalAlignmentforDataGrid(l_col, HorizontalAlignment.Right);
                        grdLoads.Columns.Add(l_col);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                        break;
                    // In this layout the vertical, north and east columns size to their content,
                    // while the Fr/Fc/Fl columns share the remaining width.
                    default:
                        l_col = new DataGridTextColumn();
                        // F__vertical shows the FY field, so this layout reuses the Y component as
                        // the vertical force.
                        l_col.Header = "F__vertical" + (strUnitsLoads != "Various" ? "\r[" + strUnitsLoads + "]" : "");
                        if (strUnitsLoads != "Various")
                        {
                            l_col.Binding = new Binding("FY");
                            l_col.Binding.StringFormat = fFormat;
                        }
                        else
                        {
                            l_col.Binding = new Binding("FY_");
                        }
                        RalleTro.Tools.MyFunctions.SetStyleHorizontalAlignmentforDataGrid(l_col, HorizontalAlignment.Right);
                        grdLoads.Columns.Add(l_col);
                        // Auto width here, against the star width in the Cartesian branch, keeps
                        // these three columns only as wide as their text.
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

                        l_col = new DataGridTextColumn();
                        l_col.Header = "F__north" + (strUnitsLoads != "Various" ? "\r[" + strUnitsLoads + "]" : "");
                        if (strUnitsLoads != "Various")
                        {
                            l_col.Binding = new Binding("FN");
                            l_col.Binding.StringFormat = fFormat;
                        }
                        else
                        {
                            l_col.Binding = new Binding("FN_");
                        }
                        RalleTro.Tools.MyFunctions.SetStyleHorizontalAlignmentforDataGrid(l_col, HorizontalAlignment.Right);
                        grdLoads.Columns.Add(l_col);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

                        l_col = new DataGridTextColumn();
                        l_col.Header = "F__east" + (strUnitsLoads != "Various" ? "\r[" + strUnitsLoads + "]" : "");
                        if (strUnitsLoads != "Various")
                        {
                            l_col.Binding = new Binding("FE");
                            l_col.Binding.StringFormat = fFormat;
                        }
                        else
                        {
                            l_col.Binding = new Binding("FE_");
                        }
                        RalleTro.Tools.MyFunctions.SetStyleHorizontalAlignmentforDataGrid(l_col, HorizontalAlignment.Right);
                        grdLoads.Columns.Add(l_col);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);


                        // These three columns repeat the Cartesian branch's Fr/Fc/Fl columns so
                        // that both layouts end with the same joined values.
                        l_col = new DataGridTextColumn();
                        l_col.Header = "Fr" + (strUnitsLoads != "Various" ? "\r[" + strUnitsLoads + "]" : "");
                        if (strUnitsLoads != "Various")
                        {
                            l_col.Binding = new Binding("FRD");
                        }
                        else
                        {
                            l_col.Binding = new Binding("FRD_");
                        }

                        RalleTro.Tools.MyFunctions.SetStyleHorizontalAlignmentforDataGrid(l_col, HorizontalAlignment.Right);
                        grdLoads.Columns.Add(l_col);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

                        l_col = new DataGridTextColumn();
                        l_col.Header = "Fc" + (strUnitsLoads != "Various" ? "\r[" + strUnitsLoads + "]" : "");
                        if (strUnitsLoads != "Various")
                        {
                            l_col.Binding = new Binding("FCD");
                        }
                        else
                        {
                            l_col.Binding = new Binding("FCD_");
                        }

                        RalleTro.Tools.MyFunctions.SetStyleHorizontalAlignmentforDataGrid(l_col, HorizontalAlignment.Right);
                        grdLoads.Columns.Add(l_col);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

                        l_col = new DataGridTextColumn();
                        l_col.Header = "Fl" + (strUnitsLoads != "Various" ? "\r[" + strUnitsLoads + "]" : "");
                        if (strUnitsLoads != "Various")
                        {
                            l_col.Binding = new Binding("FLD");
                        }
                        else
                        {
                            l_col.Binding = new Binding("FLD_");
                        }

                        RalleTro.Tools.MyFunctions.SetStyleHorizontalAlignmentforDataGrid(l_col, HorizontalAlignment.Right);
                        grdLoads.Columns.Add(l_col);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                        break;
                }

                // The load-case name column is added after the switch, so it is always the last
                // column in both layouts.
                l_col = new DataGridTextColumn();
                l_col.Header = "Load Cases";
                l_col.Binding = new Binding("CASE");
                grdLoads.Columns.Add(l_col);
                // Width 2* gives this column twice the share of each 1* force column. Example: six
                // 1* columns plus this one split the remaining width into eight parts, and this
                // column gets two.
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(2, DataGridLengthUnitType.Star);
            }
        }
    }
}
