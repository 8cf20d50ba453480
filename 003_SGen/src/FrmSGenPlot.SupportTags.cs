/*
 * Handles three view-port actions of the plot window: centring the rotation on the current
 * selection, drawing support tags at restraint nodes, and switching the selected segments between
 * regular and another header type. Support tags are rebuilt from the restraint and coordinate
 * tables of the model that the run mode picks, kept in SUPPTAG_3Ds and added to MainViewPort along
 * with any leader lines. The checkbox, the context-menu item and the view menu item share one
 * checked state, and that state decides whether the tags are rebuilt or removed. The segment
 * handler edits REF_SEGM_TBLs rows and Segment objects in place, then runs a fixed sequence of
 * availability updates, grid refreshes, renumbering and redraws. A renumbering error stops that
 * sequence before the lists and plot are refreshed.
 */
using System. Collections;
using System. Collections. Generic;
using System. Windows;
using System. Windows. Controls;
using System. Windows. Shapes;
using System. Windows. Data;
using System. Windows. Documents;
using System. Windows. Media;
using System. Windows. Media. Imaging;
using System. Windows. Navigation;
using System. Windows. Media. Media3D;
using System. Windows. Input;
using System. Linq;
using RalleTro;
using RalleTro. Extensions;
using RalleTro. Tools;
using System;
using System. IO;
using System. Collections. ObjectModel;
using System. Reflection;
using System. Windows. Media. Animation;
using Microsoft. WindowsAPICodePack. Dialogs;
using System. ComponentModel;

