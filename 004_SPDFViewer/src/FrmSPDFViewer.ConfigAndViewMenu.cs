/*
 * Handles the viewer window's menu commands, view toggles and saved settings, and builds 3D
 * connector objects between the selected sPDF and related sPDFs that share nodes with it.
 * ConfigRead and ConfigSave are the single path to application settings. ReadConfigs loads stored
 * values into fields and into static option holders such as LineIDExtrOps, and SaveConfigAll
 * writes the same values back. The recent-folder list is kept in up to five slots, each stored as
 * folder and date joined by '|'. The coordinate toggle keeps three checkable controls in step and
 * redraws coordinate labels from the current report.
 */
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmSPDFViewer.xaml
    /// </summary>
    public partial class FrmSPDFViewer : Window
    {
        private void MnuExit_Click(object sender, RoutedEventArgs e)
        {
            // Close goes through the normal WPF close sequence, so any Closing handlers attached
            // to this window still run.
            this.Close();
        }

        private void MnuExtractC2ISOs_Click(object sender, RoutedEventArgs e)
        {
            // The whole sPDFs collection is handed over, not just the selection, and ShowDialog
            // blocks this handler until the dialog closes.
            FrmC2ISOExtract frmC2ISOExtract = new FrmC2ISOExtract(sPDFs);
            frmC2ISOExtract.ShowDialog();
        }

        /// <summary>
        /// sPDF 파일로 3D Object를 생성해줘
        /// </summary>
        private async Task Creat_Connectors_for_Current_sPDFAsync()
        {
            // The selection is only a guard; everything below works on the sPDF field and on the
            // related entries in sPDFs.
            if (lstsPDFs.SelectedItem == null) return;
            //SReport 내용 분석
            List<SPDF> sPDFsforSReport = new List<SPDF>();
            // The current sPDF is queued for parsing only if its report is not built yet. Another
            // entry is queued when it is unparsed, latest, stressed, from the same stress file,
            // and shares at least one continued node. Example: current nodes {10,20,30} and
            // candidate nodes {30,40} share 30, so the candidate is queued.
            if (sPDF.sReport == null) sPDFsforSReport.Add(sPDF);
            sPDFsforSReport.AddRange(sPDFs.Where(r => r != sPDF &&
                                                 r.sReport == null &&
                                                 r.IsLatest &&
                                                 r.StressFileID == sPDF.StressFileID &&
                                                 r.IsStressed &&
                                                 r.NODES_Continued.Where(x => sPDF.NODES_Continued.Contains(x)).Count() > 0).ToList());
            // Parsing runs on the thread pool so the UI stays responsive during the await. Each
            // parallel call works on a different SPDF instance, and the await resumes on the UI
            // thread before cONN_3DMs is touched.
            await Task.Run(() =>
            {
                Parallel.ForEach(sPDFsforSReport, _sPDF =>
                {
                    _sPDF.ProcessSReport(NorthDir, false);
                });
            });
            // The list is rebuilt from scratch on each call, so connectors from the previously
            // selected sPDF are dropped.
            cONN_3DMs.Clear();
            foreach (int nODE in sPDF.NODES_Continued)
            {
                // A node is kept if the current report has a coordinate row for it, or failing
                // that for the CNODE its CNODE_TBL row maps it to. Example: node 100 has no
                // coordinate but maps to 105, which has one, so it is kept. It is skipped if there
                // is no mapping or 105 has no row either. sPDF.sReport must be set by this point.
                if (sPDF.sReport.CII_COOR_TBLs.Count == 0 || sPDF.sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == nODE).Count() == 0)
                {
                    CNODE_TBL cNODE_TBL = sPDF.sReport.CNODE_TBLs.Where(r => r.NODE == nODE).FirstOrDefault();
                    if (cNODE_TBL != null)
                    {
                        if (sPDF.sReport.CII_COOR_TBLs.Count == 0 || sPDF.sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == cNODE_TBL.CNODE).Count() == 0)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                // Partner sPDFs must already have a report, be latest, come from the same stress
                // file and list this node. Unlike the parse filter above, IsStressed is not
                // required here.
                List<SPDF> sPDFsforContinue = sPDFs.Where(r => r != sPDF &&
                                                 r.sReport != null &&
                                                 r.IsLatest &&
                                                 r.StressFileID == sPDF.StressFileID &&
                                                 r.NODES_Continued.Contains(nODE)).ToList();
                foreach (SPDF _sPDF in sPDFsforContinue)
                {
                    // One connector is built for each node and partner pair; the last argument is
                    // true when more than one partner shares the node.
                    CONN_PRITERO cONN_PRITERO = new CONN_PRITERO(nODE, sPDF.sReport, _sPDF.sReport, _sPDF.FILE_ID, sPDFsforContinue.Count() > 1)
                    {
                        JOBNAME = this.jOBNAME,
                        DColor = Brushes.Red
                    };
                    //CII Line Create
                    if (cONN_PRITERO.EL_TBL1 != null && cONN_PRITERO.EL_TBL2 != null)
                    {
                        // Only connectors with both element tables resolved get a mesh and are
                        // kept. The diameter is the outside diameter capped at 14 in inches or
                        // 355.6 in mm (the same size), then scaled by GPS. Example in mm: OD 508
                        // gives 355.6 × GPS, and OD 114.3 gives 114.3 × GPS.
                        MeshConn3D sconn = new MeshConn3D
                        {
                            Point1 = new Point3D(cONN_PRITERO.PT_S.X, cONN_PRITERO.PT_S.Y, cONN_PRITERO.PT_S.Z),
                            Point2 = new Point3D(cONN_PRITERO.PT_E.X, cONN_PRITERO.PT_E.Y, cONN_PRITERO.PT_E.Z),
                            Fill = cONN_PRITERO.DColor,
                            Diameter = Math.Min(EL_PRITERO.UNIT_L == Unit_Ls.inch ? 14d : 355.6, cONN_PRITERO.EL_TBL1.EL_OD) * EL_PRITERO.GPS
                        };
                        // The mesh is stored on the connector itself, so cONN_3DMs holds both the
                        // data and its visual.
                        cONN_PRITERO.V3D = sconn;
                        cONN_3DMs.Add(cONN_PRITERO);
                    }
                }
            }
        }

        private void MnuView_SGenM_Click(object sender, RoutedEventArgs e)
        {
            // This and the next two handlers copy a menu's check state into the matching view
            // flag; ReadConfigs and SaveConfigAll persist the same three flags under upper-cased
            // keys.
            IsViewSGenM = (bool)mnuView_SGenM.IsChecked;
        }

        private void MnuView_ISOConnector_Click(object sender, RoutedEventArgs e)
        {
            IsViewISOConnector = (bool)mnuView_ISOConnector.IsChecked;
        }

        private void MnuView_Dim_Click(object sender, RoutedEventArgs e)
        {
            IsViewDim = (bool)mnuView_Dim.IsChecked;
        }

        /// <summary>
        /// Each value is seeded with its current default before ConfigRead, which overwrites it
        /// only when the stored text is non-empty, so missing or blank keys keep the defaults.
        /// </summary>
        public void ReadConfigs()
        {
            string sval = "TRUE";
            // With the seed "TRUE", an empty flag counts as true. Upgrade runs, then the flag is
            // stored as FALSE so later starts skip it.
            ConfigRead("UPDATEREQUIRED", ref sval);
            if (sval.ToBool())
            {
#pragma warning disable CS0618 // 'Settings.Upgrade()' is obsolete: 'This method is no longer called by the .Net Framework and will be removed'
                SPDFViewer.Properties.Settings.Default.Upgrade();
#pragma warning restore CS0618 // 'Settings.Upgrade()' is obsolete: 'This method is no longer called by the .Net Framework and will be removed'
                ConfigSave("UPDATEREQUIRED", "FALSE");
            }

            // sVal is not reset between these three reads, so an empty key inherits the text read
            // for the key before it. Example: ISVIEWSGENM "True" and ISVIEWISOCONNECTOR "" set
            // IsViewISOConnector true. The SGenM and Dim flags go to fields, while the ISO
            // connector flag goes through its property.
            string sVal = "";
            ConfigRead("isViewSGenM".ToUpper(), ref sVal);
            isViewSGenM = sVal.ToBool();
            ConfigRead("isViewISOConnector".ToUpper(), ref sVal);
            IsViewISOConnector = sVal.ToBool();
            ConfigRead("isViewDim".ToUpper(), ref sVal);
            isViewDim = sVal.ToBool();

            RECENTFOLDER_DATE_TBLs.Clear();
            // Five slots are read. One is kept only when Split2 returns exactly two parts, the
            // second passes IsDataTime, and the folder still exists on disk. A value with no '|'
            // gives one part and is dropped.
            for (int i = 1; i <= 5; i++)
            {
                sVal = "";
                ConfigRead("RECENTFOLDER_DATE" + i.ToString(), ref sVal);
                string[] _sval = sVal.Split2('|');
                if (sVal != "" && _sval.Count() == 2 && _sval.Last().IsDataTime())
                {
                    if (Directory.Exists(_sval.First()))
                    {
                        RECENTFOLDER_DATE_TBLs.Add(new RECENTFOLDER_DATE_TBL
                        {
                            RECENTFOLDER = _sval.First(),
                            DATE = Convert.ToDateTime(_sval.Last())
                        });
                    }
                }
            }
            // The north direction is seeded from NorthDir but written to EL_PRITERO.NorthDir. All
            // the following options use the same seed, read and store pattern on their static
            // holders.
            sVal = NorthDir;
            ConfigRead("NORTHDIR", ref sVal);
            EL_PRITERO.NorthDir = sVal;

            sVal = LineIDExtrOps.OPT_IDF_LINEID;
            ConfigRead("OPT_IDF_LINEID", ref sVal);
            LineIDExtrOps.OPT_IDF_LINEID = sVal;

            sVal = LineIDExtrOps.OPT_PCF_LINEID;
            ConfigRead("OPT_PCF_LINEID", ref sVal);
            LineIDExtrOps.OPT_PCF_LINEID = sVal;

            sVal = LineIDExtrOps.CHK_IDF_AREA;
            ConfigRead("CHK_IDF_AREA", ref sVal);
            LineIDExtrOps.CHK_IDF_AREA = sVal;

            sVal = LineIDExtrOps.CHK_PCF_AREA;
            ConfigRead("CHK_PCF_AREA", ref sVal);
            LineIDExtrOps.CHK_PCF_AREA = sVal;

            sVal = LineIDExtrOps.LINE_ID_DELIMITER;
            ConfigRead("LINE_ID_DELIMITER", ref sVal);
            LineIDExtrOps.LINE_ID_DELIMITER = sVal;

            sVal = LineIDExtrOps.LINE_ID_FLUID_IDF;
            ConfigRead("LINE_ID_FLUID_IDF", ref sVal);
            LineIDExtrOps.LINE_ID_FLUID_IDF = sVal;

            sVal = LineIDExtrOps.LINE_ID_SERIAL_IDF;
            ConfigRead("LINE_ID_SERIAL_IDF", ref sVal);
            LineIDExtrOps.LINE_ID_SERIAL_IDF = sVal;

            sVal = LineIDExtrOps.LINE_ID_AREA_IDF;
            ConfigRead("LINE_ID_AREA_IDF", ref sVal);
            LineIDExtrOps.LINE_ID_AREA_IDF = sVal;

            sVal = LineIDExtrOps.LINE_ID_FLUID_PCF;
            ConfigRead("LINE_ID_FLUID_PCF", ref sVal);
            LineIDExtrOps.LINE_ID_FLUID_PCF = sVal;

            sVal = LineIDExtrOps.LINE_ID_SERIAL_PCF;
            ConfigRead("LINE_ID_SERIAL_PCF", ref sVal);
            LineIDExtrOps.LINE_ID_SERIAL_PCF = sVal;

            sVal = LineIDExtrOps.LINE_ID_AREA_PCF;
            ConfigRead("LINE_ID_AREA_PCF", ref sVal);
            LineIDExtrOps.LINE_ID_AREA_PCF = sVal;

            sVal = LineIDExtrOps.LINE_ID_SPLIT;
            ConfigRead("LINE_ID_SPLIT", ref sVal);
            LineIDExtrOps.LINE_ID_SPLIT = sVal;

            sVal = LineIDExtrOps.LINE_ID_START;
            ConfigRead("LINE_ID_START", ref sVal);
            LineIDExtrOps.LINE_ID_START = sVal;

            sVal = LineIDExtrOps.LINE_ID_LENGTH;
            ConfigRead("LINE_ID_LENGTH", ref sVal);
            LineIDExtrOps.LINE_ID_LENGTH = sVal;

            sVal = LineIDExtrOps.LINE_ID_LENGTH2;
            ConfigRead("LINE_ID_LENGTH2", ref sVal);
            LineIDExtrOps.LINE_ID_LENGTH2 = sVal;

            sVal = LineIDExtrOps.CMBLINE_ID_ORDER;
            ConfigRead("CMBLINE_ID_ORDER", ref sVal);
            LineIDExtrOps.CMBLINE_ID_ORDER = sVal;

            sVal = LineIDExtrOps.ATT_PCF_LINEID;
            ConfigRead("ATT_PCF_LINEID", ref sVal);
            LineIDExtrOps.ATT_PCF_LINEID = sVal;

            // The three FUNC_ options live as statics on FrmLINEIDReview and are saved from there
            // in SaveConfigAll.
            sVal = FrmLINEIDReview.FUNC_AREA;
            ConfigRead("FUNC_AREA", ref sVal);
            FrmLINEIDReview.FUNC_AREA = sVal;

            sVal = FrmLINEIDReview.FUNC_FLUID;
            ConfigRead("FUNC_FLUID", ref sVal);
            FrmLINEIDReview.FUNC_FLUID = sVal;

            sVal = FrmLINEIDReview.FUNC_SERIAL;
            ConfigRead("FUNC_SERIAL", ref sVal);
            FrmLINEIDReview.FUNC_SERIAL = sVal;
            
            // Displacement limits stay as text with units until UpdateShowLimits receives them
            // below, together with the unit current at that moment.
            string sdivalam = "50 mm";
            ConfigRead("SHOWLIMIT_AXIALDISPLACEMENT", ref sdivalam);

            string sdivallm = "50 mm";
            ConfigRead("SHOWLIMIT_LATERALDISPLACEMENT", ref sdivallm);

            string sdivallm2 = "5 mm";
            ConfigRead("SHOWLIMIT_LIFTOFFDISPLACEMENT", ref sdivallm2);

            string sval1 = "False";
            // Standard support tags are hidden unless the stored text reads as true.
            ConfigRead("SHOWSTDSUPPTAGS", ref sval1);
            REST_NOTE_TBL.IsShowSTDSuppTags = sval1.ToBool();

            DISPLACEMENTS_TBL.UpdateShowLimits(sdivalam, sdivallm, sdivallm2, EL_PRITERO.UNIT_L);
        }

        /// <summary>
        /// Every ConfigSave calls Settings.Save, so this method persists once per key rather than
        /// once overall.
        /// </summary>
        private void SaveConfigAll()
        {
            ConfigSave("isViewSGenM".ToUpper(), mnuView_SGenM.IsChecked.ToString());
            ConfigSave("isViewISOConnector".ToUpper(), mnuView_ISOConnector.IsChecked.ToString());
            ConfigSave("isViewDim".ToUpper(), mnuView_Dim.IsChecked.ToString());
            ConfigSave("NORTHDIR", NorthDir);
            ConfigSave("OPT_IDF_LINEID", LineIDExtrOps.OPT_IDF_LINEID);
            ConfigSave("OPT_PCF_LINEID", LineIDExtrOps.OPT_PCF_LINEID);
            ConfigSave("CHK_IDF_AREA", LineIDExtrOps.CHK_IDF_AREA);
            ConfigSave("CHK_PCF_AREA", LineIDExtrOps.CHK_PCF_AREA);

            ConfigSave("LINE_ID_DELIMITER", LineIDExtrOps.LINE_ID_DELIMITER);
            ConfigSave("LINE_ID_FLUID_IDF", LineIDExtrOps.LINE_ID_FLUID_IDF);
            ConfigSave("LINE_ID_SERIAL_IDF", LineIDExtrOps.LINE_ID_SERIAL_IDF);
            ConfigSave("LINE_ID_AREA_IDF", LineIDExtrOps.LINE_ID_AREA_IDF);
            ConfigSave("LINE_ID_FLUID_PCF", LineIDExtrOps.LINE_ID_FLUID_PCF);
            ConfigSave("LINE_ID_SERIAL_PCF", LineIDExtrOps.LINE_ID_SERIAL_PCF);
            ConfigSave("LINE_ID_AREA_PCF", LineIDExtrOps.LINE_ID_AREA_PCF);
            ConfigSave("LINE_ID_SPLIT", LineIDExtrOps.LINE_ID_SPLIT);
            ConfigSave("LINE_ID_START", LineIDExtrOps.LINE_ID_START);
            ConfigSave("LINE_ID_LENGTH", LineIDExtrOps.LINE_ID_LENGTH);
            ConfigSave("LINE_ID_LENGTH2", LineIDExtrOps.LINE_ID_LENGTH2);
            ConfigSave("CMBLINE_ID_ORDER", LineIDExtrOps.CMBLINE_ID_ORDER);
            ConfigSave("ATT_PCF_LINEID", LineIDExtrOps.ATT_PCF_LINEID);
            ConfigSave("COMP_PCF_AREA", LineIDExtrOps.COMP_PCF_AREA);
            ConfigSave("COMP_PCF_FLUID", LineIDExtrOps.COMP_PCF_FLUID);
            ConfigSave("COMP_PCF_LINE", LineIDExtrOps.COMP_PCF_LINE);

            ConfigSave("COLWIDTH_LIST1", colWidth_List1.ActualWidth.ToString());

            ConfigSave("FUNC_AREA", FrmLINEIDReview.FUNC_AREA);
            ConfigSave("FUNC_FLUID", FrmLINEIDReview.FUNC_FLUID);
            ConfigSave("FUNC_SERIAL", FrmLINEIDReview.FUNC_SERIAL);

            // Recent folders are ordered newest first, the top five fill slots 1 to n, and the
            // loop below blanks the slots from 5 down to n+1. Example: three entries fill slots 1
            // to 3 and clear 5 and 4. DATE is written with its default ToString, which ReadConfigs
            // must later parse back.
            var modRECENTFOLDER_DATE_TBLs = from r in RECENTFOLDER_DATE_TBLs
                                            orderby r.DATE descending
                                            select r;
            var modRECENTFOLDER_DATE_TBLs2 = modRECENTFOLDER_DATE_TBLs.Take(5);
            int mcount = 0;
            foreach (var value in modRECENTFOLDER_DATE_TBLs2)
            {
                mcount++;
                ConfigSave("RECENTFOLDER_DATE" + mcount.ToString(), string.Format("{0}|{1}", value.RECENTFOLDER, value.DATE));
            }
            for (int i = 5; i > mcount; i--)
            {
                ConfigSave("RECENTFOLDER_DATE" + i.ToString(), "");
            }

        }

        private void MnusPDFCreate_Click(object sender, RoutedEventArgs e)
        {
            string sFolder_PDF = "";
            bool _bool = true;
            string sFolder_sPDF = "";
            ConfigRead("FOLDER_PDF", ref sFolder_PDF);
            // Stored folders that no longer exist are blanked and the blank is saved before the
            // dialog opens, so the dialog never gets a missing path.
            if (sFolder_PDF != null && sFolder_PDF != "" && !Directory.Exists(sFolder_PDF))
            {
                sFolder_PDF = "";
                ConfigSave("FOLDER_PDF", sFolder_PDF);
            }
            string sval = "";
            ConfigRead("CHKFOLDER_SPDF", ref sval);
            // The folder checkbox defaults to true and is overridden only when the stored text
            // passes IsBool.
            if (RalleTro.Extensions.StringExtensions.IsBool(sval)) _bool = sval.ToBool();
            ConfigRead("FOLDER2_SPDF", ref sFolder_sPDF);
            if (sFolder_sPDF != null && sFolder_sPDF != "" && !Directory.Exists(sFolder_sPDF))
            {
                sFolder_sPDF = "";
                ConfigSave("FOLDER2_SPDF", sFolder_sPDF);
            }
            RalleTro.FrmSPDFCreator frmPDFCreator = new RalleTro.FrmSPDFCreator(MyPrograms.sPDFViewer, null,
                MyLicense.Company, sFolder_PDF, _bool, sFolder_sPDF);
            frmPDFCreator.ShowDialog();
            // The dialog's three values are saved however the modal dialog was closed.
            ConfigSave("FOLDER_PDF", frmPDFCreator.Folder_PDF);
            ConfigSave("CHKFOLDER_SPDF", frmPDFCreator.IsFolder_PDF.ToString());
            ConfigSave("FOLDER2_SPDF", frmPDFCreator.Folder_sPDF);

            frmPDFCreator = null;
        }

        /// <summary>
        /// The settings indexer fails for a key with no defined setting, and ToString fails on a
        /// null value. An empty string leaves val unchanged, which is why every caller seeds val
        /// with its default.
        /// </summary>
        public void ConfigRead(string key, ref string val)
        {
            string sVal = "";
#pragma warning disable CS8602 // Dereference of a possibly null reference.
            sVal = SPDFViewer.Properties.Settings.Default[key].ToString();
#pragma warning restore CS8602 // Dereference of a possibly null reference.
            if (sVal != "") val = sVal;
        }

        public void ConfigSave(string key, string val)
        {
            // Each write is saved to the settings store at once, so values survive even if the
            // window closes abnormally.
            SPDFViewer.Properties.Settings.Default[key] = val;
            SPDFViewer.Properties.Settings.Default.Save();
        }

        private void MnuView_Reset_Click(object sender, RoutedEventArgs e)
        {
            // Looks along (-1,-1,-1) with Y up from the default camera position, with zero
            // animation time, then fits all content.
            MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
            ZoomAll(1);
        }

        private void ChkViewCoord_Click(object sender, RoutedEventArgs e)
        {
            // One handler serves three checkable controls, which copy their own state, and the
            // ShowCoordinates command, which toggles the current value.
            if (sender == cmforMainViewPort_ViewCoordinates) viewOptions.IsShowCoordinates = (bool)cmforMainViewPort_ViewCoordinates.IsChecked;
            else if (sender == mnuViewOption_ViewCoordinates) viewOptions.IsShowCoordinates = (bool)mnuViewOption_ViewCoordinates.IsChecked;
            else if (sender == chkViewCoord) viewOptions.IsShowCoordinates = (bool)chkViewCoord.IsChecked;
            else if (sender == MyCommands.ShowCoordinates) viewOptions.IsShowCoordinates = !viewOptions.IsShowCoordinates;

            // All three controls are synced afterwards, so they agree whichever source fired.
            cmforMainViewPort_ViewCoordinates.IsChecked = viewOptions.IsShowCoordinates;
            mnuViewOption_ViewCoordinates.IsChecked = viewOptions.IsShowCoordinates;
            chkViewCoord.IsChecked = viewOptions.IsShowCoordinates;

            // Labels are removed from both viewports before any redraw, so turning the option off
            // leaves none and turning it on does not add duplicates. Remove returns false for a
            // label that is absent.
            foreach (COOR_3D cOOR_3D in cOOR_3Ds)
            {
                MainViewPort.Children.Remove(cOOR_3D.T_V3D);
                SortViewPort.Children.Remove(cOOR_3D.T_V3D);
            }

            if (viewOptions.IsShowCoordinates)
            {
                // In StressVSNEW mode with a parsed stress report, only the overlapped nodes are
                // labelled; otherwise every coordinate node of the current report is.
                if (sPDFViewMode == sPDFViewModes.StressVSNEW && sPDF_Stress != null && sPDF_Stress.sReport != null)
                {
                    Show_Coordinates(nODEs_Overwrapped);
                }
                else
                {
                    Show_Coordinates();
                }

            }

        }

        public void Show_Coordinates()
        {
            // Nothing is drawn without a report. Otherwise every COOR_NODE is passed on in table
            // order, with any duplicates kept.
            if (sReport != null)
            {
                List<int> nODEs_CII = sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).ToList();

                Show_Coordinates(nODEs_CII);
            }
        }
    }
}
