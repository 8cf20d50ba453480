/*
 * Loads a report's text lines into the sReport tables on a BackgroundWorker, one step at a time in
 * a fixed order. Each stage reports a percentage and a status text, then stops if cancellation is
 * pending or ErrMsg is no longer empty, setting e.Cancel and leaving the error text in ErrMsg.
 * Some stages run only for licensed item 4 or for specific companies. When C2SpreadsheetReport is
 * set, the output tables come from the spreadsheet instead of the text. IsDataReady is false for
 * the whole run and turns true only after every step succeeds, so readers must not treat partial
 * tables as usable.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Dsafa.WpfColorPicker;
using DocumentFormat.OpenXml.Packaging;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using S_Report.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using System.Security.AccessControl;
using System.Security.Principal;
using DocumentFormat.OpenXml.Presentation;
using System.Runtime.CompilerServices;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace S_Report
{
    public partial class FrmSReport : Window
    {
        /// <summary>
        /// Worker entry point; the order of the TableFill calls matters, since later steps read
        /// tables that earlier ones filled.
        /// </summary>
        private void bworker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (sender is BackgroundWorker backgroundWorker)
            {
                // e.Argument must be a List<string> or the cast throws; the cast does not copy, so
                // the trimming below also changes the caller's list.
                textlines = (List<string>)e.Argument;

                // Cleared first so that any early return, whether from cancellation or an error,
                // leaves the data marked not ready.
                sReport.IsDataReady = false;
                int progress = 0;

				int i;
                for (i = 0; i < textlines.Count; i++)
                {
                    textlines[i] = textlines[i].Trim();
                }

                // The echo is built from the trimmed lines before the first cancellation check, so
                // it is set even when the run is cancelled right away.
                SReport.C2Input_Echo = sReport.GetC2Input_Echo(textlines);

                backgroundWorker.ReportProgress(progress = 15, "Reading Units...");

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // Each TableFill call reports failure by writing into ErrMsg through ref; an empty
                // string means success, and any other text stops the run.
                sReport.TableFill_INPUT_UNITS_CAESARII(textlines, ref ErrMsg);
                
                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }

                backgroundWorker.ReportProgress(progress = 16, "Reading Controls...");

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                sReport.TableFill_VERSIONS_CAESARII(textlines, ref ErrMsg);
                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }

                backgroundWorker.ReportProgress(progress = 20, "Reading Inputs...");

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                sReport.TableFill_INPUTS_CAESARII(textlines, ref ErrMsg);
                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }

                // These two steps rely on the element table from the inputs step just above, and
                // they run without a cancellation check between them.
                sReport.TableUpgrade_EL_NAME_CAESARII();
                sReport.TableFill_HGR_OPTIONS_FROM_OUT(textlines, ref ErrMsg);
                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }
                sReport.TableFill_CII_EXEC_FROM_OUT(textlines, ref ErrMsg);
                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }

                // For this company, the routine runs only under this one project name; for the
                // other company below it runs for any project.
                if (MyLicense.Company == Companies.EVNODOR && MyLicense.PRJ_NAME == "EVNODOR_COSMOS")
                {
                    // Picks elements whose reference pipe size is "-1" and whose material code is
                    // 20; the special routine runs only if at least one such element exists.
                    var sCII_EL_TBLsFRP = from r in sReport.CII_EL_TBLs
                                          where r.EL_REF_PSIZE == "-1" & r.EL_MATCODE == 20
                                          select r;

                    if (sCII_EL_TBLsFRP.Count() > 0)
                    {
                        sReport.ProcessforFRPODforSELTATOR();
                    }
                }
                else if (MyLicense.Company == Companies.GARBERIO)
                {
                    var sCII_EL_TBLsFRP = from r in sReport.CII_EL_TBLs
                                          where r.EL_REF_PSIZE == "-1" & r.EL_MATCODE == 20
                                          select r;

                    if (sCII_EL_TBLsFRP.Count() > 0)
                    {
                        sReport.ProcessforFRPODforVELRIVEX();
                    }
                }

                // Runs on every licence, after any company-specific element processing.
                sReport.ModifyUndergroundSupports();

                // Support loads, element forces and displacements are read only when licence item
                // 4 is present; without it those tables stay as they were.
                if (License_SReport.Licensed_Items.Contains(4))
                {
                    backgroundWorker.ReportProgress(progress = 40, "Reading Support Loads...");

                    if (backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // With no spreadsheet loaded, restraint output is parsed from the text lines;
                    // otherwise it is read from the spreadsheet into the same sReport tables.
                    if (C2SpreadsheetReport == null)
                        sReport.TableFill_OUTPUT_RESTRAINTS_CAESARII(textlines, ref ErrMsg);
                    else
                        C2ExcelReport.TableFill_OUTPUT_RESTRAINTS_CAESARII_Excel(C2SpreadsheetReport, sReport, ref ErrMsg);
                    if (ErrMsg != "")
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                // Runs whether or not item 4 is licensed; ErrMsg is not checked right after it, so
                // any error it writes is caught at the check after the coordinate step.
                sReport.TableFill_OUTPUT_RESTRAINTS_CAESARII_forInput(ref ErrMsg);

                backgroundWorker.ReportProgress(progress = 45, "Reading Coordinates...");

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                sReport.TableFill_COORD_CAESARII(textlines, ref ErrMsg);
                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }

                // Reports 45 again, so the bar does not move between the coordinate and load-case
                // steps.
                backgroundWorker.ReportProgress(progress = 45, "Reading Load Cases...");

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                sReport.TableFill_LCASES_TBL_CAESARII(textlines, ref ErrMsg);
                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }

                backgroundWorker.ReportProgress(progress = 47, "Identifying Rigid Body Types...");

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // Rigid-body typing needs the diameter unit, the end nodes, and the element and
                // restraint tables, so it must follow the inputs, restraints and coordinates
                // steps.
                CII_RIGID_TBL.FindRBTypes_CAESARII(sReport.INPUT_UNITS_TBL.DIAMETER, sReport.EndNodes, sReport.CII_EL_TBLs, sReport.CII_REST_TBLs, sReport.CII_RIGID_TBLs);
                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }

                if (License_SReport.Licensed_Items.Contains(4))
                {
                    backgroundWorker.ReportProgress(progress = 55, "Reading Element Forces / Moments...");

                    if (backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    if (C2SpreadsheetReport == null)
                        sReport.TableFill_OUTPUT_GLOBAL_ELEMENT_FORCES_CAESARII(textlines, ref ErrMsg);
                    else
                        C2ExcelReport.TableFill_OUTPUT_GLOBAL_ELEMENT_FORCES_CAESARII_Excel(C2SpreadsheetReport, sReport, ref ErrMsg);
                    if (ErrMsg != "")
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                if (License_SReport.Licensed_Items.Contains(4))
                {
                    backgroundWorker.ReportProgress(progress = 60, "Reading Displacements...");

                    if (backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Only the text-parsing branch is given the progress bar; the spreadsheet
                    // branch is not.
                    if (C2SpreadsheetReport == null)
                        sReport.TableFill_OUTPUT_DISPLACEMENTS_CAESARII(textlines, ref ErrMsg, pbProgress);
                    else
                        C2ExcelReport.TableFill_OUTPUT_DISPLACEMENTS_CAESARII_Excel(C2SpreadsheetReport, sReport, ref ErrMsg);
                    if (ErrMsg != "")
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                // The hanger stage only reports progress and checks the flags; no table is filled
                // between this message and the next.
                backgroundWorker.ReportProgress(progress = 80, "Reading Hanger Data...");

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }

                backgroundWorker.ReportProgress(progress = 95, "Reading Nozzle Data...");

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // Nozzle and flange updates take no text lines and work from tables already filled
                // above.
                sReport.TableFill_L_NOZZLES_CAESARII(ref ErrMsg);
                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }

                backgroundWorker.ReportProgress(progress = 96, "Reading Stresses...");

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                sReport.TableFill_STRESSES_CAESARII(textlines, ref ErrMsg);
                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }

                backgroundWorker.ReportProgress(progress = 98, "Updating Flange Data...");

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                sReport.TableFill_FLANGE_CAESARII(ref ErrMsg);
                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }

                // Reports 98 again, the same value as the flange step.
                backgroundWorker.ReportProgress(progress = 98, "Updating Displacement Data...");

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                sReport.TableFill_DISPLACEMENTS_TBL();
                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }

                backgroundWorker.ReportProgress(progress = 99, "Upgrading Support Types...");

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // IsForSGen is passed through and changes how support types are upgraded.
                sReport.TableUpgrade_INPUT_RESTRAINTS_CAESARII(sReport.IsForSGen);
                if (ErrMsg != "")
                {
                    e.Cancel = true;
                    return;
                }

                // The flag starts false and becomes true only when sPDFs is empty; the list below
                // starts with no entries, so in that case the flag ends true.
                sReport.IsLineNoIntegral = false;

                if (sPDFs.Count == 0)
                {
                    var sUNKNOWNS = new List<string>();

                    sUNKNOWNS.RemoveAll(r => r == "UNKNOWN");

                    sReport.IsLineNoIntegral = true;

                    if (sUNKNOWNS.Count > 0) sReport.IsLineNoIntegral = false;

                }

                // Must run before the IsJacketPiping test below, which reads the flag this call
                // sets.
                sReport.UpdateIsJacketPiping();

                sReport.CreateVBoxes();

                // Jacket upgrades change the restraint and element tables only when jacketed
                // piping was found; the restraint table is upgraded before the element table.
                if (sReport.IsJacketPiping)
                {
                    sReport.TableUpgrade_CII_REST_TBLforJacketSupport();
                    sReport.TableUpgrade_CII_EL_TBLforJacketPiping();
                }

                // PCF tables are built after the jacket changes, so they see the upgraded element
                // and restraint data.
                sReport.CreatePCFTables(true, false);

                // The coordinate shift is skipped when no coordinates were read.
                if (sReport.CII_COOR_TBLs.Count() > 0)
                    CII_COOR_TBL.ShiftToFaciliteteGraphic(sReport.CII_COOR_TBLs);

                EL_PRITERO.UpdateMaxPipeOD(sReport.CII_EL_TBLs);

                // For this company, the force unit of the report must match the load unit set in
                // Options, or the run stops with an error.
                if (MyLicense.Company == Companies.EVNODOR)
                {
                    string loadunit = "";

                    // When the Options checkbox is on and the report force unit is "N." or "N",
                    // loads are taken as kilonewtons. For example, FUNITS "N." becomes "KN" and is
                    // then checked against kN_3.
                    if (config_SReport.CHKKN.ToBool() == true && (sReport.FUNITS == "N." || sReport.FUNITS == "N"))
                    {
                        loadunit = "KN";
                    }
                    else
                    {
                        // Otherwise the dots are removed and the text is upper-cased, so "lb."
                        // becomes "LB" and "N." becomes "N".
                        loadunit = sReport.FUNITS.Replace(".", "").ToUpper();
                    }


                    // Despite its name, this flag turns false when the two units differ, and false
                    // is what stops the run.
                    bool isConversionNeeded = true;

                    switch (loadunit)
                    {
                        case "N":
                        case "NEWTON":
                            if (LOADS_TBL.LOAD_UNIT_HW != ForceUnits.N_1)
                                isConversionNeeded = false;
                            break;
                        case "KN":
                            if (LOADS_TBL.LOAD_UNIT_HW != ForceUnits.kN_3)
                                isConversionNeeded = false;
                            break;
                        case "LB":
                        case "LBF":
                        case "LBS":
                            if (LOADS_TBL.LOAD_UNIT_HW != ForceUnits.lbf_0)
                                isConversionNeeded = false;
                            break;
                        case "KIP":
                        case "KIPS":
                            if (LOADS_TBL.LOAD_UNIT_HW != ForceUnits.kip_4)
                                isConversionNeeded = false;
                            break;
                        // Any unit text not listed above, for example "KGF", is expected to match
                        // kgf_2.
                        default:
                            if (LOADS_TBL.LOAD_UNIT_HW != ForceUnits.kgf_2)
                                isConversionNeeded = false;
                            break;
                    }

                    if (isConversionNeeded == false)
                    {
                        // Builds the unit name shown in the message. "KN" is shown as "kN", any
                        // unit starting with "LB" is shown as "lbf", and the rest are shown
                        // unchanged. For example, "LBS" is shown as "lbf".
                        string sloadunitNew = loadunit == "KN" ? "kN" : loadunit.StartsWith("LB") ? "lbf" : loadunit;

                        // The error is written to ErrMsg and the run is cancelled, so IsDataReady
                        // stays false.
                        ErrMsg = $"Load unit ({LOADS_TBL.LOAD_UNIT_HW.ToString().Split2("_").First()}) for load limits in Options is NOT compatible with the load unit ({sloadunitNew}) in the C2 report.";
                        e.Cancel = true;
                        return;
                    }
                }

                // Reached only when no step returned early, so readers can treat this flag as
                // proof that every table above was filled.
                sReport.IsDataReady = true;
            }
        }

        /// <summary>
        /// Handles the percentages and texts that DoWork passes to ReportProgress, and updates the
        /// progress bar and status label with them.
        /// </summary>
        private void bworker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pbProgress.Value = e.ProgressPercentage;

            // A null UserState leaves the previous status text in place.
            if (e.UserState != null) lblStatus.Content = e.UserState;
            
        }
    }
}
