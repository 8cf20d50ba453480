/*
 * Handles committed cell edits in two WPF data grids: a pipe property grid and the RB grid, which
 * holds numeric entries per pipe size. For the pipe grid, the edited column's binding path gives a
 * three-digit size key, and the row's position within each block of six rows picks which property
 * is being edited. The entry is checked or converted, written back to gRD_PIPE_NOW, and the user
 * can then copy it to related rows chosen from gRD_PIPE_BASE. Both handlers record the edited cell
 * in shared static fields, then recolor the grid and keep the result in a shared flag. Material
 * edits can also change the shared material table LIB_MATL_TBL and refresh the material lists of
 * every pipe column.
 */
using RalleTro;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;


using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Documents.Serialization;

using RalleTro.Extensions;

namespace S_Gen
{
    public static partial class Grid_SGen
    {
        /// <summary>
        /// Runs when a pipe grid cell edit ends, and acts only on commits in DataGridColumnPipe
        /// columns. rowN % 6 selects the property the row holds, as the error messages show: 0
        /// material, 1 schedule or thickness, 2 corrosion allowance, 3 specific gravity, 4
        /// insulation material density, 5 insulation thickness. The value is first validated and
        /// stored. If it changed, it can then be spread to matching rows, and finally the grid
        /// colors are refreshed.
        /// </summary>
        public static void GrdPipe_CellEdited(ref DataGrid grdPipe, DataGridCellEditEndingEventArgs e)
        {
            // valOld keeps the stored value from before this edit. nowVal starts as the typed text
            // and is replaced by the converted or cleared value that is finally stored.
            string valOld = "";
            string nowVal = "";
            string pIPECLAS;
            string ig_AREA;
            string is_LINENO;
            string ig_PIPESPEC;

            string ip_Size;
            string BindingPath;
            int rowN = 0;
            int colN = 0;
            string nn;

            // A cancelled edit is ignored, so the data rows keep their values.
            if (e.EditAction == DataGridEditAction.Commit)
            {
                DataGridColumnPipe column = e.Column as DataGridColumnPipe;
                if (column != null)
                {
                    // Get Row Number & Focused Column Name
                    rowN = e.Row.GetIndex();
                    // GetBindingPath and GetCell both receive the column's visible position, so
                    // they resolve the same column. The edited row and column are also kept in the
                    // class's shared fields RowN_Line and ColN_Line.
                    colN = column.DisplayIndex;
                    BindingPath = GetBindingPath(grdPipe,colN);
                    DataGridCell cell = GetCell(grdPipe, rowN, colN);
                    RowN_Line = rowN;
                    ColN_Line = colN;

                    // Get CELL
                    valOld = gRD_PIPE_NOW[rowN].GetValuebyName(BindingPath).Trim();
                    // valOld is read from the data row by binding path. CellEditEnding is raised
                    // before the binding writes back, so the row still holds the previous value
                    // while the editor control holds the new text. A TextBox editor is read
                    // directly, and any other editor is read as a ComboBox.
                    if (cell.Content as TextBox != null)
                    {
                        nowVal = (cell.Content as TextBox).Text.Trim();
                    }
                    else
                    {
                        nowVal = (cell.Content as ComboBox).Text.Trim();
                    }

                    // AREA, LINENO and PIPESPEC come from the base rows and decide which other
                    // rows the value may be copied to. The column header is passed as the class to
                    // the schedule conversion and is shown in the insulation thickness prompt.
                    ig_AREA = gRD_PIPE_BASE[rowN].AREA;
                    is_LINENO = gRD_PIPE_BASE[rowN].LINENO;
                    ig_PIPESPEC = gRD_PIPE_BASE[rowN].PIPESPEC;
                    pIPECLAS = column.Header.ToString();

                    // To distinguish header
                    string[] strSplit = BindingPath.Split('_');
                    // A binding path such as PIPE_012 splits into two parts and gives the size key
                    // 012. A path without exactly one underscore gives -1, which the range check
                    // below rejects.
                    if (strSplit.Length == 2)
                    {
                        ip_Size = strSplit[1];
                    }
                    else
                    {
                        ip_Size = "-1";
                    }

                    // Out of range check when the selected header has no PIPE VALUE
                    if (Convert.ToInt32(ip_Size) >= 1 && Convert.ToInt32(ip_Size) <= 154)
                    {
                        // OK
                    } else
                    {
                        // Keys outside 1 to 154 return without storing or propagating anything.
                        // Convert.ToInt32 reads the key 012 as 12, which passes.
                        return;
                    }
                    // The edit is also dropped when the row does not list this size in
                    // AVAIL_PSIZES. A positive InStr result is taken as the size being listed.
                    if (gRD_PIPE_NOW[rowN].AVAIL_PSIZES.InStr(ip_Size) > 0)
                    {
                        // OK
                    } else
                    { 
                        return; // Otherwise, pSize change should not work
                    }


                    // First pass: check or convert the entry for the row's property and write the
                    // result to this size's PIPE_ field. Invalid input is stored as an empty
                    // string and the user is warned.
                    switch (rowN % 6)
                    {
                        case 0:
                            // A numeric entry in a material row is treated as a material ID. The
                            // checks run in order: available materials, then known but unavailable
                            // ones, then unknown IDs above 700. Each accepted case stores the
                            // description text, not the number.
                            if (nowVal.IsNumeric())
                            {
                                // User entered number...
                                // Check If Available Matl
                                string val = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_AVAIL == true && r.MATL_ID == Convert.ToInt32(nowVal))
                                                            .Select(r => r.MATL_C2_DESC).FirstOrDefault();
                                // FirstOrDefault gives null when no available material has this
                                // ID, which moves on to the unavailable-material lookup.
                                if (val != null)
                                {
                                    // Available Matl
                                    nowVal = val.ToString();
                                    gRD_PIPE_NOW[rowN].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                } else
                                {
                                    // User entered number, BUT NOT Available Matl
                                    // Check If Exists in DB Matl Table
                                    val = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_AVAIL == false && r.MATL_ID == Convert.ToInt32(nowVal))
                                                            .Select(r => r.MATL_C2_DESC).FirstOrDefault();
                                    // A known but unavailable material can be made available on
                                    // confirmation. Declining clears the cell and warns.
                                    if (val != null)
                                    {
                                        // Exists in DB Matl Table
                                        if (MessageBox.Show("Do you want to add [" + val.ToString() + "] to available material list?", "User Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                                        {
                                            DB_MATL_TBL idx = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_AVAIL == false && r.MATL_ID == Convert.ToInt32(nowVal)).FirstOrDefault();
                                            if (idx != null)
                                            {
                                                // Setting MATL_AVAIL changes the shared material
                                                // table itself, so later lookups find this material
                                                // in the first, available-only query.
                                                idx.MATL_AVAIL = true;
                                                nowVal = idx.MATL_C2_DESC;
                                                gRD_PIPE_NOW[rowN].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                            }
                                            // Every pipe column gets a fresh list of available
                                            // descriptions, so the newly available material shows
                                            // up in the combo boxes of all columns, not only this
                                            // one.
                                            foreach (DataGridColumn dgc in grdPipe.Columns)
                                            {
                                                if (dgc is DataGridColumnPipe)
                                                {
                                                    (dgc as DataGridColumnPipe).ItemsSource_PipeMatl
                                                        = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_AVAIL == true).Select(r => r.MATL_C2_DESC).ToList();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            nowVal = "";
                                            gRD_PIPE_NOW[rowN].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                            MessageBox.Show("Entered value is not valid for pipe material.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                                        }
                                    } else // NOT EXIST IN DB
                                    {
                                        // User Defined Material...
                                        if (nowVal.ToInt32() > 700)
                                        {
                                            // An unknown ID above 700 can be added as a
                                            // user-defined material. An ID of 700 or below, or a
                                            // declined prompt, clears the cell and warns.
                                            if (MessageBox.Show("Do you want to add [" + nowVal + "] as a User Defined Material?", "User Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                                            {
                                                // The new entry is added already marked available.
                                                // Entering 705, for example, stores the description
                                                // (705)User Defined.
                                                LIB_MATL_TBL.DB_MATL_TBLs.Add(new DB_MATL_TBL
                                                {
                                                    MATL_ID = nowVal.ToInt32(),
                                                    MATL_C2_DESC = "(" + nowVal + ")User Defined",
                                                    MATL_SPEC = "User Defined", MATL_GRADE = "-", MATL_ID_AP = "-", MATL_AVAIL = true
                                                });
                                                // The stored value is read back from the table
                                                // entry, so the cell holds the same description text
                                                // that the combo lists show.
                                                DB_MATL_TBL idx = LIB_MATL_TBL.DB_MATL_TBLs.Last();
                                                nowVal = idx.MATL_C2_DESC;
                                                gRD_PIPE_NOW[rowN].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                                // As with a newly available material, every pipe
                                                // column's list is rebuilt so the user-defined
                                                // material appears everywhere.
                                                foreach (DataGridColumn dgc in grdPipe.Columns)
                                                {
                                                    if (dgc is DataGridColumnPipe)
                                                    {
                                                        (dgc as DataGridColumnPipe).ItemsSource_PipeMatl
                                                            = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_AVAIL == true).Select(r => r.MATL_C2_DESC).ToList();
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                nowVal = "";
                                                gRD_PIPE_NOW[rowN].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                                MessageBox.Show("Entered value is not valid for pipe material.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                                            }
                                        }
                                        else
                                        {
                                            nowVal = "";
                                            gRD_PIPE_NOW[rowN].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                            MessageBox.Show("Entered value is not valid for pipe material.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                                        }
                                    }
                                }
                            } else // User did not entered num
                            {
                                // A non-numeric material entry is kept only when the combo box has
                                // an item selected. SelectedIndex -1 means no list item is
                                // selected, so the text is cleared and the user warned.
                                if ((cell.Content as ComboBox).SelectedIndex == -1)
                                {
                                    nowVal = "";
                                    gRD_PIPE_NOW[rowN].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                    MessageBox.Show("Entered value is not valid for pipe material.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                            }
                            break;

                        case 1:
                            // The text /-1 is rejected outright. Any other entry is passed through
                            // ShowSchNThk with the column header as class and the configured unit
                            // setting, and its result is what gets stored.
                            if (nowVal == "/-1")
                            {
                                nowVal = "";
                                gRD_PIPE_NOW[rowN].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                MessageBox.Show("Entered value is not valid for pipe schedule or thickness.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            else
                            {
                                nowVal = MyFunctions.ShowSchNThk(nowVal, pIPECLAS, sGen.config_SGen.UNITS_CII);
                                gRD_PIPE_NOW[rowN].SetValuebyName("PIPE_" + ip_Size, nowVal);
                            }
                            break;

                        case 2:
                            // Corrosion allowance, specific gravity and insulation thickness only
                            // need to be numeric. A numeric entry is not written here, and nowVal
                            // keeps the typed text for the comparison and propagation below.
                            if (!nowVal.IsNumeric())
                            {
                                nowVal = "";
                                gRD_PIPE_NOW[rowN].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                MessageBox.Show("Entered value is not valid for corrosion allowance.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            break;

                        case 3:
                            if (!nowVal.IsNumeric())
                            {
                                nowVal = "";
                                gRD_PIPE_NOW[rowN].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                MessageBox.Show("Entered value is not valid for specific gravity.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            break;

                        case 4:
                            // The density cell accepts either a selected list item or a typed
                            // number. Only text that is neither is cleared.
                            if ((cell.Content as ComboBox).SelectedIndex == -1 && !(cell.Content as ComboBox).Text.IsNumeric())
                            {
                                nowVal = "";
                                gRD_PIPE_NOW[rowN].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                MessageBox.Show("Entered value is not valid for insulation material density.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            break;

                        case 5:
                            if (!nowVal.IsNumeric())
                            {
                                nowVal = "";
                                gRD_PIPE_NOW[rowN].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                MessageBox.Show("Entered value is not valid for insulation thickness.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            break;
                    }

                    // An unchanged value ends the handler before any propagation prompt or
                    // recoloring. This also covers a rejected entry on a cell that was already
                    // empty.
                    if (nowVal == valOld) return;

                    // Second pass: offer to copy the value to related rows. ok becomes true once
                    // at least one cell besides the edited one would be affected, so no prompt is
                    // shown when only the edited cell qualifies. Base rows are matched by ID_REF
                    // against rowN % 6, and their ID indexes gRD_PIPE_NOW.
                    bool ok = false;
                    IEnumerable<GRD_PIPE> _gRD_PIPE;
                    switch (rowN % 6)
                    {
                        case 0:
                        case 1:
                            // Material and schedule are copied only for this one size, to other
                            // rows of the same kind in the same line class. An empty value is
                            // never spread.
                            if (nowVal == "") break;
                            _gRD_PIPE = gRD_PIPE_BASE.Where(r => r.ID_REF == (rowN % 6) && r.PIPESPEC == ig_PIPESPEC && r.ID != rowN);


                            foreach (GRD_PIPE x in _gRD_PIPE)
                            {
                                // One other row that lists this size is enough to offer the
                                // prompt.
                                if (gRD_PIPE_NOW[x.ID].AVAIL_PSIZES.InStr(ip_Size) > 0)
                                {
                                    ok = true;
                                    break;
                                }
                            }

                            if (ok)
                            {
                                nn = "Do you want to apply [" + nowVal + "] to the all pipes with line class [" + ig_PIPESPEC + "]";
                                nn += " and pipe size [" + ip_Size.PSize_NPS() + "\"] ?";

                                if (MessageBox.Show(nn, "Confirmation of Pipe Mat'l Application", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    // _gRD_PIPE is a deferred query, so it is evaluated again here
                                    // over the base rows. Rows that do not list this size are
                                    // skipped when writing.
                                    IEnumerable< GRD_PIPE> _gRD_PIPE_rows = _gRD_PIPE;
                                    foreach (GRD_PIPE x1 in _gRD_PIPE_rows)
                                    {
                                        if (gRD_PIPE_NOW[x1.ID].AVAIL_PSIZES.InStr(ip_Size) > 0)
                                        {
                                            gRD_PIPE_NOW[x1.ID].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                        }
                                    }
                                }
                            }
                            break;
                        case 2:
                            if (nowVal == "") break; 
                            // Corrosion allowance covers every size of every row of this kind in
                            // the line class, including the edited row. The check therefore looks
                            // for any row-and-size pair other than the edited cell. Sizes are
                            // tried as three-digit keys from 001 to 098.
                            _gRD_PIPE = gRD_PIPE_BASE.Where(r => r.ID_REF == (rowN % 6) && r.PIPESPEC == ig_PIPESPEC);
                            foreach (GRD_PIPE x in _gRD_PIPE)
                            {
                                for (int i = 1; i < 99; i++)
                                {
                                    if (gRD_PIPE_NOW[x.ID].AVAIL_PSIZES.InStr(i.ToString("000")) > 0)
                                    {
                                        if (i.ToString("000") != ip_Size || x.ID != rowN)
                                        {
                                            ok = true;
                                            break;
                                        }
                                    }
                                }
                                if (ok) { break; }
                            }

                            if (ok)
                            {
                                // A row whose line number is _DUM-DUM is a dummy pipe. The prompt
                                // text and the rows written depend on whether the edited row is a
                                // dummy.
                                if (is_LINENO == "_DUM-DUM")
                                {
                                    nn = "Do you want to apply [" + nowVal + "] to the dummy pipes with class [" + ig_PIPESPEC + "] ?";
                                }
                                else
                                {
                                    nn = "Do you want to apply [" + nowVal + "] to the all pipes except dummy pipes with class [" + ig_PIPESPEC + "] ?";
                                }

                                if (MessageBox.Show(nn, "Confirmation of Pipe Mat'l Application", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    IEnumerable<GRD_PIPE> _gRD_PIPE_rows = _gRD_PIPE;
                                    if (is_LINENO == "_DUM-DUM")
                                    {
                                        _gRD_PIPE_rows = _gRD_PIPE_rows.Where(r => r.LINENO == is_LINENO);
                                    }
                                    else
                                    {
                                        _gRD_PIPE_rows = _gRD_PIPE_rows.Where(r => r.LINENO != "_DUM-DUM");
                                    }

                                    // Every listed size of each chosen row receives the value,
                                    // including sizes other than the edited one.
                                    foreach (GRD_PIPE x1 in _gRD_PIPE_rows)
                                    {
                                        for (int i = 1; i < 99; i++)
                                        {
                                            if (gRD_PIPE_NOW[x1.ID].AVAIL_PSIZES.InStr(i.ToString("000")) > 0)
                                            {
                                                gRD_PIPE_NOW[x1.ID].SetValuebyName("PIPE_" + i.ToString("000"), nowVal);
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case 3:
                            if (nowVal == "") break;
                            // Specific gravity spreads along the line. For a dummy row it goes to
                            // every dummy row of this kind. Otherwise it goes to rows sharing
                            // area, line number and line class. Select(r => r) starts a query that
                            // the filters are added to.
                            _gRD_PIPE = gRD_PIPE_BASE.Select(r => r);
                            if (is_LINENO == "_DUM-DUM")
                            {
                                _gRD_PIPE = _gRD_PIPE.Where(r => r.ID_REF == (rowN % 6) && r.LINENO == is_LINENO);
                            }
                            else
                            {
                                _gRD_PIPE = _gRD_PIPE.Where(r => r.ID_REF == (rowN % 6) && r.AREA == ig_AREA && r.LINENO == is_LINENO && r.PIPESPEC == ig_PIPESPEC);
                            }

                            foreach (GRD_PIPE x in _gRD_PIPE)
                            {
                                for (int i = 1; i < 99; i++)
                                {
                                    if (gRD_PIPE_NOW[x.ID].AVAIL_PSIZES.InStr(i.ToString("000")) > 0)
                                    {
                                        // The prompt appears only if another row, or another size
                                        // on the edited row, is listed.
                                        if (x.ID != rowN || i.ToString("000") != ip_Size)
                                        {
                                            ok = true;
                                            break;
                                        }
                                    }
                                }
                                if (ok) { break; }
                            }

                            if (ok)
                            {
                                if (is_LINENO == "_DUM-DUM")
                                {
                                    nn = "Do you want to apply [" + nowVal + "] to the dummy pipes with line no [" + is_LINENO + "] ?";
                                }
                                else
                                {
                                    nn = "Do you want to apply [" + nowVal + "] to the all pipes with this line no [" + is_LINENO + "] ?";
                                }

                                if (MessageBox.Show(nn, "Confirmation of Pipe Mat'l Application", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    // The row set is rebuilt with the same filters as the check
                                    // above, and the value goes to every listed size of those
                                    // rows.
                                    IEnumerable<GRD_PIPE> _gRD_PIPE_rows = gRD_PIPE_BASE.Select(r => r);
                                    if (is_LINENO == "_DUM-DUM")
                                    {
                                        _gRD_PIPE_rows = _gRD_PIPE_rows.Where(r => r.ID_REF == (rowN % 6) && r.LINENO == is_LINENO);
                                    }
                                    else
                                    {
                                        _gRD_PIPE_rows = _gRD_PIPE_rows.Where(r => r.ID_REF == (rowN % 6) && r.AREA == ig_AREA && r.LINENO == is_LINENO && r.PIPESPEC == ig_PIPESPEC);
                                    }
                                    foreach (GRD_PIPE x1 in _gRD_PIPE_rows)
                                    {
                                        for (int i = 1; i < 99; i++)
                                        {
                                            if (gRD_PIPE_NOW[x1.ID].AVAIL_PSIZES.InStr(i.ToString("000")) > 0)
                                            {
                                                gRD_PIPE_NOW[x1.ID].SetValuebyName("PIPE_" + i.ToString("000"), nowVal);
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case 4:
                            // Insulation density spreads across all rows of this kind, split only
                            // into dummy and non-dummy rows, regardless of area or line class.
                            IEnumerable<GRD_PIPE> _gRD_PIPE_4 = gRD_PIPE_BASE.Select(r => r);
                            if (is_LINENO == "_DUM-DUM")
                            {
                                _gRD_PIPE_4 = _gRD_PIPE_4.Where(r => r.ID_REF == (rowN % 6) && r.LINENO == "_DUM-DUM");
                            }
                            else
                            {
                                _gRD_PIPE_4 = _gRD_PIPE_4.Where(r => r.ID_REF == (rowN % 6) && r.LINENO != "_DUM-DUM");
                            }

                            foreach (GRD_PIPE x in _gRD_PIPE_4)
                            {
                                for (int i = 1; i < 99; i++)
                                {
                                    if (gRD_PIPE_NOW[x.ID + 1].AVAIL_PSIZES.InStr(i.ToString("000")) > 0)
                                    {
                                        if (x.ID != rowN || i.ToString("000") != ip_Size)
                                        {
                                            ok = true;
                                            break;
                                        }
                                    }
                                }
                                if (ok) { break; }
                            }

                            // A dummy edit names its line number in the prompt. Any other edit
                            // names all non-dummy pipes.
                            if (ok)
                            {
                                if (is_LINENO == "_DUM-DUM")
                                {
                                    nn = "Do you want to apply [" + nowVal + "] to the dummy pipes with line no [" + is_LINENO + "] ?";
                                }
                                else
                                {
                                    nn = "Do you want to apply [" + nowVal + "] to the all pipes except dummy pipe ?";
                                }
                                if (MessageBox.Show(nn, "Confirmation of Pipe Mat'l Application", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    IEnumerable<GRD_PIPE> _gRD_PIPE_rows = gRD_PIPE_BASE.Select(r => r);
                                    if (is_LINENO == "_DUM-DUM")
                                    {
                                        _gRD_PIPE_rows = _gRD_PIPE_rows.Where(r => r.ID_REF == (rowN % 6) && r.LINENO == "_DUM-DUM");
                                    }
                                    else
                                    {
                                        _gRD_PIPE_rows = _gRD_PIPE_rows.Where(r => r.ID_REF == (rowN % 6) && r.LINENO != "_DUM-DUM");
                                    }
                                    foreach (GRD_PIPE x1 in _gRD_PIPE_rows)
                                    {
                                        for (int i = 1; i < 99; i++)
                                        {
                                            if (gRD_PIPE_NOW[x1.ID + 1].AVAIL_PSIZES.InStr(i.ToString("000")) > 0)
                                            {
                                                gRD_PIPE_NOW[x1.ID].SetValuebyName("PIPE_" + i.ToString("000"), nowVal);
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case 5:
                            // Insulation thickness also splits dummy from non-dummy rows across
                            // all classes, but only the edited size is written, and an empty value
                            // is not spread.
                            if (nowVal == "") break;
                            IEnumerable<GRD_PIPE> _gRD_PIPE_5 = gRD_PIPE_BASE.Select(r => r);
                            if (is_LINENO == "_DUM-DUM")
                            {
                                _gRD_PIPE_5 = _gRD_PIPE_5.Where(r => r.ID_REF == (rowN % 6) && r.LINENO == "_DUM-DUM");
                            }
                            else
                            {
                                _gRD_PIPE_5 = _gRD_PIPE_5.Where(r => r.ID_REF == (rowN % 6) && r.LINENO != "_DUM-DUM");
                            }
                            foreach (GRD_PIPE x in _gRD_PIPE_5)
                            {
                                for (int i = 1; i < 99; i++)
                                {
                                    if (gRD_PIPE_NOW[x.ID].AVAIL_PSIZES.InStr(i.ToString("000")) > 0)
                                    {
                                        // The prompt needs the edited size on another row. Only
                                        // the edited size is written below, so the
                                        // candidates are other pipes sharing that size.
                                        if (i.ToString("000") == ip_Size && x.ID != rowN)
                                        {
                                            ok = true;
                                            break;
                                        }
                                    }
                                }
                                if (ok) { break; }
                            }

                            if (ok)
                            {
                                if (is_LINENO == "_DUM-DUM")
                                {
                                    // The prompt names the column header read earlier as the
                                    // class.
                                    nn = "Do you want to apply [" + nowVal + "] to the dummy pipes " + pIPECLAS + " ?";
                                }
                                else
                                {
                                    nn = "Do you want to apply [" + nowVal + "] to the all the lines of " + pIPECLAS + "except dummy pipes ?";
                                }
                                if (MessageBox.Show(nn, "Confirmation of Pipe Mat'l Application", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    IEnumerable<GRD_PIPE> _gRD_PIPE_rows = gRD_PIPE_BASE.Select(r => r);
                                    if (is_LINENO == "_DUM-DUM")
                                    {
                                        _gRD_PIPE_rows = _gRD_PIPE_rows.Where(r => r.ID_REF == (rowN % 6) && r.LINENO == "_DUM-DUM");
                                    }
                                    else
                                    {
                                        _gRD_PIPE_rows = _gRD_PIPE_rows.Where(r => r.ID_REF == (rowN % 6) && r.LINENO != "_DUM-DUM");
                                    }
                                    foreach (GRD_PIPE x1 in _gRD_PIPE_rows)
                                    {
                                        if (gRD_PIPE_NOW[x1.ID].AVAIL_PSIZES.InStr(ip_Size) > 0)
                                        {
                                            gRD_PIPE_NOW[x1.ID].SetValuebyName("PIPE_" + ip_Size, nowVal);
                                        }
                                    }
                                }
                            }
                            break;
                    }

                    // The flag is cleared first so it reports only the outcome of this recoloring.
                    // It stays false when GrdPipe_Update_ColornUserVal returns false.
                    Color_Updated_Pipe = false;
                    if (GrdPipe_Update_ColornUserVal(grdPipe))
                    {
                        Color_Updated_Pipe = true;
                    }
                }
            }
        }
        /// <summary>
        /// Handles committed edits in the RB grid, where any bound column counts. Only size columns
        /// from 1 to 99 that the row lists are handled. The only check is that the entry is
        /// numeric, and nothing is copied to other rows.
        /// </summary>
        public static void GrdRB_CellEdited(ref DataGrid grdRB, DataGridCellEditEndingEventArgs e)
        {
             
            string nowVal = "";
            string pIPECLAS;
            string rATI;

            int rowN = 0;
            int colN = 0;

            string[] strSplit;
            string ip_Size;

            if (e.EditAction == DataGridEditAction.Commit)
            {
                DataGridBoundColumn column = e.Column as DataGridBoundColumn;
                if (column != null)
                {
                    // Get Row Number & Focused Column Name
                    rowN = e.Row.GetIndex();
                    colN = column.DisplayIndex;

                    // To distinguish header
                    strSplit = GetBindingPath(grdRB, colN).Split('_');
                    // Same size-key extraction as the pipe grid: two parts give the key, and
                    // anything else gives -1, which returns at the range check.
                    if (strSplit.Length == 2)
                    {
                        ip_Size = strSplit[1];
                    }
                    else
                    {
                        ip_Size = "-1";
                    }

                    // Out of range check when the selected header has no PIPE VALUE
                    if (Convert.ToInt32(ip_Size) >= 1 && Convert.ToInt32(ip_Size) <= 99)
                    {
                        // OK
                    }
                    else
                    {
                        return;
                    }
                    // A size that this row does not list in AVAIL_PSIZES is ignored, before the
                    // cell is read or any shared field changes.
                    if (gRD_RB_NOW[rowN].AVAIL_PSIZES.InStr(ip_Size) > 0)
                    {
                        // OK
                    }
                    else
                    {
                        return; // Otherwise, pSize change should not work
                    }

                    DataGridCell cell = GetCell(grdRB, rowN, colN);

                    // The edited cell's position is kept in the shared fields RowN_RB and ColN_RB.
                    RowN_RB = rowN;
                    ColN_RB = colN;
                    // Get CELL
                    nowVal = (cell.Content as TextBox).Text.Trim();

                    pIPECLAS = gRD_RB_NOW[rowN].CLASS;
                    rATI = gRD_RB_NOW[rowN].RATI;

                    // Empty entries are allowed. Non-empty text that is not numeric is cleared in
                    // the editor TextBox before the edit is committed, and the user is warned.
                    if (nowVal != "")
                    { 
                        if (!(nowVal.IsNumeric()))
                        {
                            (cell.Content as TextBox).Text = "";
                            MessageBox.Show("Value should be numeric.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    } 

                    // Color_Updated_RB takes the recoloring result directly, true or false, after
                    // every handled edit, including empty and rejected entries.
                    Color_Updated_RB = GrdRB_Update_ColornUserVal(grdRB);

                }
            }
        }
        
    }
}
