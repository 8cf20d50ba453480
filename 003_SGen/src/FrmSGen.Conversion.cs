/*
 * Runs the steps of a piping model conversion on a BackgroundWorker and shows their progress in
 * the window. bworker3_DoWork branches on SGenRunMode. SPDF_2_CII builds the CII tables on sGen_3D
 * one stage at a time, then quality-checks and saves the result. CII_UPGRADE and Caesar2_UPGRADE
 * update the tables of an existing model held in sGen_CII and save that instead. Between stages
 * the worker reports a percentage and status text and checks for cancellation. The ProgressChanged
 * handlers copy those values onto pbProgress and lblStatus, and the shared objects sGen_3D,
 * sGen_CII, Config_SGen and Grid_SGen carry all data between steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RalleTro.Extensions;
using RalleTro.Tools;

using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using RalleTro;
using System.ComponentModel;
using System.Data.SqlClient;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Quality;
using ADODB;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {
        /// <summary>
        /// Worker-thread entry point: e.Argument carries the output file name. A failing step
        /// leaves its text in ErrMsg and sets e.Cancel, while a user cancel sets e.Cancel with
        /// ErrMsg left empty, so the two outcomes can be told apart after the run.
        /// </summary>
        private void bworker3_DoWork(object sender, DoWorkEventArgs e)
        {
            // Clearing both messages first keeps an error from an earlier run from being read as
            // this run's result. sGen_CII is null-guarded here, but sGen_3D is not, so sGen_3D
            // must exist in every mode; the upgrade branch also writes its Status.
            sGen_3D.ErrMsg = "";
            if (sGen_CII != null) sGen_CII.ErrMsg = "";

            // Reset to 0 before each TableFill_CII_HGRDATA call, which receives it by ref; its
            // value is not read again in this method.
            int BendCnt;
            if (SGenRunMode == SGenRunModes.SPDF_2_CII)
            {
                // Flange leakage data is refreshed only when the CHKNC3658 option is on, and
                // before any CII table is built from it.
                if (sGen_3D.config_SGen.CHKNC3658.ToBool())
                {
                    UpdateFlangeLeakageData();
                }

                // The cast throws if RunWorkerAsync was given a non-string argument; a null
                // argument passes through as a null file name.
                sGen_3D.OutFN   = (string)e.Argument;

                // Every stage follows the same pattern: set Status, assign Progress and nProgress
                // in one expression, report both, then test CancellationPending. A cancel
                // therefore takes effect only between stages and never interrupts one.
                sGen_3D.Status  = "Finding Reference Nodes...";
                int nProgress   = 5;
                (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress, sGen_3D.Status);
                if ((sender as BackgroundWorker).CancellationPending)
                {
                    e.Cancel = true;
                }
                else
                {
                    // Reference nodes and coordinates are resolved first because the later table
                    // fills work on the node layout this produces.
                    sGen_3D.TableUpdate_CII_COORDS_COOR_REF_PRINT(sGenRunMode);

                    if (Config_SGen.OUTPUTFILE != "4") //.SPDF 모드에서는 수행하지 않음
                    {
                        string sErrMsg = "";
                        // Renumbering reports failure through the ref string rather than an
                        // exception. Any non-empty text stores the message, marks the run
                        // cancelled and returns at once, so no later stage runs.
                        sGen_3D.Segments_NewNodeNumbers(ref sErrMsg);
                        if (sErrMsg != "")
                        {
                            sGen_3D.ErrMsg = sErrMsg;
                            e.Cancel = true;
                            return;
                        }
                    }
                }

                // Past this point e.Cancel can only be true from a user cancel in the first stage,
                // and in that case the whole chain below is skipped.
                if (e.Cancel == false)
                {
                    sGen_3D.Status = "Assigning Units...";
                    (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 10, sGen_3D.Status);
                    if ((sender as BackgroundWorker).CancellationPending)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        // Unit assignment comes before any table fill so that the later stages
                        // read values in the chosen unit system, force unit and density setting
                        // for the target version.
                        INPUT_UNITS_TBL.AssignUnits(Config_SGen.UNITS_CII, sGen_3D.config_SGen.PRJSPEC_UNIT_FORCE, sGen_3D.config_SGen.CHKDENSITYUNITKGPERCUM, sGen_3D.INPUT_UNITS_TBL, sGen_3D.C2_TARGET_VER);

                        sGen_3D.Status = "Incorporating Ridid Body Weight...";
                        (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 10, sGen_3D.Status);
                        if ((sender as BackgroundWorker).CancellationPending)
                        {
                            e.Cancel = true;
                        }
                        else
                        {
                            // The grid options are merged in a fixed order: rigid bodies, then
                            // pipe properties, then line conditions, then supports. Each merge
                            // happens only if no cancel was seen after the previous one.
                            Grid_SGen.InCoOption_RB();

                            sGen_3D.Status = "Incorporating Pipe Properties...";
                            (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 10, sGen_3D.Status);
                            if ((sender as BackgroundWorker).CancellationPending)
                            {
                                e.Cancel = true;
                            }
                            else
                            {
                                Grid_SGen.InCoOption_PIPE();

                                sGen_3D.Status = "Incorporating Line Conditions...";
                                (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 20, sGen_3D.Status);
                                if ((sender as BackgroundWorker).CancellationPending)
                                {
                                    e.Cancel = true;
                                }
                                else
                                {
                                    Grid_SGen.InCoOption_LINE();

                                    sGen_3D.Status = "Incorporating Support Types...";
                                    (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 30, sGen_3D.Status);
                                    if ((sender as BackgroundWorker).CancellationPending)
                                    {
                                        e.Cancel = true;
                                    }
                                    else
                                    {
                                        // Compared case-insensitively. For example, "English" or
                                        // "english" selects "inch", and any other value, such as
                                        // "SI", selects "mm". A null UNITS_CII would throw here.
                                        if (Config_SGen.UNITS_CII.ToUpper() == "ENGLISH")
                                        {
                                            Grid_SGen.InCoOption_SUPPORT("inch", true);
                                        }
                                        else
                                        {
                                            Grid_SGen.InCoOption_SUPPORT("mm", true);
                                        }

                                        sGen_3D.Status = "Making Bend Table...";
                                        (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 40, sGen_3D.Status);
                                        if ((sender as BackgroundWorker).CancellationPending)
                                        {
                                            e.Cancel = true;
                                        }
                                        else
                                        {
                                            // Each TableFill_CII_* call receives SOURCE_VER so
                                            // that it can read the source model in the layout of
                                            // its version.
                                            sGen_3D.TableFill_CII_BEND(sGen_3D.SOURCE_VER);

                                            sGen_3D.Status = "Making Rigid Body Table...";
                                            (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 50, sGen_3D.Status);
                                            if ((sender as BackgroundWorker).CancellationPending)
                                            {
                                                e.Cancel = true;
                                            }
                                            else
                                            {
                                                sGen_3D.TableFill_CII_RIGID(sGen_3D.SOURCE_VER);

                                                sGen_3D.Status = "Expansion Bellows...";
                                                (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 60, sGen_3D.Status);
                                                if ((sender as BackgroundWorker).CancellationPending)
                                                {
                                                    e.Cancel = true;
                                                }
                                                else
                                                {
                                                    sGen_3D.TableFill_CII_EXPJT(sGen_3D.SOURCE_VER);

                                                    sGen_3D.Status = "Making Support Table...";
                                                    (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 60, sGen_3D.Status);
                                                    if ((sender as BackgroundWorker).CancellationPending)
                                                    {
                                                        e.Cancel = true;
                                                    }
                                                    else
                                                    {
                                                        // Restraints and hanger data are filled under one
                                                        // progress step with no cancellation check between
                                                        // them. The restraint fill also receives the target
                                                        // version.
                                                        sGen_3D.TableFill_CII_RESTRANT(sGen_3D.SOURCE_VER, sGen_3D.C2_TARGET_VER);

                                                        BendCnt = 0;
                                                        // The hanger fill may update BendCnt through the ref
                                                        // parameter, which is why the counter is zeroed
                                                        // immediately before the call.
                                                        sGen_3D.TableFill_CII_HGRDATA(sGen_3D.SOURCE_VER, ref BendCnt);

                                                        sGen_3D.Status = "Making TEE Table...";
                                                        (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 80, sGen_3D.Status);
                                                        if ((sender as BackgroundWorker).CancellationPending)
                                                        {
                                                            e.Cancel = true;
                                                        }
                                                        else
                                                        {
                                                            sGen_3D.TableFill_CII_SIF_TEES(sGen_3D.SOURCE_VER);

                                                            sGen_3D.Status = "Making Reducer Table...";
                                                            (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 85, sGen_3D.Status);
                                                            if ((sender as BackgroundWorker).CancellationPending)
                                                            {
                                                                e.Cancel = true;
                                                            }
                                                            else
                                                            {
                                                                // Reducers, node names, flanges and allowables are
                                                                // filled back to back after a single cancellation
                                                                // check, so a cancel requested during this group is
                                                                // only noticed once the run ends.
                                                                sGen_3D.TableFill_CII_REDUCERS(sGen_3D.SOURCE_VER);
                                                                sGen_3D.TableFill_CII_NODENAME(sGen_3D.SOURCE_VER, sGen_3D.C2_TARGET_VER);
                                                                sGen_3D.TableFill_CII_FLANGES(sGen_3D.SOURCE_VER);
                                                                sGen_3D.TableFill_CII_ALLOWBLS(sGen_3D.SOURCE_VER);

                                                                // This stage reports 86% but has no cancellation
                                                                // check. The sPDF upgrade runs only when FILE_TYPE
                                                                // is "SPDF" in any case, and it receives the worker
                                                                // as sender.
                                                                sGen_3D.Status = "Upgrading sPDFs to Level-2.";
                                                                (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 86, sGen_3D.Status);
                                                                if (Config_SGen.FILE_TYPE.ToUpper() == "SPDF")
                                                                {
                                                                    sGen_3D.Update_sPDFs(sender);
                                                                }

                                                                string sErrMsg = "";
                                                                bool candefaultCheck = false;
                                                                // The flag is true when the first three characters
                                                                // of TARGET_VER's string form are "NTL". For
                                                                // example, a target whose text starts "NTL…" gives
                                                                // Left(3) == "NTL" and turns it on.
                                                                if (sGen_3D.TARGET_VER.ToString().Left(3) == "NTL") candefaultCheck = true;

                                                                // The quality check reports problems through the ref
                                                                // string. A non-empty result becomes ErrMsg and
                                                                // cancels the run, so no output file is written.
                                                                sGen_3D.Quality_Check(candefaultCheck, sGenRunMode, ref sErrMsg);
                                                                if (sErrMsg != "")
                                                                {
                                                                    sGen_3D.ErrMsg = sErrMsg;
                                                                    e.Cancel = true;
                                                                }
                                                                else if (sGen_3D.TARGET_VER.ToString().Left(3) == "NTL")
                                                                {
                                                                    // For an NTL target this branch only reports the 90%
                                                                    // pipe property stage and checks for cancel; SaveCII
                                                                    // is not called on this path.
                                                                    sGen_3D.Status = "Making Pipe Property Table...";
                                                                    (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 90, sGen_3D.Status);
                                                                    if ((sender as BackgroundWorker).CancellationPending)
                                                                    {
                                                                        e.Cancel = true;
                                                                    }
                                                                    else
                                                                    {
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // The CII file is written to OutFN only when the
                                                                    // quality check passed and the target is not NTL.
                                                                    sGen_3D.SaveCII(sGen_3D.OutFN);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            else if (SGenRunMode == SGenRunModes.CII_UPGRADE || SGenRunMode == SGenRunModes.Caesar2_UPGRADE)
            {
                // This branch dereferences sGen_CII without a null check, so it must be loaded
                // before either upgrade mode starts.
                sGen_CII.OutFN = (string)e.Argument;

                sGen_CII.Status = "Finding Reference Nodes...";
                int nProgress = 5;
                (sender as BackgroundWorker).ReportProgress(sGen_CII.Progress = nProgress, sGen_CII.Status);
                if ((sender as BackgroundWorker).CancellationPending)
                {
                    e.Cancel = true;
                }
                else
                {
                    // Some status and progress updates in this branch go through sGen_3D while the
                    // table work is done on sGen_CII. The value reported to the UI is the one
                    // passed to ReportProgress.
                    sGen_3D.Status = "Find Reference Coordinates...";
                    (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 10, sGen_3D.Status);
                    if ((sender as BackgroundWorker).CancellationPending)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        // Coordinates and reference nodes are resolved on the existing model
                        // first, since the support, tee and reducer updates that follow depend on
                        // them.
                        sGen_CII.TableUpdate_CII_COORDS_COOR_REF_PRINT(sGenRunMode);

                        sGen_3D.Status = "Making Support Table...";
                        (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 60, sGen_3D.Status);
                        if ((sender as BackgroundWorker).CancellationPending)
                        {
                            e.Cancel = true;
                        }
                        else
                        {
                            // Restraints and displacements receive SourceFileType as a string
                            // rather than SOURCE_VER, and both run under the single 60% stage.
                            sGen_CII.TableUpdate_CII_RESTRANT(sGen_CII.SourceFileType.ToString(), sGen_CII.C2_TARGET_VER);
                            sGen_CII.TableUpdate_CII_DISPLACEMENT(sGen_CII.SourceFileType.ToString());

                            sGen_CII.Status = "Making TEE Table...";
                            (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 80, sGen_3D.Status);
                            if ((sender as BackgroundWorker).CancellationPending)
                            {
                                e.Cancel = true;
                            }
                            else
                            {
                                // Tees are rebuilt with the same fill used in the SPDF path, this
                                // time keyed by sGen_CII.SOURCE_VER.
                                sGen_CII.TableFill_CII_SIF_TEES(sGen_CII.SOURCE_VER);

                                sGen_CII.Status = "Making Reducer Table...";
                                (sender as BackgroundWorker).ReportProgress(sGen_3D.Progress = nProgress = 85, sGen_3D.Status);
                                if ((sender as BackgroundWorker).CancellationPending)
                                {
                                    e.Cancel = true;
                                }
                                else
                                {
                                    // Reducers, node names and hanger data are filled together
                                    // after one cancellation check.
                                    sGen_CII.TableFill_CII_REDUCERS(sGen_CII.SOURCE_VER);
                                    sGen_CII.TableFill_CII_NODENAME(sGen_CII.SOURCE_VER, sGen_CII.C2_TARGET_VER);

                                    BendCnt = 0;
                                    sGen_CII.TableFill_CII_HGRDATA(sGen_CII.SOURCE_VER, ref BendCnt);

                                    // Allowables are filled only when the model has no allowable
                                    // tables yet, so any already loaded from the source file are
                                    // kept as they are.
                                    if (sGen_CII.CII_ALLO_TBLs.Count == 0) sGen_CII.TableFill_CII_ALLOWBLS(sGen_CII.SOURCE_VER);

                                    string sErrMsg = "";
                                    bool candefaultCheck = false;
                                    // In upgrade mode the default-check flag is always false,
                                    // whatever the target version. A failed check stores its
                                    // message and cancels; otherwise the upgraded model is saved
                                    // to OutFN.
                                    sGen_CII.Quality_Check(candefaultCheck, SGenRunMode, ref sErrMsg);
                                    if (sErrMsg != "")
                                    {
                                        sGen_CII.ErrMsg = sErrMsg;
                                        e.Cancel = true;
                                    }
                                    else sGen_CII.SaveCII(sGen_CII.OutFN);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// BackgroundWorker raises ProgressChanged on the thread that started the worker, normally
        /// the WPF UI thread, so the controls can be set directly. A null UserState leaves the
        /// previous status text in place.
        /// </summary>
        private void bworker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pbProgress.Value    = e.ProgressPercentage;
            if (e.UserState != null) lblStatus.Content = e.UserState;
        }

        /// <summary>
        /// Same handling as bworker1: the reported percentage goes straight into the progress bar,
        /// and non-null status text replaces the label content.
        /// </summary>
        private void bworker3_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pbProgress.Value    = e.ProgressPercentage;
            if (e.UserState != null) lblStatus.Content = e.UserState;
        }
    }
}