namespace S_Gen
  {
  public partial class FrmSGenPlot : Window
    {

    #region Functions

    /// <summary>
    /// 3F point all select > Set rotation center of models
    /// </summary>
    private void cmforMainViewPort_SetRotationCenter_Click(object sender, RoutedEventArgs e)
      {
      // Collects both end points of every selected element and the single point of every selected
      // support, so the centre covers the whole selection.
      List<Point3D> points = new List<Point3D>();

      foreach (var v in this. EL_3Ds. Where(r2 => r2. IsSelected))
        {
        points. Add(v. PT_FROM);
        points. Add(v. PT_TO);
        }

      foreach (var v in this. SUPP_3Ds. Where(r2 => r2. IsSelected))
        {
        points. Add(v. PT0);
        }

      // The second set of elements and supports (EL_3DMs, SUPP_3DMs) is included only when a CII
      // model is loaded.
      if (this. sGen_CII != null)
        {
        foreach (var v in this. EL_3DMs. Where(r2 => r2. IsSelected))
          {
          points. Add(v. PT_FROM);
          points. Add(v. PT_TO);
          }

        foreach (var v in this. SUPP_3DMs. Where(r2 => r2. IsSelected))
          {
          points. Add(v. PT0);
          }
        }

      if (points. Count() > 0)
        {
        // The centre is the middle of the bounding box, not the mean of the points: for X values
        // 0, 2 and 10 it is 0.5 × (0 + 10) = 5, where the mean would be 4.
        Point3D p1 = new Point3D((0.5 * (points. Min(r => r. X) + points. Max(r => r. X))),
                                 (0.5 * (points. Min(r => r. Y) + points. Max(r => r. Y))),
                                 (0.5 * (points. Min(r => r. Z) + points. Max(r => r. Z))));

        PlotTools. SetRotationCenter(p1, this. MainViewPort);
        }
      else
        {
        // With nothing selected, the rotation centre is left unchanged and the user is asked to
        // select something first.
        MessageBox.Show("Select any element or support.\r\nThen, try again.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        return;
        }
      }
    
    #region Show Support Tags
    public void Show_SupportTags_Plot()
      {
      // Nothing is removed or redrawn while sGen_3D is null, even in CII run mode, so any existing
      // tags stay on screen.
      if (this. sGen_3D == null) return;

      var Gmm = EL_PRITERO. UNIT_L == Unit_Ls. m ? 1000 : 39.370078740157480000000;
      var gmm = Gmm * EL_PRITERO. GPS;

      // Old tags and their leader lines are taken off the viewport before the list is cleared;
      // clearing first would leave orphaned visuals that nothing references.
      foreach (var v in this. SUPPTAG_3Ds)
        {
        this. MainViewPort. Children. Remove(v. T_V3D);

        if (v. T_V3D. LeaderLine != null)
          this. MainViewPort. Children. Remove(v. T_V3D. LeaderLine);
        }

      this. SUPPTAG_3Ds. Clear();

      if (this. frmSGen. SGenRunMode == SGenRunModes. SGEN_3D && this. sGen_3D != null)
        {
        // Distinct gives one row per restraint node, however many restraints it carries. The join
        // then attaches that node's coordinates and reference pipe size, so a node with no
        // coordinate row gets no tag.
        var support_PsizeRef = from r1 in this. sGen_3D. CII_REST_TBLs. Select(r => new { REST_NODE = r. REST_NODE }). Distinct()
                               join r2 in this. sGen_3D. CII_COOR_TBLs on r1. REST_NODE equals r2. COOR_NODE
                               select new
                                 {
                                 r1. REST_NODE,
                                 r2. COOR_REF_PSIZEN,
                                 r2. COOR_X9, r2. COOR_Y9, r2. COOR_Z9, r2. COOR_VH
                                 };

        foreach (var v in support_PsizeRef)
          {
          // Builds the tag text for the node from the restraint, hanger and user restraint tables;
          // nodes whose text comes back empty are skipped.
          string str = CII_REST_TBL. GetSupportTags(v. REST_NODE,
                                                    this. sGen_3D. REF_REST_TBLs,
                                                    this. sGen_3D. CII_HGRD_TBLs,
                                                    this. sGen_3D. PRJ_USER_REST_TBLs, true);

          if (str == "") continue;

          double mmInNPS = 0;

          // mmInNPS stays 0 when the converted pipe size is not numeric. Otherwise it is scaled by
          // GPS, and in inch mode it is first divided by 25.4.
          string strPsize = v. COOR_REF_PSIZEN. ToString(). ODfromNPS();

          if (strPsize. IsNumeric())
            {
            if (EL_PRITERO. UNIT_L == Unit_Ls. inch)
              mmInNPS = strPsize. ToDouble() / 25.4 * EL_PRITERO. GPS;
            else
              mmInNPS = strPsize. ToDouble() * EL_PRITERO. GPS;
            }

          if (str != "")
            {
            // Coordinates are multiplied by GPS, the same factor applied to the pipe size, so the
            // tag sits at the node's plotted position.
            var t = new RESTNOTE_3D(str,
                                    v. COOR_X9 * EL_PRITERO. GPS,
                                    v. COOR_Y9 * EL_PRITERO. GPS,
                                    v. COOR_Z9 * EL_PRITERO. GPS,
                                    mmInNPS,
                                    v. COOR_VH,
                                    this. sGen_3D. BendNodes. Contains(v. REST_NODE), 1,
                                    v. REST_NODE,
                                    null);

            this. SUPPTAG_3Ds. Add(t);

            // The tag is kept in SUPPTAG_3Ds so that the next rebuild or a hide can find and
            // remove it.
            this. MainViewPort. Children. Add(t. T_V3D);

            if (t. T_V3D. LeaderLine != null)
              this. MainViewPort. Children. Add(t. T_V3D. LeaderLine);
            }
          }
        }
      // cii data download from iS2db
      else if (this. frmSGen. SGenRunMode == SGenRunModes. SGEN_CII && this. sGen_CII != null)
        {
        // Same steps as the 3D branch, but the data comes from sGen_CII and GetSupportTags is
        // called without the user restraint table.
        var support_PsizeRef = from r1 in this. sGen_CII. CII_REST_TBLs. Select(r => new { REST_NODE = r. REST_NODE }). Distinct()
                               join r2 in this. sGen_CII. CII_COOR_TBLs on r1. REST_NODE equals r2. COOR_NODE
                               select new
                                 {
                                 r1. REST_NODE,
                                 r2. COOR_REF_PSIZEN,
                                 r2. COOR_X9, r2. COOR_Y9, r2. COOR_Z9, r2. COOR_VH
                                 };

        foreach (var v in support_PsizeRef)
          {
          string str = CII_REST_TBL. GetSupportTags(v. REST_NODE,
                                                    this. sGen_CII. CII_REST_TBLs,
                                                    this. sGen_CII. CII_HGRD_TBLs, true);

          if (str == "") continue;

          double mmInNPS = 0;

          string strPsize = v. COOR_REF_PSIZEN. ToString(). ODfromNPS();

          if (strPsize. IsNumeric())
            {
            if (EL_PRITERO. UNIT_L == Unit_Ls. inch)
              mmInNPS = strPsize. ToDouble() / 25.4 * EL_PRITERO. GPS;
            else
              mmInNPS = strPsize. ToDouble() * EL_PRITERO. GPS;
            }

          if (str != "")
            {
            var t = new RESTNOTE_3D(str,
                                    v. COOR_X9 * EL_PRITERO. GPS,
                                    v. COOR_Y9 * EL_PRITERO. GPS,
                                    v. COOR_Z9 * EL_PRITERO. GPS,
                                    mmInNPS,
                                    v. COOR_VH,
                                    this. sGen_3D. BendNodes. Contains(v. REST_NODE), 1,
                                    v. REST_NODE,
                                    null);

            this. SUPPTAG_3Ds. Add(t);

            this. MainViewPort. Children. Add(t. T_V3D);

            if (t. T_V3D. LeaderLine != null)
              this. MainViewPort. Children. Add(t. T_V3D. LeaderLine);
            }
          }
        }
      }
    
    /// <summary>
    /// Keeps the checkbox and both menu items in step, then shows or removes the tags to match.
    /// </summary>
    private void chkViewSupportTag_Click(object sender, RoutedEventArgs e)
      {
      // A click on the checkbox itself has already flipped its state, so only the two menu items
      // are copied from it.
      if (sender != null && sender. GetType() == typeof(CheckBox))
        {
        this. cmforMainViewPort_ViewSupportTags. IsChecked = this. chkViewSupportTag. IsChecked. Value;
        this. mnuViewOption_ViewSupportTags. IsChecked = this. chkViewSupportTag. IsChecked. Value;
        }
      else if (sender != null && sender. GetType() == typeof(RoutedUICommand))
        {
        // A command has not touched the checkbox, so the state is toggled here first and then
        // copied to the menu items.
        this. chkViewSupportTag. IsChecked = !this. chkViewSupportTag. IsChecked. Value;
        this. cmforMainViewPort_ViewSupportTags. IsChecked = this. chkViewSupportTag. IsChecked. Value;
        this. mnuViewOption_ViewSupportTags. IsChecked = this. chkViewSupportTag. IsChecked. Value;
        }

      if (this. chkViewSupportTag. IsChecked. GetValueOrDefault())
        this. Show_SupportTags_Plot();
      else
        {
        // Hiding only removes the visuals; SUPPTAG_3Ds keeps its entries until the next
        // Show_SupportTags_Plot clears and rebuilds it.
        foreach (var v in this. SUPPTAG_3Ds)
          {
          this. MainViewPort. Children. Remove(v. T_V3D);

          if (v. T_V3D. LeaderLine != null)
            this. MainViewPort. Children. Remove(v. T_V3D. LeaderLine);
          }
        }
      }
    #endregion

    #region Manage Vent and Drain
    private void cmforMainViewPort_ManageVentDrain_Click(object sender, RoutedEventArgs e)
      {
      // Runs only in segment selection mode, because it works on whole segments found through the
      // selected elements' SEGM_IDs.
      if (SelectionMode != SelectionModes. Segment) return;

      IEnumerable<EL_3D> selEls = this. sGen_3D. EL_3Ds. Where(r => r. IsSelected);

      var sEGM_IDs = selEls. Select(x => x. SEGM_ID). Distinct();
      var sel = this. sGen_3D. REF_SEGM_TBLs. Where(r => sEGM_IDs. Contains(r. SEGM_ID));
      // The context-menu header text picks the direction: this exact text converts the rows to
      // header type 1, and any other text takes the header type 2 path below.
      if (this. cmforMainViewPort_ManageVentDrain. Header. ToString() == "Convert to Regular Segment(s)")
        {
        foreach (var v in sel)
          {
          v. SEGM_HEADERTYPE = 1;

          // Because && binds tighter than ||, a row is unavailable when CHKCUTOFF is on and it has
          // fewer than 2 elements, or when CHKCUTOFF2 is on and its largest pipe size is at or
          // below the cutoff size. For example, a 1-element row with CHKCUTOFF on is skipped.
          if (this. sGen_3D. config_SGen. CHKCUTOFF. ToBool() &&
              v. SEGM_NUMEL < 2 ||
             (this. sGen_3D. config_SGen. CHKCUTOFF2. ToBool() &&
              (v. SEGM_MAXPSIZE. ToInt32() <=
               this. sGen_3D. config_SGen. CMBCUTOFFSIZE. PSize(). ToInt32
               ())))
            {
            v. SEGM_REF_AVAIL = false;
            continue;
            }
          else
            {
            v. SEGM_REF_AVAIL = true;
            }

          if (v. SEGM_REF_AVAIL)
            {
            // First throws if no Segment has this row's SEGM_ID, so every table row is expected to
            // have a matching Segment.
            Segment segment = this. sGen_3D. Segments. Where(r => r. SEGM_ID == v. SEGM_ID). First();

            segment. IsValid = true;

            segment. Update();

            // 균형을 맞추기 위해 가까운 앞 SEGMENT의 O에 E를 삽입한다

            Segment r1_2A = this. sGen_3D. Segments. Where(r => r. SEGM_ID != segment. SEGM_ID && r. SEGM_ETYPE == 0 &&
                                                           (r. SEGM_SNODE == segment. SEGM_SNODE || r. SEGM_ENODE == segment. SEGM_SNODE))
                                                   . FirstOrDefault();

            if (r1_2A != null)
              {
              var sEGM_MEMO = r1_2A. SEGM_TBL. SEGM_MEMO;
              List<int> sEGM_NODEs = sEGM_MEMO. Split2("-"). Select(r => r. ToInt32()). ToList();
              int index = sEGM_NODEs. IndexOf(segment. SEGM_SNODE);

              // Candidate neighbours are the segments ending at this segment's start node or
              // starting at its end node, each paired with its current sort value.
              var Y2ndis = this. sGen_3D. Segments. Where(r => r. SEGM_ENODE == segment. SEGM_SNODE)
                                                  . Select(r => new { ID = r. SEGM_ID, SNODE = r. SEGM_SNODE, SORT = r. SEGM_TBL. SEGM_SORT });

              var Y3rdis = this. sGen_3D. Segments. Where(r => r. SEGM_SNODE == segment. SEGM_ENODE)
                                                  . Select(r => new { ID = r. SEGM_ID, SNODE = r. SEGM_ENODE, SORT = r. SEGM_TBL. SEGM_SORT });

              var Zs = Y2ndis. Union(Y3rdis). Where(r => r. ID != segment. SEGM_ID)
                                            . OrderByDescending(r => r. SORT). FirstOrDefault();

              // The segment is placed just after the neighbour with the highest sort. For example,
              // with Zs.SORT = 5, rows sorted 6 and 7 move to 7 and 8, and this segment takes 6.
              if (Zs != null)
                {
                var A3 = this. sGen_3D. REF_SEGM_TBLs. Where(r => r. SEGM_SORT > Zs. SORT);

                foreach (var v3 in A3. ToList()) v3. SEGM_SORT++;

                segment. SEGM_TBL. SEGM_SORT = Zs. SORT + 1;
                }
              else
                {
                var Z2s = Y2ndis. Union(Y3rdis). Where(r => r. ID != segment. SEGM_ID)
                                               . OrderBy(r => r. SORT). FirstOrDefault();

                if (Z2s != null)
                  {
                  var A3 = this. sGen_3D. REF_SEGM_TBLs. Where(r => r. SEGM_SORT < Z2s. SORT);

                  foreach (var v3 in A3. ToList()) v3. SEGM_SORT++;

                  segment. SEGM_TBL. SEGM_SORT = Z2s. SORT;
                  }
                else
                  {
                  // Falls back to the O-type neighbour: rows after its sort are pushed up
                  // and the segment is placed one after it.
                  var A3 = this. sGen_3D. REF_SEGM_TBLs. Where(r => r. SEGM_SORT > r1_2A. SORT);

                  foreach (var v3 in A3. ToList()) v3. SEGM_SORT++;

                  segment. SEGM_TBL. SEGM_SORT = r1_2A. SORT + 1;
                  }
                }
              }
            }
          }
        }
      else
        {
        foreach (var v in sel)
          {
          v. SEGM_HEADERTYPE = 2;

          // Without CHKCUTOFF, only the header type changes. With it, the segment is made
          // unavailable and invalid, and one whose SEGM_ETYPE is not 0 is reversed.
          if (this. sGen_3D. config_SGen. CHKCUTOFF. ToBool())
            {
            v. SEGM_REF_AVAIL = false;

            Segment segment = this. sGen_3D. Segments. Where(r => r. SEGM_ID == v. SEGM_ID). First();

            segment. IsValid = false;

            if (segment. SEGM_ETYPE != 0)
              {
              segment. Reverse();
              }

            continue;
            }
          }
        }

      // Marks the affected segments as selected again after their rows and objects have been
      // edited.
      foreach (var v in this. sGen_3D. Segments. Where(r => sEGM_IDs. Contains(r. SEGM_ID)))
        {
        v. IsSelected = true;
        }

      // 에러-레스트레인트가 없는 LINE이 생겨났을 것을 대비해서 우선 업데이트 한다
      RalleTro. Tools. CII_RIGID_TBL. UpdateAvailability(this. sGen_3D. CII_RIGID_TBLs, this. sGen_3D. CII_EL_TBLs);

      // 유효한 LINE명이나 PIPE 규격이 바뀌었을 수 있으므로 UI 목록을 업데이트

      bool chkChangeUnit = false;

      // Each grid refresh receives the same chkChangeUnit flag by reference, together with that
      // grid's unit text box.
      Grid_SGen. DisplayOption_LINE(this. frmSGen. grdLine, ref chkChangeUnit, ref this. frmSGen. txtLineUnit);
      Grid_SGen. DisplayOption_RB(this. frmSGen. grdRB, ref chkChangeUnit, ref this. frmSGen. txtRBUnit);
      Grid_SGen. DisplayOption_PIPE(this. frmSGen. grdPipe, ref chkChangeUnit, ref this. frmSGen. txtPipeUnit);
      Grid_SGen. DisplayOption_SUPPORT(this. frmSGen. grdSupp, ref chkChangeUnit, ref this. frmSGen. txtSuppUnit);

      // Segment 재구성한 것을 다시 SEGMENT 확인

      foreach (var v in sGen_3D. SegGroups)
        {
        // A group or line with no valid element left is marked invalid. These loops never set one
        // back to valid.
        if (sGen_3D. EL_3Ds. Where(r => (r. IsValid && r. GROUP == v. GROUP)). Count() == 0)
          {
          v. IsValid = false;
          }
        }

      foreach (var v in sGen_3D. SegLines)
        {
        if (sGen_3D. EL_3Ds. Where(r => (r. IsValid && r. LINE_NO_FULL == v. LINE_NO_FULL)). Count() == 0)
          {
          v. IsValid = false;
          }
        }


      // Dummy Segment의 FROM-TO 벡터 방향 동일하게 재변경
      Segment. ReOrder_Vent_Dummy(this. sGen_3D);

      string msg = "";

      // Renumbering reports problems through msg. A non-empty message ends the handler here, so
      // the lists, reference view, order and plot are not refreshed.
      this. sGen_3D. Segments_NewNodeNumbers(ref msg);

      if (msg != "")
        {
        MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

        return;
        }

      this. frmSGen. Lists_Update();

      // The reference display is hidden and shown again only when it is enabled and checked, so
      // that it reflects the new segments.
      if (this. chkShowReference. IsEnabled && this. chkShowReference. IsChecked. GetValueOrDefault())
        {
        this. Hide_Refernece();
        this. UnHide_Refernece();
        }

      // The reorder handler is called with null sender and arguments, after the lists have been
      // updated.
      this. frmSGen. cmdSEGM_Reorder_Click(null, null);



      this. Show_Nodes(this. chkViewNode. IsChecked. Value);

      this. Show_Flows();

      // The same segments are marked selected once more after the redraw steps, so the selection
      // is in place when the handler returns.
      foreach (var v in this. sGen_3D. Segments. Where(r => sEGM_IDs. Contains(r. SEGM_ID)))
        {
        v. IsSelected = true;
        }
      }

    #endregion

    #endregion

  }
  }
