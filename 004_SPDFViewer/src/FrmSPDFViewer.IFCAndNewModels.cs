/*
 * Builds models and change data for two sets of piping isometric PDF records, spreading the work
 * per record with Parallel.ForEach. For each IFC record, its ISO source file is read, a line ID is
 * extracted by a parser chosen from the file extension (IDF or PCF), and an SGenM model is built
 * and processed, with its VBox merged into the record's VBox. Stress report records are processed
 * and matched to IFC records by overlap, and the matched reports go to ModelComparison to set each
 * IFC record's layout and support change flags. NEW records get their attributes read and a model
 * built unless their source serves several records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Threading.Tasks;
using System.IO;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using RalleTro.S_GenM;

namespace SPDFViewer
{
    /// <summary>
    /// FrmSPDFViewer.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmSPDFViewer : Window
    {
        #region IFC Models

        private void ProcessIFCsPDFs(List<REF_FILES_TBL> rEF_FILES_TBLs)
        {
            // Each iteration writes only to its own record, while REST_MAPP_TBLs and
            // USER_REST_TBLs are handed by reference to every model.
            Parallel.ForEach((IEnumerable<SPDF>)this.sPDFs_IFC, _sPDF_IFC =>
            {
                string isoSource = File.ReadAllText(_sPDF_IFC.Path_ISOSource, Encoding.UTF8);
                // Only CRLF splits lines, so a file with LF-only endings yields a single element.
                List<string> lines = isoSource.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
                // "A.pcf" gives ".pcf", then "pcf", then "PCF"; any other extension skips both
                // extractors.
                string isoType = Path.GetExtension(_sPDF_IFC.Path_ISOSource).Replace(".", "").ToUpper();
                // These defaults stay when no extractor runs or it leaves them untouched, giving
                // LINE_NO5 "_--_--_-N/A".
                string lineId1 = "_";
                string lineId2 = "-_-";
                string lineId3 = "_";

                if (isoType == "IDF")
                {
                    SPDF.ReturnLineClassnNumberfrom_IDF(lines, _sPDF_IFC.Name_PDF, rEF_FILES_TBLs,
                        LineIDExtrOps.OPT_IDF_LINEID, LineIDExtrOps.IsAreaUsed, LineIDExtrOps.LINE_ID_DELIMITER,
                        LineIDExtrOps.LINE_ID_FLUID_IDF, LineIDExtrOps.LINE_ID_SERIAL_IDF, LineIDExtrOps.LINE_ID_AREA_IDF,
                        LineIDExtrOps.LINE_ID_SPLIT, LineIDExtrOps.CMBLINE_ID_ORDER, LineIDExtrOps.LINE_ID_START,
                        LineIDExtrOps.LINE_ID_LENGTH, LineIDExtrOps.LINE_ID_LENGTH2,
                        ref lineId1, ref lineId2, ref lineId3);
                }
                else if (isoType == "PCF")
                {
                    SPDF.ReturnLineClassnNumberfrom_PCF(lines, _sPDF_IFC.Name_PDF, rEF_FILES_TBLs,
                        LineIDExtrOps.OPT_PCF_LINEID, LineIDExtrOps.ATT_PCF_LINEID, LineIDExtrOps.IsAreaUsed, LineIDExtrOps.LINE_ID_DELIMITER,
                        LineIDExtrOps.LINE_ID_FLUID_PCF, LineIDExtrOps.LINE_ID_SERIAL_PCF, LineIDExtrOps.LINE_ID_AREA_PCF,
                        LineIDExtrOps.LINE_ID_SPLIT, LineIDExtrOps.CMBLINE_ID_ORDER, LineIDExtrOps.LINE_ID_START,
                        LineIDExtrOps.LINE_ID_LENGTH, LineIDExtrOps.LINE_ID_LENGTH2,
                        LineIDExtrOps.COMP_PCF_AREA, LineIDExtrOps.COMP_PCF_FLUID, LineIDExtrOps.COMP_PCF_LINE,
                        ref lineId1, ref lineId2, ref lineId3);
                }

                // Dashes are swapped for "@" only in the third part, so "P", "100", "A-1" gives
                // "P-100-A@1-N/A"; dashes in the second part remain.
                _sPDF_IFC.LINE_NO5 = lineId1 + "-" + lineId2 + "-" + lineId3.Replace("-", "@") + "-N/A";
                // Uses the record's own NorthDir, whereas NEW models use the viewer's NorthDir.
                _sPDF_IFC.sGenM = new SGenM(_sPDF_IFC.NorthDir)
                {
                    ISOSource = isoSource,
                    ISOTYPE = isoType,
                    FILE_ID = _sPDF_IFC.FILE_ID,
                    REST_MAPP_TBLs = this.REST_MAPP_TBLs,
                    USER_REST_TBLs = this.USER_REST_TBLs,
                    LINE_NO = _sPDF_IFC.LINE_NO
                };
                // IFC models are processed with an empty string where NEW models pass ORIREST.
                _sPDF_IFC.sGenM.Process("", _sPDF_IFC.FILE_ID);
                _sPDF_IFC.VBox.Update(_sPDF_IFC.sGenM.VBox);
            });
        }

        internal void ProcessStressReports(List<SPDF> sPDFsforSReport)
        {
            // Records that already have an sReport are skipped, so calling this again only handles
            // the rest.
            Parallel.ForEach(sPDFsforSReport.Where(r => r.sReport == null), _sPDF_Stress =>
            {
                _sPDF_Stress.ProcessSReport(this.NorthDir, false);
            });
        }

        private void FindStressISOs(List<SPDF> sPDFsforSReport)
        {
            Parallel.ForEach((IEnumerable<SPDF>)this.sPDFs_IFC, _sPDF_IFC =>
            {
                // Only latest records with LEVEL above 2 and an sReport already set are
                // candidates, so the outcome depends on reports produced beforehand.
                List<SPDF> overwrapped = SPDF.GetOverwrappedsPDFs(
                    sPDFsforSReport.Where(r => r.IsLatest && r.LEVEL.ToInt32() > 2 && r.sReport != null).ToList(),
                    _sPDF_IFC, true);
                // With no overlap, StressISOIDs is not cleared and keeps any earlier value.
                if (overwrapped.Count > 0)
                    _sPDF_IFC.StressISOIDs = overwrapped.Select(r => r.FILE_ID).ToList();
            });
        }

        private void UpdateCNGPointsByCoord()
        {
            Parallel.ForEach(((IEnumerable<SPDF>)this.sPDFs_IFC).Where(r => r.IsStressISOFound), _sPDF_IFC =>
            {
                List<int> fIDsforStress = _sPDF_IFC.StressISOIDs;
                bool isLayoutChanged, isSupportChanged;
                // Reports are looked up in the full sPDFs collection by FILE_ID and boxed to
                // object for the comparison call.
                List<object> sReports = ((IEnumerable<SPDF>)this.sPDFs)
                    .Where(r => fIDsforStress.Contains(r.FILE_ID) && r.sReport != null)
                    .Select(r => (object)r.sReport)
                    .ToList();

                // With no matching reports, IsLayoutChanged and IsSupportChanged keep their
                // previous values.
                if (sReports.Count > 0)
                {
                    // Every iteration passes the same CNG_POINT_TBLs_IFC list to the comparison.
                    ModelComparison.TableUpdate_CNG_POINT_TBLs_byCoord(this.sPDFViewMode.GetValueOrDefault(), _sPDF_IFC.Name_PDF2, this.NorthDir,
                        EL_PRITERO.UNIT_L, sReports, _sPDF_IFC.sGenM, this.CNG_POINT_TBLs_IFC,
                        out isLayoutChanged, out isSupportChanged, -1, false);
                    _sPDF_IFC.IsLayoutChanged = isLayoutChanged;
                    _sPDF_IFC.IsSupportChanged = isSupportChanged;
                }
            });
        }

        #endregion

        #region NEW Models

        private void ProcessNEWsPDFs(List<SPDF> sPDFs_NEW)
        {
            // Records that already have a model are skipped, and those whose source serves several
            // records keep sGenM null, so a later call picks them up again.
            Parallel.ForEach(sPDFs_NEW.Where(r => r.sGenM == null), _sPDF_NEW =>
            {
                string isoSource = "";
                string isoType = "";
                string otherAttr = "";
                string oriRest = "";
                bool isC2ISO = false;
                bool isSystemsPDF = false;
                bool isISOSourceforMultiple = false;

                // The ref values start empty or false, and these defaults are what gets stored if
                // the call leaves them unchanged.
                _sPDF_NEW.GetAttributsforsPDFViewer(ref isoSource, ref isoType, ref otherAttr, ref oriRest,
                    ref isC2ISO, ref isSystemsPDF, ref isISOSourceforMultiple);
                _sPDF_NEW.IsC2ISO = isC2ISO;
                _sPDF_NEW.IsSystemsPDF = isSystemsPDF;
                _sPDF_NEW.ORIREST = oriRest;
                _sPDF_NEW.IsISOSourceforMultiple = isISOSourceforMultiple;
                _sPDF_NEW.ISOSourceRep = SPDF.GetISOSourceRep(isoSource);

                // Records whose source serves several records get their attributes and
                // ISOSourceRep set but no model.
                if (!isISOSourceforMultiple)
                {
                    _sPDF_NEW.sGenM = new SGenM(this.NorthDir)
                    {
                        ISOSource = isoSource,
                        ISOTYPE = isoType,
                        FILE_ID = _sPDF_NEW.FILE_ID,
                        REST_MAPP_TBLs = this.REST_MAPP_TBLs,
                        USER_REST_TBLs = this.USER_REST_TBLs
                    };
                    _sPDF_NEW.sGenM.Process(_sPDF_NEW.ORIREST, _sPDF_NEW.FILE_ID);
                }
            });
        }

        #endregion
    }

}
