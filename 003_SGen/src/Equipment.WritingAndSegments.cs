/*
 * Writes one equipment item's data to a fixed-width .EQ text file, files its segment under a
 * shared plot group, and sets the element sort order for its branches. Text_File_Write_Equipment
 * renumbers the equipment's nozzles. It then writes header fields from EQ_TBL, followed by one
 * block per nozzle row from sGen.REF_EQ_TBLs. Add_Plot_Segment_For_Equipment attaches the segment
 * row named by SEGM_ID to a "Group-Equipment" group, creating that group the first time.
 * ReSort_EQ_SEGMENT_ELEMENT reorders the branches listed in the segment's SEGM_MEMO by their
 * coordinate along one axis, then hands out running EL_REF_SORT numbers through the caller's ref
 * counter, so calls for successive equipment continue one sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Windows.Documents;

using RalleTro.Extensions; //  Extension Class

using RalleTro.Tools;

namespace S_Gen
{
  public partial class Equipment
  {

    public void Text_File_Write_Equipment(string jOBNO)
    {
      int zz = 0;
      string xx = "";
      string ee = "";

      // Numbers this equipment's nozzles 1, 2, 3… in EQ_NOZ_DESC order, so EQ_NOZ_NO follows
      // description order; e.g. descriptions "N2" and "N1" get 2 and 1.
      zz = 0;
      foreach (Nozzle rr1 in sGen.Nozzles.Where(r => r.NOZ_EQ_NAME == this.EQ_NAME).OrderBy(r => r.NOZ_TBL.EQ_NOZ_DESC))
      {
        zz = zz + 1;
        rr1.NOZ_TBL.EQ_NOZ_NO = zz;
      }

      string PATH, BackUpPATH; PATH = ""; BackUpPATH = "";

      // The server folder is used only when it is flagged available and also exists; otherwise the
      // local DFolder_MDB is used. In both cases the file is <JOBNO>\<EQ_NAME>.EQ.
      if (sGen.config_SGen.DFOLDER_SERVER_AVAIL.ToBool()
        && Directory.Exists(sGen.config_SGen.DFOLDER_SERVER))
      {
        PATH = sGen.config_SGen.DFOLDER_SERVER + @"\" + sGen.JOBNO + @"\" + this.EQ_NAME + ".EQ";
      }
      else
      {
        PATH = sGen.DFolder_MDB + @"\" + sGen.JOBNO + @"\" + this.EQ_NAME + ".EQ";
      }
      // FILE_PATH is set before writing, so it names the target even if the write fails.
      FILE_PATH = PATH;
      // if file already exist then rename it
      if (File.Exists(PATH))
      {
        if (sGen.config_SGen.DFOLDER_SERVER_AVAIL.ToBool()
          && Directory.Exists(sGen.config_SGen.DFOLDER_SERVER))
        {
          BackUpPATH = sGen.config_SGen.DFOLDER_SERVER + @"\" + sGen.JOBNO + @"\" + this.EQ_NAME + "_" + DateTime.Now.ToString("yyyy_MM_dd_hh_mm_ss") + ".EQ";

        }
        else
        {
          BackUpPATH = sGen.DFolder_MDB + @"\" + sGen.JOBNO + @"\" + this.EQ_NAME + "_" + DateTime.Now.ToString("yyyy_MM_dd_hh_mm_ss") + ".EQ";
        }
        File.Move(PATH, BackUpPATH);
      }
      StreamWriter ss = new StreamWriter(PATH);

      xx = "COOR_UNIT_L";
      ee = EL_PRITERO.UNIT_L.ToString().ToUpper();
      // Every line is the key padded with spaces to column 30, then the value; e.g. "EQ_TYPE" (7
      // chars) gets 23 spaces. Each key must stay shorter than 30 characters.
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_TYPE";
      ee = EQ_TBL.EQ_TYPE;
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_TYPE_NO";
      ee = EQ_TBL.EQ_TYPE_NO.ToString();
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_DIR";
      // Null text fields are written as empty values, so the key line still appears.
      ee = EQ_TBL.EQ_DIR ?? "";
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_NOZ_NO";
      ee = EQ_TBL.EQ_NOZ_NO.ToString();
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_OD";
      ee = EQ_TBL.EQ_OD.ToString();
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_THK";
      ee = EQ_TBL.EQ_THK.ToString();
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_H";
      ee = EQ_TBL.EQ_H.ToString();
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_L";
      ee = EQ_TBL.EQ_L.ToString();
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_NOZ_DESC";
      ee = EQ_TBL.EQ_NOZ_DESC;
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_NOZ_X0";
      // Coordinates are written with exactly three decimals.
      ee = EQ_TBL.EQ_NOZ_X0.ToString("0.000");
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_NOZ_Y0";
      ee = EQ_TBL.EQ_NOZ_Y0.ToString("0.000");
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_NOZ_Z0";
      ee = EQ_TBL.EQ_NOZ_Z0.ToString("0.000");
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_NOZ_LINENO";
      ee = EQ_TBL.EQ_NOZ_LINENO ?? "";
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_ANCHOR_ASSUMED";
      ee = EQ_TBL.EQ_ANCHOR_ASSUMED.ToString();
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_NOZ_SHELL_JUNCTION";
      ee = EQ_TBL.EQ_NOZ_SHELL_JUNCTION.ToString();
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_WGT";
      ee = EQ_TBL.EQ_WGT.ToString();
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      xx = "EQ_MATCODE";
      ee = EQ_TBL.EQ_MATCODE.ToString();
      ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
      // A blank line separates the header from the nozzle section, and another precedes each
      // nozzle block.
      ss.WriteLine(" ");
      ss.WriteLine("DATA FOR NOZZLES");
      // Fixed list of fields written for each nozzle, in output order.
      string[] cmmnds = new string[] {
        "EQ_OD"
      ,"EQ_THK"
      ,"EQ_MATCODE"
      ,"EQ_NOZ_NO"
      ,"EQ_NOZ_DESC"
      ,"EQ_NOZ_ELBOW"
      ,"EQ_NOZ_FLANGE"
      ,"EQ_NOZ_SHELL_JUNCTION"
      ,"EQ_NOZ_L"
      ,"EQ_NOZ_X0"
      ,"EQ_NOZ_Y0"
      ,"EQ_NOZ_Z0"
      ,"EQ_NOZ_X2"
      ,"EQ_NOZ_Y2"
      ,"EQ_NOZ_Z2"
      ,"EQ_NOZ_X5"
      ,"EQ_NOZ_Y5"
      ,"EQ_NOZ_Z5"
      ,"EQ_NOZ_VX"
      ,"EQ_NOZ_VY"
      ,"EQ_NOZ_VZ"
      ,"EQ_NOZ_OD"
      ,"EQ_NOZ_THK"
      ,"EQ_NOZ_LINENO"
      ,"EQ_NOZ_PSIZE"
      ,"EQ_NOZ_RB_TAG"
      ,"EQ_NOZ_RB_CONN"
      ,"EQ_NOZ_RB_L"
      ,"EQ_NOZ_RB_RATI"
      ,"EQ_NOZ_RB_CLASS"
      ,"EQ_WGT" };

      // Rows with EQ_NOZ_NO 0 are left out; this is the row ReSort_EQ_SEGMENT_ELEMENT reads the
      // equipment type from.
      foreach (REF_EQ_TBL row1 in sGen.REF_EQ_TBLs.Where(r => r.EQ_NAME == this.EQ_NAME && r.EQ_NOZ_NO != 0))
      {
        ss.WriteLine(" ");

        foreach (string cmd1 in cmmnds)
        {
          var val = row1.GetValuebyName(cmd1);
          // A null field is skipped completely, so no key line is written for it.
          if (val == null)
            continue;
          var val_str = val.ToString();

          // Only names from cmmnds reach this switch. Of the silent cases, just
          // EQ_NOZ_SHELL_JUNCTION can match, so that field appears in the header but never in
          // nozzle blocks.
          switch (cmd1)
          {
            case "EQ_NAME":
            case "EQ_TYPE":
            case "EQ_TYPE_NO":
            case "EQ_DIR":
            case "EQ_H":
            case "EQ_L":
            case "EQ_ANCHOR_ASSUMED":
            case "EQ_NOZ_SHELL_JUNCTION":
            case "EQ_NOZ_X1":
            case "EQ_NOZ_Y1":
            case "EQ_NOZ_Z1":
            case "EQ_NOZ_X3":
            case "EQ_NOZ_Y3":
            case "EQ_NOZ_Z3":
            case "EQ_NOZ_AVAIL":
            case "EQ_NOZ_DIR":
            case "EQ_NOZ_NODE":
            case "EQ_NOZ_NODE1":
            case "EQ_NOZ_NODE2":
            case "EQ_NOZ_NODE3":
            case "EQ_NOZ_NODE4":
            case "EQ_NOZ_NODE5":
              break;
            // X and Z coordinates are parsed and rewritten with three decimals. Every other listed
            // field, including the Y coordinates, goes to default and is written exactly as
            // ToString gives it.
            case "EQ_NOZ_X0":
            case "EQ_NOZ_X2":
            case "EQ_NOZ_X5":

              xx = cmd1;
              ee = val_str.ToDouble().ToString("0.000");
              ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
              break;
            case "EQ_NOZ_Z0":
            case "EQ_NOZ_Z2":
            case "EQ_NOZ_Z5":
              xx = cmd1;
              ee = val_str.ToString().ToDouble().ToString("0.000");
              ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
              break;
            default:
              xx = cmd1;
              ee = val_str;
              ss.WriteLine(xx + new string(' ', 30 - xx.Length) + ee);
              break;
          }

        }
      }
      // Closing flushes the new file; only after that is the backup copy removed.
      ss.Close();
      if (File.Exists(BackUpPATH)) File.Delete(BackUpPATH);
    }

    public void Add_Plot_Segment_For_Equipment()
    {
      int i, g;
      i = 0;

      // The group is found by a fixed name, so all equipment segments share one group.
      SegGroup sg1 = sGen.SegGroups.Where(r => r.Group_Name == "Group-Equipment").FirstOrDefault();
      if (sg1 == null)
      {

        // The new group is added before Max runs, so Max also sees the new group's own initial
        // GROUP and SORT values.
        sGen.SegGroups.Add(new SegGroup(sGen));
        sg1 = sGen.SegGroups.Last();

        // E.g. existing groups 1, 2 and 5 give the new group 6.
        g = (sGen.SegGroups.Max(r => r.GROUP)) + 1;
        sg1.GROUP = g;
        sg1.Group_Name = "Group-Equipment";
        sg1.SORT = (sGen.SegGroups.Max(r => r.SORT)) + 1;
        sg1.IsValid = true;
      }
      else
      {
        g = sg1.GROUP;
      }

      // First throws if no segment row has this SEGM_ID. SEGM_PART is set before the Segment is
      // built, so the Segment is made from a row that already carries the group.
      REF_SEGM_TBL SEG1 = sGen.REF_SEGM_TBLs.Where(r => r.SEGM_ID == SEGM_ID).First();
      SEG1.SEGM_PART = g;

      sGen.Segments.Add(new Segment(sGen, SEG1));

      var Seg = sGen.Segments.Last();
      Seg.Update();
      i = i + 1;

    }

    /// <summary>
    /// eL_REF_SORT is a running counter passed in and out; each element in this equipment's
    /// branches receives the next value.
    /// </summary>
    public void ReSort_EQ_SEGMENT_ELEMENT(ref Int32 eL_REF_SORT, ref Int32 eQ_SORT)
    {
      string[] divStr2;
      int[] eNODEs;
      int ii = 0, jj = 0;
      string[] seg_memo;
      string seg_memo_str_new = "";
      string[] seg_memo_2;
      Double[] coor13;
      Double algn_dis = 0.0;

      List<Double> coorus = new List<double>();
      int eqType = 0;
      string eqDir = "";

      string coor_xyz = "";
      string template = "";
      Double d1;

      // algn_dis is the tolerance for branches to share a sort key. In feet it is 0, and the
      // strict < test below never holds for 0, so every branch gets its own key.
      switch (EL_PRITERO.UNIT_L)
      {
        case Unit_Ls.ft:
          algn_dis = 0.0; //ft
          break;
        default:
          algn_dis = 3.2; //m
          break;
      }

      // Only the first segment row for this equipment is processed.
      var SEGM1 = sGen.REF_SEGM_TBLs.Where(r => r.SEGM_EQ_NAME == this.EQ_NAME).FirstOrDefault();
      if (SEGM1 != null)
      {
        // The row with EQ_NOZ_NO 0 supplies the equipment type used to pick the axis and the types
        // that get reordered.
        var EQ1 = sGen.REF_EQ_TBLs.Where(r => r.EQ_NOZ_NO == 0 && r.EQ_NAME == this.EQ_NAME).FirstOrDefault();
        if (EQ1 != null)
        {
          eqType = EQ1.EQ_TYPE_NO;
          eqDir = EQ1.EQ_DIR ?? "";
        }

        // SEGM_MEMO holds ';'-separated branches, each a '-'-separated token list. Part 0 stays
        // first and is never reordered.
        seg_memo = SEGM1.SEGM_MEMO.Split(';');
        seg_memo_str_new = seg_memo[0];
        if (seg_memo.Length > 1)
        {
          // Arrays are sized to the full part count so their indexes match seg_memo; slot 0 is
          // unused.
          seg_memo_2 = new string[seg_memo.Length];
          eNODEs = new int[seg_memo.Length];
          coor13 = new Double[seg_memo.Length];

          for (ii = 1; ii < seg_memo.Length; ii++)
          {
            seg_memo_2[ii] = seg_memo[ii];
          }

          // Only these equipment types have their branches reordered.
          switch (eqType)
          {
            case 0:
            case 10:
            case 11:
            case 12:
            case 13:
            case 20:
            case 21:
            case 22:
              jj = 0; // NEED to jj=0 to resort segment again otherwise jj=100
              // A placeholder at index 0 keeps coorus[ii] aligned with branch ii.
              coorus.Add(0);

              for (ii = 1; ii < seg_memo_2.Length; ii++)
              {
                // Token 1 is the branch's first node (used for the coordinate) and token Length-2
                // its last node; tokens 1 to Length-2 are the nodes paired below.
                divStr2 = seg_memo_2[ii].Split('-');
                eNODEs[ii] = Convert.ToInt32(divStr2[divStr2.Length - 2]);
                var RowCoor1 = sGen.CII_COOR_TBLs.Where(r => r.COOR_NODE == Convert.ToInt32(divStr2[1])).FirstOrDefault();
                if (RowCoor1 != null)
                {
                  // The axis to compare is chosen from the north direction and the equipment type.
                  coor_xyz = sGen.EQ_XYZ(sGen.NorthDir, eqType);
                  switch (coor_xyz)
                  {
                    case "+Y":
                      coorus.Add(RowCoor1.COOR_Y); break;
                    case "+X":
                    case "-X":
                      coorus.Add(RowCoor1.COOR_X); break;
                    default:
                      coorus.Add(RowCoor1.COOR_Z); break;
                  }

                  // Example in metres with coordinates 0.0, 2.0, 6.0: keys are 100, 100, 200,
                  // because |2-0| < 3.2 and |6-2| >= 3.2. (jj / 100) * 100 drops any leftover
                  // below the hundred before stepping up.
                  if (jj == 0)
                  {
                    jj = 100;
                    coor13[ii] = jj;
                  }
                  else
                  {
                    if (Math.Abs(coorus[ii] - coorus[ii - 1]) < algn_dis)
                    {
                      coor13[ii] = jj;
                    }
                    else
                    {
                      jj = ((jj / 100) * 100) + 100;
                      coor13[ii] = jj;
                    }
                  }
                }
                else
                {
                  // With no coordinate, the previous value is repeated so the next comparison
                  // still works. The key stays 0, so this branch sorts ahead of keyed ones.
                  coorus.Add(coorus[ii - 1]);
                }

                // Looks for an active element attached to a nozzle whose NODE4 is this branch's
                // last node; that element's EL_REF_SORT adjusts the key.
                var row3 = (from r1 in sGen.REF_EQ_TBLs.Where(r => r.EQ_NOZ_NODE4 == eNODEs[ii])
                            from r2 in sGen.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL == true)
                            where r1.EQ_NOZ_NODE == r2.EL_FROM
                            || r1.EQ_NOZ_NODE == r2.EL_TO
                            || r1.EQ_NOZ_NODE2 == r2.EL_FROM
                            || r1.EQ_NOZ_NODE2 == r2.EL_TO
                            select new { r1, r2 })
                      .Select(a => new { a.r2.EL_REF_SORT }).FirstOrDefault();

                if (row3 != null)
                {
                  coor13[ii] = coor13[ii] + ((row3.EL_REF_SORT / (row3.EL_REF_SORT + 1)) * 100);
                }

              }

              //Resort coordinates of join
              for (ii = 1; ii < (seg_memo_2.Length - 1); ii++)
              {
                // Exchange sort of slots 1 onward by ascending key, swapping branch text and key
                // together.
                for (jj = ii + 1; jj < seg_memo_2.Length; jj++)
                {
                  if (coor13[ii] > coor13[jj])
                  {
                    template = seg_memo_2[jj];
                    seg_memo_2[jj] = seg_memo_2[ii];
                    seg_memo_2[ii] = template;
                    d1 = coor13[jj];
                    coor13[jj] = coor13[ii];
                    coor13[ii] = d1;

                  }
                }
              }

              // Rebuilds the memo with part 0 first, then the branches in sorted order.
              for (ii = 1; ii < seg_memo_2.Length; ii++)
              {
                seg_memo_str_new = seg_memo_str_new + ";" + seg_memo_2[ii];
              }

              SEGM1.SEGM_MEMO = seg_memo_str_new;
              break;
          }

          // Numbers elements across all parts, in the memo's current order.
          seg_memo = seg_memo_str_new.Split(';');

          for (ii = 0; ii < seg_memo.Length; ii++)
          {
            divStr2 = seg_memo[ii].Split('-');
            // Pairs consecutive node tokens; e.g. "a-10-20-30-b" numbers elements 10→20 and 20→30
            // with the next two counter values. Every matching element row gets the same number.
            for (jj = 1; jj < divStr2.Length - 2; jj++)
            {
              eL_REF_SORT = eL_REF_SORT + 1;
              var let = sGen.CII_EL_TBLs.Where(r => r.EL_FROM == divStr2[jj].ToInt32()
                            && r.EL_TO == divStr2[jj + 1].ToInt32());

              foreach (var row in let)
              {
                row.EL_REF_SORT = eL_REF_SORT;
              }
            }
          }
        }
        else
        {
          // A single-part memo is numbered directly, with no reordering.
          divStr2 = seg_memo_str_new.Split('-');
          //Resort Element
          for (jj = 1; jj < divStr2.Length - 2; jj++)
          {
            eL_REF_SORT = eL_REF_SORT + 1;
            var ray = sGen.CII_EL_TBLs.Where(r => r.EL_FROM == Convert.ToInt32(divStr2[jj])
                          && r.EL_TO == Convert.ToInt32(divStr2[jj + 1]));

            foreach (var row in ray)
            {
              row.EL_REF_SORT = eL_REF_SORT;
            }
          }
        }
      }

    }

  }

}
