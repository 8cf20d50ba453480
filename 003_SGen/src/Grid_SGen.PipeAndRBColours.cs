/*
 * Colours the cells of a pipe grid and a ratio grid by comparing each shown value with a base
 * record, and keeps a user override list in step with those comparisons. Both methods follow the
 * same path: confirm the grid has cells to read, map each column to its binding path, then walk
 * the rows and size columns. Each cell is painted, and the matching field in the user list is
 * written or blanked. Cells equal to the base are blanked in the user list and differing ones are
 * stored there. At the end, user records whose size fields are all empty are removed. Columns
 * whose size suffix is not offered for the row are painted gray and never touch the user list.
 */
using RalleTro;
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace S_Gen
{
    public static partial class Grid_SGen
    {
        /// <summary>
        /// Returns false and changes nothing when GetCell gives null for the last row's first cell,
        /// or when the first row's first cell shows empty text; otherwise it paints the size cells
        /// of every row and returns true. Rows come in groups of six: the row at each multiple of
        /// six supplies the AREA, LINENO and PIPESPEC key for itself and the next five rows. aa % 6
        /// is stored as ID_REF, so each of the six rows gets its own user record per key.
        /// </summary>
        public static Boolean GrdPipe_Update_ColornUserVal(DataGrid grdPipe)
        {
            int aa;
            int i;

            // Key of the current six-row group, set on the group's first row and reused for the
            // following five.
            string aREA;
            string lINENO;
            string pIPESPEC;
            // Pipe sizes offered for the current group, rebuilt at each group start and matched
            // against each column's binding path suffix.
            List<string> listPSIZE = new List<string>();

            string valuePIPE;
            string valueBASE;
            string[] sLINE;


            // The last row is checked first; a null cell there ends the call before any colour or
            // user list change.
            DataGridCell C = GetCell(grdPipe, (grdPipe.Items.Count - 1), 0);
            if (C == null) return false;
            else
            {
                C = GetCell(grdPipe, 0, 0);
                 // The cast expects a TextBlock in the first cell; an empty caption there also
                 // ends the call with false.
                 if ((C.Content as TextBlock).Text == "") return false;

                valuePIPE = "";
                valueBASE = "";
                sLINE = new string[0];

                    bool SHOW_AREA;
                    bool SHOW_PIPESPEC;
                    // Only the exact source type "IDF" selects the IDF settings; any other value
                    // uses the PCF ones. SHOW_AREA moves the first coloured column from index 3 to
                    // 4.
                    if (sGen.config_SGen.SOURCE_TYPE == "IDF")
                    {
                        SHOW_AREA = Convert.ToBoolean(sGen.config_SGen.CHK_IDF_AREA);
                        SHOW_PIPESPEC = Convert.ToBoolean(sGen.config_SGen.CHK_IDF_PIPESPEC);
                    }
                    else
                    {
                        SHOW_AREA = Convert.ToBoolean(sGen.config_SGen.CHK_PCF_AREA);
                        SHOW_PIPESPEC = Convert.ToBoolean(sGen.config_SGen.CHK_PCF_PIPESPEC);
                    }
                    aa = 0;
                    i = 0;
                    aREA = "";
                    lINENO = "";
                    pIPESPEC = "";

                    // Binding paths are read once per call so the cell loop can split them
                    // cheaply. The part after the first underscore is matched against the pipe
                    // sizes: a path such as "PIPE_012" splits into "PIPE" and "012", and "012" is
                    // the value looked up.
                    string[] val_bindPath = new string[grdPipe.Columns.Count];
                    for (i = 0; i < grdPipe.Columns.Count; i++)
                    {
                        val_bindPath[i] = GetBindingPath(grdPipe, i);
                    }
                    for (aa = 0; aa < grdPipe.Items.Count; aa++)
                    {
                        // The lookup is by ID equal to the row index, so gRD_PIPE_NOW needs an
                        // entry with that ID for every row that starts a group; the result is read
                        // only on those rows.
                        GRD_PIPE grdPipe_NOW = gRD_PIPE_NOW.Where(r => r.ID == aa).FirstOrDefault();
                        // Example: rows 0 to 5 share the key read at row 0, and rows 6 to 11 share
                        // the key read at row 6; aa % 6 gives the row's position 0 to 5 inside its
                        // group.
                        if ((aa % 6) == 0)
                        {
                            aREA = grdPipe_NOW.AREA;
                            lINENO = grdPipe_NOW.LINENO;
                            pIPESPEC = grdPipe_NOW.PIPESPEC;

                            listPSIZE.Clear();
                            // Sizes are the distinct PIPE_PSIZE values in sGen.OPT_PIPE_TBLs with
                            // the same area, line number and spec. An empty result paints every
                            // size column of the group gray. ToList returns a new list, so the
                            // Clear only empties the previous one.
                            listPSIZE = (sGen.OPT_PIPE_TBLs.Where(r => (r.PIPE_AREA == aREA) && (r.PIPE_LINENO == lINENO) && (r.PIPE_PIPESPEC == pIPESPEC)).Select(r => r.PIPE_PSIZE)).Distinct().ToList<string>();
                        }

                        // Columns before this index hold the key and are never coloured.
                        for (i = SHOW_AREA?4:3; i < grdPipe.Columns.Count; i++)
                        {
                            C = GetCell(grdPipe, aa, i);
                            sLINE = val_bindPath[i].Split('_');
                            // A path with no underscore splits into one part, so the length test
                            // sends it to the gray branch instead of reading past the array.
                            if ((sLINE.Length > 1) && (listPSIZE.Contains(sLINE[1])))
                            {
                                if (C.Content is TextBox)
                                {
                                    valuePIPE = (C.Content as TextBox).Text;
                                }
                                else if (C.Content is TextBlock)
                                {
                                    valuePIPE = (C.Content as TextBlock).Text;
                                }
                                else if (C.Content is ComboBox)
                                {
                                    valuePIPE = (C.Content as ComboBox).Text;
                                }

                                // Blank text means no value: the cell turns white and any stored
                                // override for this column is blanked.
                                if (valuePIPE != "")
                                {
                                    // gRD_PIPE_BASE is indexed by position, so it must have at
                                    // least as many entries as the grid has rows, in the same
                                    // order.
                                    valueBASE = gRD_PIPE_BASE[aa].GetValuebyName(val_bindPath[i]).Trim();
                                    if (valuePIPE == valueBASE)
                                    {
                                        // On the second row of a group (aa % 6 == 1), a value of
                                        // exactly "/-1", or one for which InStr returns non-zero
                                        // for "/0.0", is painted OrangeRed whether or not it
                                        // matches the base. Other matches are LightSkyBlue.
                                        if (((aa % 6) == 1) && ((valuePIPE == "/-1") || (valuePIPE.InStr("/0.0") != 0)))
                                        {
                                            C.Background = Brushes.OrangeRed;
                                        }
                                        else
                                        {
                                            C.Background = Brushes.LightSkyBlue;
                                        }

                                        // A value equal to the base needs no override, so the user
                                        // record's field is blanked. The record itself stays until
                                        // the final sweep removes it, once all its size fields are
                                        // empty.
                                        GRD_PIPE grdPipe_Data = gRD_PIPE_USER.Where(r => (r.AREA == aREA) && (r.LINENO == lINENO) && (r.PIPESPEC == pIPESPEC) && (r.ID_REF == (aa % 6))).FirstOrDefault();
                                        if (grdPipe_Data != null)
                                        {
                                            grdPipe_Data.SetValuebyName(val_bindPath[i], "");
                                        }
                                    }
                                    else
                                    {
                                        // The same flag check as the equal branch applies;
                                        // unflagged differing values are LightSalmon.
                                        if (((aa % 6) == 1) && ((valuePIPE == "/-1") || (valuePIPE.InStr("/0.0") != 0)))
                                        {
                                            C.Background = Brushes.OrangeRed;
                                        }
                                        else
                                        {
                                            C.Background = Brushes.LightSalmon;
                                        }

                                        // The key is the same as in the equal branch: area, line
                                        // number, spec and the row's position in the group. Only
                                        // the first match is taken, so with duplicate keys the
                                        // later records are left untouched.
                                        GRD_PIPE grdPipe_Data = gRD_PIPE_USER.Where(r => (r.ID_REF == (aa % 6)) && (r.AREA == aREA) && (r.LINENO == lINENO) && (r.PIPESPEC == pIPESPEC)).FirstOrDefault();
                                        if (grdPipe_Data != null)
                                        {
                                            valueBASE = grdPipe_Data.GetValuebyName(val_bindPath[i]).Trim();
                                            // The override is written only when it differs from
                                            // the cell text.
                                            if (valuePIPE != valueBASE)
                                            {
                                                grdPipe_Data.SetValuebyName(val_bindPath[i], valuePIPE);
                                            }
                                        }
                                        else
                                        {
                                            // A new ID is one past the current maximum, or 0 for
                                            // an empty list; for example, IDs 0, 1 and 4 give 5.
                                            int ID = 0;
                                            if (gRD_PIPE_USER.Count > 0) ID = gRD_PIPE_USER.Max(r => r.ID) + 1;
                                            gRD_PIPE_USER.Add(new GRD_PIPE
                                            {
                                                ID = ID,
                                                AREA = aREA,
                                                LINENO = lINENO,
                                                PIPESPEC = pIPESPEC,
                                                ID_REF = (aa % 6)
                                            });
                                            // The record just added is the last item, so it
                                            // receives the cell's value under the column's binding
                                            // path name.
                                            gRD_PIPE_USER[gRD_PIPE_USER.Count - 1].SetValuebyName(val_bindPath[i], valuePIPE);
                                        }
                                    }
                                }
                                else
                                {
                                    C.Background = Brushes.White;
                                    GRD_PIPE grdPipe_Data = gRD_PIPE_USER.Where(r => (r.ID_REF == (aa % 6)) && (r.AREA == aREA) && (r.LINENO == lINENO) && (r.PIPESPEC == pIPESPEC)).FirstOrDefault();
                                    if (grdPipe_Data != null)
                                    {
                                        grdPipe_Data.SetValuebyName(val_bindPath[i], "");
                                    }
                                }
                            }
                            else
                            {
                                // Gray marks a size not listed for this group; no user data is
                                // read or written for it.
                                C.Background = Brushes.Gray;
                            }
                        }
                    }

                    // Removes every user record whose PIPE_001 through PIPE_154 are all empty or
                    // null, such as records whose overrides were all blanked above. ID and key
                    // fields are not considered.
                    if (gRD_PIPE_USER.Count > 0)
                    {
                        gRD_PIPE_USER.RemoveAll(r => ((r.PIPE_001 == "") || (r.PIPE_001 == null)) && ((r.PIPE_002 == "") || (r.PIPE_002 == null)) && ((r.PIPE_003 == "") || (r.PIPE_003 == null)) && ((r.PIPE_004 == "") || (r.PIPE_004 == null)) && ((r.PIPE_005 == "") || (r.PIPE_005 == null)) && ((r.PIPE_006 == "") || (r.PIPE_006 == null)) && ((r.PIPE_007 == "") || (r.PIPE_007 == null)) && ((r.PIPE_008 == "") || (r.PIPE_008 == null)) && ((r.PIPE_009 == "") || (r.PIPE_009 == null)) && ((r.PIPE_010 == "") || (r.PIPE_010 == null)) && ((r.PIPE_011 == "") || (r.PIPE_011 == null)) && ((r.PIPE_012 == "") || (r.PIPE_012 == null)) && ((r.PIPE_013 == "") || (r.PIPE_013 == null)) && ((r.PIPE_014 == "") || (r.PIPE_014 == null)) && ((r.PIPE_015 == "") || (r.PIPE_015 == null)) && ((r.PIPE_016 == "") || (r.PIPE_016 == null)) && ((r.PIPE_017 == "") || (r.PIPE_017 == null)) && ((r.PIPE_018 == "") || (r.PIPE_018 == null)) && ((r.PIPE_019 == "") || (r.PIPE_019 == null)) && ((r.PIPE_020 == "") || (r.PIPE_020 == null)) && ((r.PIPE_021 == "") || (r.PIPE_021 == null)) && ((r.PIPE_022 == "") || (r.PIPE_022 == null)) && ((r.PIPE_023 == "") || (r.PIPE_023 == null)) && ((r.PIPE_024 == "") || (r.PIPE_024 == null)) && ((r.PIPE_025 == "") || (r.PIPE_025 == null)) && ((r.PIPE_026 == "") || (r.PIPE_026 == null)) && ((r.PIPE_027 == "") || (r.PIPE_027 == null)) && ((r.PIPE_028 == "") || (r.PIPE_028 == null)) && ((r.PIPE_029 == "") || (r.PIPE_029 == null)) && ((r.PIPE_030 == "") || (r.PIPE_030 == null)) && ((r.PIPE_031 == "") || (r.PIPE_031 == null)) && ((r.PIPE_032 == "") || (r.PIPE_032 == null)) && ((r.PIPE_033 == "") || (r.PIPE_033 == null)) && ((r.PIPE_034 == "") || (r.PIPE_034 == null)) && ((r.PIPE_035 == "") || (r.PIPE_035 == null)) && ((r.PIPE_036 == "") || (r.PIPE_036 == null)) && ((r.PIPE_037 == "") || (r.PIPE_037 == null)) && ((r.PIPE_038 == "") || (r.PIPE_038 == null)) && ((r.PIPE_039 == "") || (r.PIPE_039 == null)) && ((r.PIPE_040 == "") || (r.PIPE_040 == null)) && ((r.PIPE_041 == "") || (r.PIPE_041 == null)) && ((r.PIPE_042 == "") || (r.PIPE_042 == null)) && ((r.PIPE_043 == "") || (r.PIPE_043 == null)) && ((r.PIPE_044 == "") || (r.PIPE_044 == null)) && ((r.PIPE_045 == "") || (r.PIPE_045 == null)) && ((r.PIPE_046 == "") || (r.PIPE_046 == null)) && ((r.PIPE_047 == "") || (r.PIPE_047 == null)) && ((r.PIPE_048 == "") || (r.PIPE_048 == null)) && ((r.PIPE_049 == "") || (r.PIPE_049 == null)) && ((r.PIPE_050 == "") || (r.PIPE_050 == null)) && ((r.PIPE_051 == "") || (r.PIPE_051 == null)) && ((r.PIPE_052 == "") || (r.PIPE_052 == null)) && ((r.PIPE_053 == "") || (r.PIPE_053 == null)) && ((r.PIPE_054 == "") || (r.PIPE_054 == null)) && ((r.PIPE_055 == "") || (r.PIPE_055 == null)) && ((r.PIPE_056 == "") || (r.PIPE_056 == null)) && ((r.PIPE_057 == "") || (r.PIPE_057 == null)) && ((r.PIPE_058 == "") || (r.PIPE_058 == null)) && ((r.PIPE_059 == "") || (r.PIPE_059 == null)) && ((r.PIPE_060 == "") || (r.PIPE_060 == null)) && ((r.PIPE_061 == "") || (r.PIPE_061 == null)) && ((r.PIPE_062 == "") || (r.PIPE_062 == null)) && ((r.PIPE_063 == "") || (r.PIPE_063 == null)) && ((r.PIPE_064 == "") || (r.PIPE_064 == null)) && ((r.PIPE_065 == "") || (r.PIPE_065 == null)) && ((r.PIPE_066 == "") || (r.PIPE_066 == null)) && ((r.PIPE_067 == "") || (r.PIPE_067 == null)) && ((r.PIPE_068 == "") || (r.PIPE_068 == null)) && ((r.PIPE_069 == "") || (r.PIPE_069 == null)) && ((r.PIPE_070 == "") || (r.PIPE_070 == null)) && ((r.PIPE_071 == "") || (r.PIPE_071 == null)) && ((r.PIPE_072 == "") || (r.PIPE_072 == null)) && ((r.PIPE_073 == "") || (r.PIPE_073 == null)) && ((r.PIPE_074 == "") || (r.PIPE_074 == null)) && ((r.PIPE_075 == "") || (r.PIPE_075 == null)) && ((r.PIPE_076 == "") || (r.PIPE_076 == null)) && ((r.PIPE_077 == "") || (r.PIPE_077 == null)) && ((r.PIPE_078 == "") || (r.PIPE_078 == null)) && ((r.PIPE_079 == "") || (r.PIPE_079 == null)) && ((r.PIPE_080 == "") || (r.PIPE_080 == null)) && ((r.PIPE_081 == "") || (r.PIPE_081 == null)) && ((r.PIPE_082 == "") || (r.PIPE_082 == null)) && ((r.PIPE_083 == "") || (r.PIPE_083 == null)) && ((r.PIPE_084 == "") || (r.PIPE_084 == null)) && ((r.PIPE_085 == "") || (r.PIPE_085 == null)) && ((r.PIPE_086 == "") || (r.PIPE_086 == null)) && ((r.PIPE_087 == "") || (r.PIPE_087 == null)) && ((r.PIPE_088 == "") || (r.PIPE_088 == null)) && ((r.PIPE_089 == "") || (r.PIPE_089 == null)) && ((r.PIPE_090 == "") || (r.PIPE_090 == null)) && ((r.PIPE_091 == "") || (r.PIPE_091 == null)) && ((r.PIPE_092 == "") || (r.PIPE_092 == null)) && ((r.PIPE_093 == "") || (r.PIPE_093 == null)) && ((r.PIPE_094 == "") || (r.PIPE_094 == null)) && ((r.PIPE_095 == "") || (r.PIPE_095 == null)) && ((r.PIPE_096 == "") || (r.PIPE_096 == null)) && ((r.PIPE_097 == "") || (r.PIPE_097 == null)) && ((r.PIPE_098 == "") || (r.PIPE_098 == null)) && ((r.PIPE_099 == "") || (r.PIPE_099 == null)) && ((r.PIPE_100 == "") || (r.PIPE_100 == null)) && ((r.PIPE_101 == "") || (r.PIPE_101 == null)) && ((r.PIPE_102 == "") || (r.PIPE_102 == null)) && ((r.PIPE_103 == "") || (r.PIPE_103 == null)) && ((r.PIPE_104 == "") || (r.PIPE_104 == null)) && ((r.PIPE_105 == "") || (r.PIPE_105 == null)) && ((r.PIPE_106 == "") || (r.PIPE_106 == null)) && ((r.PIPE_107 == "") || (r.PIPE_107 == null)) && ((r.PIPE_108 == "") || (r.PIPE_108 == null)) && ((r.PIPE_109 == "") || (r.PIPE_109 == null)) && ((r.PIPE_110 == "") || (r.PIPE_110 == null)) && ((r.PIPE_111 == "") || (r.PIPE_111 == null)) && ((r.PIPE_112 == "") || (r.PIPE_112 == null)) && ((r.PIPE_113 == "") || (r.PIPE_113 == null)) && ((r.PIPE_114 == "") || (r.PIPE_114 == null)) && ((r.PIPE_115 == "") || (r.PIPE_115 == null)) && ((r.PIPE_116 == "") || (r.PIPE_116 == null)) && ((r.PIPE_117 == "") || (r.PIPE_117 == null)) && ((r.PIPE_118 == "") || (r.PIPE_118 == null)) && ((r.PIPE_119 == "") || (r.PIPE_119 == null)) && ((r.PIPE_120 == "") || (r.PIPE_120 == null)) && ((r.PIPE_121 == "") || (r.PIPE_121 == null)) && ((r.PIPE_122 == "") || (r.PIPE_122 == null)) && ((r.PIPE_123 == "") || (r.PIPE_123 == null)) && ((r.PIPE_124 == "") || (r.PIPE_124 == null)) && ((r.PIPE_125 == "") || (r.PIPE_125 == null)) && ((r.PIPE_126 == "") || (r.PIPE_126 == null)) && ((r.PIPE_127 == "") || (r.PIPE_127 == null)) && ((r.PIPE_128 == "") || (r.PIPE_128 == null)) && ((r.PIPE_129 == "") || (r.PIPE_129 == null)) && ((r.PIPE_130 == "") || (r.PIPE_130 == null)) && ((r.PIPE_131 == "") || (r.PIPE_131 == null)) && ((r.PIPE_132 == "") || (r.PIPE_132 == null)) && ((r.PIPE_133 == "") || (r.PIPE_133 == null)) && ((r.PIPE_134 == "") || (r.PIPE_134 == null)) && ((r.PIPE_135 == "") || (r.PIPE_135 == null)) && ((r.PIPE_136 == "") || (r.PIPE_136 == null)) && ((r.PIPE_137 == "") || (r.PIPE_137 == null)) && ((r.PIPE_138 == "") || (r.PIPE_138 == null)) && ((r.PIPE_139 == "") || (r.PIPE_139 == null)) && ((r.PIPE_140 == "") || (r.PIPE_140 == null)) && ((r.PIPE_141 == "") || (r.PIPE_141 == null)) && ((r.PIPE_142 == "") || (r.PIPE_142 == null)) && ((r.PIPE_143 == "") || (r.PIPE_143 == null)) && ((r.PIPE_144 == "") || (r.PIPE_144 == null)) && ((r.PIPE_145 == "") || (r.PIPE_145 == null)) && ((r.PIPE_146 == "") || (r.PIPE_146 == null)) && ((r.PIPE_147 == "") || (r.PIPE_147 == null)) && ((r.PIPE_148 == "") || (r.PIPE_148 == null)) && ((r.PIPE_149 == "") || (r.PIPE_149 == null)) && ((r.PIPE_150 == "") || (r.PIPE_150 == null)) && ((r.PIPE_151 == "") || (r.PIPE_151 == null)) && ((r.PIPE_152 == "") || (r.PIPE_152 == null)) && ((r.PIPE_153 == "") || (r.PIPE_153 == null)) && ((r.PIPE_154 == "") || (r.PIPE_154 == null)));
                    }
                    // True means every row was walked and the user list reconciled.
                    return true;
            }
        }

        /// <summary>
        /// Returns false with no changes when the last row's last cell is missing, or when any
        /// row's first cell is missing, is not a TextBlock, or shows blank text. Unlike the pipe
        /// grid, each row carries its own key (CLASS and RATI). The sizes offered for a row come
        /// from that row's AVAIL_PSIZES string.
        /// </summary>
        public static Boolean GrdRB_Update_ColornUserVal(DataGrid grdRB)
        {
            string valueRB;
            string valueBASE;
            string className;
            string ratio;
            int ii = 0, i = 0;

            // This checks the bottom-right cell, while the pipe method checks column 0 of the last
            // row.
            DataGridCell C = GetCell(grdRB, (grdRB.Items.Count - 1), grdRB.Columns.Count - 1);
            if (C == null) return false;
            else
            {
                // i is still 0 here, so this loop checks column 0 of every row. It runs before any
                // colouring, so a grid that fails the check is left untouched.
                for (ii = 0; ii < grdRB.Items.Count; ii++)
                {
                    C = GetCell(grdRB, ii, i);
                    if (C != null)
                    {
                        if (C.Content is TextBlock)
                        {
                            if ((C.Content as TextBlock).Text.Trim() == "") return false;
                        }
                        else return false;
                    }
                    else return false;
                }

                valueRB = "";
                valueBASE = "";
                className = "";
                ratio = "";

                // Binding paths are read once per call and reused for every row.
                string[] val_bindPath = new string[grdRB.Columns.Count];
                for (i = 0; i < grdRB.Columns.Count; i++)
                {
                    val_bindPath[i] = GetBindingPath(grdRB, i);
                }

                for (ii = 0; ii < grdRB.Items.Count; ii++)
                {
                    // gRD_RB_NOW needs an entry whose ID equals each row index; its CLASS, RATI
                    // and AVAIL_PSIZES drive the whole row.
                    GRD_RB grdRB_NOW = gRD_RB_NOW.Where(r => r.ID == ii).FirstOrDefault();
                    className = grdRB_NOW.CLASS;
                    ratio = grdRB_NOW.RATI;
                    string listPSIZE = grdRB_NOW.AVAIL_PSIZES;

                    // Columns 0 and 1 are skipped and never coloured.
                    for (i = 2; i < grdRB.Columns.Count; i++)
                    {
                        // There is no length check here, unlike the pipe method, so every column
                        // from index 2 on needs a binding path with an underscore.
                        string[] sLINE = val_bindPath[i].Split('_');
                        C = GetCell(grdRB, ii, i);
                        // This is substring containment on a string, not list membership. With
                        // AVAIL_PSIZES "010,020", the suffix "010" matches, as would any suffix
                        // found anywhere inside that string.
                        if (listPSIZE.Contains(sLINE[1]) == true)
                        {
                            // Any content that is not a TextBlock is cast to TextBox. Both texts
                            // are trimmed, whereas the pipe grid compares untrimmed cell text
                            // against a trimmed base.
                            if (C.Content is TextBlock)
                            {
                                valueRB = (C.Content as TextBlock).Text.Trim();
                            }
                            else
                            {
                                valueRB = (C.Content as TextBox).Text.Trim();
                            }
                            if (valueRB != "")
                            {
                                // gRD_RB_BASE is indexed by row position, so its order and length
                                // must match the grid rows.
                                valueBASE = gRD_RB_BASE[ii].GetValuebyName(val_bindPath[i]).Trim();
                                if (valueRB == valueBASE)
                                {
                                    // A match is LightSkyBlue only when RB_WEIGHT_BASE is exactly
                                    // "3D", and LightYellow otherwise; either way, the override is
                                    // blanked.
                                    if (sGen.config_SGen.RB_WEIGHT_BASE == "3D")
                                    {
                                        C.Background = Brushes.LightSkyBlue;
                                    }
                                    else
                                    {
                                        C.Background = Brushes.LightYellow;
                                    }
                                    // User records are keyed by class and ratio only, so all rows
                                    // sharing both values share one record.
                                    GRD_RB grdRB_Data = gRD_RB_USER.Where(r => (r.CLASS == className) && (r.RATI == ratio)).FirstOrDefault();
                                    if (grdRB_Data != null)
                                    {
                                        grdRB_Data.SetValuebyName(val_bindPath[i], "");
                                    }
                                }
                                else
                                {
                                    // A differing value is always LightSalmon here; this grid has
                                    // no flagged-value check like the pipe grid's.
                                    C.Background = Brushes.LightSalmon;
                                    GRD_RB grdRB_Data = gRD_RB_USER.Where(r => (r.CLASS == className) && (r.RATI == ratio)).FirstOrDefault();
                                    if (grdRB_Data != null)
                                    {
                                        valueBASE = grdRB_Data.GetValuebyName(val_bindPath[i]).Trim();
                                        if (valueRB != valueBASE)
                                        {
                                            grdRB_Data.SetValuebyName(val_bindPath[i], valueRB);
                                        }
                                    }
                                    else
                                    {
                                        // Same ID rule as the pipe list: the maximum ID plus one,
                                        // or 0 when the list is empty.
                                        int ID = 0;
                                        if (gRD_RB_USER.Count > 0) ID = (gRD_RB_USER.Max(r => r.ID) + 1);
                                        gRD_RB_USER.Add(new GRD_RB
                                        {
                                            ID = ID,
                                            CLASS = className,
                                            RATI = ratio,
                                        });
                                        gRD_RB_USER[gRD_RB_USER.Count - 1].SetValuebyName(val_bindPath[i], valueRB);
                                    }
                                }
                            }
                            else
                            {
                                // Blank text clears this column's override and paints the cell
                                // white.
                                C.Background = Brushes.White;
                                GRD_RB grdRB_Data = gRD_RB_USER.Where(r => (r.CLASS == className) && (r.RATI == ratio)).FirstOrDefault();
                                if (grdRB_Data != null)
                                {
                                    grdRB_Data.SetValuebyName(val_bindPath[i], "");
                                }
                            }
                        }
                        else
                        {
                            // Gray marks a size missing from the row's AVAIL_PSIZES; the user list
                            // is not touched.
                            C.Background = Brushes.Gray;
                        }
                    }
                }


                if (gRD_RB_USER.Count > 0)
                {
                    // This sweep checks PIPE_001 through PIPE_099, against PIPE_154 in the pipe
                    // sweep. A record is removed when every checked field is empty or null.
                    gRD_RB_USER.RemoveAll(r => ((r.PIPE_001 == "") || (r.PIPE_001 == null)) && ((r.PIPE_002 == "") || (r.PIPE_002 == null)) && ((r.PIPE_003 == "") || (r.PIPE_003 == null)) && ((r.PIPE_004 == "") || (r.PIPE_004 == null)) && ((r.PIPE_005 == "") || (r.PIPE_005 == null)) && ((r.PIPE_006 == "") || (r.PIPE_006 == null)) && ((r.PIPE_007 == "") || (r.PIPE_007 == null)) && ((r.PIPE_008 == "") || (r.PIPE_008 == null)) && ((r.PIPE_009 == "") || (r.PIPE_009 == null)) && ((r.PIPE_010 == "") || (r.PIPE_010 == null)) && ((r.PIPE_011 == "") || (r.PIPE_011 == null)) && ((r.PIPE_012 == "") || (r.PIPE_012 == null)) && ((r.PIPE_013 == "") || (r.PIPE_013 == null)) && ((r.PIPE_014 == "") || (r.PIPE_014 == null)) && ((r.PIPE_015 == "") || (r.PIPE_015 == null)) && ((r.PIPE_016 == "") || (r.PIPE_016 == null)) && ((r.PIPE_017 == "") || (r.PIPE_017 == null)) && ((r.PIPE_018 == "") || (r.PIPE_018 == null)) && ((r.PIPE_019 == "") || (r.PIPE_019 == null)) && ((r.PIPE_020 == "") || (r.PIPE_020 == null)) && ((r.PIPE_021 == "") || (r.PIPE_021 == null)) && ((r.PIPE_022 == "") || (r.PIPE_022 == null)) && ((r.PIPE_023 == "") || (r.PIPE_023 == null)) && ((r.PIPE_024 == "") || (r.PIPE_024 == null)) && ((r.PIPE_025 == "") || (r.PIPE_025 == null)) && ((r.PIPE_026 == "") || (r.PIPE_026 == null)) && ((r.PIPE_027 == "") || (r.PIPE_027 == null)) && ((r.PIPE_028 == "") || (r.PIPE_028 == null)) && ((r.PIPE_029 == "") || (r.PIPE_029 == null)) && ((r.PIPE_030 == "") || (r.PIPE_030 == null)) && ((r.PIPE_031 == "") || (r.PIPE_031 == null)) && ((r.PIPE_032 == "") || (r.PIPE_032 == null)) && ((r.PIPE_033 == "") || (r.PIPE_033 == null)) && ((r.PIPE_034 == "") || (r.PIPE_034 == null)) && ((r.PIPE_035 == "") || (r.PIPE_035 == null)) && ((r.PIPE_036 == "") || (r.PIPE_036 == null)) && ((r.PIPE_037 == "") || (r.PIPE_037 == null)) && ((r.PIPE_038 == "") || (r.PIPE_038 == null)) && ((r.PIPE_039 == "") || (r.PIPE_039 == null)) && ((r.PIPE_040 == "") || (r.PIPE_040 == null)) && ((r.PIPE_041 == "") || (r.PIPE_041 == null)) && ((r.PIPE_042 == "") || (r.PIPE_042 == null)) && ((r.PIPE_043 == "") || (r.PIPE_043 == null)) && ((r.PIPE_044 == "") || (r.PIPE_044 == null)) && ((r.PIPE_045 == "") || (r.PIPE_045 == null)) && ((r.PIPE_046 == "") || (r.PIPE_046 == null)) && ((r.PIPE_047 == "") || (r.PIPE_047 == null)) && ((r.PIPE_048 == "") || (r.PIPE_048 == null)) && ((r.PIPE_049 == "") || (r.PIPE_049 == null)) && ((r.PIPE_050 == "") || (r.PIPE_050 == null)) && ((r.PIPE_051 == "") || (r.PIPE_051 == null)) && ((r.PIPE_052 == "") || (r.PIPE_052 == null)) && ((r.PIPE_053 == "") || (r.PIPE_053 == null)) && ((r.PIPE_054 == "") || (r.PIPE_054 == null)) && ((r.PIPE_055 == "") || (r.PIPE_055 == null)) && ((r.PIPE_056 == "") || (r.PIPE_056 == null)) && ((r.PIPE_057 == "") || (r.PIPE_057 == null)) && ((r.PIPE_058 == "") || (r.PIPE_058 == null)) && ((r.PIPE_059 == "") || (r.PIPE_059 == null)) && ((r.PIPE_060 == "") || (r.PIPE_060 == null)) && ((r.PIPE_061 == "") || (r.PIPE_061 == null)) && ((r.PIPE_062 == "") || (r.PIPE_062 == null)) && ((r.PIPE_063 == "") || (r.PIPE_063 == null)) && ((r.PIPE_064 == "") || (r.PIPE_064 == null)) && ((r.PIPE_065 == "") || (r.PIPE_065 == null)) && ((r.PIPE_066 == "") || (r.PIPE_066 == null)) && ((r.PIPE_067 == "") || (r.PIPE_067 == null)) && ((r.PIPE_068 == "") || (r.PIPE_068 == null)) && ((r.PIPE_069 == "") || (r.PIPE_069 == null)) && ((r.PIPE_070 == "") || (r.PIPE_070 == null)) && ((r.PIPE_071 == "") || (r.PIPE_071 == null)) && ((r.PIPE_072 == "") || (r.PIPE_072 == null)) && ((r.PIPE_073 == "") || (r.PIPE_073 == null)) && ((r.PIPE_074 == "") || (r.PIPE_074 == null)) && ((r.PIPE_075 == "") || (r.PIPE_075 == null)) && ((r.PIPE_076 == "") || (r.PIPE_076 == null)) && ((r.PIPE_077 == "") || (r.PIPE_077 == null)) && ((r.PIPE_078 == "") || (r.PIPE_078 == null)) && ((r.PIPE_079 == "") || (r.PIPE_079 == null)) && ((r.PIPE_080 == "") || (r.PIPE_080 == null)) && ((r.PIPE_081 == "") || (r.PIPE_081 == null)) && ((r.PIPE_082 == "") || (r.PIPE_082 == null)) && ((r.PIPE_083 == "") || (r.PIPE_083 == null)) && ((r.PIPE_084 == "") || (r.PIPE_084 == null)) && ((r.PIPE_085 == "") || (r.PIPE_085 == null)) && ((r.PIPE_086 == "") || (r.PIPE_086 == null)) && ((r.PIPE_087 == "") || (r.PIPE_087 == null)) && ((r.PIPE_088 == "") || (r.PIPE_088 == null)) && ((r.PIPE_089 == "") || (r.PIPE_089 == null)) && ((r.PIPE_090 == "") || (r.PIPE_090 == null)) && ((r.PIPE_091 == "") || (r.PIPE_091 == null)) && ((r.PIPE_092 == "") || (r.PIPE_092 == null)) && ((r.PIPE_093 == "") || (r.PIPE_093 == null)) && ((r.PIPE_094 == "") || (r.PIPE_094 == null)) && ((r.PIPE_095 == "") || (r.PIPE_095 == null)) && ((r.PIPE_096 == "") || (r.PIPE_096 == null)) && ((r.PIPE_097 == "") || (r.PIPE_097 == null)) && ((r.PIPE_098 == "") || (r.PIPE_098 == null)) && ((r.PIPE_099 == "") || (r.PIPE_099 == null)));
                }
                // True once all rows are coloured and the ratio user list is reconciled.
                return true;
            }
        }
    }
}
