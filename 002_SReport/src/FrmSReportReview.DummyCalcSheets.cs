/*
 * Exports trunnion calculation sheets to an Excel workbook through the Open XML SDK. The export
 * handler picks a metric or imperial template from sReport.FUNITS2 and checks three things: that
 * the template exists, that its name marks a unit system, and that its "Calculation sheet" carries
 * the expected title in B3. It then asks the user for a target path and copies the template there.
 * Into the copy it adds a list sheet and clones the calculation sheet once per entry in
 * sReport.DUMMY_CALC_TBLs, filling each clone with values converted into the template's units.
 * Finally it hides the template sheet, flags the workbook for recalculation on load and opens it
 * through the shell.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;
using System.Data;
using System.Runtime.InteropServices;
using S_Report;
using System.Linq;
using Microsoft.Win32;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml;

namespace S_Report
{
    public partial class FrmSReportReview : System.Windows.Window
    {
        /// <summary>
        /// Each failed check shows a message and returns before anything is written, so a target
        /// file is created only after the template passes every check and the user confirms a path.
        /// </summary>
        private void cmdExportDummyCalcSheets_Click(object sender, RoutedEventArgs e)
        {
            // With no calculation entries there is nothing to clone, so the user is told and the
            // export stops here.
            if (sReport.DUMMY_CALC_TBLs.Count() == 0)
            {
                System.Windows.MessageBox.Show("No trunnion calcuation is available.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            /* Select the template according to whether the report uses METRIC or IMPERIAL units */

            var TrunnionCalculationTemplateFullName = sReport.FUNITS2.ToUpper().Contains("N") ? DUMMY_CALC_TBL.PATH_DUMMYCALCTEMPLATE_METRIC : DUMMY_CALC_TBL.PATH_DUMMYCALCTEMPLATE_IMPERIAL;
            // The choice above takes the metric path whenever the upper-cased FUNITS2 contains an
            // N, and the imperial path otherwise. A missing template file ends the export.
            if (!File.Exists(TrunnionCalculationTemplateFullName))
            {
                string smessage = "Template file " + Path.GetFileName(TrunnionCalculationTemplateFullName) + " doesn't exist.";
                smessage += "\r\nPlease reach out to ExoStress amain.";
                System.Windows.MessageBox.Show(smessage, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            else
            {
                string TrunnionCalculationTemplateFileName = Path.GetFileName(TrunnionCalculationTemplateFullName).ToUpper();
                // From here on, the template's file name, not FUNITS2, decides the output units. A
                // template whose name carries neither marker is therefore refused instead of being
                // exported with an unknown unit system.
                if (!TrunnionCalculationTemplateFileName.Contains("-IMPERIAL") && !TrunnionCalculationTemplateFileName.Contains("-METRIC"))
                {
                    string smessage = "File " + Path.GetFileName(TrunnionCalculationTemplateFullName) + " doesn't seem valid template file";
                    smessage += "\r\nFile name should include 'METRIC' or 'IMPERIAL'.";
                    smessage += "\r\nPlease select valid template file.";
                    System.Windows.MessageBox.Show(smessage, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                else
                {
                    // Opening file and checking 'Calculation sheet' exists in the file
                    using (SpreadsheetDocument spreadSheetDocument = SpreadsheetDocument.Open(TrunnionCalculationTemplateFullName, false))
                    {
                        // The template is opened read-only just to validate it. The using block
                        // closes it before File.Copy reads it again.
                        WorkbookPart workbookPart = spreadSheetDocument.WorkbookPart;
                        // The sheet is looked up by its exact, case-sensitive name. If it is
                        // absent, singleSheet is null, B3 is never read, and the check below
                        // fails.
                        Sheet singleSheet = workbookPart.Workbook.Descendants<Sheet>()
                                                        .FirstOrDefault(s => s.Name != null && s.Name.Value.Equals("Calculation sheet"));

                        string targetSheetCellValue = null;
                        if (singleSheet != null)
                        {
                            targetSheetCellValue = MyExcel.GetCellValue(spreadSheetDocument, singleSheet, "B3");
                        }

                        // A null cell value (no sheet, or an empty B3) and a B3 text without the
                        // expected title both reject the file.
                        if (targetSheetCellValue == null || !targetSheetCellValue.Contains("KELLOGG TRUNNION"))
                        {
                            string smessage = "File " + TrunnionCalculationTemplateFileName + " is not Trunnion Calculation Template.";
                            smessage += "\r\nIt doesn't have the sheet [Calculation sheet].";
                            System.Windows.MessageBox.Show(smessage, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                    } // end of opening Template file and checking 'Calculation sheet'

                    // now set target file name for outputs
                    var sfd = new SaveFileDialog();
                    sfd.Title = "Trunnion Calculation File Name";
                    sfd.InitialDirectory = sReport.ReportFileDirectory.ReturnDefaultFolderifNotExists();
                    sfd.Filter = "Excel File (*.xlsx)|*.xlsx";
                    // The suggested name embeds the report file's name without its extension.
                    sfd.FileName = "Trunnion Calculation [KS-PE-CAL-0015] for (" + Path.GetFileNameWithoutExtension(sReport.ReportFileFullPath) + ").xlsx";

                    // The path stays empty when the dialog is cancelled, and the check after the
                    // dialog block turns that into a silent return.
                    var sTargetFileFullPath = "";
                    if (sfd.ShowDialog() == true)
                    {
                        sTargetFileFullPath = sfd.FileNames[0];
                        // A file held open elsewhere could not be overwritten by File.Copy or
                        // reopened for editing, so the user must close it first.
                        if (MyFunctions.IsFileExistsAndInUsebyOther(sTargetFileFullPath) == true)
                        {
                            string smessage = "Please close the file, [" + Path.GetFileName(sTargetFileFullPath) + "] from Excel";
                            smessage += "\r\nThen, try again.";
                            System.Windows.MessageBox.Show(smessage, "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                    }
                    if (sTargetFileFullPath == "") return;
                    // Overwriting is allowed because the user has already confirmed this path in
                    // the dialog. All later edits go to this copy and leave the template
                    // untouched.
                    File.Copy(TrunnionCalculationTemplateFullName, sTargetFileFullPath, true);

                    // Reopening the copy for editing finds the same Calculation sheet, which is
                    // the source of every clone and is hidden at the end.
                    using (var spreadSheetDocument = SpreadsheetDocument.Open(sTargetFileFullPath, isEditable: true)) // false for read-only
                    {
                        var workbookPart = spreadSheetDocument.WorkbookPart;
                        var singleSheet = workbookPart.Workbook.Descendants<Sheet>()
                                                  .FirstOrDefault(s => s.Name != null && s.Name.Value.Equals("Calculation sheet"));
                        Sheets sheets = workbookPart.Workbook.Sheets;

                        // The sorted list is written back into sReport, so the list sheet and any
                        // later use of DUMMY_CALC_TBLs see the entries in CALCNAME order. The
                        // sheets below, however, are cloned in NODE order.
                        sReport.DUMMY_CALC_TBLs = sReport.DUMMY_CALC_TBLs.OrderBy(r => r.CALCNAME).ToList();
                        // Every target unit follows the template name. A name with -IMPERIAL gives
                        // inch, lbf, in-lbf, psi and °F; any other accepted name gives mm, kN,
                        // kN-m, MPa and °C.
                        var LengthUnit = TrunnionCalculationTemplateFileName.Contains("-IMPERIAL") ?
                                                                Unit_Ls.inch : //For INCH
                                                                Unit_Ls.mm;       // for mm

                        var ForceUnit = TrunnionCalculationTemplateFileName.Contains("-IMPERIAL") ?
                                                                ForceUnits.lbf_0 : //For Lb
                                                                ForceUnits.kN_3;       // for kN
                        var MomentUnit = TrunnionCalculationTemplateFileName.Contains("-IMPERIAL") ?
                                                                MomentUnits.lbf_in_4 : //For Lb (inch-lb)
                                                                MomentUnits.kN_m_3;       // for mm (kN-m)
                        var PressureUnit = TrunnionCalculationTemplateFileName.Contains("-IMPERIAL") ?
                                                                PressureUnits.psi_0 :
                                                                PressureUnits.MPa_4;

                        var StressUnit = TrunnionCalculationTemplateFileName.Contains("-IMPERIAL") ?
                                                                StressUnits.psi_0 :
                                                                StressUnits.MPa_4;       // for MPa
                        var TemperatureUnit = TrunnionCalculationTemplateFileName.Contains("-IMPERIAL") ?
                                                                TemperatureUnits.F_0 :
                                                                TemperatureUnits.C_1;       // for F (otherwise C)
                        // Each factor converts from the unit DUMMY_CALC_TBL declares for its
                        // values to the template's unit. Lengths, forces, pressure and allowable
                        // stress are simply multiplied by their factor, while temperature needs
                        // the offset handled separately.
                        var lengthConvertFactor = Units.GetLengthConvertF(DUMMY_CALC_TBL.LengthUnit, LengthUnit);
                        var forceConvertFactor = Units.GetForceConvertF(DUMMY_CALC_TBL.ForceUnit, ForceUnit);
                        var momentConvertFactor = Units.GetMomentConvertF(DUMMY_CALC_TBL.MomentUnit, MomentUnit);
                        var pressureConvertFactor = Units.GetPressureConvertF(DUMMY_CALC_TBL.PressureUnit, PressureUnit);
                        var stressConvertFactor = Units.GetStressConvertF(DUMMY_CALC_TBL.StressUnit, StressUnit);
                        var temperatureConvertFactor = Units.GetTemperatureConvertF(DUMMY_CALC_TBL.TemperatureUnit, TemperatureUnit);

                        // The list sheet is added before the per-calculation sheets, so it comes
                        // ahead of them in the workbook.
                        // The run pipe's material description and the stress ratio of each
                        // calculation are worked out before the sheets are written.
                        var rEVIEW_DUMMY_TBLs = new List<REVIEW_DUMMY_TBL>();
                        // Both calls must come before AddDummyCalcListSheet, which receives the
                        // same entries after CalculateStressRatio has processed them with
                        // rEVIEW_DUMMY_TBLs and REST_NOTE_TBLs.
                        REVIEW_DUMMY_TBL.TableFill(sReport, rEVIEW_DUMMY_TBLs, false);
                        DUMMY_CALC_TBL.CalculateStressRatio(sReport.DUMMY_CALC_TBLs, rEVIEW_DUMMY_TBLs, sReport.REST_NOTE_TBLs);
                        var singleListSheet = MyExcel.AddDummyCalcListSheet(workbookPart, "Calculation List", sReport.DUMMY_CALC_TBLs);

                        foreach (var myDummy in sReport.DUMMY_CALC_TBLs.OrderBy(r => r.NODE))
                        {
                            // Each clone is copied from the template sheet and named after the
                            // entry's CALCNAME, so the template sheet must still be present and
                            // unfilled at this point.
                            var newSheet = MyExcel.CopySheetWithinWorkbook(spreadSheetDocument, singleSheet.Name, myDummy.CALCNAME, true);
                            // Each pair names a template cell and the value written there. Sizes
                            // get an inch mark appended to the NPS text. E12 drops the line-area
                            // prefix and its dash when LINE_AREA is "_" or "N/A", so only LINE_NO
                            // is shown.
                            List<ValueTuple<String, object>> celllocation_Values = new List<(string, object)>()
                            {
                                ("E6",   sReport.PRJ_NAME),
                                ("E9",   myDummy.STRESSFILE),
                                ("E12", (myDummy.LINE_AREA != "_" && myDummy.LINE_AREA != "N/A" ? myDummy.LINE_AREA + "-" : "") + myDummy.LINE_NO),
                                ("I12",  myDummy.NODE),
                                ("K17",  myDummy.EL_TBL_RUN.EL_REF_PIPESPEC),
                                ("K18",  myDummy.EL_TBL_RUN.EL_REF_PSIZE.PSize_NPS() + "\""),
                                ("K19",  myDummy.EL_TBL_RUN.EL_OD * lengthConvertFactor),
                                ("K20",  myDummy.EL_TBL_RUN.EL_THK * lengthConvertFactor),
                                ("K21",  myDummy.EL_TBL_RUN.EL_CA * lengthConvertFactor),
                                ("K22",  myDummy.RPAD_THK * lengthConvertFactor),
                                ("K25",  myDummy.EL_TBL_DUMMY.EL_REF_PSIZE.PSize_NPS() + "\""),
                                ("K26",  myDummy.EL_TBL_DUMMY.EL_OD * lengthConvertFactor),
                                ("K27",  myDummy.EL_TBL_DUMMY.EL_THK * lengthConvertFactor),
                                ("K28",  myDummy.DUMMYLEN * lengthConvertFactor),
                                ("K30",  myDummy.LOAD_W * forceConvertFactor),
                                ("K31",  myDummy.LOAD_WL * forceConvertFactor),
                                ("K32",  myDummy.LOAD_WC * forceConvertFactor),
                                ("K36",  myDummy.DP * pressureConvertFactor),
                                ("K37",  (temperatureConvertFactor == 1 ? myDummy.DT
                                                                        : temperatureConvertFactor > 1 ? (myDummy.DT * temperatureConvertFactor) + 32
                                                                                                      : (myDummy.DT - 32) * temperatureConvertFactor)),
                                ("K38",  myDummy.DUMMY_RUN_MATDESC),
                                ("K39",  myDummy.ALLOW * stressConvertFactor),
                                ("D67",  DateTime.Now.ToString("yyyy-MM-dd")),
                            };

                            // K37 in the list above converts temperature by the size of the
                            // factor. A factor of 1 keeps DT. A factor above 1 is treated as °C to
                            // °F, so 1.8 turns 100 into 100 × 1.8 + 32 = 212. A factor below 1 is
                            // treated as °F to °C, so 5/9 turns 212 back into 100.
                            MyExcel.FillDummyCalcSheet(newSheet, celllocation_Values);
                        }
                        // Set the hyperlink and hide cell
                        MyExcel.ActivateSingleSheet(workbookPart, singleListSheet);
                        // Hiding comes only after every clone has been copied from this sheet.
                        singleSheet.State = SheetStateValues.Hidden;
                        // Set to recalculate the workbook
                        workbookPart.Workbook.CalculationProperties = new CalculationProperties { FullCalculationOnLoad = true };
                        // The SDK writes values without evaluating formulas, so
                        // FullCalculationOnLoad makes Excel compute the sheets when the file is
                        // opened. Save commits the workbook part.
                        workbookPart.Workbook.Save();
                        ProcessStartInfo startInfo = new ProcessStartInfo
                        {
                            FileName = sTargetFileFullPath,
                            UseShellExecute = true
                        };
                        // UseShellExecute hands the .xlsx to the shell, so the program associated
                        // with that file type opens the new workbook.
                        Process.Start(startInfo);
                        return;
                    }
                }
            }
        }

        private void cmdSelectDummyCalcTemplate_Click(object sender, RoutedEventArgs e)
        {
        }

        
        /// <summary>
        /// Passes a fixed web address to the shell so the default browser shows it. The method
        /// returns without waiting for that process.
        /// </summary>
        private void cmdGotoPrivalorKS_Click(object sender, RoutedEventArgs e)
        {
            // Open a uniform resource locator (URL), and optionally pass arguments
            // to a registered handler that processes URLs, using the operating-system
            // shell. The process can be anything that the shell can open. 
            // UseShellExecute = true --> Use this in .netCore:
            string Url = "https://knowledge.example/sites/Knowledge_Management/techs/Lists/ts1Old/DispForm.aspx?ID=546";
            Process.Start(new ProcessStartInfo { FileName = Url, UseShellExecute = true });
        }
    }
}
