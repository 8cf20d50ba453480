/*
 * Draws "CONT." labels in the 3D view where pipework in one drawing continues into other drawings.
 * It parses the drawing's report if needed and removes the labels left by the previous call. For
 * each continued node, or its anchor partner, it finds the other file IDs whose master-report
 * elements touch that node. For each such drawing it picks the largest-OD element at the node in
 * both drawings and uses them to orient and place a label, then applies any stored relocation.
 * Shared state is contText_3Ds, masterSReport and the two viewports.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSmartISO.xaml
    /// </summary>
    public partial class FrmSmartISO : Window
    {
        /// <summary>
        /// Labels are placed at this drawing's node coordinates; the other drawings supply only the
        /// label text and, in some cases, the text direction.
        /// </summary>
        private void Show_Continuation_BackUp(List<SPDF> sPDFs, SPDF sPDF, double heightforText)
        {
            // The report is built from the drawing's SREPORT attribute only on first use; if
            // Process reports failure, the drawing is downgraded.
            if (sPDF.sReport == null)
            {
                sPDF.sReport = new SReport(sPDF.NorthDir);
                string bCode = "";
                bool Is_Success = false;
                sPDF.GetAttribute("SREPORT", ref bCode);

                sPDF.sReport.Process(bCode, sPDF.Name_sPDF2, sPDF.FILE_ID, ref Is_Success, false);

                if (!Is_Success)
                {
                    sPDF.DownGrade();
                }
            }


            #region text_3DHere
            // Removes every label and leader line from the previous call from both viewports
            // before clearing the list, so repeated calls do not stack duplicates.
            foreach (TextVisual3D_JS item in contText_3Ds)
            {
                ((System.Windows.Media.Media3D.ModelVisual3D)SortViewPort).Children.Remove(item);
                MainViewPort.Children.Remove(item);

                if (item.LeaderLine != null)
                {
                    ((System.Windows.Media.Media3D.ModelVisual3D)SortViewPort).Children.Remove(item.LeaderLine);
                    MainViewPort.Children.Remove(item.LeaderLine);
                }
            }
            contText_3Ds.Clear();

            double textheight;
            // A heightforText of exactly 1 means "use the default": 200 in mm, otherwise
            // 7.874015748031496, which equals 200 / 25.4.
            if (heightforText != 1) textheight = heightforText;
            else textheight = 1 * (Unit_L == Unit_Ls.mm ? 200 : 7.874015748031496);

            // For example, the mm default of 200 with TxtGPS 0.5 gives a height of 100.
            textheight *= ViewOptions.TxtGPS;


            // Left join: each continued node is paired with the CNODE of an anchor row whose NODE
            // matches it, or with 0 if there is none. A node matching several anchor rows appears
            // once per match.
            var groupedItems = from r1 in sPDF.NODES_Continued
                               join r2 in sPDF.sReport.CNODE_TBLs.Where(r => r.ISANCHOR)
                               on r1 equals r2.NODE into r2D
                               from r2 in r2D.DefaultIfEmpty() // This line performs the left join.
                               select new { Node = r1, CNode = r2?.CNODE ?? 0 }; // Use 0 as a default value for CNODE if r2 is null.


            foreach (var ii in groupedItems)
            {
                int _NII = ii.Node;
                
                List<int> myeFIDs = new List<int>();
                // Collects the distinct file IDs of other drawings whose master elements start or
                // end at this node, skipping this file and negative references.
                myeFIDs.AddRange(masterSReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != sPDF.FILE_ID && (r.EL_FROM == _NII || r.EL_TO == _NII) && r.EL_REF_FID > -1).Select(r => r.EL_REF_FID).Distinct().ToList());

                // Skips the node when no other drawing touches it and it has no anchor partner to
                // try.
                if (myeFIDs.Count() == 0 && ii.CNode == 0)
                {                                     
                    continue;
                }

                if (myeFIDs.Count() == 0 && ii.CNode != 0)
                {
                    // Falls back to the anchor partner. From here on _NII is the partner, so the
                    // lookups below and the label's node ID use it.
                    _NII = ii.CNode;
                    myeFIDs.AddRange(masterSReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != sPDF.FILE_ID && (r.EL_FROM == _NII || r.EL_TO == _NII) && r.EL_REF_FID > -1).Select(r => r.EL_REF_FID).Distinct().ToList());
                    if (myeFIDs.Count() == 0)
                        continue;//assume some other patch.
                }

                //for branch case

                List<int> nodes = new List<int>();
                // The node set holds _NII plus its anchor partners in both directions, so an
                // element on either side of an anchor is found.
                nodes.Add(_NII);
                nodes.AddRange(sPDF.sReport.CNODE_TBLs.Where(r => r.NODE == _NII && r.ISANCHOR).Select(r => r.CNODE).ToList());
                nodes.AddRange(sPDF.sReport.CNODE_TBLs.Where(r => r.CNODE == _NII && r.ISANCHOR).Select(r => r.NODE).ToList());
                nodes = nodes.Distinct().ToList();

                // The widest element at the node supplies both the offset distance (its OD) and
                // the reference direction compared below.
                CII_EL_TBL sEL = sPDF.sReport.CII_EL_TBLs.Where(r => (nodes.Contains(r.EL_FROM) || nodes.Contains(r.EL_TO))).OrderByDescending(r => r.EL_OD).FirstOrDefault();

                if (sEL == null) continue;


                // First throws if no coordinate row exists for any node in the set.
                CII_COOR_TBL sCOOR_TBL = sPDF.sReport.CII_COOR_TBLs.Where(r => nodes.Contains(r.COOR_NODE)).First();

                double sODroute = sEL.EL_OD;

                foreach (int fid in myeFIDs)
                {
                    // First throws if a referenced file ID is missing from sPDFs.
                    SPDF _sPDF = sPDFs.Where(r => r.FILE_ID == fid).First();



                    // The other drawing's report is parsed on demand, in the same way as above.
                    if (_sPDF.sReport == null)
                    {
                        _sPDF.sReport = new SReport(_sPDF.NorthDir);
                        string _bCode = "";
                        bool _Is_Success = false;
                        _sPDF.GetAttribute("SREPORT", ref _bCode);

                        _sPDF.sReport.Process(_bCode, _sPDF.Name_sPDF2, _sPDF.FILE_ID, ref _Is_Success, false);

                        if (!_Is_Success)
                        {
                            _sPDF.DownGrade();
                        }
                    }



                    // Builds the same kind of node set from the other drawing's own anchor table.
                    List<int> _nodes = new List<int>();
                    _nodes.Add(_NII);
                    _nodes.AddRange(_sPDF.sReport.CNODE_TBLs.Where(r => r.NODE == _NII && r.ISANCHOR).Select(r => r.CNODE).ToList());
                    _nodes.AddRange(_sPDF.sReport.CNODE_TBLs.Where(r => r.CNODE == _NII && r.ISANCHOR).Select(r => r.NODE).ToList());
                    _nodes = _nodes.Distinct().ToList();

                    var _sEL = _sPDF.sReport.CII_EL_TBLs.Where(r => (_nodes.Contains(r.EL_FROM) || _nodes.Contains(r.EL_TO))).OrderByDescending(r => r.EL_OD).FirstOrDefault();

                    if (_sEL == null) continue;


                    // This coordinate only seeds the constructor. Position is replaced below by
                    // one computed from this drawing's scaled COOR_X9 values.
                    CII_COOR_TBL _sCOOR_TBL = _sPDF.sReport.CII_COOR_TBLs.Where(r => _nodes.Contains(r.COOR_NODE)).FirstOrDefault();

                    if (_sCOOR_TBL == null) continue;



                    TextVisual3D_JS sText_3D = new TextVisual3D_JS(masterSReport != null ? masterSReport.JOBNAME : "", Text_3D_Types.CONTINUE_3D, _NII, new System.Windows.Media.Media3D.Point3D(_sCOOR_TBL.COOR_X, _sCOOR_TBL.COOR_Y, _sCOOR_TBL.COOR_Z));
                    sText_3D.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
                    sText_3D.Padding = new Thickness(2);
                    // If ToTwoLinesifTooLong inserts a line break, the label height is doubled.
                    sText_3D.Text = ("CONT. " + _sPDF.Name_sPDFID).ToTwoLinesifTooLong();
                    if (sText_3D.Text.Contains("\r\n")) sText_3D.Height = 2 * textheight;
                    else sText_3D.Height = textheight;

                    sText_3D.FontWeight = FontWeights.Bold;
                    //add offset
                    if (((sEL.EL_REF_VX * _sEL.EL_REF_VX) + (sEL.EL_REF_VY * _sEL.EL_REF_VY) + (sEL.EL_REF_VZ * _sEL.EL_REF_VZ)).Abs() > 0.9)
                    {
                        // Reached when the absolute dot product of the two element directions
                        // exceeds 0.9, meaning nearly parallel runs (within about 26 degrees for
                        // unit vectors). The direction is then taken from this drawing's element.
                        sText_3D.HorizontalAlignment = HorizontalAlignment.Left;
                        Vector3D tVec;
                        // If the node is the element's end, the label points onward along it;
                        // otherwise the direction is reversed so it still points away from the
                        // pipe.
                        if (nodes.Contains(sEL.EL_TO))
                        {
                            tVec = new Vector3D(sEL.EL_REF_VX, sEL.EL_REF_VY, sEL.EL_REF_VZ);
                        }
                        else
                        {
                            tVec = new Vector3D(-sEL.EL_REF_VX, -sEL.EL_REF_VY, -sEL.EL_REF_VZ);
                        }

                        // Mostly horizontal directions are flattened onto the horizontal plane.
                        // For example, (0.6, 0.4, 0) becomes (1, 0, 0).
                        if (tVec.Y.Abs() < 0.5)
                        {
                            tVec.Y = 0;
                            tVec.Normalize();
                        }

                        sText_3D.TextDirection = new Vector3D(tVec.X, tVec.Y, tVec.Z);
                        // The label starts one pipe OD beyond this drawing's node coordinate,
                        // measured along the text direction, with both terms scaled by EL_PRITERO.GPS.
                        sText_3D.Position = Point3D.Add(new Point3D(sCOOR_TBL.COOR_X9 * EL_PRITERO.GPS, sCOOR_TBL.COOR_Y9 * EL_PRITERO.GPS, sCOOR_TBL.COOR_Z9 * EL_PRITERO.GPS), 1 * sODroute * EL_PRITERO.GPS * sText_3D.TextDirection);


                        // After flattening, Y is 0 whenever |Y| was below 0.5, so the -X up vector
                        // is used only for steep directions.
                        if (tVec.Y.Abs() < 0.1) sText_3D.UpDirection = new Vector3D(0, 1, 0);
                        else sText_3D.UpDirection = new Vector3D(-1, 0, 0);

                    }
                    else
                    {
                        // For non-parallel runs, the direction follows the other drawing's
                        // element. It points along that element when the node is its start and is
                        // reversed otherwise, while the position still uses this drawing's
                        // coordinate and OD.
                        sText_3D.HorizontalAlignment = HorizontalAlignment.Left;
                        Vector3D tVec;
                        if (_nodes.Contains(_sEL.EL_FROM))
                        {
                            tVec = new Vector3D(_sEL.EL_REF_VX, _sEL.EL_REF_VY, _sEL.EL_REF_VZ);
                        }
                        else
                        {
                            tVec = new Vector3D(-_sEL.EL_REF_VX, -_sEL.EL_REF_VY, -_sEL.EL_REF_VZ);
                        }

                        if (tVec.Y.Abs() < 0.5)
                        {
                            tVec.Y = 0;
                            tVec.Normalize();
                        }

                        sText_3D.TextDirection = new Vector3D(tVec.X, tVec.Y, tVec.Z);
                        sText_3D.Position = Point3D.Add(new Point3D(sCOOR_TBL.COOR_X9 * EL_PRITERO.GPS, sCOOR_TBL.COOR_Y9 * EL_PRITERO.GPS, sCOOR_TBL.COOR_Z9 * EL_PRITERO.GPS), 1 * sODroute * EL_PRITERO.GPS * sText_3D.TextDirection);


                        if (tVec.Y.Abs() < 0.1) sText_3D.UpDirection = new Vector3D(0, 1, 0);
                        else sText_3D.UpDirection = new Vector3D(-1, 0, 0);

                    }

                    // Keeps the computed spot before any stored relocation overrides Position.
                    sText_3D.PositionOrg = new Point3D(sText_3D.Position.X, sText_3D.Position.Y, sText_3D.Position.Z);



                    // A relocation saved in the master report overrides position, orientation and
                    // visibility, and may create a leader line.
                    if (masterSReport != null && TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, sText_3D, out TEXT_RELO_TBL rTEXT_RELO_TBL))
                    {
                        sText_3D.Position = rTEXT_RELO_TBL.Position;
                        sText_3D.TextDirection = rTEXT_RELO_TBL.TextDirection;
                        sText_3D.UpDirection = rTEXT_RELO_TBL.UpDirection;
                        sText_3D.AddLeaderLineifNeeded();
                        sText_3D.IsVisible = rTEXT_RELO_TBL.IsVisible;
                    }

                    // Tracking the label in contText_3Ds lets the next call remove it. It is added
                    // only to SortViewPort, together with its leader line if one was created.
                    contText_3Ds.Add(sText_3D);
                    ((System.Windows.Media.Media3D.ModelVisual3D)SortViewPort).Children.Add(sText_3D);
                    if (sText_3D.LeaderLine != null) ((System.Windows.Media.Media3D.ModelVisual3D)SortViewPort).Children.Add(sText_3D.LeaderLine);

                }

                #endregion
            }


        }
    }
}
