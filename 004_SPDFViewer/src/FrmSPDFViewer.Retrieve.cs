/*
 * Rebuilds the left-panel sPDF lists from the search box text and the current view mode. It first
 * reloads the in-memory sPDFs from the database when the list's stored timestamp is older than the
 * database update time and the record counts differ. It then takes one of three paths. Empty text
 * restores the full list for the mode. The keyword "IS LAYOUT CHANGED" in DesignVSDesign mode
 * opens a comparison dialog and shows the sPDFs it reports as changed. Any other text goes to
 * sPDFSearch, and the result is filtered per mode. At the end the list's Tag records the database
 * update time, and the next call compares against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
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

        #region Panel Left
        #region Button

        /// <summary>
        /// Reads txtSearch, sPDFViewMode, IsIncludeOldnNew and sPDFSearch, and writes the
        /// ItemsSource of the mode's list together with its header label and the per-node checkbox
        /// state. When a list has been replaced it calls the matching selection-changed handler
        /// with null arguments, so those handlers must accept null sender and event args.
        /// </summary>
        public void cmdRetrieve_Click(object sender, RoutedEventArgs e)
        {           
            #region SPDFs
            // lstsPDFs.Tag is only ever set to a DateTime, at the end of this method, so the cast
            // holds. On the first call Tag is null and no reload happens. A reload is considered
            // only when the database was updated after the list was last filled.
            if (sPDFListDB.DBFolderPath != "" && sPDFListDB.IsDBExits && lstsPDFs.Tag != null && (DateTime)lstsPDFs.Tag < sPDFListDB.DateTimeUpdated)
            {
                // A database update alone is not enough: the in-memory list is refreshed only when
                // its size differs from the database record count. An update that leaves the count
                // unchanged does not trigger sPDFUpdatePerDB.
                if (sPDFs.Count != sPDFListDB.RecordsCount_All)
                {
                    sPDFListDB.sPDFUpdatePerDB(sPDFs);
                }
            }
            #endregion

            // Trimming makes text that holds only whitespace behave like an empty search box.
            string s = txtSearch.Text.Trim();
            if (s == "")
            {
                sPDFSearch.Sword = "";
                if (sPDFViewMode == sPDFViewModes.StressVSIFC)
                {
                    // With no filter, both numbers are the full IFC count, for example "IFC ISOs
                    // PDF (12/12)".
                    lblgrpsPDFsHeader.Text = string.Format("IFC ISOs PDF ({0}/{1})", sPDFs_IFC.Count(), sPDFs_IFC.Count());
                    chkgrpsPDFsHeaderperNodes.IsEnabled = false; chkgrpsPDFsHeaderperNodes.Visibility = Visibility.Hidden;
                    // The old-side header starts at 0 out of the number of latest stressed sPDFs,
                    // because the stress list is cleared and nothing is selected yet.
                    grpsPDFs_Old.Header = "Stress ISO sPDF (0/" + sPDFs.Where(r => r.IsLatest && r.IsStressed).Count().ToString() + ")";
                    lstsPDFs_IFC.ItemsSource = sPDFs_IFC.OrderBy(r => r.Name_PDFID);
                    lstsPDFs_Stress.ItemsSource = null;
                    // Re-runs the IFC selection handler after the list is rebound, with null
                    // arguments as if raised by code.
                    lstsPDFs_IFC_SelectionChanged(null, null);
                }
                                
                else if(sPDFViewMode == sPDFViewModes.StressVSNEW|| sPDFViewMode == sPDFViewModes.DesignVSNEW)
                {
                    // The numerator is the size of sPDFs_NEW. The denominator counts every
                    // non-stressed record in sPDFs, so the two can differ.
                    lblgrpsPDFsHeader.Text = string.Format("NEW ISOs sPDF ({0}/{1})", sPDFs_NEW.Count(), sPDFs.Where(r => !r.IsStressed).Count());
                    chkgrpsPDFsHeaderperNodes.IsEnabled = false; chkgrpsPDFsHeaderperNodes.Visibility = Visibility.Hidden;
                    if(sPDFViewMode == sPDFViewModes.StressVSNEW)
                    {
                        grpsPDFs_Old.Header = "Stress ISO sPDF (0/" + sPDFs.Where(r => r.IsLatest && r.IsStressed).Count().ToString() + ")";
                        lstsPDFs_Stress.ItemsSource = null;
                    }
                    else if(sPDFViewMode == sPDFViewModes.DesignVSNEW)
                    {
                        grpsPDFs_Old.Header = "3D CAD ISO sPDF (0/" + sPDFs.Where(r =>r.IsStressed).Count().ToString() + ")";
                        lstsPDFs_Design.ItemsSource= null;
                    }
                    // All three lists and sPDF_NEW are cleared before the NEW list is rebound
                    // ordered by Name_sPDFID. As a result no stale stress or design list remains
                    // from an earlier selection.
                    lstsPDFs_NEW.ItemsSource = null;
                    lstsPDFs_Stress.ItemsSource = null;
                    lstsPDFs_Design.ItemsSource = null;
                    sPDF_NEW = null;
                    lstsPDFs_NEW.ItemsSource = sPDFs_NEW.OrderBy(r => r.Name_sPDFID);
                }
                else // Design ISO Changed sPDF
                {
                    sPDFSearch.Sword = "";
                    // The header base text depends on whether old and new revisions are both
                    // shown; the counts are appended below.
                    if (IsIncludeOldnNew) lblgrpsPDFsHeader.Text = "sPDFs";
                    else lblgrpsPDFsHeader.Text = "Latest sPDFs";
                    chkgrpsPDFsHeaderperNodes.Visibility = Visibility.Visible;

                    List<SPDF> _sPDFs;
                    if (IsIncludeOldnNew)
                    {
                        _sPDFs = sPDFs;
                        lblgrpsPDFsHeader.Text += " (" + sPDFs.Count().ToString() + "/" + sPDFs.Count().ToString() + ")";
                        // Grouping by nodes is offered only when every shown sPDF has the same
                        // StressFileID. For example, records from two stress files disable the
                        // checkbox, and an empty list gives a distinct count of 0, which also
                        // disables it.
                        if (sPDFs.Select(r => r.StressFileID).Distinct().Count() == 1) chkgrpsPDFsHeaderperNodes.IsEnabled = true;
                        else chkgrpsPDFsHeaderperNodes.IsEnabled = false;
                    }
                    else
                    {
                        // Without IsIncludeOldnNew, only records that are both latest and stressed
                        // are listed. ToList fixes that set so the counts and ordering below use
                        // the same snapshot.
                        _sPDFs = sPDFs.Where(r => r.IsLatest && r.IsStressed).ToList();
                        lblgrpsPDFsHeader.Text += string.Format(" ({0}/{1})", _sPDFs.Count(), _sPDFs.Count());
                        if (_sPDFs.Select(r => r.StressFileID).Distinct().Count() == 1) chkgrpsPDFsHeaderperNodes.IsEnabled = true;
                        else chkgrpsPDFsHeaderperNodes.IsEnabled = false;
                    }
                    // IsChecked is a nullable bool, and GetValueOrDefault treats an indeterminate
                    // state as unchecked. The node ordering is used only when the checkbox is both
                    // enabled and checked.
                    if (chkgrpsPDFsHeaderperNodes.IsEnabled && chkgrpsPDFsHeaderperNodes.IsChecked.GetValueOrDefault())
                    {
                        // assign the nodno for process sreport if mindo is zero
                        if (_sPDFs.Where(r => r.MinNodeNo == 0).Count() > 0)
                        {
                            // Only records with MinNodeNo of zero and no sReport are passed here.
                            // The call comes before binding, so any MinNodeNo values it assigns
                            // are what the sort below sees.
                            SPDF.GetMinNodebyProcessSReport (_sPDFs.Where(r => r.MinNodeNo == 0 && r.sReport == null).ToList ());
                        }
                        
                        // Orders by MinNodeNo and then by Name_sPDF2. Records whose MinNodeNo is
                        // still zero sort first.
                        lstsPDFs.ItemsSource = _sPDFs.OrderBy(r => r.MinNodeNo).ThenBy(r => r.Name_sPDF2);
                    }
                    else
                    {
                        // Without node grouping, the list is ordered by Name_sPDF.
                        lstsPDFs.ItemsSource = _sPDFs.OrderBy(r => r.Name_sPDF);
                    }
                }
            }
            else if (s.ToUpper().Replace(" ", "").Replace(".", "") == "ISLAYOUTCHANGED" && sPDFViewMode == sPDFViewModes.DesignVSDesign)
            {
                // The keyword test above ignores case, spaces and dots, so "Is Layout.Changed"
                // matches. It applies only in DesignVSDesign mode; in other modes the same text
                // goes to the ordinary search. The Yes/No answer is passed to the dialog as a
                // bool.
                MessageBoxResult dlg = MessageBox.Show("Do you want to include sPDFs with no old version of overwrapped volume?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                // The hourglass shown here stays up through the modal dialog and is hidden only
                // after the list and header are refreshed at the end of this branch.
                ShowHourGlass();
                FrmCompareDesignvsDesign frmCompareDesignvsDesign = new FrmCompareDesignvsDesign(sPDFs, REST_MAPP_TBLs, USER_REST_TBLs, dlg == MessageBoxResult.Yes);
                // ShowDialog blocks until the dialog closes, so sPDFs_Changed is read only after
                // the comparison has finished.
                frmCompareDesignvsDesign.ShowDialog();
                // Distinct drops repeated references so that each changed sPDF is counted and
                // listed once.
                List<SPDF> _sPDFs = frmCompareDesignvsDesign.sPDFs_Changed.Distinct().ToList();
                frmCompareDesignvsDesign = null;
                lstsPDFs.ItemsSource = _sPDFs.OrderBy(r => r.Name_PDF);
                // The denominator counts all latest sPDFs, whether or not they are stressed. For
                // example, "Latest sPDFs (3/40)" means 3 changed out of 40 latest.
                lblgrpsPDFsHeader.Text = "Latest sPDFs (" + _sPDFs.Count().ToString() + "/" + sPDFs.Where(r => r.IsLatest).Count().ToString() + ")";
                chkgrpsPDFsHeaderperNodes.Visibility = Visibility.Visible;
                if (_sPDFs.Select(r => r.StressFileID).Distinct().Count() == 1) chkgrpsPDFsHeaderperNodes.IsEnabled = true;
                else chkgrpsPDFsHeaderperNodes.IsEnabled = false;
                LstsPDFs_SelectionChanged(null, null);
                HideHourGlass();
            }
            else
            {
                sPDFSearch.Sword = s.ToUpper();

                if (sPDFViewMode == sPDFViewModes.StressVSIFC)
                {
                    // The IFC search works on sPDFs_IFC and binds lstsPDFs_IFC; the other lists in
                    // this mode are left untouched.
                    List<SPDF> _sPDFs_IFC = new List<SPDF>();
                    #region Search
                    // With no reserved criteria, the search is a union over eight fields: each
                    // field that matches GKeyWord adds the record. A record matching two fields is
                    // added twice, and Distinct removes the duplicate later. '^' in LINE_NO is
                    // read as '-', so keyword "A-1" finds line "A^1".
                    if (sPDFSearch.NumofReservedSearch == 0)
                    {
                        _sPDFs_IFC.AddRange(sPDFs_IFC.Where(r => r.LINE_NO.Replace('^', '-').MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs_IFC.AddRange(sPDFs_IFC.Where(r => r.LINE_CLASS.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs_IFC.AddRange(sPDFs_IFC.Where(r => r.LINE_FROM.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs_IFC.AddRange(sPDFs_IFC.Where(r => r.LINE_TO.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs_IFC.AddRange(sPDFs_IFC.Where(r => r.Name_PDF2.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs_IFC.AddRange(sPDFs_IFC.Where(r => r.STRESSFILE.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs_IFC.AddRange(sPDFs_IFC.Where(r => r.LINE_PID.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs_IFC.AddRange(sPDFs_IFC.Where(r => r.ENG_TAGNOs.MatchString(sPDFSearch.GKeyWord)));
                    }
                    else
                    {
                        // With reserved criteria, the search starts from every IFC record and
                        // removes non-matches. GKeyWord keeps a record if any of the eight fields
                        // matches. Each active criterion after that removes further records, so
                        // all active criteria must hold at once.
                        _sPDFs_IFC.AddRange(sPDFs_IFC);
                        if (sPDFSearch.GKeyWord != "") _sPDFs_IFC.RemoveAll(r => !r.LINE_NO.Replace('^', '-').MatchString(sPDFSearch.GKeyWord) && !r.LINE_CLASS.MatchString(sPDFSearch.GKeyWord) && !r.LINE_FROM.MatchString(sPDFSearch.GKeyWord) && !r.LINE_TO.MatchString(sPDFSearch.GKeyWord) && !r.LINE_PID.MatchString(sPDFSearch.GKeyWord) && !r.STRESSFILE.MatchString(sPDFSearch.GKeyWord) && !r.Name_PDF2.MatchString(sPDFSearch.GKeyWord) && !r.ENG_TAGNOs.MatchString(sPDFSearch.GKeyWord));
                        if (sPDFSearch.IsLineNo) _sPDFs_IFC.RemoveAll(r => !r.LINE_NO.Replace('^', '-').MatchString(sPDFSearch.WLineNo));
                        if (sPDFSearch.IsLineClass) _sPDFs_IFC.RemoveAll(r => !r.LINE_CLASS.MatchString(sPDFSearch.WLineClass));
                        if (sPDFSearch.IsFrom) _sPDFs_IFC.RemoveAll(r => !r.LINE_FROM.MatchString(sPDFSearch.WFrom));
                        if (sPDFSearch.IsTo) _sPDFs_IFC.RemoveAll(r => !r.LINE_TO.MatchString(sPDFSearch.WTo));
                        if (sPDFSearch.IsPID) _sPDFs_IFC.RemoveAll(r => !r.LINE_PID.MatchString(sPDFSearch.WPID));
                        if (sPDFSearch.IsStressF) _sPDFs_IFC.RemoveAll(r => !r.STRESSFILE.MatchString(sPDFSearch.WStressF));
                        if (sPDFSearch.IsISOName) _sPDFs_IFC.RemoveAll(r => !r.Name_sPDF.MatchString(sPDFSearch.WISOName));
                        if (sPDFSearch.IsSpring) _sPDFs_IFC.RemoveAll(r => !r.IsSpring);
                        if (sPDFSearch.IsNozzle) _sPDFs_IFC.RemoveAll(r =>r.IsNozzle == false);
                        if (sPDFSearch.IsEJoint) _sPDFs_IFC.RemoveAll(r => !r.ISEJoint);
                        if (sPDFSearch.IsTag) _sPDFs_IFC.RemoveAll(r => !r.ENG_TAGNOs.MatchString(sPDFSearch.WTag));

                        // IsAnyChanged keeps records with either change flag. IsLayoutChanged and
                        // IsSupportChanged can narrow this further, so with both set only records
                        // flagged for both remain.
                        if (sPDFSearch.IsAnyChanged)
                        {
                            _sPDFs_IFC.RemoveAll(r => !r.IsLayoutChanged && !r.IsSupportChanged);
                        }
                        if (sPDFSearch.IsLayoutChanged)
                        {
                            _sPDFs_IFC.RemoveAll(r => !r.IsLayoutChanged);
                        }
                        if (sPDFSearch.IsSupportChanged)
                        {
                            _sPDFs_IFC.RemoveAll(r => !r.IsSupportChanged);
                        }
                        if (sPDFSearch.IsNoMatching)
                        {
                            // IsNoMatching keeps only IFC records for which IsStressISOFound is
                            // false.
                            _sPDFs_IFC.RemoveAll(r => r.IsStressISOFound);
                        }
                        // Sizes are compared as the integer form of PSize, and the bounds are
                        // strict. With a minimum of "6", a record whose size converts to the same
                        // integer as "6" is removed, and only larger sizes remain.
                        if (sPDFSearch.IsMinNPS) _sPDFs_IFC.RemoveAll(r => r.LINE_NPS.PSize().ToInt32() <= sPDFSearch.WMinNPS.PSize().ToInt32());
                        if (sPDFSearch.IsMaxNPS) _sPDFs_IFC.RemoveAll(r => r.LINE_NPS.PSize().ToInt32() >= sPDFSearch.WMaxNPS.PSize().ToInt32());
                        if (sPDFSearch.IsNPS) _sPDFs_IFC.RemoveAll(r => !(r.LINE_NPS.PSize().ToInt32() == sPDFSearch.WNPS.PSize().ToInt32()));
                        // The search date strings are parsed inside each lambda, once per record,
                        // and text that DateTime.Parse cannot read throws. These bounds are also
                        // strict: a record designed exactly on the minimum date is removed.
                        if (sPDFSearch.IsMinDesigned) _sPDFs_IFC.RemoveAll(r => r.Date_Design <= DateTime.Parse(sPDFSearch.WMinDesigned));
                        if (sPDFSearch.IsMaxDesigned) _sPDFs_IFC.RemoveAll(r => r.Date_Design >= DateTime.Parse(sPDFSearch.WMaxDesigned));
                        if (sPDFSearch.IsMinStressed) _sPDFs_IFC.RemoveAll(r => r.Date_Stress <= DateTime.Parse(sPDFSearch.WMinStressed));
                        if (sPDFSearch.IsMaxStressed) _sPDFs_IFC.RemoveAll(r => r.Date_Stress >= DateTime.Parse(sPDFSearch.WMaxStressed));
                        // The pressure minimum applies only when the entered value is numeric.
                        // Records with a non-numeric DGN_PRESS_MAX are removed first. Then records
                        // whose maximum does not exceed the bound are removed. For example, with a
                        // bound of 10, maxima "12" stay, while "10" and "n/a" go.
                        if (sPDFSearch.IsMinDgnPress && sPDFSearch.WMinDgnPress.IsNumeric())
                        {
                            _sPDFs_IFC.RemoveAll(r => !r.DGN_PRESS_MAX.IsNumeric());
                            _sPDFs_IFC.RemoveAll(r => r.DGN_PRESS_MAX.IsNumeric() && r.DGN_PRESS_MAX.ToDouble() <= sPDFSearch.WMinDgnPress.ToDouble());
                        }
                        // The upper pressure bound is tested against each record's DGN_PRESS_MIN,
                        // not its maximum. A record stays only when its minimum is below the
                        // entered value.
                        if (sPDFSearch.IsMaxDgnPress && sPDFSearch.WMaxDgnPress.IsNumeric())
                        {
                            _sPDFs_IFC.RemoveAll(r => !r.DGN_PRESS_MIN.IsNumeric());
                            _sPDFs_IFC.RemoveAll(r => r.DGN_PRESS_MIN.IsNumeric() && r.DGN_PRESS_MIN.ToDouble() >= sPDFSearch.WMaxDgnPress.ToDouble());
                        }
                        // The exact-pressure filter removes only numeric records that differ from
                        // the entered value. Records with non-numeric DGN_PRESS stay in the list.
                        if (sPDFSearch.IsDgnPress && sPDFSearch.WDgnPress.IsNumeric())
                        {
                            _sPDFs_IFC.RemoveAll(r => r.DGN_PRESS.IsNumeric() && !(r.DGN_PRESS.ToDouble() == sPDFSearch.WDgnPress.ToDouble()));
                        }
                        if (sPDFSearch.IsMinDgnTemp && sPDFSearch.WMinDgnTemp.IsNumeric())
                        {
                            _sPDFs_IFC.RemoveAll(r => !r.DGN_TEMP_MAX.IsNumeric());
                            _sPDFs_IFC.RemoveAll(r => r.DGN_TEMP_MAX.IsNumeric() && r.DGN_TEMP_MAX.ToDouble() <= sPDFSearch.WMinDgnTemp.ToDouble());
                        }
                        if (sPDFSearch.IsMaxDgnTemp && sPDFSearch.WMaxDgnTemp.IsNumeric())
                        {
                            _sPDFs_IFC.RemoveAll(r => !r.DGN_TEMP_MIN.IsNumeric());
                            _sPDFs_IFC.RemoveAll(r => r.DGN_TEMP_MIN.IsNumeric() && r.DGN_TEMP_MIN.ToDouble() >= sPDFSearch.WMaxDgnTemp.ToDouble());
                        }
                        if (sPDFSearch.IsDgnTemp && sPDFSearch.WDgnTemp.IsNumeric())
                        {
                            _sPDFs_IFC.RemoveAll(r => r.DGN_TEMP.IsNumeric() && !(r.DGN_TEMP.ToDouble() == sPDFSearch.WDgnTemp.ToDouble()));
                        }
                    }
                    #endregion
                    // Distinct removes the duplicates that the union path adds when one record
                    // matches several fields. The filter path never adds duplicates.
                    _sPDFs_IFC = _sPDFs_IFC.Distinct().ToList();
                    lstsPDFs_IFC.ItemsSource = _sPDFs_IFC.OrderBy(r => r.Name_PDF);
                    // The header shows matches out of the whole IFC set, for example "(5/120)".
                    lblgrpsPDFsHeader.Text = "IFC ISOs PDF (" + _sPDFs_IFC.Count.ToString() + "/" + sPDFs_IFC.Count.ToString() + ")";
                    chkgrpsPDFsHeaderperNodes.Visibility = Visibility.Hidden;
                    grpsPDFs_Old.Header = "Stress ISO sPDF (0/" + sPDFs.Where(r => r.IsLatest && r.IsStressed).Count().ToString() + ")";
                    lstsPDFs_IFC_SelectionChanged(null, null);
                }
                else if(sPDFViewMode == sPDFViewModes.StressVSNEW|| sPDFViewMode == sPDFViewModes.DesignVSNEW)
                {
                    // The NEW modes run the same union or filter logic over sPDFs_NEW, matching
                    // names through Name_sPDF2 instead of Name_PDF2.
                    List<SPDF> _sPDFs = new List<SPDF>();
                    #region Search
                    if (sPDFSearch.NumofReservedSearch == 0)
                    {
                        _sPDFs.AddRange(sPDFs_NEW.Where(r => r.LINE_NO.Replace('^', '-').MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs_NEW.Where(r => r.LINE_CLASS.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs_NEW.Where(r => r.LINE_FROM.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs_NEW.Where(r => r.LINE_TO.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs_NEW.Where(r => r.Name_sPDF2.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs_NEW.Where(r => r.STRESSFILE.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs_NEW.Where(r => r.LINE_PID.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs_NEW.Where(r => r.ENG_TAGNOs.MatchString(sPDFSearch.GKeyWord)));
                    }
                    else
                    {
                        _sPDFs.AddRange(sPDFs_NEW);
                        if (sPDFSearch.GKeyWord != "") _sPDFs.RemoveAll(r => !r.LINE_NO.Replace('^', '-').MatchString(sPDFSearch.GKeyWord) && !r.LINE_CLASS.MatchString(sPDFSearch.GKeyWord) && !r.LINE_FROM.MatchString(sPDFSearch.GKeyWord) && !r.LINE_TO.MatchString(sPDFSearch.GKeyWord) && !r.LINE_PID.MatchString(sPDFSearch.GKeyWord) && !r.STRESSFILE.MatchString(sPDFSearch.GKeyWord) && !r.Name_sPDF2.MatchString(sPDFSearch.GKeyWord) && !r.ENG_TAGNOs.MatchString(sPDFSearch.GKeyWord));
                        if (sPDFSearch.IsLineNo) _sPDFs.RemoveAll(r => !r.LINE_NO.Replace('^', '-').MatchString(sPDFSearch.WLineNo));
                        if (sPDFSearch.IsLineClass) _sPDFs.RemoveAll(r => !r.LINE_CLASS.MatchString(sPDFSearch.WLineClass));
                        if (sPDFSearch.IsFrom) _sPDFs.RemoveAll(r => !r.LINE_FROM.MatchString(sPDFSearch.WFrom));
                        if (sPDFSearch.IsTo) _sPDFs.RemoveAll(r => !r.LINE_TO.MatchString(sPDFSearch.WTo));
                        if (sPDFSearch.IsPID) _sPDFs.RemoveAll(r => !r.LINE_PID.MatchString(sPDFSearch.WPID));
                        if (sPDFSearch.IsStressF) _sPDFs.RemoveAll(r => !r.STRESSFILE.MatchString(sPDFSearch.WStressF));
                        if (sPDFSearch.IsISOName) _sPDFs.RemoveAll(r => !r.Name_sPDF.MatchString(sPDFSearch.WISOName));
                        if (sPDFSearch.IsSpring) _sPDFs.RemoveAll(r => !r.IsSpring);
                        if (sPDFSearch.IsNozzle) _sPDFs.RemoveAll(r => r.IsNozzle == false);
                        if (sPDFSearch.IsEJoint) _sPDFs.RemoveAll(r => !r.ISEJoint);
                        if (sPDFSearch.IsTag) _sPDFs.RemoveAll(r => !r.ENG_TAGNOs.MatchString(sPDFSearch.WTag));

                        if (sPDFSearch.IsAnyChanged)
                        {
                            _sPDFs.RemoveAll(r => !r.IsLayoutChanged && !r.IsSupportChanged);
                        }
                        if (sPDFSearch.IsLayoutChanged)
                        {
                            _sPDFs.RemoveAll(r => !r.IsLayoutChanged);
                        }
                        if (sPDFSearch.IsSupportChanged)
                        {
                            _sPDFs.RemoveAll(r => !r.IsSupportChanged);
                        }
                        // IsFirst keeps only NEW records for which IsStressISOFound is false.
                        if(sPDFSearch.IsFirst)
                        {
                            _sPDFs.RemoveAll(r => r.IsStressISOFound);
                        }
                        if (sPDFSearch.IsNoChanged)
                        {
                            // IsNoChanged keeps a record only if a stress ISO was found, its
                            // layout is unchanged and its support is unchanged. Any other
                            // combination is removed.
                            _sPDFs.RemoveAll(r => !(r.IsStressISOFound && !r.IsLayoutChanged) || (r.IsSupportChanged ));
                        }
                        if (sPDFSearch.IsMinNPS) _sPDFs.RemoveAll(r => r.LINE_NPS.PSize().ToInt32() <= sPDFSearch.WMinNPS.PSize().ToInt32());
                        if (sPDFSearch.IsMaxNPS) _sPDFs.RemoveAll(r => r.LINE_NPS.PSize().ToInt32() >= sPDFSearch.WMaxNPS.PSize().ToInt32());
                        if (sPDFSearch.IsNPS) _sPDFs.RemoveAll(r => !(r.LINE_NPS.PSize().ToInt32() == sPDFSearch.WNPS.PSize().ToInt32()));
                        if (sPDFSearch.IsMinDesigned) _sPDFs.RemoveAll(r => r.Date_Design <= DateTime.Parse(sPDFSearch.WMinDesigned));
                        if (sPDFSearch.IsMaxDesigned) _sPDFs.RemoveAll(r => r.Date_Design >= DateTime.Parse(sPDFSearch.WMaxDesigned));
                        if (sPDFSearch.IsMinStressed) _sPDFs.RemoveAll(r => r.Date_Stress <= DateTime.Parse(sPDFSearch.WMinStressed));
                        if (sPDFSearch.IsMaxStressed) _sPDFs.RemoveAll(r => r.Date_Stress >= DateTime.Parse(sPDFSearch.WMaxStressed));
                        if (sPDFSearch.IsMinDgnPress && sPDFSearch.WMinDgnPress.IsNumeric())
                        {
                            _sPDFs.RemoveAll(r => !r.DGN_PRESS_MAX.IsNumeric());
                            _sPDFs.RemoveAll(r => r.DGN_PRESS_MAX.IsNumeric() && r.DGN_PRESS_MAX.ToDouble() <= sPDFSearch.WMinDgnPress.ToDouble());
                        }
                        if (sPDFSearch.IsMaxDgnPress && sPDFSearch.WMaxDgnPress.IsNumeric())
                        {
                            _sPDFs.RemoveAll(r => !r.DGN_PRESS_MIN.IsNumeric());
                            _sPDFs.RemoveAll(r => r.DGN_PRESS_MIN.IsNumeric() && r.DGN_PRESS_MIN.ToDouble() >= sPDFSearch.WMaxDgnPress.ToDouble());
                        }
                        if (sPDFSearch.IsDgnPress && sPDFSearch.WDgnPress.IsNumeric())
                        {
                            _sPDFs.RemoveAll(r => r.DGN_PRESS.IsNumeric() && !(r.DGN_PRESS.ToDouble() == sPDFSearch.WDgnPress.ToDouble()));
                        }
                        if (sPDFSearch.IsMinDgnTemp && sPDFSearch.WMinDgnTemp.IsNumeric())
                        {
                            _sPDFs.RemoveAll(r => !r.DGN_TEMP_MAX.IsNumeric());
                            _sPDFs.RemoveAll(r => r.DGN_TEMP_MAX.IsNumeric() && r.DGN_TEMP_MAX.ToDouble() <= sPDFSearch.WMinDgnTemp.ToDouble());
                        }
                        if (sPDFSearch.IsMaxDgnTemp && sPDFSearch.WMaxDgnTemp.IsNumeric())
                        {
                            _sPDFs.RemoveAll(r => !r.DGN_TEMP_MIN.IsNumeric());
                            _sPDFs.RemoveAll(r => r.DGN_TEMP_MIN.IsNumeric() && r.DGN_TEMP_MIN.ToDouble() >= sPDFSearch.WMaxDgnTemp.ToDouble());
                        }
                        if (sPDFSearch.IsDgnTemp && sPDFSearch.WDgnTemp.IsNumeric())
                        {
                            _sPDFs.RemoveAll(r => r.DGN_TEMP.IsNumeric() && !(r.DGN_TEMP.ToDouble() == sPDFSearch.WDgnTemp.ToDouble()));
                        }
                    }
                    #endregion
                    _sPDFs = _sPDFs.Distinct().ToList();
                    // The list shows the sPDFs_NEW entries whose FILE_ID appears among the
                    // matches, so every entry sharing a matched FILE_ID is shown. The FILE_ID
                    // projection is recomputed for each candidate.
                    lstsPDFs_NEW.ItemsSource = sPDFs_NEW.Where(r => _sPDFs.Select(x => x.FILE_ID).Contains(r.FILE_ID)).OrderBy(r => r.Name_sPDFID);
                    // The numerator is read from lstsPDFs_NEW.Items after binding, so it reflects
                    // the FILE_ID expansion above. The denominator counts all non-stressed records
                    // in sPDFs.
                    lblgrpsPDFsHeader.Text = string.Format("NEW ISOs sPDF ({0}/{1})", lstsPDFs_NEW.Items.Count, sPDFs.Where(r=>!r.IsStressed).Count());
                    chkgrpsPDFsHeaderperNodes.Visibility = Visibility.Hidden;
                    if (sPDFViewMode == sPDFViewModes.StressVSNEW)
                    {
                        grpsPDFs_Old.Header = "Stress ISO sPDF (0/" + sPDFs.Where(r => r.IsLatest && r.IsStressed).Count().ToString() + ")";
                        lstsPDFs_Stress.ItemsSource = null;
                    }
                    else if (sPDFViewMode == sPDFViewModes.DesignVSNEW)
                    {
                        grpsPDFs_Old.Header = "3D CAD ISO sPDF (0/" + sPDFs.Where(r => r.IsStressed).Count().ToString() + ")";
                        lstsPDFs_Stress.ItemsSource = null;
                    }
                }
                else
                {
                    // The default path searches sPDFs. The IsIncludeOldnNew restriction is applied
                    // after the union in the union path and before filtering in the filter path.
                    List<SPDF> _sPDFs = new List<SPDF>();
                    
                    #region Search
                    if (sPDFSearch.NumofReservedSearch == 0)
                    {                        
                        _sPDFs.AddRange(sPDFs.Where(r => r.LINE_NO.Replace('^', '-').MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs.Where(r => r.LINE_CLASS.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs.Where(r => r.LINE_FROM.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs.Where(r => r.LINE_TO.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs.Where(r => r.Name_sPDF2.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs.Where(r => r.STRESSFILE.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs.Where(r => r.LINE_PID.MatchString(sPDFSearch.GKeyWord)));
                        _sPDFs.AddRange(sPDFs.Where(r => r.ENG_TAGNOs.MatchString(sPDFSearch.GKeyWord)));
                        if (IsIncludeOldnNew)
                        {
                            // When old and new revisions are both shown, the union is only
                            // de-duplicated. Otherwise it is cut to latest stressed records before
                            // Distinct.
                            _sPDFs = _sPDFs.Distinct().ToList();
                        }
                        else
                        {
                            _sPDFs = _sPDFs.Where(r => r.IsLatest && r.IsStressed).Distinct().ToList(); ;
                        }
                        
                    }
                    else
                    {
                        if (IsIncludeOldnNew)
                        {
                            _sPDFs.AddRange(sPDFs);
                        }
                        else
                        {
                            _sPDFs.AddRange(sPDFs.Where(r => r.IsLatest && r.IsStressed));
                        }
                        
                        // This GKeyWord test matches names through Name_sPDF, while the union path
                        // above uses Name_sPDF2. A change to one field list does not carry over to
                        // the other.
                        if (sPDFSearch.GKeyWord != "") _sPDFs.RemoveAll(r => !r.LINE_NO.Replace('^', '-').MatchString(sPDFSearch.GKeyWord) && !r.LINE_CLASS.MatchString(sPDFSearch.GKeyWord) && !r.LINE_FROM.MatchString(sPDFSearch.GKeyWord) && !r.LINE_TO.MatchString(sPDFSearch.GKeyWord) && !r.LINE_PID.MatchString(sPDFSearch.GKeyWord) && !r.STRESSFILE.MatchString(sPDFSearch.GKeyWord) && !r.Name_sPDF.MatchString(sPDFSearch.GKeyWord) && !r.ENG_TAGNOs.MatchString(sPDFSearch.GKeyWord));
                        if (sPDFSearch.IsLineNo) _sPDFs.RemoveAll(r => !r.LINE_NO.Replace('^', '-').MatchString(sPDFSearch.WLineNo));
                        if (sPDFSearch.IsLineClass) _sPDFs.RemoveAll(r => !r.LINE_CLASS.MatchString(sPDFSearch.WLineClass));
                        if (sPDFSearch.IsFrom) _sPDFs.RemoveAll(r => !r.LINE_FROM.MatchString(sPDFSearch.WFrom));
                        if (sPDFSearch.IsTo) _sPDFs.RemoveAll(r => !r.LINE_TO.MatchString(sPDFSearch.WTo));
                        if (sPDFSearch.IsPID) _sPDFs.RemoveAll(r => !r.LINE_PID.MatchString(sPDFSearch.WPID));
                        if (sPDFSearch.IsStressF) _sPDFs.RemoveAll(r => !r.STRESSFILE.MatchString(sPDFSearch.WStressF));
                        if (sPDFSearch.IsISOName) _sPDFs.RemoveAll(r => !r.Name_sPDF.MatchString(sPDFSearch.WISOName));
                        if (sPDFSearch.IsSpring) _sPDFs.RemoveAll(r => !r.IsSpring);
                        if (sPDFSearch.IsEJoint) _sPDFs.RemoveAll(r => !r.ISEJoint);
                        // The visual-check criterion is applied only in this default path.
                        if (sPDFSearch.IsVisualCheck) _sPDFs.RemoveAll(r => !r.IsVisulCheck);
                        if (sPDFSearch.IsTag) _sPDFs.RemoveAll(r => !r.ENG_TAGNOs.MatchString(sPDFSearch.WTag));
                        // In DesignVSDesign mode, the change filters use the change-point rows in
                        // CNG_POINT_TBLs_sPDF, matched by CNG_SPDFID against each record's
                        // Name_sPDFID. The record's own change flags are not used in this mode.
                        if (sPDFViewMode == sPDFViewModes.DesignVSDesign) 
                        {
                            // The changed-ID lists are built once, before the removals, so each
                            // RemoveAll checks membership in a fixed list instead of re-querying
                            // the change-point table.
                            var sPDFs_LayoutChanged = CNG_POINT_TBLs_sPDF.Where(r => r.IsLayoutChanged).Select(r => r.CNG_SPDFID).Distinct().ToList();
                            var sPDFs_SupportChanged = CNG_POINT_TBLs_sPDF.Where(r => r.IsSupportChanged).Select(r => r.CNG_SPDFID).Distinct().ToList();

                            if (sPDFSearch.IsAnyChanged) _sPDFs.RemoveAll(r => !sPDFs_LayoutChanged.Contains(r.Name_sPDFID) && !sPDFs_SupportChanged.Contains(r.Name_sPDFID));
                            if (sPDFSearch.IsLayoutChanged) _sPDFs.RemoveAll(r => !sPDFs_LayoutChanged.Contains(r.Name_sPDFID));
                            if (sPDFSearch.IsSupportChanged) _sPDFs.RemoveAll(r => !sPDFs_SupportChanged.Contains(r.Name_sPDFID));
                        }
                        else
                        {
                            if (sPDFSearch.IsAnyChanged) _sPDFs.RemoveAll(r => !r.IsLayoutChanged && !r.IsSupportChanged);
                            if (sPDFSearch.IsLayoutChanged) _sPDFs.RemoveAll(r => !r.IsLayoutChanged);
                            if (sPDFSearch.IsSupportChanged) _sPDFs.RemoveAll(r => !r.IsSupportChanged);
                        }                                              
                        if (sPDFSearch.IsMinNPS) _sPDFs.RemoveAll(r => r.LINE_NPS.PSize().ToInt32() <= sPDFSearch.WMinNPS.PSize().ToInt32());
                        if (sPDFSearch.IsMaxNPS) _sPDFs.RemoveAll(r => r.LINE_NPS.PSize().ToInt32() >= sPDFSearch.WMaxNPS.PSize().ToInt32());
                        if (sPDFSearch.IsNPS) _sPDFs.RemoveAll(r => !(r.LINE_NPS.PSize().ToInt32() == sPDFSearch.WNPS.PSize().ToInt32()));
                        if (sPDFSearch.IsMinDesigned) _sPDFs.RemoveAll(r => r.Date_Design <= DateTime.Parse(sPDFSearch.WMinDesigned));
                        if (sPDFSearch.IsMaxDesigned) _sPDFs.RemoveAll(r => r.Date_Design >= DateTime.Parse(sPDFSearch.WMaxDesigned));
                        if (sPDFSearch.IsMinStressed) _sPDFs.RemoveAll(r => r.Date_Stress <= DateTime.Parse(sPDFSearch.WMinStressed));
                        if (sPDFSearch.IsMaxStressed) _sPDFs.RemoveAll(r => r.Date_Stress >= DateTime.Parse(sPDFSearch.WMaxStressed));
                        if (sPDFSearch.IsMinDgnPress && sPDFSearch.WMinDgnPress.IsNumeric())
                        {
                            _sPDFs.RemoveAll(r => !r.DGN_PRESS_MAX.IsNumeric());
                            _sPDFs.RemoveAll(r => r.DGN_PRESS_MAX.IsNumeric() && r.DGN_PRESS_MAX.ToDouble() <= sPDFSearch.WMinDgnPress.ToDouble());
                        }
                        if (sPDFSearch.IsMaxDgnPress && sPDFSearch.WMaxDgnPress.IsNumeric())
                        {
                            _sPDFs.RemoveAll(r => !r.DGN_PRESS_MIN.IsNumeric());
                            _sPDFs.RemoveAll(r => r.DGN_PRESS_MIN.IsNumeric() && r.DGN_PRESS_MIN.ToDouble() >= sPDFSearch.WMaxDgnPress.ToDouble());
                        }
                        if (sPDFSearch.IsDgnPress && sPDFSearch.WDgnPress.IsNumeric())
                        {
                            _sPDFs.RemoveAll(r => r.DGN_PRESS.IsNumeric() &&!(r.DGN_PRESS.ToDouble() == sPDFSearch.WDgnPress.ToDouble()));
                        }
                        if (sPDFSearch.IsMinDgnTemp && sPDFSearch.WMinDgnTemp.IsNumeric())
                        {
                            _sPDFs.RemoveAll(r => !r.DGN_TEMP_MAX.IsNumeric());
                            _sPDFs.RemoveAll(r => r.DGN_TEMP_MAX.IsNumeric() && r.DGN_TEMP_MAX.ToDouble() <= sPDFSearch.WMinDgnTemp.ToDouble());
                        }
                        if (sPDFSearch.IsMaxDgnTemp && sPDFSearch.WMaxDgnTemp.IsNumeric())
                        {
                            _sPDFs.RemoveAll(r => !r.DGN_TEMP_MIN.IsNumeric());
                            _sPDFs.RemoveAll(r => r.DGN_TEMP_MIN.IsNumeric() && r.DGN_TEMP_MIN.ToDouble() >= sPDFSearch.WMaxDgnTemp.ToDouble());
                        }
                        if (sPDFSearch.IsDgnTemp && sPDFSearch.WDgnTemp.IsNumeric())
                        {
                            _sPDFs.RemoveAll(r => r.DGN_TEMP.IsNumeric() && !(r.DGN_TEMP.ToDouble() == sPDFSearch.WDgnTemp.ToDouble()));
                        }
                    }
                    #endregion                    
                    // The denominator is the whole list when old and new revisions are shown.
                    // Otherwise it counts latest records whose LEVEL converts to an integer above
                    // 2: LEVEL "3" is counted and "2" is not.
                    int _sPDFsCount = 0;
                    if (IsIncludeOldnNew) _sPDFsCount = sPDFs.Count();
                    else _sPDFsCount = sPDFs.Where(r => r.IsLatest && r.LEVEL.ToInt32() > 2).Count();
                    if (IsIncludeOldnNew) lblgrpsPDFsHeader.Text = "sPDFs";
                    else lblgrpsPDFsHeader.Text = "Latest sPDFs";
                    lblgrpsPDFsHeader.Text +=" ("+ _sPDFs.Count().ToString() + "/" + _sPDFsCount.ToString() + ")";
                    chkgrpsPDFsHeaderperNodes.Visibility = Visibility.Visible;

                    // As in the empty-search path, grouping by nodes is offered only when all
                    // results share one StressFileID. An empty result leaves it disabled.
                    if (_sPDFs.Select(r => r.StressFileID).Distinct().Count() == 1) chkgrpsPDFsHeaderperNodes.IsEnabled = true;
                    else chkgrpsPDFsHeaderperNodes.IsEnabled = false;

                    if (chkgrpsPDFsHeaderperNodes.IsEnabled && chkgrpsPDFsHeaderperNodes.IsChecked.GetValueOrDefault())
                    {
                        // assign the nodno for process sreport if mindo is zero
                        if (_sPDFs.Where(r => r.MinNodeNo == 0).Count() > 0)
                        {
                            // Here every result with MinNodeNo of zero is passed, whatever its
                            // sReport value, before the node-ordered binding below.
                            SPDF.GetMinNodebyProcessSReport(_sPDFs.Where(r => r.MinNodeNo == 0).ToList());
                        }

                        lstsPDFs.ItemsSource = _sPDFs.OrderBy(r => r.MinNodeNo).ThenBy(r => r.Name_sPDF2);
                    }
                    else
                    {
                        lstsPDFs.ItemsSource = _sPDFs.OrderBy(r => r.Name_sPDF);
                    }
                    // Re-runs the main list's selection handler with null arguments after the new
                    // source is bound.
                    LstsPDFs_SelectionChanged(null, null);
                }                
            }

            // Stores the database update time that the next call compares at the top of this
            // method. When no database folder is set, Tag keeps its earlier value.
            if (sPDFListDB.DBFolderPath != "") lstsPDFs.Tag = sPDFListDB.DateTimeUpdated;

            // The Retrieve button's foreground is set back to black once retrieval has finished.
            cmdRetrieve.Foreground = Brushes.Black;
        }
        #endregion
        #endregion
    }
}
