/*
 * Keeps part of the viewer window's state: the loaded sPDFs collection and sPDFListDB,
 * single-record slots and lists for current, previous, IFC, new, stress and design records, file
 * watchers, a timer and references to helper windows. The sPDFViewMode property is the central
 * switch: setting it saves the choice with ConfigSave, then sets which lists are visible, group
 * headers, menu checks and enabled flags, and re-runs retrieval and selection handlers so the
 * panes match the mode. PRJ_NAME picks the most common project name among the latest stressed
 * records. sPDFs_NEW and isSupportMapping are worked out again from sPDFs and REST_MAPP_TBLs each
 * time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using Microsoft.WindowsAPICodePack.Dialogs;
using MessageBox = System.Windows.MessageBox;
using Microsoft.Win32;

using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO.Packaging;
using System.Windows.Documents.Serialization;
using System.Net.Mail;
using RalleTro;
using RalleTro.Tools;
using RalleTro.S_GenM;

using DocumentFormat.OpenXml;
using static System.Net.Mime.MediaTypeNames;
using static OxyPlot.MarkerType;
using Path = System.IO.Path;
using System.Security.Cryptography;
using System.Windows.Shapes;
using System.Data.SQLite;
using OxyPlot.Wpf;
using Dsafa.WpfColorPicker;
using System.Windows.Media.Animation;
using System.Windows.Ink;
using OxyPlot.Annotations;
using System.Windows.Shell;
using System.Windows.Markup.Primitives;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media.TextFormatting;

namespace SPDFViewer
{
    public partial class FrmSPDFViewer : Window
    {
        public SPDFListDB sPDFListDB;
        private FileSystemWatcher watcher1_sPDF, watcher1_SMap;
        private FileSystemWatcher watcher2;
        private FileSystemWatcher watcher3;
        private RalleTro.Tools.DIM_3D dIM_3D;

        /// <summary>
        /// In the mode setter, the group headers show 0 or 1 depending on whether sPDF_Stress or
        /// sPDF_Design is null.
        /// </summary>
        public RalleTro.SPDF sPDF;
        private RalleTro.SPDF sPDF_Pre;
        private RalleTro.SPDF sPDF_Old;
        private RalleTro.SPDF sPDF_IFC;
        private RalleTro.SPDF sPDF_NEW;
        private RalleTro.SPDF sPDF_Stress;
        private List<RalleTro.SPDF> sPDFs_Stress;
        private RalleTro.SPDF sPDF_Design;
        private List<RalleTro.SPDF> sPDFs_Design;

        private DispatcherTimer timerforsPDFPendingCheck { get; set; }

        private RalleTro.S_GenM.SGenM sGenM;

        /// <summary>
        /// Builds a new list on every read from records that are latest and not stressed, so any
        /// header count taken from it matches sPDFs at that moment.
        /// </summary>
        private List<RalleTro.SPDF> sPDFs_NEW { get { return sPDFs.Where(r => r.IsLatest && !r.IsStressed).ToList(); } }

        public RalleTro.Tools.SReport sReport;

        public Point3D cameraDefaultPosition;
        public Point3D cameraDefaultTarget;

        /// <summary>
        /// Majority vote over latest stressed records. For example, names A, A, B give A. On a tie,
        /// the group met first in sPDFs wins, because GroupBy keeps first-seen order and
        /// OrderByDescending is stable.
        /// </summary>
        public string PRJ_NAME
        {
            get
            {
                // "_" is the fallback when no record qualifies, and it matches the placeholder
                // value that the filter leaves out.
                string vL_string = "_";
                var gp = sPDFs.Where(r => r.PRJ_NAME != "_" && r.PRJ_NAME != "" && r.IsStressed && r.IsLatest);
                // The filtered query is enumerated twice, once by Count and once by GroupBy, so
                // the filter runs again on each.
                if (gp.Count() > 0) vL_string = gp.GroupBy(gr => gr.PRJ_NAME).OrderByDescending(gr => gr.Count()).First().Key;
                return vL_string;
            }
        }

        private RalleTro.Tools.sPDFViewModes? _sPDFViewMode;
        /// <summary>
        /// The getter just returns the backing field. The setter does all the UI work and has side
        /// effects, including handler calls and retrieval, so assigning even the same value reruns
        /// everything.
        /// </summary>
        public RalleTro.Tools.sPDFViewModes? sPDFViewMode
        {
            get { return (RalleTro.Tools.sPDFViewModes?)_sPDFViewMode; }
            set
            {
                _sPDFViewMode = value;
                // Saves under the key "SPDFVIEWMODE". A null mode is saved as an empty string,
                // because a nullable with no value gives "" from ToString.
                ConfigSave(nameof(sPDFViewMode).ToUpper(), _sPDFViewMode.ToString());

                // IFC against stress is the only mode that turns on check-print creation and the
                // IFC selection menus.
                if (_sPDFViewMode == RalleTro.Tools.sPDFViewModes.StressVSIFC)
                {
                    mnuCreateCheckPrint.IsEnabled = true;
                    // Header shows visible IFC list items over the total IFC records.
                    lblgrpsPDFsHeader.Text = "IFC ISOs: PDF (" + lstsPDFs_IFC.Items.Count.ToString() + "/" + sPDFs_IFC.Count.ToString() + ")";
                    grpsPDFs_Old.Header = "Stress ISO: sPDF";
                    // The first number tells whether a stress record is currently picked. The
                    // second counts latest stressed records.
                    grpsPDFs_Old.Header += string.Format(" ({0}/{1})", ((sPDF_Stress == null) ? "0" : "1"), (sPDFs.Where(r => r.IsLatest && r.IsStressed).Count()));
                    lstsPDFs_IFC.Visibility = System.Windows.Visibility.Visible;
                    lstsPDFs_Stress.Visibility = System.Windows.Visibility.Visible;
                    lstsPDFs_NEW.Visibility = System.Windows.Visibility.Hidden;
                    lstsPDFs_Design.Visibility = System.Windows.Visibility.Hidden;
                    lstsPDFs.Visibility = System.Windows.Visibility.Hidden;
                    lstsPDFs_Old.Visibility = System.Windows.Visibility.Hidden;
                    mnuSelectIFCISOs.IsEnabled = true;
                    mnuSelectaFolderforIFCISOs.IsEnabled = true;
                    this.mnuView_IFCvsStress.IsChecked = true;
                    chkViewComparison.Visibility = System.Windows.Visibility.Visible;
                    // Click handlers are called directly with null arguments to reapply the
                    // current checkbox state under the new mode.
                    this.chkViewComparison_Click(null, null);
                    chkViewOverwrappedElsOnly.Visibility = System.Windows.Visibility.Visible;
                    mnuView_IncludeOld.IsEnabled = false;
                    // Giving the second row the first row's height and a 4-unit splitter shows
                    // both panes. The last branch collapses them back to 0.
                    rowHeight_ISO2.Height = rowHeight_ISO1.Height;
                    grdSplit_List.Height = 4;
                    grpsPDFs_Old.Visibility = System.Windows.Visibility.Visible;

                    this.mnuView_DesignvsStress.IsChecked = false;
                    this.mnuView_DesignvsDesign.IsChecked = false;
                    this.mnuView_StressvsStress.IsChecked = false;
                    this.mnuView_StressvsNEW.IsChecked = false;
                    this.mnuView_DesignvsNEW.IsChecked = false;
                    this.chkViewCoord.IsEnabled = true;
                    this.chkView3D.IsEnabled = true;

                    // Binds all latest records, stressed or not, ordered by Name_sPDF2. This is
                    // set before retrieval and the IFC selection handler, so both see the new
                    // source.
                    lstsPDFs_Stress.ItemsSource = sPDFs.Where(r => r.IsLatest).OrderBy(r => r.Name_sPDF2);
                    cmdRetrieve_Click(null, null);
                    this.lstsPDFs_IFC_SelectionChanged(null, null);
                }
                else if (_sPDFViewMode == RalleTro.Tools.sPDFViewModes.StressVSNEW | _sPDFViewMode == RalleTro.Tools.sPDFViewModes.DesignVSNEW)
                {
                    mnuCreateCheckPrint.IsEnabled = false;
                    lblgrpsPDFsHeader.Text = string.Format("NEW ISOs: sPDF ({0}/{1})", lstsPDFs.Items.Count, sPDFs_NEW.Count);
                    
                    if (_sPDFViewMode == RalleTro.Tools.sPDFViewModes.StressVSNEW)
                    {
                        grpsPDFs_Old.Header = "Stress ISO: sPDF";
                        grpsPDFs_Old.Header += string.Format(" ({0}/{1})", ((sPDF_Stress == null) ? "0" : "1"), (sPDFs.Where(r => r.IsLatest && r.IsStressed).Count()));
                    }
                    else
                    {
                        // Unlike the stress header, this count uses every stressed record without
                        // checking IsLatest.
                        grpsPDFs_Old.Header = "3D CAD ISO: sPDF";
                        grpsPDFs_Old.Header += string.Format(" ({0}/{1})", ((sPDF_Design == null) ? "0" : "1"), (sPDFs.Where(r => r.IsStressed).Count()));
                    }

                    lstsPDFs_IFC.Visibility = System.Windows.Visibility.Hidden;
                    lstsPDFs_NEW.Visibility = System.Windows.Visibility.Visible;
                    lstsPDFs.Visibility = System.Windows.Visibility.Hidden;
                    // Reading the property here returns the field that was just assigned, so it
                    // matches _sPDFViewMode.
                    if (sPDFViewMode == RalleTro.Tools.sPDFViewModes.StressVSNEW)
                    {
                        lstsPDFs_Stress.Visibility = System.Windows.Visibility.Visible;
                        lstsPDFs_Design.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else if (sPDFViewMode == RalleTro.Tools.sPDFViewModes.DesignVSNEW)
                    {
                        lstsPDFs_Design.Visibility = System.Windows.Visibility.Visible;
                        lstsPDFs_Stress.Visibility = System.Windows.Visibility.Hidden;
                    }
                    lstsPDFs_Old.Visibility = System.Windows.Visibility.Hidden;
                    mnuSelectIFCISOs.IsEnabled = false;
                    mnuSelectaFolderforIFCISOs.IsEnabled = false;
                    if (sPDFViewMode == RalleTro.Tools.sPDFViewModes.StressVSNEW)
                    {
                        this.mnuView_StressvsNEW.IsChecked = true;
                        this.mnuView_DesignvsNEW.IsChecked = false;
                        chkViewOverwrappedElsOnly.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if (sPDFViewMode == RalleTro.Tools.sPDFViewModes.DesignVSNEW)
                    {
                        this.mnuView_DesignvsNEW.IsChecked = true;
                        this.mnuView_StressvsNEW.IsChecked = false;
                        // The overlapped-elements-only filter is offered for stress against new
                        // but hidden for design against new.
                        chkViewOverwrappedElsOnly.Visibility = System.Windows.Visibility.Hidden;
                    }
                    chkViewComparison.Visibility = System.Windows.Visibility.Visible;
                    this.chkViewComparison_Click(null, null);
                    mnuView_IncludeOld.IsEnabled = false; rowHeight_ISO2.Height = rowHeight_ISO1.Height; grdSplit_List.Height = 4;
                    grpsPDFs_Old.Visibility = System.Windows.Visibility.Visible;
                    this.mnuView_DesignvsStress.IsChecked = false;
                    this.mnuView_DesignvsDesign.IsChecked = false;
                    this.mnuView_StressvsStress.IsChecked = false;
                    this.mnuView_IFCvsStress.IsChecked = false;
                    this.chkViewCoord.IsEnabled = true;
                    this.chkView3D.IsEnabled = true;
                    // Retrieval runs last in this branch, after every control has been set for the
                    // mode.
                    cmdRetrieve_Click(null, null);
                }
                else
                {
                    mnuCreateCheckPrint.IsEnabled = false;
                    lblgrpsPDFsHeader.Text = "Latest sPDFs";
                    this.chkgrpsPDFsHeaderperNodes.IsEnabled = true;
                    grpsPDFs_Old.Header = "Old sPDFs";
                    lstsPDFs_IFC.Visibility = System.Windows.Visibility.Hidden;
                    lstsPDFs_NEW.Visibility = System.Windows.Visibility.Hidden;
                    lstsPDFs_Stress.Visibility = System.Windows.Visibility.Hidden;
                    lstsPDFs_Design.Visibility = System.Windows.Visibility.Hidden;
                    lstsPDFs.Visibility = System.Windows.Visibility.Visible;
                    lblnosPDF.Visibility = System.Windows.Visibility.Hidden;
                    mnuSelectIFCISOs.IsEnabled = false;
                    mnuSelectaFolderforIFCISOs.IsEnabled = false;
                    this.mnuView_IFCvsStress.IsChecked = false;
                    this.mnuView_StressvsNEW.IsChecked = false;
                    this.mnuView_DesignvsNEW.IsChecked = false;
                    chkViewComparison.Visibility = System.Windows.Visibility.Hidden;
                    chkViewOverwrappedElsOnly.Visibility = System.Windows.Visibility.Hidden;
                    // Retrieval runs before the sub-branches, so the selection handlers called
                    // below work on refreshed lists.
                    cmdRetrieve_Click(null, null);
                    if (_sPDFViewMode == RalleTro.Tools.sPDFViewModes.DesignVSDesign || _sPDFViewMode == RalleTro.Tools.sPDFViewModes.StressVSStress)
                    {
                        // IncludeOld is cleared and its handler run before it is disabled, so the
                        // option cannot stay on in the two pairwise modes.
                        lstsPDFs_Old.Visibility = System.Windows.Visibility.Visible; mnuView_IncludeOld.IsChecked = false; MnuView_IncludeOld_Click(null, null); mnuView_IncludeOld.IsEnabled = false;
                        rowHeight_ISO2.Height = rowHeight_ISO1.Height; grdSplit_List.Height = 4;
                        grpsPDFs_Old.Visibility = System.Windows.Visibility.Visible;
                        // value equals _sPDFViewMode here. The two sub-cases differ only in which
                        // menu item is checked, and both turn off the 3D view.
                        if (value == RalleTro.Tools.sPDFViewModes.DesignVSDesign)
                        {
                            this.mnuView_DesignvsStress.IsChecked = false;
                            this.mnuView_DesignvsDesign.IsChecked = true;
                            this.mnuView_StressvsStress.IsChecked = false;
                            this.chkViewCoord.IsEnabled = true;
                            this.chkView3D.IsEnabled = false;
                        }
                        else
                        {
                            this.mnuView_DesignvsStress.IsChecked = false;
                            this.mnuView_DesignvsDesign.IsChecked = false;
                            this.mnuView_StressvsStress.IsChecked = true;
                            this.chkViewCoord.IsEnabled = true;
                            this.chkView3D.IsEnabled = false;
                        }
                        // Both selection handlers run so that each pane loads its current pick
                        // under the new mode.
                        LstsPDFs_SelectionChanged(null, null);
                        this.LstsPDFs_Old_SelectionChanged(null, null);
                        chkViewComparison.Visibility = System.Windows.Visibility.Visible;
                        this.chkViewComparison_Click(null, null);
                    }
                    else
                    {
                        // Collapses the second pane to zero star height and a zero-height
                        // splitter, and re-enables IncludeOld for single-list viewing.
                        lstsPDFs_Old.Visibility = System.Windows.Visibility.Hidden; mnuView_IncludeOld.IsEnabled = true; rowHeight_ISO2.Height = new GridLength(0, GridUnitType.Star); grdSplit_List.Height = 0;
                        grpsPDFs_Old.Visibility = System.Windows.Visibility.Hidden;
                        // Any mode that reaches here, null included, is shown as design against
                        // stress in the menu.
                        this.mnuView_DesignvsStress.IsChecked = true;
                        this.mnuView_DesignvsDesign.IsChecked = false;
                        this.mnuView_StressvsStress.IsChecked = false;
                        this.chkViewCoord.IsEnabled = true;
                        this.chkView3D.IsEnabled = true;
                        LstsPDFs_SelectionChanged(null, null);
                        chkViewComparison.Visibility = System.Windows.Visibility.Visible;
                        this.chkViewComparison_Click(null, null);
                    }

                }
                // The title is refreshed once, after every branch has finished changing the state.
                updateTitle();
            }

        }

        /// <summary>
        /// Evaluated on each read: true whenever REST_MAPP_TBLs holds at least one entry.
        /// </summary>
        private bool isSupportMapping
        {
            get
            {
                if (REST_MAPP_TBLs.Count > 0) return true; else return false;
            }
        }

        private FrmMergedPlotView frmMergedPlotView;
        private FrmMangeTower frmMangeTower;
    }
}
