/*
 * Reads a piping file's text lines and works out its line class, line number and area, with one
 * method for IDF records that carry numeric codes and one for PCF keyword lines. Both methods
 * first set the line class, then use a numeric option to pick where the line number and area come
 * from. Option 3 looks the file up in the reference-file table. Options 1 and 2 take an identifier
 * string, split it on a configured delimiter and read configured field positions, optionally
 * handing one field to MyFunctions to break apart. Results go back through ref parameters, with
 * underscores as placeholders when nothing is found, and the methods share no state.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using Spire.Pdf;
using Syncfusion.Windows.PdfViewer;
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DocumentFormat.OpenXml.Office2010.Excel;
using RalleTro.Properties;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using Syncfusion.UI.Tools;
using Syncfusion.Windows.Shared;
using System.Runtime.CompilerServices;
using Syncfusion.Windows.Interactivity;
using Xbim.Ifc;
using Xbim.IO.Xml;
using Syncfusion.UI.Xaml.TreeView.Engine;
using RalleTro.Tools.JalvalioPipingTool;
using DocumentFormat.OpenXml.Presentation;
using SPDFViewer.Properties;
using Syncfusion.Data.Extensions;
using Syncfusion.Windows.Controls.PdfViewer.Annotations;
using Syncfusion.UI.Xaml.Diagram.Layout;
using Xbim.IO.Xml.BsConf;
using Syncfusion.UI.Xaml.Diagram;
using Syncfusion.Data.Models;
using HelixToolkit.Wpf;
using OxyPlot.Wpf;
using OxyPlot.Series;

namespace SPDFViewer
{
    public partial class SPDF
    {
        /// <summary>
        /// Gets each IDF record's code from its trimmed Left(5) prefix and its value from the text
        /// after the fifth character. An option of 1 or 2 picks record code -6 or -7 as the
        /// identifier source. Any other value except 3, including an empty option, gives "-_-" as
        /// the line number and "_" as the area.
        /// </summary>
        public static void ReturnLineClassnNumberfrom_IDF(List<string> lStrings,
            string name_File2, List<RalleTro.Tools.REF_FILES_TBL> rEF_FILES_TBLs,
            string oPT_IDF_LINEID,bool isAreaUsed,
            string lINE_ID_DELIMITER, string lINE_ID_FLUID, string lINE_ID_SERIAL,
            string lINE_ID_AREA, string lINE_ID_SPLIT, string cMBLINE_ID_ORDER,
            string lINE_ID_START, string lINE_ID_LENGTH, string lINE_ID_LENGTH2,
            ref string aREA, ref string lINE_NO, ref string lINE_CLASS)
        {
            // The first record coded -11 or -26 supplies the class, and the Length > 6 test skips
            // lines too short to hold a value.
            var result = lStrings.Where(r => r.Length > 6 && new[] { "-11", "-26" }.Contains(r.Left(5).Trim())).FirstOrDefault();
            if (result != null)
            {
                lINE_CLASS = result.Right(result.Length - 5).Trim();
            }
            else
            {
                lINE_CLASS = "_";
            }
            // The empty-string test comes first, so ToInt32 only sees non-empty option text.
            if (oPT_IDF_LINEID != "" && oPT_IDF_LINEID.ToInt32() == 3)
            {
                // The file name is upper-cased but FILE_NAME is compared as stored, so only table
                // entries kept in upper case can match here.
                var f = rEF_FILES_TBLs.Where(r => r.FILE_NAME == name_File2.ToUpper()).FirstOrDefault();
                if (f == null)
                {
                    aREA = "_";
                    lINE_NO =  $"-_-";
                }
                else
                {
                    lINE_NO = f.LINENO;
                    // The table's area is used only when areas are enabled; otherwise it falls
                    // back to the "_" placeholder.
                    if(isAreaUsed)aREA = f.AREA;
                    else aREA = "_";
                }
            }
            else
            {
                string component = "";
                string n = "";
                if (oPT_IDF_LINEID != "" && oPT_IDF_LINEID.ToInt32() == 1)
                    n = "-6";
                else if (oPT_IDF_LINEID != "" && oPT_IDF_LINEID.ToInt32() == 2)
                    n = "-7";

                // An empty n means the option was neither 1 nor 2, so there is no record code to
                // search for.
                if (n == "")
                {
                    lINE_NO = "-_-";
                    aREA = "_";
                }
                else
                {
                    var found = false;
                    // The first matching record starts the identifier, and each following -1
                    // record is appended with no separator. The first other record longer than six
                    // characters ends the scan, while shorter lines are passed over without ending
                    // it. For example, values "P-10" and "01-A" join into "P-1001-A".
                    foreach (var item in lStrings)
                    {
                        if (!found && item.Length > 6 && item.Left(5).Trim() ==n)
                        {
                            component = item.Right(item.Length - 5).Trim();
                            found = true;
                        }
                        else if (found && item.Length > 6 && item.Left(5).Trim() == "-1")
                        {
                            component += item.Right(item.Length - 5).Trim();
                        }
                        else if (found && item.Length > 6 && item.Left(5).Trim() != "-1")
                        {
                            break;
                        }
                    }

                    // The "_-_" placeholder here marks a chosen record code that never appeared,
                    // unlike "-_-" for an unusable option.
                    if (component == "")
                    {
                        lINE_NO = $"_-_";
                        aREA = "_";
                    }
                    else
                    {
                        // This rewrites a leading fractional size so its inner hyphen is not read
                        // as a field break: "1-1/2-P-1001" becomes "1.1/2-P-1001", keeping
                        // everything after the six-character prefix.
                        if (component.StartsWith("1-1/2-"))
                        {
                            component= "1.1/2-" + component.Right(component.Length - 6);
                        }
                        else if (component.StartsWith("2-1/2-"))
                        {
                            component = "2.1/2-" + component.Right(component.Length - 6);
                        }
                        else if (component.StartsWith("3-1/2-"))
                        {
                            component = "3.1/2-" + component.Right(component.Length - 6);
                        }
                        // The default line number is the fluid field, a hyphen, then the serial
                        // field. If Split2 splits on a "-" delimiter, fluid index 1 and serial
                        // index 2 turn "1.1/2-P-1001-A1" into "P-1001".
                        var values = component.Split2(lINE_ID_DELIMITER);
                        lINE_NO = $"{values[lINE_ID_FLUID.ToInt32()]}-{values[lINE_ID_SERIAL.ToInt32()]}";
                        aREA = "_";
                        // When fluid and serial point at the same field and splitting is switched
                        // on, MyFunctions breaks that one field into parts. line_no_check reports
                        // whether it succeeded, and on failure the default line number stays.
                        if (lINE_ID_FLUID == lINE_ID_SERIAL && lINE_ID_SPLIT.ToBool())
                        {
                            var line_no_check = false;
                            var isAlberta = oPT_IDF_LINEID == "3";
                            string line = "_";
                            string serial = "_";
                            string fid = "_";
                            // The area is also cut out of that field only when areas are used and
                            // the area index matches it too; the order and second length only
                            // apply to this three-way split.
                            if (isAreaUsed && lINE_ID_FLUID == lINE_ID_AREA)
                            {
                                int order = cMBLINE_ID_ORDER.ToInt32();
                                MyFunctions.SplitFluidAndSerialAndArea(values[lINE_ID_FLUID.ToInt32()], isAlberta, order,
                                    lINE_ID_START.ToInt32(), lINE_ID_LENGTH.ToInt32(),
                                    lINE_ID_LENGTH2.ToInt32(), ref line_no_check, ref line, ref serial, ref fid);
                                if (line_no_check)
                                {
                                    lINE_NO = $"{line}-{serial}";
                                    aREA = fid;
                                }
                            }
                            else
                            {
                                MyFunctions.SplitFluidAndSerial(values[lINE_ID_FLUID.ToInt32()],
                                    lINE_ID_START.ToInt32(), lINE_ID_LENGTH.ToInt32(), ref line_no_check, ref line, ref serial);
                                if (line_no_check)
                                {
                                    lINE_NO = $"{line}-{serial}";
                                }
                            }

                        }
                        else
                        {
                            // With separate fields, the area is read straight from its own index,
                            // and only when areas are used.
                            if (isAreaUsed)
                            {
                                aREA = values[lINE_ID_AREA.ToInt32()];
                            }
                        }
                    }
                }

            }
        }
        /// <summary>
        /// This is the PCF counterpart of the IDF method. Option 3 uses the same table lookup.
        /// Options 1 and 2 parse a reference line the same way but without the fractional-size
        /// rewrite. Any other value reads the area, fluid and serial from separate component
        /// attribute lines.
        /// </summary>
        public static void ReturnLineClassnNumberfrom_PCF(List<string> lStrings,
            string name_File2, List<RalleTro.Tools.REF_FILES_TBL> rEF_FILES_TBLs,
            string oPT_PCF_LINEID,
            string aTT_PCF_LINEID, bool isAreaUsed,
            string lINE_ID_DELIMITER, string lINE_ID_FLUID, string lINE_ID_SERIAL,
            string lINE_ID_AREA, string lINE_ID_SPLIT, string cMBLINE_ID_ORDER,
            string lINE_ID_START, string lINE_ID_LENGTH, string lINE_ID_LENGTH2,
            string cOMP_PCF_AREA, string cOMP_PCF_FLUID, string cOMP_PCF_LINE,
            ref string aREA, ref string lINE_NO, ref string lINE_CLASS)
        {
            // The class is the first line starting with PIPING-SPEC, with that keyword removed.
            var result = lStrings.Where(r => r.Trim().StartsWith("PIPING-SPEC")).FirstOrDefault();
            if (result != null)
            {
                lINE_CLASS = result.Replace("PIPING-SPEC", "").Trim();
            }
            else
            {
                lINE_CLASS = "_";
            }
            if (oPT_PCF_LINEID != "" && oPT_PCF_LINEID.ToInt32() == 3)
            {
                // Here both names are upper-cased, so the match ignores case.
                var f = rEF_FILES_TBLs.Where(r => r.FILE_NAME.ToUpper() == name_File2.ToUpper()).FirstOrDefault();
                if (f == null)
                {
                    aREA = "_";
                    lINE_NO = $"-_-";
                }
                else
                {
                    lINE_NO = f.LINENO;
                    if (isAreaUsed) aREA = f.AREA;
                    else aREA = "_";
                }
            }
            else if (oPT_PCF_LINEID != "" && (oPT_PCF_LINEID.ToInt32() == 1 || oPT_PCF_LINEID.ToInt32() == 2))
            {
                string pipingRef = "";
                // Option 2 looks for a configurable attribute keyword, and Replace removes that
                // keyword together with its trailing space.
                if (oPT_PCF_LINEID.ToInt32() == 2)
                {
                    var pipingD = lStrings.Where(r => r.Trim().StartsWith(aTT_PCF_LINEID)).FirstOrDefault();
                    if (pipingD != null)
                    {
                        pipingRef = pipingD.Replace($"{aTT_PCF_LINEID} ", "").Trim();
                    }
                }
                else
                {
                    // Option 1 tests StartsWith on the untrimmed line, so an indented
                    // PIPELINE-REFERENCE line does not match.
                    var pipingD = lStrings.Where(r => r.StartsWith("PIPELINE-REFERENCE ")).FirstOrDefault();
                    if (pipingD != null)
                    {
                        pipingRef = pipingD.Replace($"PIPELINE-REFERENCE ", "").Trim();
                    }
                }
                // If no reference line is found, placeholders are returned.
                if (pipingRef == "")
                {
                    lINE_NO = $"_-_";
                    aREA = "_";
                    // Returning early keeps the line class that was already set.
                    return;
                }
                // From here the parsing matches the IDF path: the fluid and serial fields by
                // default, and an optional split of a shared field through MyFunctions.
                var values = pipingRef.Split2(lINE_ID_DELIMITER);
                lINE_NO = $"{values[lINE_ID_FLUID.ToInt32()]}-{values[lINE_ID_SERIAL.ToInt32()]}";
                aREA = "_";
                if (lINE_ID_FLUID == lINE_ID_SERIAL && lINE_ID_SPLIT.ToBool())
                {
                    var line_no_check = false;
                    var isAlberta = oPT_PCF_LINEID == "3";
                    string line = "_";
                    string serial = "_";
                    string fid = "_";
                    if (isAreaUsed && lINE_ID_FLUID == lINE_ID_AREA)
                    {
                        int order = cMBLINE_ID_ORDER.ToInt32();
                        MyFunctions.SplitFluidAndSerialAndArea(values[lINE_ID_FLUID.ToInt32()], isAlberta, order,
                            lINE_ID_START.ToInt32(), lINE_ID_LENGTH.ToInt32(),
                            lINE_ID_LENGTH2.ToInt32(), ref line_no_check,
                                            ref line, ref serial, ref fid);
                        if (line_no_check)
                        {
                            lINE_NO = $"{line}-{serial}";
                            aREA = fid;
                        }
                    }
                    else
                    {
                        MyFunctions.SplitFluidAndSerial(values[lINE_ID_FLUID.ToInt32()],
                            lINE_ID_START.ToInt32(), lINE_ID_LENGTH.ToInt32(), ref line_no_check, ref line, ref serial);
                        if (line_no_check)
                        {
                            lINE_NO = $"{line}-{serial}";
                        }
                    }

                }
                else
                {
                    // The area is read from its own field only when areas are enabled; otherwise
                    // it stays "_".
                    if (Convert.ToBoolean(isAreaUsed))
                    {
                        aREA = values[lINE_ID_AREA.ToInt32()];
                    }
                }
            }
            else
            {
                // Reached for any option other than 1, 2 or 3, including an empty one. When areas
                // are disabled, aREA is not assigned and keeps the caller's value.
                if (isAreaUsed)
                {
                    var ar = lStrings.Where(r => r.Trim().StartsWith(cOMP_PCF_AREA)).FirstOrDefault();
                    if (ar != null)
                    {
                        aREA = ar.Replace(cOMP_PCF_AREA, "").Trim();
                    }
                    else
                    {
                        // If no line starts with the full keyword, the search is retried with
                        // "COMPONENT-" removed. Reassigning the parameter only changes this call's
                        // copy.
                        cOMP_PCF_AREA = cOMP_PCF_AREA.Replace("COMPONENT-", "");
                        var f = lStrings.Where(r => r.Trim().StartsWith(cOMP_PCF_AREA)).FirstOrDefault();
                        if (f != null)
                        {
                            aREA = f.Replace(cOMP_PCF_AREA, "").Trim();
                        }
                        else
                        {
                            aREA = "_";
                        }
                    }
                }
                // The fluid value becomes the first part of the line number, or "_" if neither
                // form of the keyword is found.
                var fluid = lStrings.Where(r => r.Trim().StartsWith(cOMP_PCF_FLUID)).FirstOrDefault();
                if (fluid != null)
                {
                    lINE_NO = fluid.Replace(cOMP_PCF_FLUID, "").Trim();
                }
                else
                {
                    cOMP_PCF_FLUID = cOMP_PCF_FLUID.Replace("COMPONENT-", "");
                    var f = lStrings.Where(r => r.Trim().StartsWith(cOMP_PCF_FLUID)).FirstOrDefault();
                    if (f != null)
                    {
                        lINE_NO = f.Replace(cOMP_PCF_FLUID, "").Trim();
                    }
                    else
                    {
                        lINE_NO = "_";
                    }
                }
                // The serial is appended after a hyphen. A missing serial gives "fluid-_", so when
                // both are missing the result is "_-_".
                var serial = lStrings.Where(r => r.Trim().StartsWith(cOMP_PCF_LINE)).FirstOrDefault();
                if (serial != null)
                {
                    lINE_NO = $"{lINE_NO}-{serial.Replace(cOMP_PCF_LINE, "").Trim()}";
                }
                else
                {
                    cOMP_PCF_LINE = cOMP_PCF_LINE.Replace("COMPONENT-", "");
                    var f = lStrings.Where(r => r.Trim().StartsWith(cOMP_PCF_LINE)).FirstOrDefault();
                    if (f != null)
                    {
                        lINE_NO = $"{lINE_NO}-{f.Replace(cOMP_PCF_LINE, "").Trim()}";
                    }
                    else
                    {
                        lINE_NO = $"{lINE_NO}-_";
                    }
                }
            }
        }
    }
}
