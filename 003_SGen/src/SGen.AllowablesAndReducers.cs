/*
 * Rebuilds the allowables and reducer tables from the shared element, coordinate and pipe tables,
 * and turns the model's X and Z values when the north direction changes. All three methods first
 * check the first three characters of the source version. The two table fills do nothing for "CII"
 * or "OUT" sources; otherwise they clear their table and rebuild it, so a repeat call replaces the
 * rows. The reducer fill writes diameters, thicknesses and sizes back onto the elements and then
 * reads them again while it builds reducer rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Tools;
using RalleTro.Extensions;

namespace S_Gen
{
  public partial class SGen
  {
    /// <summary>
    /// Marks exactly one element as the allowables carrier and writes one allowables row for it.
    /// The row takes the piping code from config_SGen.
    /// </summary>
    public void TableFill_CII_ALLOWBLS(string sOURCE_VER)
    {
      // Serves both as the version stamped on the row and as the upper bound when choosing a
      // code-table entry.
      double c2_TARGET_VER = 15.0;

      if (sOURCE_VER.Left(3) == "CII" || sOURCE_VER.Left(3) == "OUT") return;

      CII_ALLO_TBLs.Clear();

      // Clears every earlier mark, so that after this only the element chosen below has
      // EL_ALLOWAUX set.
      foreach (CII_EL_TBL r1 in CII_EL_TBLs.Where(r => r.EL_ALLOWAUX > 0).ToList())
      {
        r1.EL_ALLOWAUX = 0;
      }

      // The available element with the lowest EL_REF_SORT becomes the carrier. If there is none,
      // the table stays empty.
      CII_EL_TBL r1_1 = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL).OrderBy(r => r.EL_REF_SORT).FirstOrDefault();

      if (r1_1 != null)
      {
        r1_1.EL_ALLOWAUX = 1;

        CII_ALLO_TBLs.Add(new CII_ALLO_TBL());
        CII_ALLO_TBLs.Last().ALLO_ID = 1;
        CII_ALLO_TBLs.Last().ALLO_LN_KEY = 1;
        CII_ALLO_TBLs.Last().ALLO_C2_SOURCE_VER = c2_TARGET_VER;

        string c1 = "B31.3";
        int cODE = 3;

        if (config_SGen.CODE == "B31.1")
        {
          c1 = "B31.1";
          cODE = 1;
        }

        // Loads the code table lazily, on first use only.
        if (CII_ALLO_TBL.CODE_TBLs.Count() == 0) CII_ALLO_TBL.Read_CODE_TBLs();

        // Picks the newest entry not above the target. For example, with "B31.3" entries at 14.0,
        // 15.0 and 16.0, it takes the one at 15.0.
        CODE_TBL r2 = CII_ALLO_TBL.CODE_TBLs.Where(r => r.CODE_DESC_C2_ORI == c1 && r.CODE_VER_C2 <= c2_TARGET_VER).OrderByDescending(r => r.CODE_VER_C2).FirstOrDefault();

        // If no entry matches, the default ID set above (3, or 1 for B31.1) is kept.
        if (r2 != null)
        {
          cODE = r2.CODE_ID;
        }

        CII_ALLO_TBLs.Last().ALLO_2_6_CODEID = cODE;
      }
    }
    /// <summary>
    /// Builds one reducer row for each available element with EL_REDAUX above zero that has
    /// coordinates at both ends. It numbers the rows from 1 and links each element back to its row.
    /// </summary>
    public void TableFill_CII_REDUCERS(string sOURCE_VER)
    {
      int i;
      int eL_ID = 0;
      string psize1;
      string psize2;

      switch (sOURCE_VER.Left(3))
      {
        case"OUT":
        case"CII":
          break;
        default:

          CII_REDU_TBLs.Clear();

          i = 0;

          var r1 = CII_EL_TBLs.Where(r => r.EL_REDAUX > 0).Select(r => new { r1 = r });

          foreach (var a in r1)
          {
            // The from-node coordinate's nominal size sets the element's OD and size string, which
            // the pipe lookup below matches on.
            var r2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == a.r1.EL_FROM).FirstOrDefault();

            if (r2 != null)
            {
              a.r1.EL_OD = r2.COOR_REF_PSIZEN.ToString("0.0000").OD(EL_PRITERO.UNIT_L).Val();
              a.r1.EL_REF_PSIZE = r2.COOR_REF_PSIZEN.ToString("0.0000").PSize();
            }

            // Line numbers are stored with '^' where the pipe table uses '-', so they are
            // converted before comparing.
            var r3 = OPT_PIPE_TBLs.Where(r => r.PIPE_PSIZE == a.r1.EL_REF_PSIZE && r.PIPE_LINENO == a.r1.EL_REF_LINENO.Replace('^', '-') && r.PIPE_AREA == a.r1.EL_REF_AREA && r.PIPE_PIPESPEC == a.r1.EL_REF_PIPESPEC).FirstOrDefault();

            if (r3 != null)
            {
              a.r1.EL_THK = r3.PIPE_PTHK;
              a.r1.EL_REF_PSCH = r3.PIPE_PSCH;
              a.r1.EL_MATCODE = r3.PIPE_MATCODE;
            }
            else
            {
              // With no matching pipe, the thickness is 0, the schedule null and the material code
              // 1.
              a.r1.EL_THK = 0;
              a.r1.EL_REF_PSCH = null;
              a.r1.EL_MATCODE = 1;
            }
          }
          // These left joins followed by the null filter keep only elements whose from-node and
          // to-node both exist in the coordinate table. The rows are ordered by sort key, and that
          // order fixes the reducer IDs.
          var r4 = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && r.EL_REDAUX > 0).GroupJoin(CII_COOR_TBLs, r11 => r11.EL_FROM, r12 => r12.COOR_NODE, (r11, r2D) => new { r11, r2Ds = r2D.DefaultIfEmpty() }).SelectMany(a => a.r2Ds, (a, r2) => new { a, r2 }).GroupJoin(CII_COOR_TBLs, a => a.a.r11.EL_TO, r31 => r31.COOR_NODE, (a, r3D) => new { a, r3Ds = r3D.DefaultIfEmpty() }).SelectMany(a => a.r3Ds, (a, r3) => new { a, r3 }).Where(a => a.a.a.r2 != null && a.r3 != null).OrderBy(a => a.a.a.a.r11.EL_REF_SORT).Select(a =>
          new
          {
            a.a.a.a.r11.EL_ID
            , a.a.a.a.r11.EL_FROM
            , a.a.a.a.r11.EL_TO
            , a.a.a.a.r11.EL_REF_COMP_NO
            , a.a.a.a.r11.EL_REF_PIPESPEC
            , a.a.a.a.r11.EL_REF_LINENO
            , a.a.a.a.r11.EL_REF_SORT
            , a.a.a.a.r11.EL_REF_VX
            , a.a.a.a.r11.EL_REF_VY
            , a.a.a.a.r11.EL_REF_VZ
            , PSIZEN1 = a.a.a.r2.COOR_REF_PSIZEN
            , PSIZEN2 = a.r3.COOR_REF_PSIZEN
          });

          foreach (var r2_1 in r4)
          {
            i = i + 1;
            CII_REDU_TBLs.Add(new CII_REDU_TBL());
            CII_REDU_TBL r5 = CII_REDU_TBLs.Last();

            eL_ID = r2_1.EL_ID;

            r5.REDU_ID = i;

            r5.REDU_REF_FROM = r2_1.EL_FROM;
            r5.REDU_REF_TO = r2_1.EL_TO;
            // EL_REF_COMP_NO must have a value for every reducer element, or .Value throws.
            r5.REDU_REF_COMP_NO = r2_1.EL_REF_COMP_NO.Value;
            r5.REDU_REF_LINENO = r2_1.EL_REF_LINENO;

            psize1 = r2_1.PSIZEN1.ToString("0.0000").PSize();
            psize2 = r2_1.PSIZEN2.ToString("0.0000").PSize();

            r5.REDU_REF_PSIZE1 = psize1;
            r5.REDU_REF_PSIZE2 = psize2;

            // The first end takes the element's own OD, thickness and schedule from the loop
            // above. Without an element, the diameter comes from the nominal size alone.
            CII_EL_TBL r6 = CII_EL_TBLs.Where(r => r.EL_FROM == r2_1.EL_FROM && r.EL_TO == r2_1.EL_TO).FirstOrDefault();

            if (r6 != null)
            {
              r5.REDU_REF_DIA1 = r6.EL_OD;
              r5.REDU_REF_THK1 = r6.EL_THK;
              r5.REDU_REF_PSCH1 = r6.EL_REF_PSCH;
            }
            else
            {
              r5.REDU_REF_DIA1 = psize1.PSize_NPS().OD(EL_PRITERO.UNIT_L).Val();
            }

            // The pipe leaving the reducer's to-node gives the second-end diameter, thickness and
            // schedule; when several leave it, the one with the thinnest wall.
            var a = CII_EL_TBLs.Where(r => r.EL_FROM == r2_1.EL_TO).OrderBy(r => r.EL_THK).Select(r => new { r.EL_REF_PSIZE, r.EL_OD, r.EL_REF_PSCH, r.EL_THK }).FirstOrDefault();

            if (a != null)
            {
              r5.REDU_DIA2 = a.EL_OD;
              r5.REDU_THK2 = a.EL_THK;
              r5.REDU_REF_PSCH2 = a.EL_REF_PSCH;
            }
            else
            {
              r5.REDU_DIA2 = psize2.PSize_NPS().OD(EL_PRITERO.UNIT_L).Val();
            }

            CII_EL_TBL el_PRITERO = CII_EL_TBLs.First(r => r.EL_ID == eL_ID);

            // Writes the new reducer ID onto the element. For example, the third qualifying
            // element gets EL_REDAUX = 3 and REDU_ID = 3.
            el_PRITERO.EL_REDAUX = i;
            el_PRITERO.EL_REF_PSIZE = psize1;
          }

          break;
      }
    }
    /// <summary>
    /// Only for "PXF", "PCF" or "IDF" sources, turns every element delta and coordinate about Y
    /// when the configured north direction differs from the one already applied.
    /// </summary>
    public void TableUpdate_PerNorthDir(string sOURCE_VER)
    {
      double dX;

      if (sOURCE_VER.Left(3) == "PXF" || sOURCE_VER.Left(3) == "PCF" || sOURCE_VER.Left(3) == "IDF")
      {
        if (config_SGen.NORTH_DIR_USED != config_SGen.NORTH_DIR)
        {
          if (config_SGen.NORTH_DIR_USED == "-Z" && config_SGen.NORTH_DIR == "-X")
          {
            // Going from -Z to -X: the new X is the old Z and the new Z is minus the old X. For
            // example, (X 2, Z 5) becomes (5, -2).
            var v1 = CII_EL_TBLs.Select(r => r);

            foreach (CII_EL_TBL r in v1)
            {
              dX = r.EL_DX;
              r.EL_DX = r.EL_DZ;
              r.EL_DZ = (dX * -1);
            }

            var v2 = CII_COOR_TBLs.Select(r => r);

            foreach (CII_COOR_TBL r in v2)
            {
              dX = r.COOR_X;
              r.COOR_X = r.COOR_Z;
              r.COOR_Z = (dX * -1);
            }
          }
          else if (config_SGen.NORTH_DIR_USED == "-X" && config_SGen.NORTH_DIR == "-Z")
          {
            // This is the reverse turn, so (5, -2) becomes (2, 5) again.
            var v1 = CII_EL_TBLs.Select(r => r);

            foreach (CII_EL_TBL r in v1)
            {
              dX = r.EL_DX;
              r.EL_DX = (r.EL_DZ * -1);
              r.EL_DZ = dX;
            }

            var v2 = CII_COOR_TBLs.Select(r => r);

            foreach (CII_COOR_TBL r in v2)
            {
              dX = r.COOR_X;
              r.COOR_X = (r.COOR_Z * -1);
              r.COOR_Z = dX;
            }
          }

          // Recording the applied direction makes a second call do nothing. This also happens for
          // direction pairs that neither branch turns.
          config_SGen.NORTH_DIR_USED = config_SGen.NORTH_DIR;
        }
      }
    }
  }
}
