/*
 * Runs a WPF dialog that defines an equipment item from chosen piping end nodes and writes it into
 * the shared sGen tables. Window_Loaded fills the name box from .EQ files in the job folder. It
 * also fills the candidate list from node names that end a segment and are not yet used as a
 * nozzle description. The move buttons and the filter shuttle names between the two lists, while
 * UpdateControlsStatus keeps counters and buttons in step. cmdAdd_Click validates name, type and
 * direction, then either builds an anchor row plus nozzle rows in REF_EQ_TBLs or updates stored
 * nozzles and appends new ones. It then renumbers nozzles by position, drops stale unavailable
 * duplicates, derives nozzle end points from the anchor, registers an Equipment and sets IsYes
 * before closing.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmEquipment_Add.xaml
    /// </summary>
    public partial class FrmEquipment_Add : Window
    {
        /// <summary>
        /// Red flags a rejected equipment name; black restores it once every name check has passed.
        /// </summary>
        private Brush colorRed = Brushes.Red;
        private Brush colorBlack = Brushes.Black;
        private Brush colorBlue = Brushes.Blue;

        /// <summary>
        /// Shared model holding every table this dialog reads and writes; rows added to REF_EQ_TBLs
        /// and Equipments here remain there after the dialog closes.
        /// </summary>
        public SGen sGen;
        /// <summary>
        /// Accepted equipment name, stored upper-cased and set only after the placeholder,
        /// duplicate and reserved-name checks pass; it then names the .EQ file and is written into
        /// every row built for this equipment.
        /// </summary>
        public string EQ_NAME = "";

        // ==========================
        // Status variable for Close
        public bool IsYes = false; // 아니거나 취소일 경우 - [false], 확인일 경우 - [true]
        // ==========================
        public FrmEquipment_Add(SGen _sgen)
        {
            InitializeComponent();

            // Every handler, including Window_Loaded, dereferences sGen, so it must be set here
            // before the window is shown.
            sGen = _sgen;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting IsYes, so the caller sees false.
            Close();
        }

        /// <summary>
        /// Builds the folder for .EQ files. It uses the configured server folder when its flag is
        /// on and the folder exists, otherwise DFolder_MDB, and appends JOBNO as a subfolder.
        /// Window_Loaded repeats this choice when it lists files, so the two must stay in step or a
        /// listed file would not be found here.
        /// </summary>
        private string EquipmentFolder()
        {
            string tDir = sGen.DFolder_MDB;
            if (sGen.config_SGen.DFOLDER_SERVER_AVAIL.ToBool() && Directory.Exists(sGen.config_SGen.DFOLDER_SERVER))
                tDir = sGen.config_SGen.DFOLDER_SERVER;
            return tDir + @"\" + sGen.JOBNO;
        }

        private void cmbEQ_NAME_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is the 'New Equipment' placeholder that Window_Loaded adds first; any higher
            // index is a name taken from an existing .EQ file.
            if (cmbEQ_NAME.SelectedIndex > 0)
            {
                string fileName = cmbEQ_NAME.SelectedItem as string;
                string eqFile = EquipmentFolder() + @"\" + fileName + ".EQ";
                // The name came from a directory listing taken at load time; File.ReadAllLines
                // throws if the file has gone since.
                string[] Lines = File.ReadAllLines(eqFile, System.Text.Encoding.UTF8);
                string LTAG = "";
                string LvAL = "";
                string mEQ_TYPE = "";
                string mEQ_DIR = "";
                for (int j = 0; j < Lines.Count(); j++)
                {
                    // Each line is read as a fixed-width record: the first 30 characters hold the
                    // tag and the remainder holds the value, both trimmed.
                    LTAG = Lines[j].Left(30).Trim();
                    LvAL = Lines[j].Right(Lines[j].Length - 30).Trim();
                    if (LTAG == "EQ_TYPE") {
                        mEQ_TYPE = LvAL;
                    } else if (LTAG == "EQ_DIR") {
                        mEQ_DIR = LvAL;
                        // The scan stops at EQ_DIR, so an EQ_TYPE line placed after it would not
                        // be read.
                        break;
                    }
                }

                if (mEQ_TYPE != "")
                {
                    // When this changes the type, cmbEQ_TYPE_SelectionChanged refills cmbEQ_DIR
                    // with the matching choices, so the direction below is looked up in the
                    // refreshed list; that is why type is set before direction.
                    cmbEQ_TYPE.SelectedItem = mEQ_TYPE;
                    
                }
                if (mEQ_DIR != "")
                {
                    cmbEQ_DIR.SelectedItem = mEQ_DIR;
                    
                }
            }
            else {
                // Placeholder or no selection: the box becomes editable so a new name can be
                // typed, and cmdAdd_Click reads Text rather than SelectedItem.
                cmbEQ_NAME.IsEditable = true;
            }
        }
        
        /// <summary>
        /// Writes the equipment into REF_EQ_TBLs as one anchor row (EQ_NOZ_NO 0, description
        /// ANCHOR) plus nozzle rows, then renumbers and trims them and registers an Equipment. Each
        /// failed check shows a warning, focuses the offending control and returns before anything
        /// is written.
        /// </summary>
        private void cmdAdd_Click(object sender, RoutedEventArgs e)
        {
            // Case-insensitive duplicate test against registered equipment; the query is deferred
            // and only runs when Count is called below.
            var assignDataList = sGen.Equipments.Where(r => r.EQ_NAME.ToUpper() == cmbEQ_NAME.Text.ToUpper());

            int EQ_TYPE_NO = 0;
            string EQ_DIR = "";
            bool mShellPiece = false;
            int nozzleIndex = 0;
            string eQ_NOZ_DESC = "";

            // Exact, case-sensitive comparison with the placeholder text, so a typed 'new
            // equipment' passes this test.
            if (cmbEQ_NAME.Text == "New Equipment")
            {
                MessageBox.Show("Equipment name to be changed", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Warning);
                cmbEQ_NAME.Focus();
                cmbEQ_NAME.Foreground = colorRed;
                return;
            }
            else if (assignDataList.Count() != 0)
            {
                MessageBox.Show("Duplicate name for equipment is NOT allowed.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Warning);
                cmbEQ_NAME.Focus();
                cmbEQ_NAME.Foreground = colorRed;
                return;
            }
            else
            {
                // Reserved names cannot be used.
                var reservedNames = sGen.CII_EL_TBLs.Where(r => !String.IsNullOrEmpty(r.EL_REF_CLASS)).Select(r => r.EL_REF_CLASS.ToUpper()).Distinct().ToList();
                // Reserved names are the distinct non-empty EL_REF_CLASS values upper-cased, and
                // the typed name is upper-cased too, so the test ignores case.
                if (reservedNames.Contains(cmbEQ_NAME.Text.ToUpper()))
                {
                    MessageBox.Show("'" + cmbEQ_NAME.Text.ToUpper() + "' matches with reserved class names. So it is not allowed.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Warning);
                    cmbEQ_NAME.Focus();
                    cmbEQ_NAME.Foreground = colorRed;
                    return;
                }
                else
                {
                    cmbEQ_NAME.Foreground = colorBlack;
                    EQ_NAME = cmbEQ_NAME.Text.ToUpper();
                }
            }

            // -1 means no type was picked; Window_Loaded fills cmbEQ_TYPE without selecting an
            // item, so this triggers until the user chooses one.
            if (this.cmbEQ_TYPE.SelectedIndex == -1)
            {
                MessageBox.Show("Equipment to be designated.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Warning);
                cmbEQ_TYPE.Focus();
                return;
            }
            else
            {
                // Index 0 (vertical vessel) needs no direction. Horizontal vessels and pumps need
                // a cmbEQ_DIR entry, and that selection is cleared whenever the type changes.
                if (cmbEQ_TYPE.SelectedIndex > 0 && cmbEQ_DIR.SelectedIndex == -1)
                {
                    MessageBox.Show("Equipment direction for horizontal vessel to be designated.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Warning);
                    cmbEQ_DIR.Focus();
                    return;
                }
            }

            // Path of a previously stored definition for this name, built with the same folder
            // rule used when listing files.
            string eqFile = EquipmentFolder() + @"\" + EQ_NAME + ".EQ";

            bool wasCoordinate = false;

            // The flag is passed by ref to Read_Equipments, so its value after the call chooses
            // between building fresh rows and updating stored ones, not the file's existence
            // alone.
            if (File.Exists(eqFile))
            {
                wasCoordinate = true;
                Equipment.Read_Equipments(sGen, EQ_NAME, eqFile, ref wasCoordinate);
            }
            else
            {
                wasCoordinate = false;
            }

            if (!wasCoordinate)
            {
                if (cmbEQ_DIR.IsVisible)
                {
                    // Type and direction indexes are concatenated as digits. Hor. Vessel (1) with
                    // North(Fixed)-South(Sliding) (2) gives "12", which becomes 12, and Pump (2)
                    // with Fixed (0) gives 20. A hidden direction box (vertical vessel) leaves the
                    // plain type index 0, and the sort and end-point switches below key on these
                    // codes.
                    EQ_TYPE_NO = (cmbEQ_TYPE.SelectedIndex.ToString() + cmbEQ_DIR.SelectedIndex.ToString()).ToInt32();
                    EQ_DIR = cmbEQ_DIR.Text;
                }
                else
                {
                    EQ_TYPE_NO = cmbEQ_TYPE.SelectedIndex;
                    EQ_DIR = null;
                }

                // column 'Equipment Shell Junction'
                if (cmbEQ_TYPE.Text.InStr("Vessel") == 0)
                    mShellPiece = false;
                else
                    mShellPiece = true;

                // Anchor row: number 0 marks it, and its position is filled in later from the
                // nozzle coordinates.
                sGen.REF_EQ_TBLs.Add(new REF_EQ_TBL()
                {
                    EQ_NAME = EQ_NAME,
                    EQ_TYPE_NO = EQ_TYPE_NO,
                    EQ_DIR = EQ_DIR,
                    EQ_NOZ_NO = 0,
                    EQ_NOZ_DESC = "ANCHOR",
                    EQ_NOZ_AVAIL = true,
                    EQ_NOZ_SHELL_JUNCTION = mShellPiece
                });

                // Selected nozzles are handled in list order; i + 1 is only a provisional number,
                // replaced by the positional renumbering after both branches.
                for (int i = 0; i < lstSelectedNozzles.Items.Count; i++)
                {
                    eQ_NOZ_DESC = lstSelectedNozzles.Items[i] as string;
                    // Pairs the node names equal to this description with every available element
                    // whose EL_REF_FID is not negative, keeping pairs where the node is that
                    // element's from- or to-node. A node that ends two such elements yields two
                    // pairs.
                    var nozzleData = sGen.REF_NODENAME_TBLs.Where(r => r.NNAM_ORG == eQ_NOZ_DESC)
                                                           .SelectMany(r1 => sGen.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && r.EL_REF_FID >= 0),
                                                                                (r1, r2) => new { r1, r2 })
                                                           .Where(a => a.r1.NNAM_NODE == a.r2.EL_FROM || a.r1.NNAM_NODE == a.r2.EL_TO)
                                                           .Select(a => new { a.r1.NNAM_NODE, a.r2.EL_FROM, a.r2.EL_TO, a.r2.EL_OD, a.r2.EL_THK, a.r2.EL_REF_PSIZE, a.r2.EL_RBAUX, a.r2.EL_REF_LINENO, a.r2.EL_REF_PIPESPEC, a.r2.EL_REF_AREA, a.r2.EL_REF_VX, a.r2.EL_REF_VY, a.r2.EL_REF_VZ, a.r2.EL_REF_SEGNO });

                    // Adds the node coordinates through an inner join, so a node without a
                    // coordinate row is dropped. The rigid record named by EL_RBAUX comes through
                    // a left join, giving blanks and zeros when absent. The pipe record matching
                    // size, line, area and spec also comes through a left join, giving PIPE_PTHK 0
                    // when absent.
                    var groupedList = nozzleData.Join(sGen.CII_COOR_TBLs, r1 => r1.NNAM_NODE, r3 => r3.COOR_NODE, (r1, r3) => new { r1, r3 })
                                                .GroupJoin(sGen.CII_RIGID_TBLs, a => a.r1.EL_RBAUX, r4 => r4.RIGI_ID, (a, rs4D) => new { a, rs4D })
                                                .SelectMany(a => a.rs4D.DefaultIfEmpty(), (a, r4) => new { a, r4 })
                                                .GroupJoin(sGen.OPT_PIPE_TBLs,
                                                           a => new { PSIZE = a.a.a.r1.EL_REF_PSIZE, LINENO = a.a.a.r1.EL_REF_LINENO, AREA = a.a.a.r1.EL_REF_AREA, PIPESPEC = a.a.a.r1.EL_REF_PIPESPEC },
                                                           r5 => new { PSIZE = r5.PIPE_PSIZE, LINENO = r5.PIPE_LINENO, AREA = r5.PIPE_AREA, PIPESPEC = r5.PIPE_PIPESPEC },
                                                           (a, rs5D) => new { a, rs5D })
                                                .SelectMany(a => a.rs5D.DefaultIfEmpty(), (a, r5) => new { a.a.a.a.r1.NNAM_NODE, a.a.a.a.r1.EL_FROM, a.a.a.a.r1.EL_TO, a.a.a.a.r1.EL_OD, a.a.a.a.r1.EL_THK, a.a.a.a.r1.EL_REF_PSIZE, a.a.a.a.r1.EL_RBAUX, a.a.a.a.r1.EL_REF_LINENO, a.a.a.a.r1.EL_REF_PIPESPEC, a.a.a.a.r1.EL_REF_AREA, a.a.a.a.r1.EL_REF_VX, a.a.a.a.r1.EL_REF_VY, a.a.a.a.r1.EL_REF_VZ, a.a.a.a.r1.EL_REF_SEGNO, X = a.a.a.a.r3.COOR_X, Y = a.a.a.a.r3.COOR_Y, Z = a.a.a.a.r3.COOR_Z, RIGI_REF_TAG = (a.a.r4 == null) ? "" : a.a.r4.RIGI_REF_TAG, RIGI_REF_CONN = (a.a.r4 == null) ? "" : a.a.r4.RIGI_REF_CONN, RIGI_REF_RBL = (a.a.r4 == null) ? 0 : a.a.r4.RIGI_REF_RBL, RIGI_REF_RATI = (a.a.r4 == null) ? 0 : a.a.r4.RIGI_REF_RATI, RIGI_REF_CLASS = (a.a.r4 == null) ? "" : a.a.r4.RIGI_REF_CLASS, PIPE_PTHK = (r5 == null) ? 0 : r5.PIPE_PTHK });

                    // One REF_EQ_TBL row per joined result, so several results for one description
                    // become separate rows sharing the same EQ_NOZ_NO.
                    foreach (var grp in groupedList)
                    {
                        sGen.REF_EQ_TBLs.Add(new REF_EQ_TBL());

                        // Last() is the row just added, which is then filled field by field.
                        var idx = sGen.REF_EQ_TBLs.Last();

                        idx.EQ_NAME = EQ_NAME;

                        idx.EQ_NOZ_NO = i + 1;
                        idx.EQ_NOZ_DESC = eQ_NOZ_DESC;

                        idx.EQ_NOZ_NODE = grp.NNAM_NODE;
                        idx.EQ_NOZ_OD = grp.EL_OD;
                        // Thickness here comes from the matched pipe record, not from the element.
                        idx.EQ_NOZ_THK = grp.PIPE_PTHK;
                        idx.EQ_NOZ_PSIZE = grp.EL_REF_PSIZE;
                        idx.EQ_NOZ_AVAIL = true;
                        // column 'Equipment Shell Junction'
                        idx.EQ_NOZ_SHELL_JUNCTION = mShellPiece;

                        // column 'Rigid Element'                                                                                                                               
                        if (grp.EL_RBAUX > 0)
                        {
                            // A positive EL_RBAUX means the element refers to a rigid record. A
                            // joined record tagged FLG is copied directly; any other tag makes
                            // Get_Flange_Inform_For_Nozzle search the whole segment for one.
                            idx.EQ_NOZ_FLANGE = true;

                            if (grp.RIGI_REF_TAG == "FLG")
                            {
                                idx.EQ_NOZ_FLANGE = true;
                                idx.EQ_NOZ_RB_TAG = grp.RIGI_REF_TAG;
                                idx.EQ_NOZ_RB_CONN = grp.RIGI_REF_CONN;
                                idx.EQ_NOZ_RB_L = grp.RIGI_REF_RBL;
                                idx.EQ_NOZ_RB_RATI = grp.RIGI_REF_RATI;
                                idx.EQ_NOZ_RB_CLASS = grp.RIGI_REF_CLASS;
                            }
                            else {
                                string mRB_TAG = "";
                                string mRB_CONN = "";
                                double mRB_L = 0;
                                int mRB_RATI = 0;
                                string mRB_CLASS = "";

                                // The nozzle's end of the element sets the search direction: as
                                // to-node it is IN and walks the segment's node list backward, as
                                // from-node it is OUT and walks forward.
                                if (grp.NNAM_NODE == grp.EL_TO)
                                {
                                    // If to-node is nozzle.
                                    Get_Flange_Inform_For_Nozzle("IN", grp.EL_REF_SEGNO, ref mRB_TAG, ref mRB_CONN, ref mRB_L, ref mRB_RATI, ref mRB_CLASS);
                                }
                                else
                                {
                                    // if from-node is nozzle.
                                    Get_Flange_Inform_For_Nozzle("OUT", grp.EL_REF_SEGNO, ref mRB_TAG, ref mRB_CONN, ref mRB_L, ref mRB_RATI, ref mRB_CLASS);
                                }

                                // An empty tag means the segment search found no FLG rigid, so the
                                // flange fields are cleared; rating and class take the values the
                                // search reset them to.
                                if (mRB_TAG != "")
                                {
                                    idx.EQ_NOZ_FLANGE = true;

                                    idx.EQ_NOZ_RB_TAG = mRB_TAG;
                                    idx.EQ_NOZ_RB_CONN = mRB_CONN;
                                    idx.EQ_NOZ_RB_L = mRB_L;
                                    idx.EQ_NOZ_RB_RATI = mRB_RATI;
                                    idx.EQ_NOZ_RB_CLASS = mRB_CLASS;
                                }
                                else
                                {
                                    idx.EQ_NOZ_FLANGE = false;
                                    idx.EQ_NOZ_RB_TAG = null;
                                    idx.EQ_NOZ_RB_CONN = null;
                                    idx.EQ_NOZ_RB_L = 0;
                                    idx.EQ_NOZ_RB_RATI = mRB_RATI;
                                    idx.EQ_NOZ_RB_CLASS = mRB_CLASS;
                                }
                            }
                            // The backup is written in both rigid cases, whether a length was
                            // found or cleared to 0.
                            idx.EQ_NOZ_RB_L_BACKUP = idx.EQ_NOZ_RB_L;
                        }
                        else {
                            // Without a rigid reference the nozzle is recorded as unflanged;
                            // rating and class keep the new row's defaults.
                            idx.EQ_NOZ_FLANGE = false;
                            idx.EQ_NOZ_RB_TAG = null;
                            idx.EQ_NOZ_RB_CONN = null;
                            idx.EQ_NOZ_RB_L = 0;
                        }


                        // column 'Line Number'
                        idx.EQ_NOZ_LINENO = grp.EL_REF_PSIZE.PSize_NPS() + "\"-" + grp.EL_REF_LINENO + "-" + grp.EL_REF_PIPESPEC;
                        if (grp.EL_REF_AREA != "_")
                        {
                            idx.EQ_NOZ_LINENO = idx.EQ_NOZ_LINENO + "-" + grp.EL_REF_AREA;
                        }

                        // Start Node coordinate
                        idx.EQ_NOZ_X0 = grp.X;
                        idx.EQ_NOZ_Y0 = grp.Y;
                        idx.EQ_NOZ_Z0 = grp.Z;

                        // Direction of Nozzle
                        if (grp.NNAM_NODE == grp.EL_TO)
                        {
                            // The element's direction vector is kept as is when the nozzle is the
                            // element's to-node.
                            idx.EQ_NOZ_DIR = "IN";
                            idx.EQ_NOZ_VX = grp.EL_REF_VX;
                            idx.EQ_NOZ_VY = grp.EL_REF_VY;
                            idx.EQ_NOZ_VZ = grp.EL_REF_VZ;

                        }
                        else if (grp.NNAM_NODE == grp.EL_FROM)
                        {
                            // When the nozzle is the from-node the vector is negated, e.g. (0, 0,
                            // 1) becomes (0, 0, -1), so both cases share one orientation relative
                            // to the nozzle.
                            idx.EQ_NOZ_DIR = "OUT";
                            idx.EQ_NOZ_VX = grp.EL_REF_VX * -1;
                            idx.EQ_NOZ_VY = grp.EL_REF_VY * -1;
                            idx.EQ_NOZ_VZ = grp.EL_REF_VZ * -1;

                        }
                    }
                }

                // Recomputes the anchor of every equipment name in the table, not only this one,
                // from its available nozzles: average X, average Z and lowest Y.
                var grpList = sGen.REF_EQ_TBLs.Where(r => (r.EQ_NOZ_NO != 0 && r.EQ_NOZ_AVAIL == true))
                                              .GroupBy(r => new { r.EQ_NAME, r.EQ_TYPE })
                                              .Select(gr => new { gr.Key.EQ_NAME, gr.Key.EQ_TYPE, AVG_X = gr.Average(r => r.EQ_NOZ_X0), AVG_Y = gr.Average(r => r.EQ_NOZ_Y0), AVG_Z = gr.Average(r => r.EQ_NOZ_Z0), MIN_Y = gr.Min(r => r.EQ_NOZ_Y0) });

                foreach (var r1 in grpList)
                {
                    // First throws if a grouped name has no row with EQ_NOZ_NO 0.
                    var r2 = sGen.REF_EQ_TBLs.First(r => r.EQ_NAME == r1.EQ_NAME && r.EQ_NOZ_NO == 0);

                    r2.EQ_NOZ_X0 = r1.AVG_X;
                    r2.EQ_NOZ_Z0 = r1.AVG_Z;
                    // The anchor is placed one step below the lowest nozzle: 39.370078740157481
                    // when lengths are in inches, 1000 otherwise. Example: nozzles at Y 5000 and
                    // 7000 in the non-inch case give anchor Y 4000, with X and Z at their
                    // averages.
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        r2.EQ_NOZ_Y0 = r1.MIN_Y - 39.370078740157481; // 1m = 39.370078740157481inch
                    else
                        r2.EQ_NOZ_Y0 = r1.MIN_Y - 1000;
                }

            }
            else {
                // Update path: stored rows for this name exist, so the anchor is looked up and
                // refreshed rather than added.
                var currEquip = sGen.REF_EQ_TBLs.Where(r => r.EQ_NAME == EQ_NAME && r.EQ_NOZ_NO == 0).FirstOrDefault();

                if (currEquip != null)
                {
                    if (cmbEQ_DIR.IsVisible)
                    {
                        // Same digit concatenation as the fresh branch; when no anchor is found
                        // EQ_TYPE_NO stays 0, and the nozzles are later sorted as for a vertical
                        // vessel.
                        EQ_TYPE_NO = (cmbEQ_TYPE.SelectedIndex.ToString() + cmbEQ_DIR.SelectedIndex.ToString()).ToInt32();
                    }
                    else
                    {
                        EQ_TYPE_NO = cmbEQ_TYPE.SelectedIndex;
                    }

                    currEquip.EQ_TYPE_NO = EQ_TYPE_NO;
                    EQ_DIR = cmbEQ_DIR.Text;
                    // An empty direction text is stored as null.
                    currEquip.EQ_DIR = (EQ_DIR == "") ? null : EQ_DIR;
                    currEquip.EQ_NOZ_DESC = "ANCHOR";
                    currEquip.EQ_NOZ_AVAIL = true;
                    // Keeps the stored shell-junction flag instead of deriving it again from the
                    // type text.
                    mShellPiece = currEquip.EQ_NOZ_SHELL_JUNCTION;
                }

                int newNozzle = 0;

                nozzleIndex = 0;

                // Add new nozzle.
                for (int i = 0; i < lstSelectedNozzles.Items.Count; i++)
                {
                    eQ_NOZ_DESC = lstSelectedNozzles.Items[i] as string;

                    // Same node-to-element pairing as the fresh branch, since !(EL_REF_FID < 0)
                    // equals EL_REF_FID >= 0; ToList fixes the result before it is joined and
                    // counted.
                    var nozzleData = sGen.REF_NODENAME_TBLs.Where(r => r.NNAM_ORG == eQ_NOZ_DESC)
                                                                .SelectMany(r1 => sGen.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && !(r.EL_REF_FID < 0)),
                                                                                   (r1, r2) => new { r1, r2 })
                                                                .Where(a => a.r1.NNAM_NODE == a.r2.EL_FROM || a.r1.NNAM_NODE == a.r2.EL_TO)
                                                                .Select(a => new { a.r1.NNAM_NODE, a.r2.EL_FROM, a.r2.EL_TO, a.r2.EL_REF_PSIZE, a.r2.EL_OD, a.r2.EL_THK, a.r2.EL_REF_AREA, a.r2.EL_REF_LINENO, a.r2.EL_REF_SEGNO, a.r2.EL_REF_PIPESPEC, a.r2.EL_RBAUX, a.r2.EL_REF_VX, a.r2.EL_REF_VY, a.r2.EL_REF_VZ })
                                                                .ToList();

                    // No pipe-table join here, so thickness comes from the element. RIGI_ID is 0
                    // when no rigid record matched EL_RBAUX.
                    var groupedList = nozzleData.Join(sGen.CII_COOR_TBLs.Select(r => new { r.COOR_NODE, X1 = r.COOR_X, Y1 = r.COOR_Y, Z1 = r.COOR_Z }), r1 => r1.NNAM_NODE, r3 => r3.COOR_NODE, (r1, r3) => new { r1, r3 })
                                                .GroupJoin(sGen.CII_RIGID_TBLs, a => a.r1.EL_RBAUX, r5 => r5.RIGI_ID, (a, r5D) => new { a, r5D })
                                                .SelectMany(a => a.r5D.DefaultIfEmpty(), (a, r5) => new { a.a.r1.NNAM_NODE, a.a.r1.EL_FROM, a.a.r1.EL_TO, a.a.r1.EL_REF_PSIZE, a.a.r1.EL_OD, a.a.r1.EL_THK, a.a.r1.EL_REF_AREA, a.a.r1.EL_REF_LINENO, a.a.r1.EL_REF_SEGNO, a.a.r1.EL_REF_PIPESPEC, a.a.r1.EL_REF_VX, a.a.r1.EL_REF_VY, a.a.r1.EL_REF_VZ, a.a.r3.X1, a.a.r3.Y1, a.a.r3.Z1, RIGI_ID = (r5 == null) ? 0 : r5.RIGI_ID, RIGI_REF_TAG = (r5 == null) ? "" : r5.RIGI_REF_TAG, RIGI_REF_CONN = (r5 == null) ? "" : r5.RIGI_REF_CONN, RIGI_REF_RBL = (r5 == null) ? 0 : r5.RIGI_REF_RBL, RIGI_REF_RATI = (r5 == null) ? 0 : r5.RIGI_REF_RATI, RIGI_REF_CLASS = (r5 == null) ? "" : r5.RIGI_REF_CLASS })
                                                .ToList();

                    // Only a single match is used; a description with no joined row, or with
                    // several because the node ends two elements, is skipped without a message.
                    if (groupedList.Count() == 1)
                    {
                        var grp = groupedList.First();

                        // Finds a stored nozzle of this equipment by position: the first whose
                        // start point lies within 1.0 (inch units) or 25.4 (other units) of the
                        // node coordinate, as measured by MyFunctions.Dis.
                        var currNozzle = sGen.REF_EQ_TBLs.Where(r => r.EQ_NOZ_NO != 0 && r.EQ_NAME == EQ_NAME)
                                                         .Where(r => MyFunctions.Dis(grp.X1, grp.Y1, grp.Z1, r.EQ_NOZ_X0, r.EQ_NOZ_Y0, r.EQ_NOZ_Z0) < (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1.0 : 25.4))
                                                         .FirstOrDefault();

                        if (currNozzle != null)
                        {
                            currNozzle.EQ_NOZ_AVAIL = true;
                            currNozzle.EQ_NOZ_DESC = eQ_NOZ_DESC;
                            currNozzle.EQ_NOZ_NODE = grp.NNAM_NODE;
                            currNozzle.EQ_NOZ_PSIZE = grp.EL_REF_PSIZE;
                            // A stored non-zero thickness is kept; only a zero is filled from the
                            // element.
                            if (currNozzle.EQ_NOZ_THK == 0)
                                currNozzle.EQ_NOZ_THK = grp.EL_THK;
                            currNozzle.EQ_NOZ_SHELL_JUNCTION = mShellPiece;
                            currNozzle.EQ_NOZ_LINENO = grp.EL_REF_PSIZE.PSize_NPS() + "\"-" + grp.EL_REF_LINENO + "-" + grp.EL_REF_PIPESPEC;
                            if (grp.EL_REF_AREA != "_")
                            {
                                currNozzle.EQ_NOZ_LINENO = currNozzle.EQ_NOZ_LINENO + "-" + grp.EL_REF_AREA;
                            }
                            currNozzle.EQ_NOZ_X0 = grp.X1;
                            currNozzle.EQ_NOZ_Y0 = grp.Y1;
                            currNozzle.EQ_NOZ_Z0 = grp.Z1;
                            // Direction of Nozzle
                            if (grp.NNAM_NODE == grp.EL_TO)
                            {
                                currNozzle.EQ_NOZ_DIR = "IN";
                                currNozzle.EQ_NOZ_VX = grp.EL_REF_VX;
                                currNozzle.EQ_NOZ_VY = grp.EL_REF_VY;
                                currNozzle.EQ_NOZ_VZ = grp.EL_REF_VZ;

                            }
                            else if (grp.NNAM_NODE == grp.EL_FROM)
                            {
                                currNozzle.EQ_NOZ_DIR = "OUT";
                                currNozzle.EQ_NOZ_VX = grp.EL_REF_VX * -1;
                                currNozzle.EQ_NOZ_VY = grp.EL_REF_VY * -1;
                                currNozzle.EQ_NOZ_VZ = grp.EL_REF_VZ * -1;

                            }

                            // Tests RIGI_ID from the left join rather than EL_RBAUX, so an
                            // EL_RBAUX without a matching rigid record counts as no rigid here.
                            if (grp.RIGI_ID > 0)
                            {
                                if (grp.RIGI_REF_TAG == "FLG")
                                {
                                    currNozzle.EQ_NOZ_FLANGE = true;
                                    currNozzle.EQ_NOZ_RB_TAG = grp.RIGI_REF_TAG;
                                    currNozzle.EQ_NOZ_RB_CONN = grp.RIGI_REF_CONN;
                                    currNozzle.EQ_NOZ_RB_L = grp.RIGI_REF_RBL;
                                    currNozzle.EQ_NOZ_RB_RATI = grp.RIGI_REF_RATI;
                                    currNozzle.EQ_NOZ_RB_CLASS = grp.RIGI_REF_CLASS;
                                }
                                else
                                {
                                    string mRB_TAG = "";
                                    string mRB_CONN = "";
                                    double mRB_L = 0;
                                    int mRB_RATI = 0;
                                    string mRB_CLASS = "";

                                    if (grp.NNAM_NODE == grp.EL_TO)
                                    {
                                        // If to-node is nozzle.
                                        Get_Flange_Inform_For_Nozzle("IN", grp.EL_REF_SEGNO, ref mRB_TAG, ref mRB_CONN, ref mRB_L, ref mRB_RATI, ref mRB_CLASS);
                                    }
                                    else
                                    {
                                        // if from-node is nozzle.
                                        Get_Flange_Inform_For_Nozzle("OUT", grp.EL_REF_SEGNO, ref mRB_TAG, ref mRB_CONN, ref mRB_L, ref mRB_RATI, ref mRB_CLASS);
                                    }

                                    if (mRB_TAG != "")
                                    {
                                        currNozzle.EQ_NOZ_FLANGE = true;

                                        currNozzle.EQ_NOZ_RB_TAG = mRB_TAG;
                                        currNozzle.EQ_NOZ_RB_CONN = mRB_CONN;
                                        currNozzle.EQ_NOZ_RB_L = mRB_L;
                                        currNozzle.EQ_NOZ_RB_RATI = mRB_RATI;
                                        currNozzle.EQ_NOZ_RB_CLASS = mRB_CLASS;
                                    }
                                    else
                                    {
                                        currNozzle.EQ_NOZ_FLANGE = false;
                                        currNozzle.EQ_NOZ_RB_TAG = null;
                                        currNozzle.EQ_NOZ_RB_CONN = null;
                                        currNozzle.EQ_NOZ_RB_L = 0;
                                        currNozzle.EQ_NOZ_RB_RATI = mRB_RATI;
                                        currNozzle.EQ_NOZ_RB_CLASS = mRB_CLASS;
                                    }
                                }

                                currNozzle.EQ_NOZ_RB_L_BACKUP = currNozzle.EQ_NOZ_RB_L;
                            }
                            else
                            {
                                currNozzle.EQ_NOZ_FLANGE = false;
                                currNozzle.EQ_NOZ_RB_TAG = null;
                                currNozzle.EQ_NOZ_RB_CONN = null;
                                currNozzle.EQ_NOZ_RB_L = 0;
                            }
                            // Written again after both rigid cases, so the backup always equals
                            // the final rigid length of an updated nozzle.
                            currNozzle.EQ_NOZ_RB_L_BACKUP = currNozzle.EQ_NOZ_RB_L;
                        }
                        else
                        {
                            // A new nozzle gets a temporary EQ_NOZ_NO here. The positional
                            // renumbering below assigns its final number.
                            newNozzle++;

                            sGen.REF_EQ_TBLs.Add(new REF_EQ_TBL());

                            var idx = sGen.REF_EQ_TBLs.Last();

                            idx.EQ_NAME = EQ_NAME;
                            idx.EQ_NOZ_NO = i + 1;
                            idx.EQ_NOZ_DESC = eQ_NOZ_DESC;

                            idx.EQ_NOZ_NODE = grp.NNAM_NODE;
                            idx.EQ_NOZ_OD = grp.EL_OD;
                            // Nozzles added on the update path take the element thickness.
                            idx.EQ_NOZ_THK = grp.EL_THK;
                            idx.EQ_NOZ_PSIZE = grp.EL_REF_PSIZE;
                            idx.EQ_NOZ_AVAIL = true;
                            idx.EQ_NOZ_SHELL_JUNCTION = mShellPiece;

                            idx.EQ_NOZ_LINENO = grp.EL_REF_PSIZE.PSize_NPS() + "\"-" + grp.EL_REF_LINENO + "-" + grp.EL_REF_PIPESPEC;
                            if (grp.EL_REF_AREA != "_")
                            {
                                idx.EQ_NOZ_LINENO = idx.EQ_NOZ_LINENO + "-" + grp.EL_REF_AREA;
                            }
                            idx.EQ_NOZ_X0 = grp.X1;
                            idx.EQ_NOZ_Y0 = grp.Y1;
                            idx.EQ_NOZ_Z0 = grp.Z1;
                            // Direction of Nozzle
                            if (grp.NNAM_NODE == grp.EL_TO)
                            {
                                idx.EQ_NOZ_DIR = "IN";
                                idx.EQ_NOZ_VX = grp.EL_REF_VX;
                                idx.EQ_NOZ_VY = grp.EL_REF_VY;
                                idx.EQ_NOZ_VZ = grp.EL_REF_VZ;

                            }
                            else if (grp.NNAM_NODE == grp.EL_FROM)
                            {
                                idx.EQ_NOZ_DIR = "OUT";
                                idx.EQ_NOZ_VX = grp.EL_REF_VX * -1;
                                idx.EQ_NOZ_VY = grp.EL_REF_VY * -1;
                                idx.EQ_NOZ_VZ = grp.EL_REF_VZ * -1;

                            }
                        }
                    }
                }
            }

            // Deferred query over this equipment's nozzle rows with the anchor excluded; the
            // switch only wraps it in an ordering, and the loop below enumerates it once.
            var nozsToUpdate = sGen.REF_EQ_TBLs.Where(r => (r.EQ_NOZ_NO != 0 && r.EQ_NAME == EQ_NAME));

            switch (EQ_TYPE_NO)
            {
                // Vertical vessel: numbering runs from the lowest nozzle upward.
                case 0: // VERT
                    nozsToUpdate = nozsToUpdate.OrderBy(r => r.EQ_NOZ_Y0);
                    break;

                // Horizontal vessel codes 10 to 13: EQ_XYZ maps the north direction and the code
                // to a signed axis that sets both sort key and order. Pump codes 20 to 22 match no
                // case and keep table order.
                case 10: case 11: case 12: case 13:
                    switch (sGen.EQ_XYZ(sGen.NorthDir, EQ_TYPE_NO))
                    {
                        case "+X": // EAST -> WEST 오름차순 정렬
                            nozsToUpdate = nozsToUpdate.OrderBy(r => r.EQ_NOZ_X0);
                            break;
                        case "-X": // EAST -> WEST 내림차순 정렬
                            nozsToUpdate = nozsToUpdate.OrderByDescending(r => r.EQ_NOZ_X0);
                            break;
                        case "+Z": // SOUTH -> NORTH 오름차순 정렬
                            nozsToUpdate = nozsToUpdate.OrderBy(r => r.EQ_NOZ_Z0);
                            break;
                        // Covers "-Z" and any other result of EQ_XYZ.
                        default: // SOUTH -> NORTH 내림차순 정렬
                            nozsToUpdate = nozsToUpdate.OrderByDescending(r => r.EQ_NOZ_Z0);
                            break;
                    }
                    break;
            }

            nozzleIndex = 0;
            // Numbers run 1, 2, 3 and so on in the chosen order, replacing the provisional i + 1
            // values. Changing EQ_NOZ_NO while enumerating leaves the filter's result unchanged,
            // since every new value is non-zero.
            foreach (var rr in nozsToUpdate)
            {
                nozzleIndex++;

                rr.EQ_NOZ_NO = nozzleIndex;
            }

            // This collects the unavailable rows whose description matches an available
            // row, so stale duplicates from a loaded file are dropped. Only those rows
            // themselves are removed.
            var rs5 = sGen.REF_EQ_TBLs.Where(r => r.EQ_NOZ_AVAIL == true).Join(sGen.REF_EQ_TBLs.Where(r => r.EQ_NOZ_AVAIL == false), r1 => r1.EQ_NOZ_DESC, r2 => r2.EQ_NOZ_DESC, (r1, r2) => r2).ToList();


            // Remove 'NOT IN' units
            sGen.REF_EQ_TBLs.RemoveAll(r => rs5.Contains(r));

            // Read after renumbering and pruning; without an available anchor for this name, no
            // end points are computed.
            var eqAc = sGen.REF_EQ_TBLs.Where(r => r.EQ_NOZ_NO == 0 && r.EQ_NOZ_AVAIL && r.EQ_NAME == EQ_NAME)
                                       .Select(r => new { r.EQ_NAME, r.EQ_TYPE, r.EQ_TYPE_NO, r.EQ_DIR, r.EQ_NOZ_X0, r.EQ_NOZ_Y0, r.EQ_NOZ_Z0 })
                                       .FirstOrDefault();

            if (eqAc != null)
            {
                // ToList fixes the nozzle set before its rows are modified.
                var reNoz0 = sGen.REF_EQ_TBLs.Where(r => r.EQ_NOZ_NO != 0 && r.EQ_NOZ_AVAIL && r.EQ_NAME == EQ_NAME).ToList();

                foreach (var r2 in reNoz0)
                {
                    switch (eqAc.EQ_TYPE_NO)
                    {
                        // Vertical vessels (0) and pumps (20 to 22): the end point takes the
                        // anchor's X and Z and moves Y along the nozzle vector by EQ_NOZ_L. For
                        // example, Y0 500 with L 200 and VY -1 gives Y3 300.
                        case 0: case 20: case 21: case 22:
                            r2.EQ_NOZ_X3 = eqAc.EQ_NOZ_X0;
                            r2.EQ_NOZ_Y3 = r2.EQ_NOZ_Y0 + r2.EQ_NOZ_L * r2.EQ_NOZ_VY;
                            r2.EQ_NOZ_Z3 = eqAc.EQ_NOZ_Z0;
                            break;

                        case 10: case 11: case 12: case 13:
                            // Only the last character, the axis letter, is used. The end point
                            // moves along that axis by EQ_NOZ_L times the matching vector
                            // component and takes its other two coordinates from the anchor.
                            switch (sGen.EQ_XYZ(sGen.NorthDir, eqAc.EQ_TYPE_NO).Right(1))
                            {
                                case "X":
                                    r2.EQ_NOZ_X3 = r2.EQ_NOZ_X0 + r2.EQ_NOZ_L * r2.EQ_NOZ_VX;
                                    r2.EQ_NOZ_Y3 = eqAc.EQ_NOZ_Y0;
                                    r2.EQ_NOZ_Z3 = eqAc.EQ_NOZ_Z0;
                                    break;
                                case "Z":
                                    r2.EQ_NOZ_X3 = eqAc.EQ_NOZ_X0;
                                    r2.EQ_NOZ_Y3 = eqAc.EQ_NOZ_Y0;
                                    r2.EQ_NOZ_Z3 = r2.EQ_NOZ_Z0 + r2.EQ_NOZ_L * r2.EQ_NOZ_VZ;
                                    break;
                            }
                            break;
                    }
                }
            }

            // Registered only after every row is final. The duplicate check at the top reads this
            // collection, so a second add with the same name is refused.
            sGen.Equipments.Add(new Equipment(sGen, EQ_NAME));

            // Tells the caller the dialog ended with a successful add.
            IsYes = true;

            Close();
        }

        /// <summary>
        /// Get flange information for nozzle
        /// </summary>
        private void Get_Flange_Inform_For_Nozzle(string dIR, int sEGM_ID, ref string eQ_NOZ_RB_TAG, ref string eQ_NOZ_RB_CONN, ref double eQ_NOZ_RB_L, ref int eQ_NOZ_RB_RATI, ref string eQ_NOZ_RB_CLASS)
        {
            // Searches the node list of segment sEGM_ID for the first rigid record tagged FLG.
            // SEGM_MEMO is split on '-' and tokens from index 2 to Length - 3 are tried, backward
            // for IN and forward for OUT. Seven tokens give indexes 4, 3, 2 for IN and 2, 3, 4 for
            // OUT; fewer than five tokens give no iterations.
            int bStart = 0;
            int bEnd = 0;
            int nStep = 0;

            // Outputs are reset first, so an unsuccessful search returns an empty tag, which both
            // callers read as no flange.
            eQ_NOZ_RB_TAG = "";
            eQ_NOZ_RB_CONN = "";
            eQ_NOZ_RB_L = 0;
            eQ_NOZ_RB_RATI = 0;
            eQ_NOZ_RB_CLASS = "";

            // An unknown segment id leaves the reset values in place.
            var r4 = sGen.REF_SEGM_TBLs.Where(r => r.SEGM_ID == sEGM_ID).FirstOrDefault();

            if (r4 != null)
            {
                var tVal4 = r4.SEGM_MEMO.Split('-');

                switch (dIR)
                {
                    case "IN":
                        bStart = tVal4.Length - 3;
                        bEnd = 2;
                        nStep = -1;
                        break;
                    case "OUT":
                        bStart = 2;
                        bEnd = tVal4.Length - 3;
                        nStep = 1;
                        break;
                }
                // With a negative step the loop runs while dx >= bEnd, otherwise while dx <= bEnd.
                for (int dx = bStart; nStep < 0 ? !(dx < bEnd) : !(dx > bEnd); dx += nStep)
                {
                    // Rigid-bearing elements of this segment joined to their rigid records; the
                    // query is rebuilt for every token.
                    var r5 = sGen.CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == sEGM_ID && r.EL_RBAUX > 0)
                                             .Join(sGen.CII_RIGID_TBLs, r1 => r1.EL_RBAUX, r2 => r2.RIGI_ID, (r1, r2) => new { r1.EL_FROM, r1.EL_TO, r2.RIGI_ID, r2.RIGI_REF_TAG, r2.RIGI_REF_CONN, r2.RIGI_REF_RBL, r2.RIGI_REF_RATI, r2.RIGI_REF_CLASS });

                    switch (dIR)
                    {
                        default:
                            break;

                        case "IN":
                            // IN looks for the element ending at the token's node and OUT for the
                            // element starting there; the token is converted with ToInt32 before
                            // the comparison.
                            r5 = r5.Where(r => r.EL_TO == tVal4[dx].ToInt32());
                            break;

                        case "OUT":
                            r5 = r5.Where(r => r.EL_FROM == tVal4[dx].ToInt32());
                            break;
                    }

                    var r6 = r5.FirstOrDefault();

                    if (r6 != null)
                    {
                        if (r6.RIGI_REF_TAG == "FLG")
                        {
                            eQ_NOZ_RB_TAG = r6.RIGI_REF_TAG;
                            eQ_NOZ_RB_CONN = r6.RIGI_REF_CONN;
                            eQ_NOZ_RB_L = r6.RIGI_REF_RBL;
                            eQ_NOZ_RB_RATI = r6.RIGI_REF_RATI;
                            eQ_NOZ_RB_CLASS = r6.RIGI_REF_CLASS;

                            // This break leaves the for loop, so the first FLG in walk order wins;
                            // a rigid with another tag at a node does not stop the search.
                            break;
                        }
                    }
                }
            }
        }    

        private void cmbEQ_TYPE_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Sets up the second combo for the chosen type. cmdAdd_Click uses its visibility to
            // decide whether the direction index is appended to the type code. Clearing and
            // refilling its items drops any selection, so a direction must be chosen again after
            // every type change. Index -1 matches no case and changes nothing.
            switch (cmbEQ_TYPE.SelectedIndex)
            {
                case 0: // Ver. Vessel
                    // Hidden makes IsVisible false, which is what gives a vertical vessel type
                    // code 0.
                    cmbEQ_DIR.Visibility = Visibility.Hidden;
                    lblEQ_DIR.Visibility = Visibility.Hidden;
                    break;

                case 1:
                    cmbEQ_DIR.Visibility = Visibility.Visible;
                    lblEQ_DIR.Visibility = Visibility.Visible;
                    lblEQ_DIR.Text = "Direction";
                    cmbEQ_DIR.IsEnabled = true;
                    cmbEQ_DIR.Items.Clear();
                    cmbEQ_DIR.Items.Add("East(Fixed)-West(Sliding)");
                    cmbEQ_DIR.Items.Add("West(Fixed)-East(Sliding)");
                    cmbEQ_DIR.Items.Add("North(Fixed)-South(Sliding)");
                    cmbEQ_DIR.Items.Add("South(Fixed)-North(Sliding)");
                    break;

                case 2: // Pump
                    cmbEQ_DIR.Visibility = Visibility.Visible;
                    lblEQ_DIR.Visibility = Visibility.Visible;
                    lblEQ_DIR.Text = "Pump Type";
                    cmbEQ_DIR.IsEnabled = true;
                    cmbEQ_DIR.Items.Clear();
                    cmbEQ_DIR.Items.Add("Fixed");
                    cmbEQ_DIR.Items.Add("In-Line (w/ Support)");
                    cmbEQ_DIR.Items.Add("In-Line (w/o Support)");
                    break;
            }
        }

        // Controls
        private void UpdateControlsStatus()
        {
            // Refreshes counters and buttons after every list change. cmdAdd is enabled only while
            // at least one nozzle is selected, and that state also makes Window_Loaded skip
            // initialisation.
            lblAllNozzles.Text = "Nozzles (" + lstAllNozzles.Items.Count.ToString() + ")";
            lblSelectedNozzles.Text = "Nozzles (" + lstSelectedNozzles.Items.Count.ToString() + ")";

            // A filter that matched nothing is taken as a new equipment name and copied,
            // upper-cased, into the name box.
            if (lstAllNozzles.Items.Count == 0 && txtFilter.Text.Trim() != "")
            {
                cmbEQ_NAME.Text = txtFilter.Text.Trim().ToUpper();
            }

            if (lstAllNozzles.Items.Count == 0)
            {
                this.cmdNozz_ADDALL.IsEnabled = false;
            }
            else
            {
                this.cmdNozz_ADDALL.IsEnabled = true;
            }

            if (lstSelectedNozzles.Items.Count == 0)
            {
                this.cmdNozz_REMOVEALL.IsEnabled = false;
                cmdAdd.IsEnabled = false;
            }
            else
            {
                this.cmdNozz_REMOVEALL.IsEnabled = true;
                cmdAdd.IsEnabled = true;
            }
        }

        private void cmdNozz_ADDALL_Click(object sender, RoutedEventArgs e)
        {
            // The items are copied to a list first because the loop removes them from the
            // collection being read.
            var Items = lstAllNozzles.Items.Cast<string>().ToList();

            foreach (string s in Items)
            {
                lstSelectedNozzles.Items.Add(s);
                lstAllNozzles.Items.Remove(s);
            }

            UpdateControlsStatus();
        }

        private void cmdNozz_ADD_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItems shrinks as items are removed, so it is copied before the loop.
            var Items = lstAllNozzles.SelectedItems.Cast<string>().ToList();

            foreach (string s in Items)
            {
                lstSelectedNozzles.Items.Add(s);
                lstAllNozzles.Items.Remove(s);
            }

            UpdateControlsStatus();
        }

        private void cmdNozz_REMOVE_Click(object sender, RoutedEventArgs e)
        {
            // Copied before the loop for the same reason: removal changes the selection being
            // enumerated.
            var Items = lstSelectedNozzles.SelectedItems.Cast<string>().ToList();

            foreach (string s in Items)
            {
                lstSelectedNozzles.Items.Remove(s);
                lstAllNozzles.Items.Add(s);
            }

            UpdateControlsStatus();
        }

        private void cmdNozz_REMOVEALL_Click(object sender, RoutedEventArgs e)
        {
            // Copied first because the loop empties the collection it reads.
            var Items = lstSelectedNozzles.Items.Cast<string>().ToList();

            foreach (string s in Items)
            {
                lstSelectedNozzles.Items.Remove(s);
                lstAllNozzles.Items.Add(s);
            }

            UpdateControlsStatus();
        }

        private void lstAllNozzles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstAllNozzles.SelectedItems.Count == 0)
            {
                this.cmdNozz_ADD.IsEnabled = false;
            }
            else
            {
                this.cmdNozz_ADD.IsEnabled = true;
            }
        }

        private void lstSelectedNozzles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstSelectedNozzles.SelectedItems.Count == 0)
            {
                this.cmdNozz_REMOVE.IsEnabled = false;
            }
            else
            {
                this.cmdNozz_REMOVE.IsEnabled = true;
            }
        }

        private void txtFilter_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Enter runs the filter. The text is upper-cased and String.Contains is
            // case-sensitive, so only upper-case node names can match.
            if (e.Key == Key.Return)
            {
                txtFilter.Text = txtFilter.Text.ToUpper();

                lstAllNozzles.Items.Clear();

                // The left join keeps only names that no row in REF_EQ_TBLs uses as a nozzle
                // description, sorted by name.
                var nozzleDataList = sGen.REF_NODENAME_TBLs.Where(r => r.NNAM_ORG.Contains(txtFilter.Text.Trim()))
                                        .GroupJoin(sGen.REF_EQ_TBLs, r1 => r1.NNAM_ORG, r2 => r2.EQ_NOZ_DESC, (r1, r2D) => new { r1, r2D })
                                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 })
                                        .Where(a => a.r2 == null)
                                        .Select(a => new { a.a.r1.NNAM_NODE, a.a.r1.NNAM_ORG })
                                        .OrderBy(a => a.NNAM_ORG)
                                        .Select(a=>new { a.NNAM_ORG});
                foreach (var a in nozzleDataList) {
                    bool isExist = true;
                    // Names already in the selected list are skipped, so a name is not shown in
                    // both lists.
                    for (int i = 0; i < lstSelectedNozzles.Items.Count; i++)
                    {
                        if (a.NNAM_ORG == lstSelectedNozzles.Items[i] as string)
                        {
                            isExist = false;
                            break;
                        }
                    }

                    if (isExist)
                    {
                        lstAllNozzles.Items.Add(a.NNAM_ORG);
                    }
                }

                UpdateControlsStatus();

                cmdNozz_ADDALL.Focus();

                lblAllNozzles.Text = "Nozzles (" + lstAllNozzles.Items.Count.ToString() + ")";
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Returns early once nozzles are selected (cmdAdd enabled), so a repeated Loaded event
            // keeps the user's lists.
            if (cmdAdd.IsEnabled) return;

            // Define shell filter
            txtFilter.Text = "";
            // Equipment 기본 정보를 초기화, Nozzle 정보 초기화
            this.cmbEQ_NAME.Items.Clear();
            // The placeholder must come first: index 0 is treated as new by
            // cmbEQ_NAME_SelectionChanged and rejected by cmdAdd_Click.
            this.cmbEQ_NAME.Items.Add("New Equipment");
            // Output file이 저장되는 Directory를 선택한다.
            string tDir = sGen.DFolder_MDB;
            // Same folder choice as EquipmentFolder, so the listed files are the ones cmdAdd_Click
            // and the name handler will open.
            if (sGen.config_SGen.DFOLDER_SERVER_AVAIL.ToBool())
            {
                if (Directory.Exists(sGen.config_SGen.DFOLDER_SERVER)) { 
                    tDir = sGen.config_SGen.DFOLDER_SERVER;
                }
            }

            if (Directory.Exists(tDir)) {
                Directory.CreateDirectory(tDir);
            }
            // File list using folders
            tDir = tDir + @"\" + sGen.JOBNO;

            if (!Directory.Exists(tDir))
            {
                // The job subfolder is created if missing, so GetFiles below has a folder to read.
                Directory.CreateDirectory(tDir);
            }

            DirectoryInfo di = new DirectoryInfo(tDir);
            FileInfo[] fis = di.GetFiles("*.EQ");
            // Names that already have rows in REF_EQ_TBLs are left out, so a stored file is
            // offered only while its equipment is not loaded.
            var setOfEquipmentIDs = sGen.REF_EQ_TBLs.Select(r => r.EQ_NAME.ToUpper()).Distinct().ToArray();
            foreach (FileInfo fi in fis)
            {
                var fileName = Path.GetFileNameWithoutExtension(fi.Name).ToUpper();
                if (!setOfEquipmentIDs.Contains(fileName))
                    this.cmbEQ_NAME.Items.Add(fileName);
            }
            // Selecting the placeholder fires cmbEQ_NAME_SelectionChanged, which makes the name
            // box editable.
            this.cmbEQ_NAME.SelectedIndex = 0;

            lstAllNozzles.Items.Clear();

            // End nodes are the start nodes of segments with SEGM_STYPE 0 plus the end nodes of
            // segments with SEGM_ETYPE 0. Each part is distinct on its own, but one node may
            // appear in both.
            var endNodes = sGen.REF_SEGM_TBLs.Where(r => r.SEGM_STYPE == 0).Select(r => r.SEGM_SNODE).Distinct().ToList();
            endNodes.AddRange(sGen.REF_SEGM_TBLs.Where(r => r.SEGM_ETYPE == 0).Select(r => r.SEGM_ENODE).Distinct().ToList());

            // Candidates are names at those end nodes that no REF_EQ_TBL row uses as a nozzle
            // description and that touch an available element; a name touching several elements is
            // listed once per element.
            var nozzleDataList = sGen.REF_NODENAME_TBLs.Where(r => endNodes.Contains(r.NNAM_NODE))
                                    .GroupJoin(sGen.REF_EQ_TBLs, r1 => r1.NNAM_ORG, r2 => r2.EQ_NOZ_DESC, (r1, r2D) => new { r1, r2D })
                                    .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 })
                                    .SelectMany(a => sGen.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL),
                                                (a, r3) => new { a, r3 })
                                    .Where(a => a.a.r2 == null && (a.a.a.r1.NNAM_NODE == a.r3.EL_FROM || a.a.a.r1.NNAM_NODE == a.r3.EL_TO))
                                    .Select(a => new { a.a.a.r1.NNAM_ORG, a.a.a.r1.NNAM_NODE })
                                    .OrderBy(a => a.NNAM_ORG)
                                    .Select(a => new { a.NNAM_NODE, a.NNAM_ORG });

            // Count enumerates the query once and the foreach enumerates it again.
            if (nozzleDataList.Count() > 0)
            {
                foreach (var a in nozzleDataList) {
                    lstAllNozzles.Items.Add(a.NNAM_ORG);
                }
                lblAllNozzles.Text = "Nozzles (" + lstAllNozzles.Items.Count.ToString() + ")";
                this.cmdNozz_ADDALL.IsEnabled = true;
                lstAllNozzles.IsEnabled = true;
            }
            else
            {
                // 'No Data' only fills the view; the list is disabled so it cannot be moved into
                // the selection.
                lstAllNozzles.Items.Add("No Data");
                lblAllNozzles.Text = "Nozzles (0)";
                this.cmdNozz_ADDALL.IsEnabled = false;
                lstAllNozzles.IsEnabled = false;
                MessageBox.Show("There is no nozzle data to add equipment model in this system.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }


            lstSelectedNozzles.Items.Clear();
            lblSelectedNozzles.Text = "Selected Nozzles (0)";

            // This order fixes the indexes used throughout: 0 vertical vessel, 1 horizontal
            // vessel, 2 pump.
            cmbEQ_TYPE.Items.Clear();
            cmbEQ_TYPE.Items.Add("Ver. Vessel");
            cmbEQ_TYPE.Items.Add("Hor. Vessel");
            cmbEQ_TYPE.Items.Add("Pump");

            // Direction choices start as the horizontal-vessel set; cmbEQ_TYPE_SelectionChanged
            // replaces them with pump types when Pump is chosen.
            cmbEQ_DIR.Items.Clear();
            cmbEQ_DIR.Items.Add("East(Fixed)-West(Sliding)");
            cmbEQ_DIR.Items.Add("West(Fixed)-East(Sliding)");
            cmbEQ_DIR.Items.Add("North(Fixed)-South(Sliding)");
            cmbEQ_DIR.Items.Add("South(Fixed)-North(Sliding)");

            // tDir already includes JOBNO here, so the note shows the exact folder the .EQ files
            // are read from.
            this.lblEquipmentNote.Text = "Note: Equipment files are located at [" + tDir + "].";
        }
    }
}
