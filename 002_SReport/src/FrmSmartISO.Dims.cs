/*
 * Rebuilds the 3D dimension annotations for the report held by an SPDF and shows them in the
 * viewports. It first takes every earlier dimension's visuals out of both viewports and empties
 * dIM_3Ds. It then gathers several node sets from the report tables, and when ISO source data is
 * present it also collects elbow and reducer nodes that fail the sGenM match checks. For each
 * segment it walks the selected nodes in memo order and builds a DIM_3D back to the nearest
 * earlier key node and forward to the nearest later one, skipping node pairs that are already
 * dimensioned. New visuals go into SortViewPort only, and when not showing all size notes,
 * dimensions with IsValid false are taken out again at the end.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSmartISO.xaml
    /// </summary>
    public partial class FrmSmartISO : Window
    {
        /// <summary>
        /// heightforText is passed unchanged to every DIM_3D; isShowAllKyDims decides both whether
        /// size notes are written and whether invalid dimensions are pruned at the end.
        /// </summary>
        private void Show_Dims(SPDF sPDF, double heightforText, bool isShowAllKyDims)
        {
            // The early return happens before the old dimensions are removed, so with no report
            // the previous annotations stay on screen.
            if (sPDF.sReport == null) return;

            // Each visual is removed from both viewports, so it is cleared whichever one currently
            // holds it.
            foreach (var dIM_3D in dIM_3Ds)
            {
                foreach (var v3d in dIM_3D.V3Ds)
                {
                    SortViewPort.Children.Remove(v3d);
                    MainViewPort.Children.Remove(v3d);
                }

                foreach (var tv3d in dIM_3D.T_V3Ds)
                {
                    SortViewPort.Children.Remove(tv3d);
                    MainViewPort.Children.Remove(tv3d);

                    if (tv3d.LeaderLine != null)
                    {
                        SortViewPort.Children.Remove(tv3d.LeaderLine);
                        MainViewPort.Children.Remove(tv3d.LeaderLine);
                    }
                }
            }
            // After this, dIM_3Ds holds only this call's dimensions, which is what the duplicate
            // checks in the segment loop rely on.
            dIM_3Ds.Clear();

            // Unit directions of the dimensions drawn so far, used to mark later dimensions as
            // parallel to an earlier one.
            List<Vector3D> existingVectors = new List<Vector3D>();

            // The 25.4 factor for inch units reaches only the elbow and reducer match checks, not
            // the drawn geometry.
            var proportion = sPDF.sReport.COOR_UNIT_L == Unit_Ls.inch ? 25.4 : 1;

            int nODE1 = 0;
            int nODE2 = 0;

            var _ENodes = new List<int>();
            // _BPs starts as the EL_FROM node of every element whose EL_RBAUX is 0.
            var _BPs = sPDF.sReport.CII_EL_TBLs.Where(_ => _.EL_RBAUX == 0).Select(_ => _.EL_FROM).ToList();
            var _unmatchedElbows = new List<int>();
            var _reducers = sPDF.sReport.ReducerNodes;
            var _unmatchedReducers = new List<int>();

            // Self-join that yields each pair of elements sharing a FROM node or a TO node once,
            // because EL_ID must be strictly ascending.
            var _pairs = (from el1 in sPDF.sReport.CII_EL_TBLs
                          from el2 in sPDF.sReport.CII_EL_TBLs
                          where el1.EL_ID < el2.EL_ID && (el1.EL_FROM == el2.EL_FROM || el1.EL_TO == el2.EL_TO)
                          select new { EL_FROM1 = el1.EL_FROM, EL_TO1 = el1.EL_TO, EL_FROM2 = el2.EL_FROM, EL_TO2 = el2.EL_TO }).ToList();

            foreach (var _pair in _pairs)
            {
                // Takes the shared node: for el1 5→10 and el2 5→20, FROM1 equals FROM2 and 5 is
                // added; for el1 5→10 and el2 7→10, FROM1 matches neither end of el2, so TO1 (10)
                // is added.
                if (_pair.EL_FROM1 == _pair.EL_FROM2 || _pair.EL_FROM1 == _pair.EL_TO2)
                    _BPs.Add(_pair.EL_FROM1);
                else
                    _BPs.Add(_pair.EL_TO1);
            }
            _BPs = _BPs.Distinct().ToList();

            // _ENodes are the nodes a dimension is drawn from; load nodes (only NODE > 0) are here
            // but not in _keyNodes, so they get dimensions without ending anyone else's.
            _ENodes.AddRange(_BPs);
            _ENodes.AddRange(sPDF.sReport.LOADS_TBLs.Where(_ => _.NODE > 0).Select(_ => _.NODE).Distinct());
            _ENodes.AddRange(sPDF.sReport.EndNodes);
            _ENodes.AddRange(sPDF.sReport.RestNodes);
            _ENodes.AddRange(sPDF.sReport.ReducerNodes);
            _ENodes = _ENodes.Distinct().ToList();

            if (sPDF.IsWithISOSource)
            {
                var _elbows = from n in _BPs
                              join coor in sPDF.sReport.CII_COOR_TBLs on n equals coor.COOR_NODE
                              join el1 in sPDF.sReport.CII_EL_TBLs.Where(_ => _.EL_RBAUX > 0) on n equals el1.EL_TO
                              join el2 in sPDF.sReport.CII_EL_TBLs on n equals el2.EL_FROM
                              select new
                              {
                                  cII_COOR_TBL = coor,
                                  v1 = new Vector3D(el1.EL_DX, el1.EL_DY, el1.EL_DZ),
                                  v2 = new Vector3D(el2.EL_DX, el2.EL_DY, el2.EL_DZ)
                              };

                foreach (var _elbow in _elbows)
                {
                    // Nodes whose elbow fails the size and coordinate match are remembered so
                    // their dimensions can be flagged.
                    if (!sPDF.sGenM.GetMatchingElbowPerSizenCoordinates(_elbow.cII_COOR_TBL, _elbow.v1, _elbow.v2, proportion))
                        _unmatchedElbows.Add(_elbow.cII_COOR_TBL.COOR_NODE);
                }

                // Reducer nodes without a coordinate row drop out of the join and are never
                // checked.
                var _reducerCoors = from n in _reducers
                                    join coor in sPDF.sReport.CII_COOR_TBLs on n equals coor.COOR_NODE
                                    select new { cII_COOR_TBL = coor };

                foreach (var _reducer in _reducerCoors)
                {
                    if (!sPDF.sGenM.GetMatchingReducerPerSizenCoordinates(_reducer.cII_COOR_TBL, proportion))
                        _unmatchedReducers.Add(_reducer.cII_COOR_TBL.COOR_NODE);
                }
            }

            // A dimension whose start or end node is in this list gets the flag passed as DIM_3D's
            // seventh argument.
            var _noMatchNodes = new List<int>();
            _noMatchNodes.AddRange(_unmatchedElbows);
            _noMatchNodes.AddRange(_unmatchedReducers);
            _noMatchNodes = _noMatchNodes.Distinct().ToList();

            var _keyNodes = new List<int>();
            _keyNodes.AddRange(_BPs);
            // Adds the last node of every segment memo that is not empty; int.Parse throws if that
            // last piece is not an integer.
            _keyNodes.AddRange(sPDF.sReport.PCF_SEGM_TBLs.Where(_ => _.SEGM_MEMO.Length > 0).Select(_ => int.Parse(_.SEGM_MEMO.Split2("-").Last())));
            _keyNodes.AddRange(sPDF.sReport.RestNodes);
            _keyNodes.AddRange(sPDF.sReport.JunctionNodes);
            _keyNodes.AddRange(sPDF.sReport.EndNodes);
            _keyNodes.AddRange(sPDF.sReport.ReducerNodes);
            _keyNodes = _keyNodes.Distinct().ToList();

            // sizeText and lastSizeText restart with each segment, so the first dimension of each
            // segment can carry a size note.
            foreach (var sEGM_TBL in sPDF.sReport.PCF_SEGM_TBLs.OrderBy(_ => _.SEGM_ID))
            {
                var nODEs = sEGM_TBL.SEGM_MEMO.Split2("-").Select(_ => int.Parse(_)).ToList();
                string sizeText = "";
                string lastSizeText = "";

                // Visits only _ENodes that appear in this segment, in the order they occur in the
                // memo.
                foreach (var node in _ENodes.Where(_ => nODEs.Contains(_)).OrderBy(_ => nODEs.IndexOf(_)))
                {
                    var _r1_0 = sPDF.sReport.PCF_EL_TBLs.Where(_ => _.EL_FROM == node).FirstOrDefault();
                    // A node that starts no element yields no dimensions of its own, though it can
                    // still be the far end of a neighbour's.
                    if (_r1_0 == null) continue;

                    double _OD;
                    // When the element's EL_RBAUX points at an existing rigid row, a fixed value
                    // (50 for inch units, else 2) times GPS is used instead of the element's
                    // EL_OD.
                    if (_r1_0.EL_RBAUX > 0 && sPDF.sReport.PCF_RIGID_TBLs.Where(_ => _.RIGI_ID == _r1_0.EL_RBAUX).Count() > 0)
                        _OD = (sPDF.sReport.COOR_UNIT_L == Unit_Ls.inch ? 50 : 2) * EL_PRITERO.GPS;
                    else
                        _OD = _r1_0.EL_OD * EL_PRITERO.GPS;

                    // First() throws if the node has no coordinate row.
                    var _coorNode = sPDF.sReport.CII_COOR_TBLs.Where(_ => _.COOR_NODE == node).First();

                    int _jj = sEGM_TBL.SEGM_MEMO.InStr("-" + node.ToString() + "-");
                    // Nearest key node whose "-k-" text starts before the current node's: with key
                    // nodes 3 and 7 preceding node 12 in the memo, 7 wins; the current node itself
                    // is excluded because its position equals _jj.
                    var _r1_2 = _keyNodes.Where(_ => sEGM_TBL.SEGM_MEMO.InStr("-" + _.ToString() + "-") > 0 && sEGM_TBL.SEGM_MEMO.InStr("-" + _.ToString() + "-") < _jj)
                                         .OrderBy(_ => _jj - sEGM_TBL.SEGM_MEMO.InStr("-" + _.ToString() + "-"))
                                         .FirstOrDefault();
                    var _coor1 = sPDF.sReport.CII_COOR_TBLs.Where(_ => _.COOR_NODE == _r1_2).FirstOrDefault();

                    nODE1 = _r1_2;
                    nODE2 = node;

                    var _dimExist = dIM_3Ds.Where(_ => _.IsSameNodePair(nODE1, nODE2)).FirstOrDefault();
                    bool isParallel = false;
                    if (_r1_2 != 0 && _dimExist == null)
                    {
                        // Elements with both ends in the memo, so the size text describes the
                        // whole segment, not just the span between the two nodes.
                        var _segEls = sPDF.sReport.PCF_EL_TBLs.Where(_ => sEGM_TBL.SEGM_MEMO.InStr("-" + _.EL_FROM.ToString() + "-") > 0 && sEGM_TBL.SEGM_MEMO.InStr("-" + _.EL_TO.ToString() + "-") > 0);
                        var _sizedEls = _segEls.Where(_ => !string.IsNullOrEmpty(_.EL_REF_PSIZE));
                        if (_sizedEls.Count() == 0)
                        {
                            // With no sized element the label falls back to the first element's
                            // EL_OD and Unit_L; First() throws if the segment matched no elements.
                            sizeText = string.Format("{0} {1}", _segEls.First().EL_OD, Unit_L);
                        }
                        else if (_sizedEls.Min(_ => int.Parse(_.EL_REF_PSIZE)) == _sizedEls.Max(_ => int.Parse(_.EL_REF_PSIZE)))
                        {
                            sizeText = string.Concat(_r1_0.EL_REF_PSIZE.PSize_NPS(), "\" NS");
                        }
                        else
                        {
                            // Mixed sizes give a "largest ~ smallest" label; sizes 12 and 4 go to
                            // PSize_NPS as "012" and "004".
                            sizeText = string.Concat(_sizedEls.Max(_ => int.Parse(_.EL_REF_PSIZE)).ToString("000").PSize_NPS(), "\" NS");
                            sizeText = string.Concat(sizeText, " ~ ", _sizedEls.Min(_ => int.Parse(_.EL_REF_PSIZE)).ToString("000").PSize_NPS(), "\" NS");
                        }

                        // The backward dimension runs from the earlier key node to the current
                        // node, both scaled by GPS.
                        var _startMeshed1 = new Point3D(_coor1.COOR_X9 * EL_PRITERO.GPS, _coor1.COOR_Y9 * EL_PRITERO.GPS, _coor1.COOR_Z9 * EL_PRITERO.GPS);
                        var _endMeshed1 = new Point3D(_coorNode.COOR_X9 * EL_PRITERO.GPS, _coorNode.COOR_Y9 * EL_PRITERO.GPS, _coorNode.COOR_Z9 * EL_PRITERO.GPS);

                        var vDir = Point3D.Subtract(_startMeshed1, _endMeshed1);
                        vDir.Normalize();
                        // Only same-direction vectors count as parallel: (1,0,0) against (-1,0,0)
                        // differ by length 2, well above 0.001.
                        isParallel = existingVectors.Where(_ => (_ - vDir).Length < 0.001).Count() > 0;
                        if (!isParallel && vDir.Length != 0) existingVectors.Add(vDir);

                        string kyNote = "";
                        // The note is set only when the size differs from the last note written in
                        // this segment, so repeated sizes are labelled once.
                        if (sizeText != lastSizeText && isShowAllKyDims) kyNote = sizeText;

                        var _dim1 = new DIM_3D(nODE1, nODE2, _startMeshed1, _endMeshed1, _OD, heightforText, _noMatchNodes.Contains(nODE1) || _noMatchNodes.Contains(nODE2), isParallel, masterSReport, ref kyNote);
                        dIM_3Ds.Add(_dim1);

                        // New visuals go only into SortViewPort, although removal always clears
                        // MainViewPort too.
                        foreach (var m3d in _dim1.V3Ds)
                        {
                            SortViewPort.Children.Add(m3d);
                        }

                        foreach (var tm3d in _dim1.T_V3Ds)
                        {
                            SortViewPort.Children.Add(tm3d);

                            if (tm3d.LeaderLine != null)
                                SortViewPort.Children.Add(tm3d.LeaderLine);
                        }

                        if (kyNote != "") lastSizeText = sizeText;
                    }

                    // Nearest key node after the current one; when none exists FirstOrDefault
                    // gives 0 and only the forward dimension is skipped.
                    var _r2_2 = _keyNodes.Where(_ => sEGM_TBL.SEGM_MEMO.InStr("-" + _.ToString() + "-") > _jj)
                                         .OrderBy(_ => sEGM_TBL.SEGM_MEMO.InStr("-" + _.ToString() + "-") - _jj)
                                         .FirstOrDefault();
                    if (_r2_2 == 0) continue;

                    // First() throws if the next key node has no coordinate row.
                    var _coor2 = sPDF.sReport.CII_COOR_TBLs.Where(_ => _.COOR_NODE == _r2_2).First();

                    nODE1 = node;
                    nODE2 = _r2_2;

                    _dimExist = dIM_3Ds.Where(_ => _.IsSameNodePair(nODE1, nODE2)).FirstOrDefault();
                    if (_dimExist == null)
                    {
                        var _segEls = sPDF.sReport.PCF_EL_TBLs.Where(_ => sEGM_TBL.SEGM_MEMO.InStr("-" + _.EL_FROM.ToString() + "-") > 0 && sEGM_TBL.SEGM_MEMO.InStr("-" + _.EL_TO.ToString() + "-") > 0);
                        var _sizedEls = _segEls.Where(_ => !string.IsNullOrEmpty(_.EL_REF_PSIZE));
                        if (_sizedEls.Count() == 0)
                        {
                            sizeText = string.Format("{0} {1}", _segEls.First().EL_OD, Unit_L);
                        }
                        else if (_sizedEls.Min(_ => int.Parse(_.EL_REF_PSIZE)) == _sizedEls.Max(_ => int.Parse(_.EL_REF_PSIZE)))
                        {
                            // With one size only, the label comes from the element starting at the
                            // current node, as in the backward case.
                            sizeText = string.Concat(_r1_0.EL_REF_PSIZE.PSize_NPS(), "\" NS");
                        }
                        else
                        {
                            sizeText = string.Concat(_sizedEls.Max(_ => int.Parse(_.EL_REF_PSIZE)).ToString("000").PSize_NPS(), "\" NS");
                            sizeText = string.Concat(sizeText, " ~ ", _sizedEls.Min(_ => int.Parse(_.EL_REF_PSIZE)).ToString("000").PSize_NPS(), "\" NS");
                        }

                        // The forward dimension runs from the current node to the next key node
                        // and reuses the same _OD as the backward one.
                        var _startMeshed2 = new Point3D(_coorNode.COOR_X9 * EL_PRITERO.GPS, _coorNode.COOR_Y9 * EL_PRITERO.GPS, _coorNode.COOR_Z9 * EL_PRITERO.GPS);
                        var _endMeshed2 = new Point3D(_coor2.COOR_X9 * EL_PRITERO.GPS, _coor2.COOR_Y9 * EL_PRITERO.GPS, _coor2.COOR_Z9 * EL_PRITERO.GPS);

                        var vDir = Point3D.Subtract(_startMeshed2, _endMeshed2);
                        vDir.Normalize();
                        isParallel = existingVectors.Where(_ => (_ - vDir).Length < 0.001).Count() > 0;
                        if (!isParallel && vDir.Length != 0) existingVectors.Add(vDir);

                        string kyNote2 = "";
                        if (sizeText != lastSizeText && isShowAllKyDims) kyNote2 = sizeText;

                        var _dim2 = new DIM_3D(nODE1, nODE2, _startMeshed2, _endMeshed2, _OD, heightforText, _noMatchNodes.Contains(nODE1) || _noMatchNodes.Contains(nODE2), isParallel, masterSReport, ref kyNote2);
                        dIM_3Ds.Add(_dim2);

                        foreach (var m3d in _dim2.V3Ds)
                        {
                            SortViewPort.Children.Add(m3d);
                        }

                        foreach (var tm3d in _dim2.T_V3Ds)
                        {
                            SortViewPort.Children.Add(tm3d);

                            if (tm3d.LeaderLine != null)
                                SortViewPort.Children.Add(tm3d.LeaderLine);
                        }

                        if (kyNote2 != "") lastSizeText = sizeText;
                    }
                }
            }

            if (!isShowAllKyDims)
            {
                // Invalid dimensions lose their visuals but stay in dIM_3Ds, so they are removed
                // again at the start of the next call.
                foreach (var dIM_3D in dIM_3Ds.Where(_ => _.IsValid == false))
                {
                    foreach (var v3d in dIM_3D.V3Ds)
                    {
                        SortViewPort.Children.Remove(v3d);
                        MainViewPort.Children.Remove(v3d);
                    }

                    foreach (var tv3d in dIM_3D.T_V3Ds)
                    {
                        SortViewPort.Children.Remove(tv3d);
                        MainViewPort.Children.Remove(tv3d);

                        if (tv3d.LeaderLine != null)
                        {
                            SortViewPort.Children.Remove(tv3d.LeaderLine);
                            MainViewPort.Children.Remove(tv3d.LeaderLine);
                        }
                    }
                }
            }
        }
    }
}
