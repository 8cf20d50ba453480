/*
 * Rebuilds the selections of five list boxes (groups, segments, elements, lines and files) so they
 * agree with whichever list the plot's selection mode names as the source. The method first
 * detaches every list's SelectionChanged handler. It then reads the selected keys from the source,
 * using the IsSelected flags in the sGen_3D collections or, for files, the list's own
 * SelectedItems. Next it clears and refills each other list, and last it reattaches the handlers.
 * Elements are matched directly by key, while a group, segment, line or file is marked only when
 * the elements carrying its key pass an anti-join over sGen_3D.EL_3Ds; file mode marks lines by a
 * plain join instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;

using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSGen.xaml
    /// </summary>
    public partial class FrmSGen : Window
    {
        // ------------------------------------------------------------------
        private void Lists_Selection_Update()
        // ------------------------------------------------------------------
        {
            // Handlers are detached before any SelectedItems change, so the Clear and Add calls
            // below do not raise SelectionChanged on these lists and re-enter their handlers while
            // the selection is only half rebuilt.
            lstGRP.SelectionChanged -= lstGRP_SelectionChanged;
            lstSEGM.SelectionChanged -= lstSEGM_SelectionChanged;
            lstEL.SelectionChanged -= lstEL_SelectionChanged;
            lstLINE.SelectionChanged -= lstLINE_SelectionChanged;
            lstFILE.SelectionChanged -= lstFILE_SelectionChanged;

            // Only the list that matches the current selection mode is treated as the source. Each
            // other list is cleared and rebuilt from it, and the source list itself is left
            // untouched. Before the plot window is opened there is no mode, so no list changes.
            switch (frmSGenPlot?.SelectionMode)
            {
                case FrmSGenPlot.SelectionModes.Group:
                    // Group mode takes its keys from the IsSelected flag on SegGroups rather than
                    // from lstGRP. ToList materializes them once, so the many Contains checks
                    // below reuse one list instead of re-running the query.
                    var group_ids = sGen_3D.SegGroups.Where(r => r.IsSelected).Select(r => r.GROUP).ToList();

                    // Update the connected segments, elements, lines, and files
                    lstSEGM.SelectedItems.Clear();
                    // Segments and elements need no anti-join here, because each is matched by its
                    // own GROUP value against the selected group keys.
                    foreach (Segment _rec in sGen_3D.Segments.Where(r => group_ids.Contains(r.GROUP)))
                    {
                        lstSEGM.SelectedItems.Add(_rec);
                    }

                    lstEL.SelectedItems.Clear();
                    foreach (EL_3D _rec in sGen_3D.EL_3Ds.Where(r => group_ids.Contains(r.GROUP)))
                    {
                        lstEL.SelectedItems.Add(_rec);
                    }

                    lstLINE.SelectedItems.Clear();
                    // Anti-join: elements of the selected groups are grouped by line number and
                    // left-joined to the line numbers of elements outside those groups. A row
                    // survives only when DefaultIfEmpty yields null, so a line is kept only if
                    // none of its elements lie outside the selection. For example, with G1
                    // selected, a line having elements in G1 and G3 is dropped, while a line whose
                    // elements are all in G1 is kept.
                    var counter_1 = sGen_3D.EL_3Ds.Where(r => group_ids.Contains(r.GROUP)).GroupBy(r => r.LINE_NO_FULL).Select(gr => new { LINE_NO_FULL = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !group_ids.Contains(r.GROUP)).GroupBy(r => r.LINE_NO_FULL).Select(gr => new { LINE_NO_FULL = gr.Key, count = gr.Count() }),
                        r1 => r1.LINE_NO_FULL,
                        r2 => r2.LINE_NO_FULL,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.LINE_NO_FULL });
                    // Each surviving line number is mapped back to its SegLines record, and a
                    // number with no record is skipped by the null check.
                    foreach (var r1 in counter_1.Distinct())
                    {
                        var r = sGen_3D.SegLines.Where(a => a.LINE_NO_FULL == r1.LINE_NO_FULL).FirstOrDefault();
                        if (r != null) lstLINE.SelectedItems.Add(r);
                    }

                    lstFILE.SelectedItems.Clear();
                    // Same anti-join keyed by FILE_ID: a file is marked only when no element of
                    // that file lies in an unselected group.
                    var counter_2 = sGen_3D.EL_3Ds.Where(r => group_ids.Contains(r.GROUP)).GroupBy(r => r.FILE_ID).Select(gr => new { FILE_ID = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !group_ids.Contains(r.GROUP)).GroupBy(r => r.FILE_ID).Select(gr => new { FILE_ID = gr.Key, count = gr.Count() }),
                        r1 => r1.FILE_ID,
                        r2 => r2.FILE_ID,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.FILE_ID });
                    foreach (var r1 in counter_2.Distinct())
                    {
                        var r = sGen_3D.REF_FILES_TBLs.Where(a => a.FILE_ID == r1.FILE_ID).FirstOrDefault();
                        if (r != null) lstFILE.SelectedItems.Add(sGen_3D.REF_FILES_TBLs.Where(a => a.FILE_ID == r1.FILE_ID).First());
                    }

                    break;
                case FrmSGenPlot.SelectionModes.Segment:
                    // Segment mode reads the IsSelected flag on Segments, while segm_ids012
                    // collects the IDs of every segment whose SEGM_TYPE is 0, 1 or 2.
                    var segm_ids = sGen_3D.Segments.Where(r => r.IsSelected).Select(r => r.SEGM_ID).ToList();
                    var segm_ids012 = sGen_3D.Segments.Where(r => r.SEGM_TYPE == 0 || r.SEGM_TYPE == 1 || r.SEGM_TYPE == 2).Select(r => r.SEGM_ID).ToList();
                    lstGRP.SelectedItems.Clear();
                    // Here the excluded side is elements whose segment is not of type 0, 1 or 2,
                    // rather than elements outside the selection. So a group is marked when it has
                    // an element in a selected segment and all of its elements sit in segments of
                    // type 0, 1 or 2.
                    var counter_3 = sGen_3D.EL_3Ds.Where(r => segm_ids.Contains(r.SEGM_ID)).GroupBy(r => r.GROUP).Select(gr => new { GROUP = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !segm_ids012.Contains(r.SEGM_ID)).GroupBy(r => r.GROUP).Select(gr => new { GROUP = gr.Key, count = gr.Count() }),
                        r1 => r1.GROUP,
                        r2 => r2.GROUP,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.GROUP });
                    // Groups found by the join but absent from SegGroups are skipped by the null
                    // check.
                    foreach (var r1 in counter_3)
                    {
                        var r = sGen_3D.SegGroups.Where(a => a.GROUP == r1.GROUP).FirstOrDefault();
                        if (r != null) lstGRP.SelectedItems.Add(r);
                    }

                    lstEL.SelectedItems.Clear();
                    // Elements are selected directly by their SEGM_ID, with no anti-join.
                    foreach (EL_3D _rec in sGen_3D.EL_3Ds.Where(r => segm_ids.Contains(r.SEGM_ID)))
                    {
                        lstEL.SelectedItems.Add(_rec);
                    }

                    lstLINE.SelectedItems.Clear();
                    // Lines use the same type-based exclusion as groups above: a line is marked if
                    // it touches a selected segment and every element on it lies in a segment of
                    // type 0, 1 or 2.
                    var counter_5 = sGen_3D.EL_3Ds.Where(r => segm_ids.Contains(r.SEGM_ID)).GroupBy(r => r.LINE_NO_FULL).Select(gr => new { LINE_NO_FULL = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !segm_ids012.Contains(r.SEGM_ID)).GroupBy(r => r.LINE_NO_FULL).Select(gr => new { LINE_NO_FULL = gr.Key, count = gr.Count() }),
                        r1 => r1.LINE_NO_FULL,
                        r2 => r2.LINE_NO_FULL,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.LINE_NO_FULL });
                    foreach (var r1 in counter_5.Distinct())
                    {
                        // First requires a SegLines record for each surviving line number and
                        // throws InvalidOperationException when there is none, unlike the
                        // FirstOrDefault lookups in the group branch.
                        lstLINE.SelectedItems.Add(sGen_3D.SegLines.Where(a => a.LINE_NO_FULL == r1.LINE_NO_FULL).First());
                    }

                    lstFILE.SelectedItems.Clear();
                    // Files follow the same type-based rule keyed by FILE_ID, and the First lookup
                    // below likewise needs a REF_FILES_TBLs row for each surviving FILE_ID.
                    var counter_6 = sGen_3D.EL_3Ds.Where(r => segm_ids.Contains(r.SEGM_ID)).GroupBy(r => r.FILE_ID).Select(gr => new { FILE_ID = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !segm_ids012.Contains(r.SEGM_ID)).GroupBy(r => r.FILE_ID).Select(gr => new { FILE_ID = gr.Key, count = gr.Count() }),
                        r1 => r1.FILE_ID,
                        r2 => r2.FILE_ID,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.FILE_ID });
                    foreach (var r1 in counter_6.Distinct())
                    {
                        lstFILE.SelectedItems.Add(sGen_3D.REF_FILES_TBLs.Where(a => a.FILE_ID == r1.FILE_ID).First());
                    }
                    break;
                case FrmSGenPlot.SelectionModes.Default:
                    // Default mode works from individual elements, and only those flagged both
                    // IsSelected and IsValid count. A selected but invalid element therefore lands
                    // on the excluded side of each anti-join and stops its group, segment, line or
                    // file from being marked.
                    var el_ids = sGen_3D.EL_3Ds.Where(r => r.IsSelected && r.IsValid).Select(r => r.EL_ID).ToList();

                    lstGRP.SelectedItems.Clear();
                    // A group is marked only when every one of its elements is in el_ids. For
                    // example, a group of three elements with two of them selected stays unmarked.
                    var counter_7 = sGen_3D.EL_3Ds.Where(r => el_ids.Contains(r.EL_ID)).GroupBy(r => r.GROUP).Select(gr => new { GROUP = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !el_ids.Contains(r.EL_ID)).GroupBy(r => r.GROUP).Select(gr => new { GROUP = gr.Key, count = gr.Count() }),
                        r1 => r1.GROUP,
                        r2 => r2.GROUP,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.GROUP });
                    foreach (var r1 in counter_7)
                    {
                        // First assumes SegGroups holds a record for every GROUP value found on a
                        // fully selected set of elements, and throws InvalidOperationException
                        // otherwise.
                        lstGRP.SelectedItems.Add(sGen_3D.SegGroups.Where(a => a.GROUP == r1.GROUP).First());
                    }


                    lstSEGM.SelectedItems.Clear();
                    // Segments follow the same all-elements rule keyed by SEGM_ID, and each key is
                    // resolved with First, which throws if Segments has no record for it.
                    var counter_8 = sGen_3D.EL_3Ds.Where(r => el_ids.Contains(r.EL_ID)).GroupBy(r => r.SEGM_ID).Select(gr => new { SEGM_ID = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !el_ids.Contains(r.EL_ID)).GroupBy(r => r.SEGM_ID).Select(gr => new { SEGM_ID = gr.Key, count = gr.Count() }),
                        r1 => r1.SEGM_ID,
                        r2 => r2.SEGM_ID,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.SEGM_ID });
                    foreach (var r1 in counter_8)
                    {
                        lstSEGM.SelectedItems.Add(sGen_3D.Segments.Where(a => a.SEGM_ID == r1.SEGM_ID).First());
                    }



                    lstLINE.SelectedItems.Clear();
                    // Lines repeat the all-elements rule keyed by LINE_NO_FULL, so a line is
                    // marked only when every element on it is selected and valid.
                    var counter_9 = sGen_3D.EL_3Ds.Where(r => el_ids.Contains(r.EL_ID)).GroupBy(r => r.LINE_NO_FULL).Select(gr => new { LINE_NO_FULL = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !el_ids.Contains(r.EL_ID)).GroupBy(r => r.LINE_NO_FULL).Select(gr => new { LINE_NO_FULL = gr.Key, count = gr.Count() }),
                        r1 => r1.LINE_NO_FULL,
                        r2 => r2.LINE_NO_FULL,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.LINE_NO_FULL });
                    foreach (var r1 in counter_9.Distinct())
                    {
                        lstLINE.SelectedItems.Add(sGen_3D.SegLines.Where(a => a.LINE_NO_FULL == r1.LINE_NO_FULL).First());
                    }

                    lstFILE.SelectedItems.Clear();
                    // Files repeat the rule keyed by FILE_ID, and each surviving key must have a
                    // REF_FILES_TBLs row for First to succeed.
                    var counter_10 = sGen_3D.EL_3Ds.Where(r => el_ids.Contains(r.EL_ID)).GroupBy(r => r.FILE_ID).Select(gr => new { FILE_ID = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !el_ids.Contains(r.EL_ID)).GroupBy(r => r.FILE_ID).Select(gr => new { FILE_ID = gr.Key, count = gr.Count() }),
                        r1 => r1.FILE_ID,
                        r2 => r2.FILE_ID,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.FILE_ID });
                    foreach (var r1 in counter_10.Distinct())
                    {
                        lstFILE.SelectedItems.Add(sGen_3D.REF_FILES_TBLs.Where(a => a.FILE_ID == r1.FILE_ID).First());
                    }
                    break;
                case FrmSGenPlot.SelectionModes.Line:
                    // Line mode reads SegLines flagged both IsSelected and IsValid and matches
                    // elements by LINE_NO_FULL.
                    var line_nos = sGen_3D.SegLines.Where(r => r.IsSelected && r.IsValid).Select(r => r.LINE_NO_FULL).ToList();

                    lstGRP.SelectedItems.Clear();
                    // A group is marked only when all of its elements lie on selected lines. Keys
                    // with no SegGroups record are skipped by the null check below.
                    var counter_11 = sGen_3D.EL_3Ds.Where(r => line_nos.Contains(r.LINE_NO_FULL)).GroupBy(r => r.GROUP).Select(gr => new { GROUP = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !line_nos.Contains(r.LINE_NO_FULL)).GroupBy(r => r.GROUP).Select(gr => new { GROUP = gr.Key, count = gr.Count() }),
                        r1 => r1.GROUP,
                        r2 => r2.GROUP,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.GROUP });
                    foreach (var r1 in counter_11)
                    {
                        var r = sGen_3D.SegGroups.Where(a => a.GROUP == r1.GROUP).FirstOrDefault();
                        if (r != null) lstGRP.SelectedItems.Add(r);
                    }

                    lstSEGM.SelectedItems.Clear();
                    // Segments use the same test, so a segment is marked only if none of its
                    // elements lie on an unselected line, and unknown SEGM_ID values are skipped.
                    var counter_12 = sGen_3D.EL_3Ds.Where(r => line_nos.Contains(r.LINE_NO_FULL)).GroupBy(r => r.SEGM_ID).Select(gr => new { SEGM_ID = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !line_nos.Contains(r.LINE_NO_FULL)).GroupBy(r => r.SEGM_ID).Select(gr => new { SEGM_ID = gr.Key, count = gr.Count() }),
                        r1 => r1.SEGM_ID,
                        r2 => r2.SEGM_ID,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.SEGM_ID });
                    foreach (var r1 in counter_12)
                    {
                        var r = sGen_3D.Segments.Where(a => a.SEGM_ID == r1.SEGM_ID).FirstOrDefault();
                        if (r != null) lstSEGM.SelectedItems.Add(r);
                    }

                    lstEL.SelectedItems.Clear();
                    // Every element on a selected line is selected directly.
                    foreach (EL_3D _rec in sGen_3D.EL_3Ds.Where(r => line_nos.Contains(r.LINE_NO_FULL)))
                    {
                        lstEL.SelectedItems.Add(_rec);
                    }


                    lstFILE.SelectedItems.Clear();
                    // A file is marked only if none of its elements lie on an unselected line.
                    var counter_13 = sGen_3D.EL_3Ds.Where(r => line_nos.Contains(r.LINE_NO_FULL)).GroupBy(r => r.FILE_ID).Select(gr => new { FILE_ID = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !line_nos.Contains(r.LINE_NO_FULL)).GroupBy(r => r.FILE_ID).Select(gr => new { FILE_ID = gr.Key, count = gr.Count() }),
                        r1 => r1.FILE_ID,
                        r2 => r2.FILE_ID,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.FILE_ID });
                    foreach (var r1 in counter_13.Distinct())
                    {
                        lstFILE.SelectedItems.Add(sGen_3D.REF_FILES_TBLs.Where(a => a.FILE_ID == r1.FILE_ID).First());
                    }

                    break;
                case FrmSGenPlot.SelectionModes.File:
                    // File mode has no IsSelected flag to read, so the keys come from
                    // lstFILE.SelectedItems itself, which is left as the user set it.
                    var file_ids = new List<int>();
                    foreach (var _rec in lstFILE.SelectedItems)
                    {
                        // The as cast yields null for an item of another type, and reading FILE_ID
                        // on null throws NullReferenceException, so this loop expects lstFILE to
                        // hold only REF_FILES_TBL items.
                        file_ids.Add((_rec as RalleTro.Tools.REF_FILES_TBL).FILE_ID);
                    }

                    lstGRP.SelectedItems.Clear();
                    // A group is marked only when all of its elements belong to the chosen files.
                    var counter_14 = sGen_3D.EL_3Ds.Where(r => file_ids.Contains(r.FILE_ID)).GroupBy(r => r.GROUP).Select(gr => new { GROUP = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !file_ids.Contains(r.FILE_ID)).GroupBy(r => r.GROUP).Select(gr => new { GROUP = gr.Key, count = gr.Count() }),
                        r1 => r1.GROUP,
                        r2 => r2.GROUP,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.GROUP });
                    foreach (var r1 in counter_14)
                    {
                        var r = sGen_3D.SegGroups.Where(a => a.GROUP == r1.GROUP).FirstOrDefault();
                        if (r != null) lstGRP.SelectedItems.Add(r);
                    }

                    lstSEGM.SelectedItems.Clear();
                    // Segments get the same all-elements test keyed by SEGM_ID.
                    var counter_15 = sGen_3D.EL_3Ds.Where(r => file_ids.Contains(r.FILE_ID)).GroupBy(r => r.SEGM_ID).Select(gr => new { SEGM_ID = gr.Key, count = gr.Count() })
                        .GroupJoin(sGen_3D.EL_3Ds.Where(r => !file_ids.Contains(r.FILE_ID)).GroupBy(r => r.SEGM_ID).Select(gr => new { SEGM_ID = gr.Key, count = gr.Count() }),
                        r1 => r1.SEGM_ID,
                        r2 => r2.SEGM_ID,
                        (r1, r2D) => new { r1, r2D })
                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => new { a.a.r1.SEGM_ID });
                    foreach (var r1 in counter_15)
                    {
                        var r = sGen_3D.Segments.Where(a => a.SEGM_ID == r1.SEGM_ID).FirstOrDefault();
                        lstSEGM.SelectedItems.Add(r);
                    }

                    lstEL.SelectedItems.Clear();
                    // All elements of the chosen files are selected directly.
                    foreach (EL_3D _rec in sGen_3D.EL_3Ds.Where(r => file_ids.Contains(r.FILE_ID)))
                    {
                        lstEL.SelectedItems.Add(_rec);
                    }

                    lstLINE.SelectedItems.Clear();
                    // Unlike the other cases, lines here use a plain inner join rather than an
                    // anti-join. A line is marked when at least one element of a chosen file lies
                    // on it, even if other elements on that line belong to other files.
                    var counter_16 = sGen_3D.EL_3Ds.Where(r => file_ids.Contains(r.FILE_ID)).Join(sGen_3D.SegLines, r1 => r1.LINE_NO_FULL, r2 => r2.LINE_NO_FULL, (r1, r2) => r2);
                    // The join yields one copy of a line for each matching element, and Distinct
                    // collapses these repeats so each line is added once.
                    foreach (var r1 in counter_16.Distinct())
                    {
                        lstLINE.SelectedItems.Add(r1);
                    }
                    break;
            }

            // Handlers are reattached only after every list has been rebuilt, so later user
            // changes to any list again reach that list's handler.
            lstGRP.SelectionChanged += lstGRP_SelectionChanged;
            lstSEGM.SelectionChanged += lstSEGM_SelectionChanged;
            lstEL.SelectionChanged += lstEL_SelectionChanged;
            lstLINE.SelectionChanged += lstLINE_SelectionChanged;
            lstFILE.SelectionChanged += lstFILE_SelectionChanged;
        }
    }
}
