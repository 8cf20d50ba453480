/*
 * Rebuilds the pipe property grid from the element and coordinate tables. Reducer elements first
 * get an outside diameter and a reference size from their FROM node, plus thickness, schedule and
 * material borrowed from a matching element. The remaining elements are then reduced to distinct
 * option rows in OPT_PIPE_TBLs. Rows are added for reducer end sizes that have none, and material
 * and thickness are made uniform per spec and size wherever the rows agree. After optional
 * project-database defaults, the option rows become six property rows per area, line and spec in
 * two lists with matching IDs: BASE keeps the defaults and NOW takes the saved user values and is
 * bound to the grid, whose columns are rebuilt with one column per size code present.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace S_Gen
{
    public static partial class Grid_SGen
    {
        /// <summary>
        /// Rebuilds the pipe option table from the model, applies project defaults and saved user
        /// overrides, and rebinds the grid. The BASE and NOW rows are laid out six per
        /// area/line/spec group, so every later step that indexes by ID depends on that layout.
        /// </summary>
        public static void DisplayOption_PIPE(DataGrid grdPipe, ref bool zeroDatatoShow, ref TextBlock txtUnit)
        {
            // i and j are reused by several unrelated loops below, and each loop sets them before
            // use, so their values never carry meaning from one section to the next.
            int i, j;
            int iD;

            string REF_CII_PSIZE, temp;
            string str;
            double OD;
            string strX;
            int itemp;
            string strFiledName;
            string strFieldValue;

            // These four strings carry values across iterations. In the user-record reader they
            // hold the key of the current record. In the final overlay loop they hold the key and
            // size list of the last material row seen, which the following five rows of that block
            // rely on.
            string AREA = "";
            string LINENO = "";
            string PIPESPEC = "";
            string AVAIL_PSIZES = "";

            bool CHK_IDF_AREA;
            bool CHK_IDF_PIPESPEC;

            // The area and spec switches come from separate config entries for IDF and for every
            // other source type. CHK_IDF_AREA later decides whether the grid gets an AREA column.
            if (sGen.config_SGen.SOURCE_TYPE == SourceType_Enum.IDF.ToString())
            {
                CHK_IDF_AREA = Convert.ToBoolean(sGen.config_SGen.CHK_IDF_AREA);
                CHK_IDF_PIPESPEC = Convert.ToBoolean(sGen.config_SGen.CHK_IDF_PIPESPEC);
            }
            else
            {
                CHK_IDF_AREA = Convert.ToBoolean(sGen.config_SGen.CHK_PCF_AREA);
                CHK_IDF_PIPESPEC = Convert.ToBoolean(sGen.config_SGen.CHK_PCF_PIPESPEC);
            }

            // Reducers are the elements with a positive EL_REDAUX. The loop changes these elements
            // in place, so the option-row selection further down already sees their updated size,
            // thickness, schedule and material.
            var REFs = sGen.CII_EL_TBLs.Where(r => r.EL_REDAUX > 0);

            foreach (var r2 in REFs)
            {
                // A reducer's reference size comes from its FROM node's coordinate. The OD
                // returned by the lookup is kept as is for the metric and MIXED-1 unit sets. For
                // other unit sets it is divided by 25.4, so 168.3 becomes 6.626.
                var r1 = sGen.CII_COOR_TBLs.Where(r => r.COOR_NODE == r2.EL_FROM).FirstOrDefault();
                // A reducer whose FROM node has no coordinate row keeps its current EL_OD and
                // EL_REF_PSIZE. It still goes through the donor lookup below with that unchanged
                // size.
                if (r1 != null)
                {
                    // The size is formatted to four decimals, passed through OD with the length
                    // unit and parsed back with the same current culture. The NPS lookup is done
                    // on that value with the "MM" argument, so the division by 25.4 for EL_OD
                    // happens only after the lookup.
                    strX = r1.COOR_REF_PSIZEN.ToString("0.0000").OD(EL_PRITERO.UNIT_L);
                    OD = Convert.ToDouble(strX);
                    REF_CII_PSIZE = OD.NPSFROMOD("MM");

                    switch (sGen.config_SGen.UNITS_CII)
                    {
                        case "SI-KPA":
                        case "SI-MPA":
                        case "SI-BAR":
                        case "SI-KG":
                        case "MIXED-1":
                            r2.EL_OD = OD;
                            break;

                        default:
                            r2.EL_OD = OD / 25.4;
                            break;
                    }

                    // EL_REF_PSIZE is compared by equality in the donor search and in later joins,
                    // so it has to be in the same form as the other elements' size codes.
                    r2.EL_REF_PSIZE = REF_CII_PSIZE.PSize();
                }

                // A reducer takes thickness, schedule and material from another element on the
                // same line, area, spec and reference size. That element must not be a reducer,
                // must have a non-zero thickness and a non-negative flag. When no such element
                // exists, thickness and schedule are cleared and material code 1 is used.
                var r3 = sGen.CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == r2.EL_REF_PSIZE &&
                                                                  r.EL_REF_LINENO == r2.EL_REF_LINENO &&
                                                                  r.EL_REF_AREA == r2.EL_REF_AREA &&
                                                                  r.EL_REF_PIPESPEC == r2.EL_REF_PIPESPEC &&
                                                                  r.EL_ID != r2.EL_ID &&
                                                                  r.EL_REDAUX == 0 &&
                                                                  r.EL_THK != 0 &&
                                                                  r.EL_REF_FID >= 0).FirstOrDefault();
                // FirstOrDefault takes the first match in table order. When several donors on the
                // same line and size disagree, the earliest one decides thickness, schedule and
                // material.
                if (r3 != null)
                {
                    r2.EL_THK = r3.EL_THK;
                    r2.EL_REF_PSCH = r3.EL_REF_PSCH;
                    r2.EL_MATCODE = r3.EL_MATCODE;
                }
                else
                {
                    // With the schedule cleared, the option row built from this reducer gets
                    // neither schedule text nor thickness, because both are copied only when a
                    // schedule exists.
                    r2.EL_THK = 0;
                    r2.EL_REF_PSCH = null;
                    r2.EL_MATCODE = 1;
                }
            }

            i = 0;
            // The option table is rebuilt from scratch on each call, so repeated calls never
            // accumulate rows.
            sGen.OPT_PIPE_TBLs.Clear();

            // Rows flagged with a zero reference number, missing data or an incomplete component
            // are left out. Distinct() runs over all eleven projected fields, so one size can
            // produce several rows whenever schedule, thickness or material differ.
            var DisplayOption_PIPEs = sGen.CII_EL_TBLs.Where(r =>
           r.EL_REF_AVAIL &&
           !(new int[] { FLAG_Enum.CII_REF_REFNO_ZERO.GetHashCode(), FLAG_Enum.CII_REF_DATA_NOT_EXIST.GetHashCode(), FLAG_Enum.IDF_INCOMPLETE_COMPONENT.GetHashCode() }).Contains(r.EL_REF_FID))
                .OrderBy(r => r.EL_REF_LINENO)
                .ThenBy(r => r.EL_REF_PIPESPEC)
                .Select(r => new { r.EL_REF_AREA, r.EL_REF_LINENO, r.EL_REF_PIPESPEC, r.EL_REF_PSIZE, r.EL_MATCODE, r.EL_REF_PSCH, r.EL_THK, r.EL_FD, r.EL_INSULD, r.EL_INSULTHK, r.EL_CA })
                .Distinct();

            // Each distinct projection becomes one option row. For example, two elements on the
            // same line, spec and size with thicknesses 6.0 and 8.0 give two rows. The thickness
            // step later leaves both alone, because their thicknesses differ.
            foreach (var r in DisplayOption_PIPEs)
            {
                // Every field is written through the last index, which is always the row just
                // added.
                sGen.OPT_PIPE_TBLs.Add(new OPT_PIPE_TBL());
                i++;

                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_AREA = r.EL_REF_AREA;
                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_LINENO = r.EL_REF_LINENO;
                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_PIPESPEC = r.EL_REF_PIPESPEC;
                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_PSIZE = r.EL_REF_PSIZE;

                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_MATCODE = r.EL_MATCODE;

                // The length unit is set per row. The five metric-length sets give MM, and every
                // other value, including SI-KPA-INCH and any unknown text, gives INCH.
                switch (sGen.config_SGen.UNITS_CII)
                {
                    case "SI-KPA":
                    case "SI-MPA":
                    case "SI-BAR":
                    case "SI-KG":
                    case "MIXED-1":
                        sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_UNIT_L = "MM";
                        break;

                    default:
                        sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_UNIT_L = "INCH";
                        break;
                }

                // A row without a schedule keeps PIPE_PSCH and PIPE_PTHK as a new OPT_PIPE_TBL has
                // them, even when EL_THK is non-zero.
                if (r.EL_REF_PSCH != null)
                {
                    if (r.EL_REF_PSCH.IsNumeric())
                    {
                        // A numeric schedule that contains a decimal point is kept unchanged. A
                        // whole number gets the "Sch " prefix, for example 40 becomes "Sch 40".
                        // Thickness is copied only when a schedule exists.
                        if (r.EL_REF_PSCH.ToString().InStr(".") != 0)
                        {
                            sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_PSCH = r.EL_REF_PSCH;
                        }
                        else
                        {
                            sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_PSCH = "Sch " + r.EL_REF_PSCH;
                        }
                    }
                    else
                    {
                        sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_PSCH = r.EL_REF_PSCH;
                    }

                    sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_PTHK = r.EL_THK;
                }
                // EL_FD, the insulation fields and the corrosion allowance are copied whether or
                // not a schedule exists.
                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_FD = r.EL_FD;
                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_INSULD = r.EL_INSULD;
                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_INSULTHK = r.EL_INSULTHK;
                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_CA = r.EL_CA;
            }

            //For RedAux

            //Select distinct(r1.EL_REF_AREA,r1.EL_REF_LINENO, r1.EL_REF_PIPESPEC, sGen.PSize(r2.COOR_REF_PSIZEN.ToString()))
            //From sGen.CII_EL_TBL r1
            //Join sGen.CII_COOR_TBL r2 on r1.EL_TO = r2.COOR_NODE
            //Where r1.EL_REDAUX > 0

            var REDAUX = (from r1 in sGen.CII_EL_TBLs.Where(r => r.EL_REDAUX > 0)
                          join r2 in sGen.CII_COOR_TBLs
                          on r1.EL_TO equals r2.COOR_NODE
                          select new
                          {
                              // Each reducer is joined to the coordinate row of its TO node, so
                              // this yields the size at the reducer's other end, while the first
                              // loop used the FROM node. Distinct collapses reducers that share
                              // line, area, spec and end size.
                              r1.EL_REF_LINENO,
                              r1.EL_REF_AREA,
                              r1.EL_REF_PIPESPEC,
                              EL_REF_PSIZE = r2.COOR_REF_PSIZEN.ToString().PSize()
                          }).Distinct();

            //Select RedAux.EL_REF_LINENO,RedAux.EL_REF_AREA,RedAux.EL_REF_PIPESPEC, RedAux.EL_REF_PSIZE
            //From RedAux 
            //Left Join sGen.OPT_PIPE_TBL r2 on (RedAux.EL_REF_LINENO, RedAux.EL_REF_AREA, RedAux.EL_REF_PIPESPEC, RedAux.EL_REF_PSIZE) = (r2.PIPE_LINENO, r2.PIPE_AREA, r2.PIPE_PIPESPEC, r2.PIPE_PSIZE)
            //Where r2 = NULL

            var REDAUX2 = from RedAux1 in REDAUX
                          join r2 in sGen.OPT_PIPE_TBLs
                              on new
                              {
                                  // Both anonymous key types need the same property names, types
                                  // and order, or the join does not compile and the rows never
                                  // match.
                                  LINENO = RedAux1.EL_REF_LINENO,
                                  AREA = RedAux1.EL_REF_AREA,
                                  PIPESPEC = RedAux1.EL_REF_PIPESPEC,
                                  PSIZE = RedAux1.EL_REF_PSIZE
                              }
                              equals new
                              {
                                  LINENO = r2.PIPE_LINENO,
                                  AREA = r2.PIPE_AREA,
                                  PIPESPEC = r2.PIPE_PIPESPEC,
                                  PSIZE = r2.PIPE_PSIZE
                              }
                              into rs2D
                          from r2 in rs2D.DefaultIfEmpty()
                          where r2 == null
                          select new
                          {
                              RedAux1.EL_REF_AREA,
                              RedAux1.EL_REF_LINENO,
                              RedAux1.EL_REF_PIPESPEC,
                              RedAux1.EL_REF_PSIZE
                          };

            // GroupJoin reads the inner OPT_PIPE_TBLs into a lookup when enumeration starts, so
            // adding rows inside this loop does not disturb the join. The added rows carry only
            // the key, material code 1 and the length unit. Schedule, thickness, corrosion, fluid
            // and insulation stay as a new row has them until the uniformity steps or the project
            // defaults fill them.
            foreach (var r in REDAUX2)
            {
                sGen.OPT_PIPE_TBLs.Add(new OPT_PIPE_TBL());
                i++;

                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_AREA = r.EL_REF_AREA;
                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_LINENO = r.EL_REF_LINENO;
                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_PIPESPEC = r.EL_REF_PIPESPEC;
                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_PSIZE = r.EL_REF_PSIZE;
                // Code 1 is the same value a reducer gets when it has no donor. The material step
                // below treats 1 as the unset value that other rows can fill.
                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_MATCODE = 1;

                switch (sGen.config_SGen.UNITS_CII)
                {
                    case "SI-KPA":
                    case "SI-MPA":
                    case "SI-BAR":
                    case "SI-KG":
                    case "MIXED-1":
                        sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_UNIT_L = "MM";
                        break;

                    default:
                        sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_UNIT_L = "INCH";
                        break;
                }
            }

            //For Matl Code
            var MatCodeGroup_EL = from r in sGen.OPT_PIPE_TBLs.Where(r => r.PIPE_MATCODE != 1)
                                  group r by new { r.PIPE_PIPESPEC, r.PIPE_PSIZE } into g
                                  select new
                                  {
                                      // Groups are keyed by spec and size only, across all areas
                                      // and lines. MATCODE1 equal to MATCODE2 means every row with
                                      // a real code in that group agrees on one code.
                                      g.Key.PIPE_PIPESPEC,
                                      g.Key.PIPE_PSIZE,
                                      MATCODE1 = g.Min(r => r.PIPE_MATCODE),
                                      MATCODE2 = g.Max(r => r.PIPE_MATCODE)
                                  };

            // Rows still at code 1 are the candidates to receive the agreed code. Distinct keeps
            // one entry per spec and size, so the join below yields each pair at most once.
            var MatCodeGroup_Etc = (from r in sGen.OPT_PIPE_TBLs.Where(r => r.PIPE_MATCODE == 1)
                                    select new { r.PIPE_PIPESPEC, r.PIPE_PSIZE, r.PIPE_MATCODE }).Distinct();

            // Only pairs with a single agreed code and at least one row at 1 pass. For example,
            // rows coded 5, 5 and 1 for the same spec and size all become 5, while rows coded 5, 7
            // and 1 are left as they are.
            var MatCodeGroup_Join = from r1 in MatCodeGroup_EL.Where(r => r.MATCODE1 == r.MATCODE2)
                                    join r2 in MatCodeGroup_Etc on new { r1.PIPE_PIPESPEC, r1.PIPE_PSIZE } equals new { r2.PIPE_PIPESPEC, r2.PIPE_PSIZE }
                                    select new { r1.PIPE_PIPESPEC, r1.PIPE_PSIZE, MATCODE1 = r1.MATCODE1 };

            foreach (var r3 in MatCodeGroup_Join)
            {
                // GroupBy and the join buffer their inputs when enumeration starts, so changing
                // PIPE_MATCODE here does not change which pairs are visited. The update covers
                // every row of the pair, which leaves the rows that already hold the agreed code
                // unchanged.
                var rs = sGen.OPT_PIPE_TBLs.Where(r => r.PIPE_PIPESPEC == r3.PIPE_PIPESPEC && r.PIPE_PSIZE == r3.PIPE_PSIZE);
                foreach (var r in rs)
                {
                    r.PIPE_MATCODE = r3.MATCODE1;
                }
            }

            //For PThk
            var PThk_EL = from r in sGen.OPT_PIPE_TBLs.Where(r => r.PIPE_PTHK != 0)
                          group r by new { r.PIPE_PIPESPEC, r.PIPE_PSIZE } into g
                          select new
                          {
                              g.Key.PIPE_PIPESPEC,
                              g.Key.PIPE_PSIZE,
                              PTHK1 = g.Min(r => r.PIPE_PTHK),
                              PTHK2 = g.Max(r => r.PIPE_PTHK)
                          };

            // The thickness step uses the same scheme with zero as the unset value. A spec and
            // size whose non-zero thicknesses all agree passes that thickness on to its
            // zero-thickness rows.
            var PThk_Etc = (from r in sGen.OPT_PIPE_TBLs.Where(r => r.PIPE_PTHK == 0)
                            select new { r.PIPE_PIPESPEC, r.PIPE_PSIZE, r.PIPE_PTHK }).Distinct();

            var PThk_Join = from r1 in PThk_EL.Where(r => r.PTHK1 == r.PTHK2)
                            join r2 in PThk_Etc on new { r1.PIPE_PIPESPEC, r1.PIPE_PSIZE } equals new { r2.PIPE_PIPESPEC, r2.PIPE_PSIZE }
                            select new { r1.PIPE_PIPESPEC, r1.PIPE_PSIZE, PTHK1 = r1.PTHK1 };

            foreach (var r3 in PThk_Join)
            {
                // The schedule spread along with the thickness comes from the first row of that
                // spec and size in list order. When that row's schedule is null or empty, no
                // schedule is written and every row keeps its own.
                var First_PIPE = sGen.OPT_PIPE_TBLs.Where(r => r.PIPE_PIPESPEC == r3.PIPE_PIPESPEC && r.PIPE_PSIZE == r3.PIPE_PSIZE).FirstOrDefault();
                string Sch_Str = First_PIPE == null ? "" : First_PIPE.PIPE_PSCH;
                var rs = sGen.OPT_PIPE_TBLs.Where(r => r.PIPE_PIPESPEC == r3.PIPE_PIPESPEC && r.PIPE_PSIZE == r3.PIPE_PSIZE);
                foreach (var r in rs)
                {
                    r.PIPE_PTHK = r3.PTHK1;
                    if (!string.IsNullOrEmpty(Sch_Str)) r.PIPE_PSCH = Sch_Str;
                }
            }

            // An empty table leaves the grid empty. The flag lets the caller react to that.
            if (sGen.OPT_PIPE_TBLs.Count == 0)
            {
                // The flag is only ever set to true here. When rows exist, the caller's value is
                // left as it came in.
                zeroDatatoShow = true;
                MessageBox.Show("Size cut off is too small. Please change it into smaller size", "Warning", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // Project defaults are applied only when a project spec database is connected. They
            // overwrite the values in OPT_PIPE_TBLs before the grid is filled, so this call has to
            // come before the BASE_NOW section.
            if (sGen.ConnDB_PrjSpecDB != null)
            {
                sGen.AsPerLDT_Update_OPT_PIPE_TBL_SG(sGen.JOBNO);
                sGen.AsPerLDT_Update_OPT_PIPE_TBL_INSUL(sGen.JOBNO);
                sGen.AsPerLDT_Update_OPT_PIPE_TBL(sGen.JOBNO);
            }

            switch (sGen.config_SGen.UNITS_CII)
            {
                case "SI-KPA":
                case "SI-MPA":
                case "SI-BAR":
                case "SI-KG":
                    // The SI sets here match the MM cases of the length switches. SI-KPA-INCH is
                    // not among them, so its lengths and corrosion values are handled as inches
                    // elsewhere in this method. UNIT_STR is a class field, so the label also stays
                    // there after this call.
                    UNIT_STR = "Unit: mm, kg/m3";
                    break;

                case "MIXED-1":
                    UNIT_STR = "Unit: mm, lb/in3";
                    break;

                // Only this unit set pairs inch lengths with kg/m3. MIXED-1 pairs mm with lb/in3.
                case "SI-KPA-INCH":
                    UNIT_STR = "Unit: inch, kg/m3";
                    break;

                default:
                    UNIT_STR = "Unit: inch, lb/in3";
                    break;
            }

            txtUnit.Text = UNIT_STR;

            #region BASE_NOW
            i = -1;

            // All three lists are emptied together, so their IDs start again at zero. BASE and NOW
            // IDs line up only because rows are appended to both in step below.
            gRD_PIPE_BASE.Clear();
            gRD_PIPE_NOW.Clear();
            gRD_PIPE_USER.Clear();

            // Blocks are created in area, line and spec order, which fixes every ID. Size is left
            // out of the key, so one block covers all sizes of that area, line and spec.
            var DefGrid = sGen.OPT_PIPE_TBLs.OrderBy(r => r.PIPE_AREA).ThenBy(r => r.PIPE_LINENO).ThenBy(r => r.PIPE_PIPESPEC).Select(r => new { r.PIPE_AREA, r.PIPE_LINENO, r.PIPE_PIPESPEC }).Distinct();

            foreach (var r3 in DefGrid)
            {
                // There are six property rows per group, and the case numbers below define the row
                // order. Only the first row of each group on the NOW grid shows area, line and
                // spec, so the group reads as a single block.
                for (j = 0; j < 6; j++)
                {
                    i++;

                    gRD_PIPE_BASE.Add(new GRD_PIPE());
                    // ID is always the list position, so a lookup by ID is a lookup by index.
                    // ID_REF holds the property slot 0 to 5, which the user-override loop later
                    // uses for matching.
                    gRD_PIPE_BASE[gRD_PIPE_BASE.Count - 1].ID = gRD_PIPE_BASE.Count - 1;
                    gRD_PIPE_BASE[gRD_PIPE_BASE.Count - 1].ID_REF = j;

                    // BASE rows keep area, line and spec on all six rows, so the per-row lookup
                    // below can find a block by its key.
                    gRD_PIPE_BASE[gRD_PIPE_BASE.Count - 1].AREA = r3.PIPE_AREA;
                    gRD_PIPE_BASE[gRD_PIPE_BASE.Count - 1].LINENO = r3.PIPE_LINENO;
                    gRD_PIPE_BASE[gRD_PIPE_BASE.Count - 1].PIPESPEC = r3.PIPE_PIPESPEC;

                    gRD_PIPE_NOW.Add(new GRD_PIPE());
                    gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].ID = gRD_PIPE_NOW.Count - 1;
                    gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].ID_REF = j;
                    if (j == 0)
                    {
                        gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].AREA = r3.PIPE_AREA;
                        gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].LINENO = r3.PIPE_LINENO;
                        gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].PIPESPEC = r3.PIPE_PIPESPEC;
                    }
                    else
                    {
                        gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].AREA = "";
                        gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].LINENO = "";
                        gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].PIPESPEC = "";
                    }

                    // Only NOW rows get a DESC label, because the grid shows NOW and BASE serves
                    // only as the stored default copy.
                    switch (j)
                    {
                        case 0:
                            gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].DESC = "PIPE MAT'L";
                            break;

                        case 1:
                            gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].DESC = "PIPE SCH./THK";
                            break;

                        case 2:
                            gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].DESC = "CORR. ALLOW.";
                            break;

                        case 3:
                            gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].DESC = "FLUID S.G.";
                            break;

                        case 4:
                            gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].DESC = "INSUL MATL";
                            break;

                        case 5:
                            gRD_PIPE_NOW[gRD_PIPE_NOW.Count - 1].DESC = "INSUL THK";
                            break;
                    }
                }
            }

            // A left join with the material library turns each row's material code into its
            // description. A code missing from the library shows as an empty string, so the row is
            // kept. A code listed twice in the library yields two rows, and the later one
            // overwrites the earlier one's cells.
            var TMPs4 = from r1 in sGen.OPT_PIPE_TBLs
                        join r2 in LIB_MATL_TBL.DB_MATL_TBLs
                        on r1.PIPE_MATCODE equals r2.MATL_ID into r2L
                        from r2 in r2L.DefaultIfEmpty()
                        select new
                        {
                            r1.PIPE_AREA,
                            r1.PIPE_LINENO,
                            r1.PIPE_PIPESPEC,
                            r1.PIPE_PSIZE,
                            r1.PIPE_PSCH,
                            r1.PIPE_PTHK,
                            r1.PIPE_CA,
                            r1.PIPE_FD_SG,
                            r1.PIPE_INSULD,
                            r1.PIPE_INSULD_MATL,
                            r1.PIPE_INSULTHK,
                            MATL_C2_DESC = r2 != null ? r2.MATL_C2_DESC : ""
                        };

            string ZSTR;

            foreach (var r4 in TMPs4)
            {
                // Each TMPs4 row has a matching BASE group, because DefGrid was built from the
                // same OPT_PIPE_TBLs. First() gives the ID of that group's material row, and the
                // other five properties sit at I_FIRST+1 through I_FIRST+5. BASE and NOW share
                // IDs, so the same offsets also address the NOW rows.
                int I_FIRST = gRD_PIPE_BASE.Where(r => r.AREA == r4.PIPE_AREA && r.LINENO == r4.PIPE_LINENO && r.PIPESPEC == r4.PIPE_PIPESPEC).First().ID;

                // Because ID equals the index, these six lookups return the consecutive rows of
                // the block in slot order.
                GRD_PIPE GRDPIPE_LN1 = gRD_PIPE_BASE.Where(r => r.ID == I_FIRST + 0).FirstOrDefault();
                GRD_PIPE GRDPIPE_LN2 = gRD_PIPE_BASE.Where(r => r.ID == I_FIRST + 1).FirstOrDefault();
                GRD_PIPE GRDPIPE_LN3 = gRD_PIPE_BASE.Where(r => r.ID == I_FIRST + 2).FirstOrDefault();
                GRD_PIPE GRDPIPE_LN4 = gRD_PIPE_BASE.Where(r => r.ID == I_FIRST + 3).FirstOrDefault();
                GRD_PIPE GRDPIPE_LN5 = gRD_PIPE_BASE.Where(r => r.ID == I_FIRST + 4).FirstOrDefault();
                GRD_PIPE GRDPIPE_LN6 = gRD_PIPE_BASE.Where(r => r.ID == I_FIRST + 5).FirstOrDefault();

                GRD_PIPE GRDPIPE_N1 = gRD_PIPE_NOW.Where(r => r.ID == I_FIRST + 0).FirstOrDefault();
                GRD_PIPE GRDPIPE_N2 = gRD_PIPE_NOW.Where(r => r.ID == I_FIRST + 1).FirstOrDefault();
                GRD_PIPE GRDPIPE_N3 = gRD_PIPE_NOW.Where(r => r.ID == I_FIRST + 2).FirstOrDefault();
                GRD_PIPE GRDPIPE_N4 = gRD_PIPE_NOW.Where(r => r.ID == I_FIRST + 3).FirstOrDefault();
                GRD_PIPE GRDPIPE_N5 = gRD_PIPE_NOW.Where(r => r.ID == I_FIRST + 4).FirstOrDefault();
                GRD_PIPE GRDPIPE_N6 = gRD_PIPE_NOW.Where(r => r.ID == I_FIRST + 5).FirstOrDefault();

                // The size code works as the property name. When it has no NPS form, the raw code
                // is used as the schedule/thickness size text.
                ZSTR = r4.PIPE_PSIZE;
                // temp is used only for ShowSchNThk. The cell property name is always built from
                // the raw code in ZSTR.
                temp = ZSTR.PSize_NPS();

                if (temp != "")
                {
                    temp = temp + "\"";
                }
                else
                {
                    temp = r4.PIPE_PSIZE;
                }

                // Every property goes to both BASE and NOW, so the two start identical and only
                // NOW later receives user values. Each option row fills one PIPE_xxx cell on each
                // of the six rows, so a block with five sizes gets five filled cells per row.
                GRDPIPE_LN1.SetValuebyName("PIPE_" + ZSTR, r4.MATL_C2_DESC);
                GRDPIPE_N1.SetValuebyName("PIPE_" + ZSTR, r4.MATL_C2_DESC);

                // Schedule and thickness go in as one "schedule/thickness" text, for example "Sch
                // 40/0.28". A null schedule concatenates as empty, so a row without a schedule
                // passes text such as "/0".
                strX = MyFunctions.ShowSchNThk(r4.PIPE_PSCH + "/" + r4.PIPE_PTHK.ToString(), temp, sGen.config_SGen.UNITS_CII);
                GRDPIPE_LN2.SetValuebyName("PIPE_" + ZSTR, strX);
                GRDPIPE_N2.SetValuebyName("PIPE_" + ZSTR, strX);

                switch (sGen.config_SGen.UNITS_CII)
                {
                    case "SI-KPA":
                    case "SI-MPA":
                    case "SI-BAR":
                    case "SI-KG":
                    case "MIXED-1":
                        // Metric corrosion allowance is shown to 0.1 and inch values to 0.0001,
                        // for example 3.0 versus 0.1250.
                        strX = r4.PIPE_CA.ToString("0.0");
                        break;

                    default:
                        strX = r4.PIPE_CA.ToString("0.0000");
                        break;
                }

                GRDPIPE_LN3.SetValuebyName("PIPE_" + ZSTR, strX);
                GRDPIPE_N3.SetValuebyName("PIPE_" + ZSTR, strX);

                // Specific gravity uses the default ToString for the current culture and has no
                // fixed number of decimals.
                strX = (r4.PIPE_FD_SG).ToString();
                GRDPIPE_LN4.SetValuebyName("PIPE_" + ZSTR, strX);
                GRDPIPE_N4.SetValuebyName("PIPE_" + ZSTR, strX);

                // A null insulation material becomes an empty string in the cell.
                strX = r4.PIPE_INSULD_MATL ?? "";
                GRDPIPE_LN5.SetValuebyName("PIPE_" + ZSTR, strX);
                GRDPIPE_N5.SetValuebyName("PIPE_" + ZSTR, strX);

                switch (sGen.config_SGen.UNITS_CII)
                {
                    case "SI-KPA":
                    case "SI-MPA":
                    case "SI-BAR":
                    case "SI-KG":
                    case "MIXED-1":
                        // Metric insulation thickness is shown as a whole number and inch values
                        // to two decimals.
                        strX = r4.PIPE_INSULTHK.ToString("0");
                        break;

                    default:
                        strX = r4.PIPE_INSULTHK.ToString("0.00");
                        break;
                }

                GRDPIPE_LN6.SetValuebyName("PIPE_" + ZSTR, strX);
                GRDPIPE_N6.SetValuebyName("PIPE_" + ZSTR, strX);
            }

            //ALLOWABLE SIZE JOB NO PMI , ETC
            for (i = 2; i < gRD_PIPE_NOW.Count; i = i + 6)
            {
                AVAIL_PSIZES = "-";

                for (j = 1; j <= 154; j++)
                {
                    strX = gRD_PIPE_NOW[i].GetValuebyName("PIPE_" + j.ToString("000")).Trim();

                    if (strX != "") AVAIL_PSIZES = AVAIL_PSIZES + j.ToString("000") + "-";
                }

                // A block whose scan finds no size keeps the AVAIL_PSIZES its rows were created
                // with.
                if (AVAIL_PSIZES != "-")
                {
                    for (int ii = (i - 2); ii < (i + 4); ii++)
                    {
                        gRD_PIPE_NOW[ii].AVAIL_PSIZES = AVAIL_PSIZES;
                    }
                }
            }

            // User values are read only when a user database connection exists. Without one, NOW
            // stays equal to BASE.
            if (sGen.ConnDB_User != null)
            {
                gRD_PIPE_USER.Clear();

                string SQL = "Select * From USER_PIPE_TBL Where JOBNO = ?";
                OleDbCommand cmd = new OleDbCommand(SQL, sGen.ConnDB_User);
                // OleDb binds ? placeholders by position, so the parameter name is only a label. A
                // null job number is sent as an empty string, which matches only records stored
                // with an empty JOBNO.
                cmd.Parameters.AddWithValue("@JOBNO", sGen.config_SGen.JOBNO ?? "");
                OleDbDataReader rs = cmd.ExecuteReader();

                GRD_PIPE GRDPIPE_USER1;

                // iD numbers the USER rows in creation order and is unrelated to the BASE and NOW
                // IDs. USER rows are always found by key and ID_REF, never by ID.
                iD = -1;

                while (rs.Read())
                {
                    // These locals hold the current record's key for the lookups that follow. The
                    // branches that create a row read the same columns from the reader again.
                    AREA = rs["PIPE_AREA"].ToString();
                    LINENO = rs["PIPE_LINENO"].ToString();
                    PIPESPEC = rs["PIPE_PIPESPEC"].ToString();

                    temp = rs["PIPE_PSIZE"].ToString();
                    // Two-character sizes get padded to three digits so they match the "PIPE_000"
                    // property names, for example "12" becomes "012". "-1" keeps its sign.
                    if (temp.Length == 2 && temp != "-1")
                    {
                        itemp = temp.ToInt32();
                        temp = itemp.ToString("000");
                    }

                    // For example, a record for size 012 writes into property PIPE_012 of each
                    // USER row it touches.
                    strFiledName = "PIPE_" + temp;

                    // Each non-null column in a user record goes into a USER row keyed by area,
                    // line, spec and column kind. That row is created the first time it is needed.
                    // Later records for other sizes fill in further PIPE_xxx cells on the same
                    // row.
                    if (rs["PIPE_MATL_SOUR"] != DBNull.Value)
                    {
                        // An enum's hash code is its underlying integer, so ID_REF here holds the
                        // column's enum value. It can be compared with the 0 to 5 slots stored on
                        // NOW rows.
                        GRDPIPE_USER1 = gRD_PIPE_USER.Where(r => r.AREA == AREA && r.LINENO == LINENO && r.PIPESPEC == PIPESPEC && r.ID_REF == SGEN_PIPE_COL_Enum.PIPE_MATL_SOUR.GetHashCode()).FirstOrDefault();
                        if (GRDPIPE_USER1 == null)
                        {
                            gRD_PIPE_USER.Add(new GRD_PIPE());
                            GRDPIPE_USER1 = gRD_PIPE_USER[gRD_PIPE_USER.Count - 1];
                            GRDPIPE_USER1.ID = ++iD;
                            GRDPIPE_USER1.ID_REF = SGEN_PIPE_COL_Enum.PIPE_MATL_SOUR.GetHashCode();
                            GRDPIPE_USER1.AREA = rs["PIPE_AREA"].ToString();
                            GRDPIPE_USER1.LINENO = rs["PIPE_LINENO"].ToString();
                            GRDPIPE_USER1.PIPESPEC = rs["PIPE_PIPESPEC"].ToString();
                        }
                        strFieldValue = rs["PIPE_MATL_SOUR"].ToString();
                        GRDPIPE_USER1.SetValuebyName(strFiledName, strFieldValue);
                    }

                    // Each column is checked on its own, so a record with only some non-null
                    // columns creates or updates only those kinds of rows. A second record with
                    // the same key and size overwrites the earlier value in the same cell.
                    if (rs["PIPE_PSCH_THK"] != DBNull.Value)
                    {
                        GRDPIPE_USER1 = gRD_PIPE_USER.Where(r => r.AREA == AREA && r.LINENO == LINENO && r.PIPESPEC == PIPESPEC && r.ID_REF == SGEN_PIPE_COL_Enum.PIPE_PSCH_THK.GetHashCode()).FirstOrDefault();
                        if (GRDPIPE_USER1 == null)
                        {
                            gRD_PIPE_USER.Add(new GRD_PIPE());
                            GRDPIPE_USER1 = gRD_PIPE_USER[gRD_PIPE_USER.Count - 1];
                            GRDPIPE_USER1.ID = ++iD;
                            GRDPIPE_USER1.ID_REF = SGEN_PIPE_COL_Enum.PIPE_PSCH_THK.GetHashCode();
                            GRDPIPE_USER1.AREA = rs["PIPE_AREA"].ToString();
                            GRDPIPE_USER1.LINENO = rs["PIPE_LINENO"].ToString();
                            GRDPIPE_USER1.PIPESPEC = rs["PIPE_PIPESPEC"].ToString();
                        }
                        strFieldValue = rs["PIPE_PSCH_THK"].ToString();
                        GRDPIPE_USER1.SetValuebyName(strFiledName, strFieldValue);
                    }

                    if (rs["PIPE_CA"] != DBNull.Value)
                    {
                        GRDPIPE_USER1 = gRD_PIPE_USER.Where(r => r.AREA == AREA && r.LINENO == LINENO && r.PIPESPEC == PIPESPEC && r.ID_REF == SGEN_PIPE_COL_Enum.PIPE_CA.GetHashCode()).FirstOrDefault();
                        if (GRDPIPE_USER1 == null)
                        {
                            gRD_PIPE_USER.Add(new GRD_PIPE());
                            GRDPIPE_USER1 = gRD_PIPE_USER[gRD_PIPE_USER.Count - 1];
                            GRDPIPE_USER1.ID = ++iD;
                            GRDPIPE_USER1.ID_REF = SGEN_PIPE_COL_Enum.PIPE_CA.GetHashCode();
                            GRDPIPE_USER1.AREA = rs["PIPE_AREA"].ToString();
                            GRDPIPE_USER1.LINENO = rs["PIPE_LINENO"].ToString();
                            GRDPIPE_USER1.PIPESPEC = rs["PIPE_PIPESPEC"].ToString();
                        }
                        strFieldValue = rs["PIPE_CA"].ToString();
                        GRDPIPE_USER1.SetValuebyName(strFiledName, strFieldValue);
                    }

                    if (rs["PIPE_FD_SG"] != DBNull.Value)
                    {
                        GRDPIPE_USER1 = gRD_PIPE_USER.Where(r => r.AREA == AREA && r.LINENO == LINENO && r.PIPESPEC == PIPESPEC && r.ID_REF == SGEN_PIPE_COL_Enum.PIPE_FD_SG.GetHashCode()).FirstOrDefault();
                        if (GRDPIPE_USER1 == null)
                        {
                            gRD_PIPE_USER.Add(new GRD_PIPE());
                            GRDPIPE_USER1 = gRD_PIPE_USER[gRD_PIPE_USER.Count - 1];
                            GRDPIPE_USER1.ID = ++iD;
                            GRDPIPE_USER1.ID_REF = SGEN_PIPE_COL_Enum.PIPE_FD_SG.GetHashCode();
                            GRDPIPE_USER1.AREA = rs["PIPE_AREA"].ToString();
                            GRDPIPE_USER1.LINENO = rs["PIPE_LINENO"].ToString();
                            GRDPIPE_USER1.PIPESPEC = rs["PIPE_PIPESPEC"].ToString();
                        }
                        strFieldValue = rs["PIPE_FD_SG"].ToString();
                        GRDPIPE_USER1.SetValuebyName(strFiledName, strFieldValue);
                    }

                    if (rs["PIPE_INSULD_MATL"] != DBNull.Value)
                    {
                        GRDPIPE_USER1 = gRD_PIPE_USER.Where(r => r.AREA == AREA && r.LINENO == LINENO && r.PIPESPEC == PIPESPEC && r.ID_REF == SGEN_PIPE_COL_Enum.PIPE_INSULD_MATL.GetHashCode()).FirstOrDefault();
                        if (GRDPIPE_USER1 == null)
                        {
                            gRD_PIPE_USER.Add(new GRD_PIPE());
                            GRDPIPE_USER1 = gRD_PIPE_USER[gRD_PIPE_USER.Count - 1];
                            GRDPIPE_USER1.ID = ++iD;
                            GRDPIPE_USER1.ID_REF = SGEN_PIPE_COL_Enum.PIPE_INSULD_MATL.GetHashCode();
                            GRDPIPE_USER1.AREA = rs["PIPE_AREA"].ToString();
                            GRDPIPE_USER1.LINENO = rs["PIPE_LINENO"].ToString();
                            GRDPIPE_USER1.PIPESPEC = rs["PIPE_PIPESPEC"].ToString();
                        }
                        strFieldValue = rs["PIPE_INSULD_MATL"].ToString();
                        GRDPIPE_USER1.SetValuebyName(strFiledName, strFieldValue);
                    }

                    if (rs["PIPE_INSULTHK"] != DBNull.Value)
                    {
                        GRDPIPE_USER1 = gRD_PIPE_USER.Where(r => r.AREA == AREA && r.LINENO == LINENO && r.PIPESPEC == PIPESPEC && r.ID_REF == SGEN_PIPE_COL_Enum.PIPE_INSULTHK.GetHashCode()).FirstOrDefault();
                        if (GRDPIPE_USER1 == null)
                        {
                            gRD_PIPE_USER.Add(new GRD_PIPE());
                            GRDPIPE_USER1 = gRD_PIPE_USER[gRD_PIPE_USER.Count - 1];
                            GRDPIPE_USER1.ID = ++iD;
                            GRDPIPE_USER1.ID_REF = SGEN_PIPE_COL_Enum.PIPE_INSULTHK.GetHashCode();
                            GRDPIPE_USER1.AREA = rs["PIPE_AREA"].ToString();
                            GRDPIPE_USER1.LINENO = rs["PIPE_LINENO"].ToString();
                            GRDPIPE_USER1.PIPESPEC = rs["PIPE_PIPESPEC"].ToString();
                        }
                        strFieldValue = rs["PIPE_INSULTHK"].ToString();
                        GRDPIPE_USER1.SetValuebyName(strFiledName, strFieldValue);
                    }
                }

                // Closing the reader does not close sGen.ConnDB_User, which stays in the state it
                // was in before the query.
                rs.Close();
                rs = null;
            }

            string[] strAry;

            string[] STR_SPLIT = { "000" };
            strAry = STR_SPLIT;

            var DefGrid2 = gRD_PIPE_NOW.OrderBy(r => r.ID);

            foreach (var r6 in DefGrid2)
            {
                if (r6.ID_REF == SGEN_PIPE_COL_Enum.PIPE_MATL_SOUR.GetHashCode())
                {
                    AREA = r6.AREA;
                    LINENO = r6.LINENO;
                    PIPESPEC = r6.PIPESPEC;
                    AVAIL_PSIZES = r6.AVAIL_PSIZES;

                    // The list is split only on the first row of each group. The next five rows
                    // reuse strAry together with the AREA/LINENO/PIPESPEC captured here, which
                    // works because DefGrid2 is ordered by ID. Before the first group, strAry
                    // holds only "000".
                    strAry = AVAIL_PSIZES.Split2('-');
                }

                // Here ID_REF (0–5) is matched against SGEN_PIPE_COL_Enum hash codes, so the enum
                // order has to follow the row order in the switch above. Only sizes that are
                // available and have a non-blank user value overwrite the NOW cells. BASE keeps
                // the default values.
                var GRDPIPE_USER1 = gRD_PIPE_USER.Where(r => r.AREA == AREA && r.LINENO == LINENO && r.PIPESPEC == PIPESPEC && r.ID_REF == r6.ID_REF).FirstOrDefault();

                if (GRDPIPE_USER1 != null)
                {
                    for (i = 0; i < strAry.Length; i++)
                    {
                        if (GRDPIPE_USER1.GetValuebyName("PIPE_" + strAry[i]) != "")
                        {
                            r6.SetValuebyName("PIPE_" + strAry[i], GRDPIPE_USER1.GetValuebyName("PIPE_" + strAry[i]));
                        }
                    }
                }
            }

            // The distinct size codes in the option table decide which columns exist for all
            // blocks. A block without a given size shows a blank cell in that column.
            var tmpPipeSize = new List<string>(sGen.OPT_PIPE_TBLs.Select(r => r.PIPE_PSIZE).Distinct());

            //---------------------------
            // Populate datagrid to show
            //---------------------------
            grdPipe.ItemsSource = null;
            // The null assignment just before makes the grid rebind, even though gRD_PIPE_NOW is
            // the same list instance on every call and was only cleared and refilled.
            grdPipe.ItemsSource = gRD_PIPE_NOW;
            // Adding, deleting, reordering and sorting are turned off because the six-row blocks
            // read correctly only in ID order, and the rows come only from the option table.
            grdPipe.CanUserAddRows = false;
            grdPipe.CanUserDeleteRows = false;
            grdPipe.CanUserReorderColumns = false;
            grdPipe.CanUserSortColumns = false;

            // Columns are rebuilt from nothing on every call, so size columns from an earlier load
            // do not stay behind.
            grdPipe.Columns.Clear();

            // The AREA column depends on the config switch. Line, spec and property columns are
            // always shown, all read-only with the same cell style, so they act as labels beside
            // the editable size columns.
            if (CHK_IDF_AREA)
            {
                DataGridTextColumn colArea = new DataGridTextColumn();
                colArea.Header = "AREA";
                colArea.Binding = new Binding("AREA");
                colArea.IsReadOnly = true;
                colArea.CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true);
                grdPipe.Columns.Add(colArea);
                grdPipe.Columns[grdPipe.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                grdPipe.Columns[grdPipe.Columns.Count - 1].MinWidth = 60;
            }

            DataGridTextColumn colLINENO = new DataGridTextColumn();
            colLINENO.Header = "LINE NO";
            colLINENO.Binding = new Binding("LINENO");
            colLINENO.IsReadOnly = true;
            colLINENO.CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true);
            grdPipe.Columns.Add(colLINENO);
            grdPipe.Columns[grdPipe.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdPipe.Columns[grdPipe.Columns.Count - 1].MinWidth = 60;

            DataGridTextColumn colPIPESPEC = new DataGridTextColumn();
            colPIPESPEC.Header = "PIPE SPEC";
            colPIPESPEC.Binding = new Binding("PIPESPEC");
            colPIPESPEC.IsReadOnly = true;
            colPIPESPEC.CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true);
            grdPipe.Columns.Add(colPIPESPEC);
            grdPipe.Columns[grdPipe.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdPipe.Columns[grdPipe.Columns.Count - 1].MinWidth = 60;

            DataGridTextColumn colDESC = new DataGridTextColumn();
            colDESC.Header = "PROPERTIES";
            colDESC.Binding = new Binding("DESC");
            colDESC.IsReadOnly = true;
            colDESC.CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true);
            grdPipe.Columns.Add(colDESC);
            grdPipe.Columns[grdPipe.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdPipe.Columns[grdPipe.Columns.Count - 1].MinWidth = 60;

            Style CenterStyle = new Style(typeof(TextBlock));
            Setter SetStyle1 = new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            CenterStyle.Setters.Add(SetStyle1);

            Style CenterStyle_TextBox = new Style(typeof(TextBox));
            Setter SetStyle2_TextBox = new Setter(TextBox.TextAlignmentProperty, TextAlignment.Right);
            CenterStyle_TextBox.Setters.Add(SetStyle2_TextBox);

            Style CenterStyle_ComboBox = new Style(typeof(ComboBox));
            Setter SetStyle3_ComboBox = new Setter(ComboBox.HorizontalContentAlignmentProperty, TextAlignment.Right);
            CenterStyle_ComboBox.Setters.Add(SetStyle3_ComboBox);

            // A column is created only for size codes 001 through 154 that exist in the table,
            // which is the same range the availability scan covers. Codes outside that range never
            // get a column.
            for (i = 1; i <= 154; i++)
            {
                if (tmpPipeSize.Contains(i.ToString("000")))
                {
                    // One column serves all six slots of a size. Each row supplies its own
                    // PIPE_xxx value, so the same column shows material on slot 0 rows, schedule
                    // and thickness on slot 1, and so on.
                    DataGridColumnPipe colPipe = new DataGridColumnPipe();
                    List<string> tmp = new List<string>() { "Option1", "Option2" };

                    // A code with no NPS form gives a header that is only the inch mark.
                    colPipe.Header = (i.ToString("000").PSize_NPS() + "\"");
                    colPipe.Binding = new Binding("PIPE_" + i.ToString("000"));

                    // Only materials flagged as available are offered, so a stored material that
                    // is no longer available can show up in a cell without being selectable.
                    colPipe.ItemsSource_PipeMatl = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_AVAIL).Select(r => r.MATL_C2_DESC).ToList();
                    // The insulation choices are a fixed list of five codes and do not come from
                    // the material library.
                    colPipe.ItemsSource_InsulMatl = new List<string>() { "CS", "FG", "MW", "PL", "PU" };

                    grdPipe.Columns.Add(colPipe);
                }
            }

            grdPipe.RowHeight = 20;

            // The Color_Updated_Pipe flag is cleared at the end of every rebuild, after the grid
            // has been bound to the new rows.
            Color_Updated_Pipe = false;

            #endregion BASE_NOW
        }
    }
}
