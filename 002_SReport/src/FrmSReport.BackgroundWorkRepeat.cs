/*
 * Runs on a BackgroundWorker thread to turn the lines of a CAESAR II text report into the tables
 * held by sReport, stage by stage in a fixed order, reporting a percentage and a status text
 * before each stage. Each stage checks for cancellation before it runs and checks ErrMsg after it;
 * either one sets e.Cancel and returns, so IsDataReady, cleared at the start, becomes true only
 * when every stage has passed. Some output stages depend on a license item, and they read from
 * C2SpreadsheetReport instead of the text when that is set. After parsing, derived tables are
 * built and, for one company, the report's force unit is checked against the load-limit unit from
 * Options. bworker_ProgressChanged puts the reported values on the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RalleTro;
using RalleTro.Extensions;

namespace S_Report {
  public partial class FrmSReport {
    private void bworker_DoWork(object sender, DoWorkEventArgs e) {
      // The argument must be a List<string>. The cast keeps the same list object, so the trimming
      // below changes the caller's list too.
      textlines = (List<string>)e.Argument;
      // Cleared first so that any early return leaves the data marked as not ready.
      sReport.IsDataReady = false;
      Int32 i = 0;

      for(Int32 j = 0; j < textlines.Count; j++) textlines[j] = textlines[j].Trim();
      // The echo is taken from the trimmed lines before any table is filled.
      Tools.SReport.C2Input_Echo = sReport.GetC2Input_Echo( textlines );

      (sender as BackgroundWorker).ReportProgress(i = 15, "Reading Units...");
      if((sender as BackgroundWorker).CancellationPending) { e.Cancel = true; return; }
      // ErrMsg is a field passed by ref and is not cleared here, so it must be empty when the
      // worker starts, or this first check cancels the run.
      sReport.TableFill_INPUT_UNITS_CAESARII(textlines, ref ErrMsg); if(ErrMsg != "") { e.Cancel = true; return; }

      (sender as BackgroundWorker).ReportProgress(i = 16, "Reading Controls...");
      if((sender as BackgroundWorker).CancellationPending) { e.Cancel = true; return; }
      sReport.TableFill_VERSIONS_CAESARII(textlines, ref ErrMsg); if(ErrMsg != "") { e.Cancel = true; return; }

      (sender as BackgroundWorker).ReportProgress(i = 20, "Reading Inputs...");
      if((sender as BackgroundWorker).CancellationPending) { e.Cancel = true; return; }
      sReport.TableFill_INPUTS_CAESARII(textlines, ref ErrMsg); if(ErrMsg != "") { e.Cancel = true; return; }

      // Runs after the inputs are read, because it upgrades the element table those inputs fill.
      sReport.TableUpgrade_EL_NAME_CAESARII();
      sReport.TableFill_HGR_OPTIONS_FROM_OUT(textlines, ref ErrMsg); if(ErrMsg != "") { e.Cancel = true; return; }
      sReport.TableFill_CII_EXEC_FROM_OUT(textlines, ref ErrMsg); if(ErrMsg != "") { e.Cancel = true; return; }

      // Company-specific processing runs only when at least one element has EL_REF_PSIZE "-1" and
      // EL_MATCODE 20. For COSMOSPB the project name must also match.
      if(Tools.MyLicense.Company == Tools.Companies.COSMOSPB && Tools.MyLicense.PRJ_NAME == "HSC_COSMOS") {
        if(sReport.CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20).Count() > 0)
          sReport.ProcessforFRPODforHWENC();
      }
      else if(Tools.MyLicense.Company == Tools.Companies.SGC && sReport.CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20).Count() > 0) {
        sReport.ProcessforFRPODforSGC();
      }

      sReport.ModifyUndergroundSupports();

      // Support loads are read only with the CoolingLoadDetail license. The source is the text
      // lines when no spreadsheet report is loaded, and the Excel report otherwise.
      if(License_SReport.Licensed_Items.Contains(Tools.Licenses.CoolingLoadDetail)) {
        (sender as BackgroundWorker).ReportProgress(i = 40, "Reading Support Loads...");
        if((sender as BackgroundWorker).CancellationPending) {
          e.Cancel = true;
          return;
        }

        if(C2SpreadsheetReport == null)
          sReport.TableFill_OUTPUT_RESTRAINTS_CAESARII(textlines, ref ErrMsg);
        else
          Tools.C2ExcelReport.TableFill_OUTPUT_RESTRAINTS_CAESARII_Excel(C2SpreadsheetReport, sReport, ref ErrMsg);

        if(ErrMsg != "") {
          e.Cancel = true;
          return;
        }
      }

      // Runs whether or not the licensed output block above ran.
      sReport.TableFill_OUTPUT_RESTRAINTS_CAESARII_forInput(ref ErrMsg);
      
      (sender as BackgroundWorker).ReportProgress(i = 45, "Reading Coordinates...");
      if((sender as BackgroundWorker).CancellationPending) { e.Cancel = true; return; }
      sReport.TableFill_COORD_CAESARII(textlines, ref ErrMsg); if(ErrMsg != "") { e.Cancel = true; return; }

      (sender as BackgroundWorker).ReportProgress(i = 45, "Reading Load Cases...");
      if((sender as BackgroundWorker).CancellationPending) { e.Cancel = true; return; }
      sReport.TableFill_LCASES_TBL_CAESARII(textlines, ref ErrMsg); if(ErrMsg != "") { e.Cancel = true; return; }

      (sender as BackgroundWorker).ReportProgress(i = 47, "Identifying Rigid Body Types...");
      if((sender as BackgroundWorker).CancellationPending) { e.Cancel = true; return; }
      // Uses the element and restraint tables filled by the stages above, so it must come after
      // them.
      Tools.CII_RIGID_TBL.FindRBTypes_CAESARII(sReport.INPUT_UNITS_TBL.DIAMETER, sReport.EndNodes, sReport.CII_EL_TBLs, sReport.CII_REST_TBLs, sReport.CII_RIGID_TBLs);

      if(ErrMsg != "") { e.Cancel = true; return; }
      if(License_SReport.Licensed_Items.Contains(Tools.Licenses.CoolingLoadDetail)) {
        (sender as BackgroundWorker).ReportProgress(i = 55, "Reading Element Forces / Moments...");
        if((sender as BackgroundWorker).CancellationPending) {
          e.Cancel = true;
          return;
        }
        if(C2SpreadsheetReport == null)
          sReport.TableFill_OUTPUT_GLOBAL_ELEMENT_FORCES_CAESARII(textlines, ref ErrMsg);
        else
          Tools.C2ExcelReport.TableFill_OUTPUT_GLOBAL_ELEMENT_FORCES_CAESARII_Excel(C2SpreadsheetReport, sReport, ref ErrMsg);

        if(ErrMsg != "") {
          e.Cancel = true;
          return;
        }
      }

      if(License_SReport.Licensed_Items.Contains(Tools.Licenses.CoolingLoadDetail)) {
        (sender as BackgroundWorker).ReportProgress(i = 60, "Reading Displacements...");
        if((sender as BackgroundWorker).CancellationPending) {
          e.Cancel = true;
          return;
        }
        if(C2SpreadsheetReport == null)
          sReport.TableFill_OUTPUT_DISPLACEMENTS_CAESARII(textlines, ref ErrMsg, pbProgress);
        else
          Tools.C2ExcelReport.TableFill_OUTPUT_DISPLACEMENTS_CAESARII_Excel(C2SpreadsheetReport, sReport, ref ErrMsg);

        if(ErrMsg != "") {
          e.Cancel = true;
          return;
        }
      }
      (sender as BackgroundWorker).ReportProgress(i = 80, "Reading Hanger Data...");
      
      if((sender as BackgroundWorker).CancellationPending) { e.Cancel = true; return; }
      if(ErrMsg != "") { e.Cancel = true; return; }

      (sender as BackgroundWorker).ReportProgress(i = 95, "Reading Nozzle Data...");
      if((sender as BackgroundWorker).CancellationPending) { e.Cancel = true; return; }
      sReport.TableFill_L_NOZZLES_CAESARII(ref ErrMsg); if(ErrMsg != "") { e.Cancel = true; return; }
      (sender as BackgroundWorker).ReportProgress(i = 96, "Reading Stresses...");
      if((sender as BackgroundWorker).CancellationPending) { e.Cancel = true; return; }
      sReport.TableFill_STRESSES_CAESARII(textlines, ref ErrMsg); if(ErrMsg != "") { e.Cancel = true; return; }


      (sender as BackgroundWorker).ReportProgress(i = 98, "Updating Flange Data...");
      if((sender as BackgroundWorker).CancellationPending) { e.Cancel = true; return; }
      sReport.TableFill_FLANGE_CAESARII(ref ErrMsg); if(ErrMsg != "") { e.Cancel = true; return; }


      (sender as BackgroundWorker).ReportProgress(i = 98, "Updating Displacement Data...");
      if((sender as BackgroundWorker).CancellationPending) { e.Cancel = true; return; }
      sReport.TableFill_DISPLACEMENTS_TBL(); if(ErrMsg != "") { e.Cancel = true; return; }

      (sender as BackgroundWorker).ReportProgress(i = 99, "Upgrading Support Types...");
      if((sender as BackgroundWorker).CancellationPending) { e.Cancel = true; return; }
      sReport.TableUpgrade_INPUT_RESTRAINTS_CAESARII(sReport.IsForSGen); if(ErrMsg != "") { e.Cancel = true; return; }

      // The flag is reset to false first, so it stays false whenever sPDFs has entries.
      sReport.IsLineNoIntegral = false;
      if(sPDFs.Count == 0) {
        List<string> li = new List<string>();
        li.RemoveAll(r => r == "UNKNOWN");
        sReport.IsLineNoIntegral = true;
        if(li.Count > 0) {
          sReport.IsLineNoIntegral = false;
        }
      }

      // The jacket flag must be updated before the block below, which reads it to decide on the
      // jacket table upgrades.
      sReport.UpdateIsJacketPiping();

      sReport.CreateVBoxes();
      if(sReport.IsJacketPiping) { sReport.TableUpgrade_CII_REST_TBLforJacketSupport(); sReport.TableUpgrade_CII_EL_TBLforJacketPiping(); }
      sReport.CreatePCFTables(true, false);

      // Coordinates are shifted only when there are any.
      if(sReport.CII_COOR_TBLs.Count() > 0) Tools.CII_COOR_TBL.ShiftToFaciliteteGraphic(sReport.CII_COOR_TBLs);
      Tools.EL_PRITERO.UpdateMaxPipeOD(sReport.CII_EL_TBLs);

      // For COSMOSPB the report's force unit must match the unit set for load limits in Options.
      // If they differ, the run is cancelled with an error message.
      if(Tools.MyLicense.Company == Tools.Companies.COSMOSPB) {
        string u = "";
        // Example: with CHKKN set and FUNITS "N.", u becomes "KN", so LOAD_UNIT_HW must be
        // KiloNEWTON. Without CHKKN, "N." becomes "N" and must match NEWTON. A value such as "lb."
        // becomes "LB" and needs lbs.
        if(config_SReport.CHKKN.ToBool() && (sReport.FUNITS == "N." || sReport.FUNITS == "N"))
          u = "KN";
        else
          u = sReport.FUNITS.Replace(".", "").ToUpper();
        Boolean UnitsMatcc = true;
        switch(u) {
        case "N":
        case "NEWTON":
          if(Tools.LOADS_TBL.LOAD_UNIT_HW != Tools.ForceUnits.NEWTON) UnitsMatcc = false;
          break;
        case "KN":
          if(Tools.LOADS_TBL.LOAD_UNIT_HW != Tools.ForceUnits.KiloNEWTON) UnitsMatcc = false;
          break;
        case "LB":
        case "LBF":
        case "LBS":
          if(Tools.LOADS_TBL.LOAD_UNIT_HW != Tools.ForceUnits.lbs) UnitsMatcc = false;
          break;
        case "KIP":
        case "KIPS":
          if(Tools.LOADS_TBL.LOAD_UNIT_HW != Tools.ForceUnits.KIP) UnitsMatcc = false;
          break;
        // Any unit not listed, including an empty FUNITS, is treated as needing kgf.
        default:
          if(Tools.LOADS_TBL.LOAD_UNIT_HW != Tools.ForceUnits.kgf) UnitsMatcc = false;
          break;
        }
        if(!UnitsMatcc) {
          // Display form for the message: "KN" becomes "kN", anything starting with "LB" becomes
          // "lbf", and any other unit is shown as computed.
          string unin = u == "KN" ? "kN" : u.StartsWith("LB") ? "lbf" : u;
          ErrMsg = "Load unit (" + Tools.LOADS_TBL.LOAD_UNIT_HW.ToString().Split2("_").First() + ") for load limits in Options is NOT compatible with the load unit (" + unin + ") in the C2 report.";
          e.Cancel = true;
          return;
        }
      }
      // Reached only after every stage and the unit check have passed.
      sReport.IsDataReady = true;
    }

    /// <summary>
    /// BackgroundWorker raises this event through the synchronization context captured when the
    /// work started. With a UI caller it therefore runs on the UI thread and can set the controls.
    /// </summary>
    private void bworker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
      pbProgress.Value = e.ProgressPercentage;
      // A null UserState keeps the previous status text.
      if(e.UserState != null) lblStatus.Content = e.UserState;
    }
  }
}
