/*
 * Fills report rows for support tags and dummy-leg checks from the analysis tables held on this
 * report. TableUpgrade_SUPP_TAG_TBL updates each existing support tag row in place, looking up
 * element, material, displacement and load data by the tag's node. TableFill_DUMMY_CALC_TBL
 * rebuilds DUMMY_CALC_TBLs. It first sets the unit settings shared by all DUMMY_CALC_TBL rows,
 * then, for each qualifying segment, finds a run element, a dummy element, its loads, the leg
 * length and an allowable. A segment is skipped when one of these lookups finds nothing. Both
 * methods read FUNITS2, so the unit strings must be loaded before either is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
  public partial class SReport
  {
    public void TableUpgrade_SUPP_TAG_TBL()
    {

      foreach (SUPP_TAG_TBL r1 in SUPP_TAG_TBLs)
      {

        // Of the elements touching the tag's node, the one with the largest outside diameter
        // supplies size, spec, material and temperatures.
        CII_EL_TBL r1A = (from r in this.CII_EL_TBLs where r.EL_FROM == r1.NODE || r.EL_TO == r1.NODE orderby r.EL_OD descending select r).FirstOrDefault();
        if (r1A != null)
        {
          r1.PSIZE = r1A.EL_REF_PSIZE;
          r1.PIPESPEC = r1A.EL_REF_PIPESPEC;
          DB_MATL_TBL r2 = (from r in LIB_MATL_TBL.DB_MATL_TBLs where r.MATL_ID == r1A.EL_MATCODE select r).FirstOrDefault();
          if (r2 != null)
          {
            r1.C2_MATL = r2.MATL_C2_DESC;
          }
          List<double> temps = new List<double>()
              {
          r1A.EL_T1 ,
          r1A.EL_T2 ,
          r1A.EL_T3 ,
          r1A.EL_T4 ,
          r1A.EL_T5 ,
          r1A.EL_T6 ,
          r1A.EL_T7 ,
          r1A.EL_T8 ,
          r1A.EL_T9 ,
              };
          // Zero temperatures count as unset and are dropped, so 200, 0, -20 becomes 200, -20.
          // BigABS then gets max 200 and min -20. If all nine are zero, DESIGN_TEMP keeps its
          // previous value.
          temps = (from r in temps where r != 0 select r).ToList();
          if (temps.Count() > 0) r1.DESIGN_TEMP = MyFunctions.BigABS(temps.Max(), temps.Min()).ToString();
        }
        // With no matching displacement row, DA_MAX_S is left unchanged.
        DISPLACEMENTS_TBL r2B = (from r in DISPLACEMENTS_TBLs where r.NODE == r1.NODE select r).FirstOrDefault();
        if (r2B != null)
        {
          r1.DA_MAX_S = r2B.DA_MAX_S;
        }

        // The comparison ignores case, so kN in any casing gives one decimal; every other force
        // unit is printed as whole numbers.
        string FD = FUNITS2.ToUpper() == "KN" ? "0.0" : "0";

        // Only the "MAX" load case is reported, and only the first row for the node.
        LOADS_TBL r3 = (from r in LOADS_TBLs where r.CASE == "MAX" && r.NODE == r1.NODE select r).FirstOrDefault();
        if (r3 != null)
        {
          // Nonzero parts are joined with commas, for example "Fy= 12.3,|Fl|= 4.0" in kN.
          string LOADInfo = "";
          if (r3.FY.Abs() > 0) LOADInfo += $"Fy= {r3.FY.ToString(FD)}";
          // With an empty COOR_VH, axial and lateral forces are derived here from the run
          // direction; otherwise the stored FA and FL values are used.
          if (r3.COOR_TBL.COOR_VH.Length == 0)
          {
            // A run direction with |Y| above 0.99 is treated as vertical, so the horizontal force
            // is reported only as lateral.
            if (r3.RunPipe_VDir.Y.Abs() > 0.99)
            {
              if (r3.FL.Abs() > 0) LOADInfo += (LOADInfo == "" ? "" : ",") + $"|Fl|= {r3.FL_ABS.ToString(FD)}";
            }
            else
            {
              // va projects the horizontal force (FX, 0, FZ) onto the run direction; vl projects
              // it onto (-Z, 0, X), the run turned a quarter turn in plan. For a run along
              // (1,0,0), va is |FX| and vl is |FZ|.
              double va = Math.Abs(System.Windows.Media.Media3D.Vector3D.DotProduct(new System.Windows.Media.Media3D.Vector3D(r3.FX, 0, r3.FZ), r3.RunPipe_VDir));
              double vl = Math.Abs(System.Windows.Media.Media3D.Vector3D.DotProduct(new System.Windows.Media.Media3D.Vector3D(r3.FX, 0, r3.FZ), new System.Windows.Media.Media3D.Vector3D(-r3.RunPipe_VDir.Z, 0, r3.RunPipe_VDir.X)));
              if (va > 0) LOADInfo += (LOADInfo == "" ? "" : ",") + $"|Fa|= {va.Abs().ToString(FD)}";
              if (vl > 0) LOADInfo += (LOADInfo == "" ? "" : ",") + $"|Fl|= {vl.Abs().ToString(FD)}";
            }
          }
          else
          {
            if (r3.FA.Abs() > 0) LOADInfo += (LOADInfo == "" ? "" : ",") + $"|Fa|= {r3.FA_ABS.ToString(FD)}";
            if (r3.FL.Abs() > 0) LOADInfo += (LOADInfo == "" ? "" : ",") + $"|Fl|= {r3.FL_ABS.ToString(FD)}";
          }
          // LOADS and TYPES are overwritten only when a MAX row exists.
          r1.LOADS = LOADInfo;
          r1.TYPES = r3.TYPE;
        }



      }
    }



    public void TableFill_DUMMY_CALC_TBL()
    {




      // Clearing first keeps repeated calls from adding duplicate rows. Here the kN check is
      // case-sensitive, unlike the one in TableUpgrade_SUPP_TAG_TBL.
      DUMMY_CALC_TBLs.Clear();
      if (this.FUNITS2.Contains("kN")) DUMMY_CALC_TBL.RoundNum = 1; else DUMMY_CALC_TBL.RoundNum = 0;
      DUMMY_CALC_TBL.LengthUnit = EL_PRITERO.UNIT_L;
      DUMMY_CALC_TBL.ForceUnit = Units.GetForceUnit(this.FUNITS2);
      DUMMY_CALC_TBL.MomentUnit = Units.GetMomentUnit(this.MUNITS);
      DUMMY_CALC_TBL.PressureUnit = Units.GetPressureUnit(this.PUNITS);
      DUMMY_CALC_TBL.StressUnit = Units.GetStressUnit(this.STUNITS);
      DUMMY_CALC_TBL.TemperatureUnit = Units.GetTemperatureUnit(this.TUNITS);


      // Header types 10 and 11 find their run element directly; types 9 and 19 go through a bend
      // lookup and are marked ELB.
      foreach (REF_SEGM_TBL r1 in from r in this.PCF_SEGM_TBLs where new int[] { 9, 19, 10, 11 }.Contains(r.SEGM_HEADERTYPE) select r)
      {

        bool DSize = false;
        {
          var dtbl = new DUMMY_CALC_TBL();
          if (r1.SEGM_HEADERTYPE == 10 || r1.SEGM_HEADERTYPE == 11)//tangent spring/expansion traps all have 2 type 8 ELbends
          {
            // The run is an element at the start node that belongs to another segment, choosing
            // the one with the smallest |EL_REF_VY|. CALCTYPE stays unset on this path.
            CII_EL_TBL r2 = (from r in this.PCF_EL_TBLs where (r.EL_FROM == r1.SEGM_SNODE || r.EL_TO == r1.SEGM_SNODE) && r.EL_REF_SEGNO != r1.SEGM_ID orderby r.EL_REF_VY.Abs() select r).FirstOrDefault();
            if (r2 != null) dtbl.EL_TBL_RUN = r2; else continue;
          }
          else
          {


            // Pairs each bend touching the start node with the element that references it and with
            // the element whose ID is one higher.
            var r2Txt = from rb in this.PCF_BEND_TBLs
                        where rb.BEND_REF_NODE == r1.SEGM_SNODE || rb.BEND_NODE1 == r1.SEGM_SNODE || rb.BEND_NODE2 == r1.SEGM_SNODE || rb.BEND_NODE3 == r1.SEGM_SNODE
                        join re1 in this.PCF_EL_TBLs on rb.BEND_ID equals re1.EL_BENDAUX
                        join re2 in this.PCF_EL_TBLs on re1.EL_ID + 1 equals re2.EL_ID
                        select new { eL_TBL1 = re1, eL_TBL2 = re2 };
            var r2 = r2Txt.FirstOrDefault();
            if (r2 != null)
            {
              // The element with the smaller |EL_REF_VY| becomes the run; on a tie, the second
              // element wins.
              if (r2.eL_TBL1.EL_REF_VY.Abs() < r2.eL_TBL2.EL_REF_VY.Abs())
              {
                dtbl.EL_TBL_RUN = r2.eL_TBL1;
              }
              else
              {
                dtbl.EL_TBL_RUN = r2.eL_TBL2;
              }
              // When both elements have |EL_REF_VY| below 0.1, the turn is flagged flat.
              if (r2.eL_TBL1.EL_REF_VY.Abs() < .1 && r2.eL_TBL2.EL_REF_VY.Abs() < .1)
              {
                dtbl.IsFlatTurn = true;

              }


            }
            else continue;
            dtbl.CALCTYPE = "ELB";
          }

          dtbl.DUMMY_EL_IDs = r1.SEGM_ELIDs.ToList();


          // The dummy element lies in this segment, touches its end node, has EL_RBAUX of zero,
          // and is the longest of those that match.
          CII_EL_TBL r3 = (from r in this.CII_EL_TBLs where (r.EL_FROM == r1.SEGM_ENODE || r.EL_TO == r1.SEGM_ENODE) && r.EL_REF_SEGNO == r1.SEGM_ID && r.EL_RBAUX == 0 orderby r.EL_LEN descending select r).FirstOrDefault();
          if (r3 != null) dtbl.EL_TBL_DUMMY = r3; else continue;
          IEnumerable<LOADS_TBL> r7Tbls = from r in LOADS_TBLs where new int[] { dtbl.EL_TBL_DUMMY.EL_FROM, dtbl.EL_TBL_DUMMY.EL_TO }.Contains(r.NODE) select r;
          if (r7Tbls.Count() > 0)
          {
            // When loads exist at both ends, only the rows at EL_TO are kept. NODE comes from the
            // first row that remains.
            if (r7Tbls.Select(r => r.NODE).Distinct().Count() > 1) r7Tbls = (from r in r7Tbls where r.NODE == dtbl.EL_TBL_DUMMY.EL_TO select r).ToList();
            dtbl.LOADS_TBL_DUMMYs.AddRange(r7Tbls);
            dtbl.NODE = dtbl.LOADS_TBL_DUMMYs.First().NODE;
          }
          else continue;

          //to find dummy leg length
          CII_COOR_TBL r2_1 = null;
          // DSize is set only when the segment has more than one element and its first element has
          // EL_RBAUX above zero.
          if (r1.SEGM_ELIDs.Count() > 1)
          {
            var DsizeTxt = from r in this.CII_EL_TBLs where r.EL_RBAUX > 0 && r.EL_ID == r1.SEGM_ELIDs.First() select r;
            if (DsizeTxt.FirstOrDefault() is not null)
            {
              DSize = true;
            }

          }

          if (DSize)
          {
            // Measures from the FROM node of the segment's second element to the load node, with
            // no deduction.
            var r2r1 = (from r in this.CII_EL_TBLs where r.EL_ID == r1.SEGM_ELIDs[1] select r).First();
            r2_1 = (from r in this.CII_COOR_TBLs where r.COOR_NODE == r2r1.EL_FROM select r).FirstOrDefault();

            CII_COOR_TBL r7 = (from r in this.CII_COOR_TBLs where r.COOR_NODE == dtbl.NODE select r).FirstOrDefault();
            dtbl.DUMMYLEN = MyFunctions.Dis(r2_1.COOR_X, r2_1.COOR_Y, r2_1.COOR_Z, r7.COOR_X, r7.COOR_Y, r7.COOR_Z);

          }
          else
          {
            r2_1 = (from r in this.CII_COOR_TBLs where r.COOR_NODE == r1.SEGM_SNODE select r).FirstOrDefault();
            CII_COOR_TBL r7 = (from r in this.CII_COOR_TBLs where r.COOR_NODE == dtbl.NODE select r).FirstOrDefault();

            dtbl.DUMMYLEN = MyFunctions.Dis(r2_1.COOR_X, r2_1.COOR_Y, r2_1.COOR_Z, r7.COOR_X, r7.COOR_Y, r7.COOR_Z);
            // Measures from the start node, minus 0.3535×OD for ELB or 0.5×OD otherwise. With a
            // distance of 1000 and an OD of 168.3, ELB gives 940.506, which rounds to 941 in mm.
            if (dtbl.CALCTYPE == "ELB") dtbl.DUMMYLEN -= 0.3535 * dtbl.EL_TBL_RUN.EL_OD; else dtbl.DUMMYLEN -= 0.5 * dtbl.EL_TBL_RUN.EL_OD;
          }
          if (EL_PRITERO.UNIT_L == Unit_Ls.mm) dtbl.DUMMYLEN = dtbl.DUMMYLEN.Round(0); else dtbl.DUMMYLEN = dtbl.DUMMYLEN.Round(1);


          {
            // Uses the allowable record of the highest-ID element, at or before the run element,
            // that refers to one. With a run element of 40 and references on elements 12 and 35,
            // element 35's record is used.
            var r2B = (from r in this.CII_ALLO_TBLs join r2 in this.CII_EL_TBLs.Where(r => r.EL_ID <= dtbl.EL_TBL_RUN.EL_ID) on r.ALLO_ID equals r2.EL_ALLOWAUX orderby r2.EL_ID descending select r).FirstOrDefault();
            if (r2B != null)
            {
              List<double> lst = new List<double>()
                {
                r2B.ALLO_1_2_SH1,
                r2B.ALLO_1_3_SH2,
                r2B.ALLO_1_4_SH3,
                r2B.ALLO_3_1_SH4,
                r2B.ALLO_3_2_SH5,
                r2B.ALLO_3_3_SH6,
                r2B.ALLO_3_4_SH7,
                r2B.ALLO_3_5_SH8,
                r2B.ALLO_3_6_SH9,
                };
              // The lowest non-zero allowable is kept. If no allowables match, ALLOW is 0.
              dtbl.ALLOW = lst.Where(r => r != 0).DefaultIfEmpty(0).Min();

            }
            else
            {
              dtbl.ALLOW = 0;

            }
          }

          // Each row is tagged with the job it came from.
          dtbl.STRESSFILE = this.JOBNAME;
          DUMMY_CALC_TBLs.Add(dtbl);

        }

      }
    }












  }
}
