/*
 * Adds anchor restraints at unrestrained nozzles, sets a reduced restraint class in REST_TYPE_S2
 * for every restraint row that has a coordinate row, and folds nodes that carry restraint types 2
 * to 7 together into one anchor. The nozzle and folding steps run only when isforSGen is false, so
 * that call only classifies. Nozzle anchors are linked to a piping element through EL_RESAUX, and
 * classification then finds that element by REST_ID. Its reference vector decides LIM versus GUI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;


namespace RalleTro.Tools
{
  public partial class SReport
  { 
    /// <summary>
    /// Read-only here, but CII_NOZZ_TBLs.Count is read on every call, so all four lists must be set
    /// before calling.
    /// </summary>
    public List<CII_COOR_TBL> CII_COOR_TBLs;
    public List<CII_EL_TBL> CII_EL_TBLs;
    public List<CII_REST_TBL> CII_REST_TBLs;
    public List<CII_NOZZ_TBL> CII_NOZZ_TBLs;
    public void TableUpgrade_INPUT_RESTRAINTS_CAESARII(bool isforSGen)
    {
      int LastRe = 0;
      //For restraints at nozzels
      if ((CII_NOZZ_TBLs.Count > 0)&&(!isforSGen))
      {
        // DefaultIfEmpty(0) keeps Max from throwing on an empty table, so with IDs 3 and 7 the new
        // anchors get 8, 9 and so on.
        LastRe= CII_REST_TBLs.Select(r => r.REST_ID).DefaultIfEmpty(0).Max();
        foreach (var r1 in CII_NOZZ_TBLs )
        {
          // Only REST_NODE is compared, so a nozzle already restrained at its node gets no anchor
          // even if the match is on another sub-row.
          var itemre = CII_REST_TBLs.FirstOrDefault(r => r.REST_NODE == r1.NOZZ_NODE);
          if (itemre == null)
          {
            LastRe++;
            CII_REST_TBLs.Add(new CII_REST_TBL() { REST_ID = LastRe, REST_ID_SUB = 1, REST_NODE = r1.NOZZ_NODE, REST_CNODE = r1.NOZZ_CNODE, REST_TYPE = 1, REST_TYPE_S = "ANC" });
            // Only elements with no EL_RESAUX yet are candidates, and the lowest EL_ID wins, so an
            // element already tied to a restraint is never relinked.
            var item1 = CII_EL_TBLs.Where(r => ((r.EL_RESAUX == 0) && (r.EL_FROM == r1.NOZZ_NODE || r.EL_TO == r1.NOZZ_NODE))).OrderBy(r => r.EL_ID).FirstOrDefault();
            if (item1 != null) { item1.EL_RESAUX = LastRe; }
            else
            {
              // Falls back to the nozzle's connecting node when no free element touches the nozzle
              // node itself.
              var item2 = CII_EL_TBLs.Where(r => ((r.EL_RESAUX == 0) && (r.EL_FROM == r1.NOZZ_CNODE || r.EL_TO == r1.NOZZ_CNODE))).OrderBy(r => r.EL_ID).FirstOrDefault();
              if  (item2 != null) { item2.EL_RESAUX = LastRe; }
            }
          }
        }
      }


      //For other restraints
      var RefLine = new CII_EL_TBL();
      int  LastElI = 0;
      // The inner join skips restraints with no coordinate row, leaving their REST_TYPE_S2
      // untouched, and yields one row per matching coordinate row.
      var r2up = CII_REST_TBLs.Join(CII_COOR_TBLs, r1 => r1.REST_NODE, r2 => r2.COOR_NODE, (r1, r2) => (r1, r2)).OrderBy(a => a.r1.REST_ID)
        .Select(a => (cII_REST: a.r1 , COOR_VH: a.r2.COOR_VH));
      foreach ( var r2_1 in r2up)
      {
        if (r2_1.cII_REST.REST_ID != LastElI)
        {
          // An anchor added above that found no free element carries no EL_RESAUX; it takes an
          // empty element, which the ANC branch never reads. Sorting by REST_ID lets sub-rows of
          // one restraint share this lookup.
          RefLine = CII_EL_TBLs.FirstOrDefault(a =>  a.EL_RESAUX == r2_1.cII_REST.REST_ID) ?? new CII_EL_TBL();
          LastElI = r2_1.cII_REST.REST_ID;
        }


        if (r2_1.cII_REST.REST_TYPE_S == "ANC")
        {
          r2_1.cII_REST.REST_TYPE_S2 = "ANC";
        }
        else if (r2_1.cII_REST.REST_TYPE_S == "Guide" || r2_1.cII_REST.REST_TYPE_S == "GUI")
        {
          r2_1.cII_REST.REST_TYPE_S2 = "GUI";
        }
        else if (r2_1.cII_REST.REST_TYPE_S == "LIM")
        {
          r2_1.cII_REST.REST_TYPE_S2 = "LIM";
        }
        else if (r2_1.cII_REST.REST_TYPE_S == "+Y" || r2_1.cII_REST.REST_TYPE_S == "Y" || r2_1.cII_REST.REST_TYPE_S == "-Y" || r2_1.cII_REST.REST_TYPE_S == "Y2")
        {
          r2_1.cII_REST.REST_TYPE_S2 = "RES";
        }
        else if (r2_1.cII_REST.REST_TYPE_S == "+X" || r2_1.cII_REST.REST_TYPE_S == "X" || r2_1.cII_REST.REST_TYPE_S == "-X" ||
          r2_1.cII_REST.REST_TYPE_S.InStr("XROD") > 0 || r2_1.cII_REST.REST_TYPE_S == "X2")
        {
          // A direction with both X and Z parts is skewed in plan, so the element's plan direction
          // is compared with it instead of using the axis rules. For element (0.6,0,0.8) and
          // direction (0.6,0,0.8), the dot product is 1.0, giving LIM. For direction (0.8,0,-0.6),
          // it is 0, giving GUI.
          if ((r2_1.cII_REST.REST_DIR_X.Abs() > 0.01) && (r2_1.cII_REST.REST_DIR_Z.Abs() > 0.01))
          {
            var vxx = new Vector3D(RefLine.EL_REF_VX, 0, RefLine.EL_REF_VZ);
            // Normalizing a zero vector, as for a vertical or empty element, would divide by zero
            // length.
            if (vxx.Length > 0) vxx.Normalize();
            if ((vxx.X * r2_1.cII_REST.REST_DIR_X + vxx.Z * r2_1.cII_REST.REST_DIR_Z).Abs() > 0.99)
              r2_1.cII_REST.REST_TYPE_S2 = "LIM";
            else
              r2_1.cII_REST.REST_TYPE_S2 = "GUI";

          }
          else
          {
            // A restraint acting along the element's axis limits axial movement, so it is LIM. Any
            // other direction guides the pipe.
            if ((r2_1.cII_REST.REST_DIR_X * RefLine.EL_REF_VX + r2_1.cII_REST.REST_DIR_Y * RefLine.EL_REF_VY + r2_1.cII_REST.REST_DIR_Z * RefLine.EL_REF_VZ).Abs() > 0.99)
            {
              r2_1.cII_REST.REST_TYPE_S2 = "LIM";
            }
            else
            {
              // On a vertical element the node's COOR_VH X component chooses between LIM and GUI.
              if ((RefLine.EL_REF_VY).Abs() > 0.99)
              {
                if (r2_1.COOR_VH.X.Abs() > 0.99)
                  r2_1.cII_REST.REST_TYPE_S2 = "LIM";
                else
                  r2_1.cII_REST.REST_TYPE_S2 = "GUI";
              }
              else
              {
                // Otherwise an element running along X makes an X restraint axial.
                if (RefLine.EL_REF_VX.Abs() > 0.99)
                {
                  r2_1.cII_REST.REST_TYPE_S2 = "LIM";
                }
                else
                {
                  r2_1.cII_REST.REST_TYPE_S2 = "GUI";
                }
              }
            }
          }
        }
        else if (r2_1.cII_REST.REST_TYPE_S == "+Z" || r2_1.cII_REST.REST_TYPE_S == "Z" || r2_1.cII_REST.REST_TYPE_S == "-Z" ||
        r2_1.cII_REST.REST_TYPE_S.InStr("ZROD") > 0 || r2_1.cII_REST.REST_TYPE_S == "Z2")
        {
          // Same rules as the X branch, with Z in place of X for the COOR_VH and element checks.
          if ((r2_1.cII_REST.REST_DIR_X.Abs() > 0.01) && (r2_1.cII_REST.REST_DIR_Z.Abs() > 0.01))
          {
            var vzx = new Vector3D(RefLine.EL_REF_VX, 0, RefLine.EL_REF_VZ);
            if (vzx.Length > 0) vzx.Normalize();
            if ((vzx.X * r2_1.cII_REST.REST_DIR_X + vzx.Z * r2_1.cII_REST.REST_DIR_Z).Abs() > 0.99)
              r2_1.cII_REST.REST_TYPE_S2 = "LIM";
            else
              r2_1.cII_REST.REST_TYPE_S2 = "GUI";

          }
          else
          {
            if ((r2_1.cII_REST.REST_DIR_X * RefLine.EL_REF_VX + r2_1.cII_REST.REST_DIR_Y * RefLine.EL_REF_VY + r2_1.cII_REST.REST_DIR_Z * RefLine.EL_REF_VZ).Abs() > 0.99)
            {
              r2_1.cII_REST.REST_TYPE_S2 = "LIM";
            }
            else
            {
              if ((RefLine.EL_REF_VY).Abs() > 0.99)
              {
                if (r2_1.COOR_VH.Z.Abs() > 0.99)
                  r2_1.cII_REST.REST_TYPE_S2 = "LIM";
                else
                  r2_1.cII_REST.REST_TYPE_S2 = "GUI";
              }
              else
              {
                if (RefLine.EL_REF_VZ.Abs() > 0.99)
                {
                  r2_1.cII_REST.REST_TYPE_S2 = "LIM";
                }
                else
                {
                  r2_1.cII_REST.REST_TYPE_S2 = "GUI";
                }
              }
            }

          }
        }
        else if (r2_1.cII_REST.REST_TYPE_S.InStr("SNB") > 1)
        {
          // Kept unchanged.
          r2_1.cII_REST.REST_TYPE_S2 = r2_1.cII_REST.REST_TYPE_S;
        }
        else
        {
          // Unlisted types keep their text unless it names a rod, where X or Z rods become GUI and
          // Y rods become RES.
          r2_1.cII_REST.REST_TYPE_S2 = r2_1.cII_REST.REST_TYPE_S;
          var dir1 = r2_1.cII_REST.REST_TYPE_S;
          if (dir1.InStr("XROD") != 0 || dir1.InStr("ZROD") != 0)
          {
            r2_1.cII_REST.REST_TYPE_S2 = "GUI";
          }
          else if (dir1.InStr("YROD") != 0)
          {
            r2_1.cII_REST.REST_TYPE_S2 = "RES";
          }
        }
      }
        // Convert REST_TYPE == 2 to REST_TYPE == 1 (ANC) if entries with each of REST_TYPE 3 to 7 share the same REST_NODE
      if (!isforSGen)
        {

        // Each join keeps only nodes present in all six types, yielding the node once per
        // combination of rows. A node with two type-3 rows appears twice.
        var memberuewd = CII_REST_TBLs.Where(r => r.REST_TYPE == 2)
            .Join(CII_REST_TBLs.Where(r => r.REST_TYPE == 3), r1 => r1.REST_NODE, r2 => r2.REST_NODE, (r1, r2) => (r1, r2))
            .Join(CII_REST_TBLs.Where(r => r.REST_TYPE == 4), a => a.r1.REST_NODE, r3 => r3.REST_NODE, (a, r3) => (a, r3))
            .Join(CII_REST_TBLs.Where(r => r.REST_TYPE == 5), a => a.a.r1.REST_NODE, r4 => r4.REST_NODE, (a, r4) => (a, r4))
            .Join(CII_REST_TBLs.Where(r => r.REST_TYPE == 6), a => a.a.a.r1.REST_NODE, r5 => r5.REST_NODE, (a, r5) => (a, r5))
            .Join(CII_REST_TBLs.Where(r => r.REST_TYPE == 7), a => a.a.a.a.r1.REST_NODE, r6 => r6.REST_NODE, (a, r6) => (a.a.a.a.r1.REST_NODE))
 ;
        // ToList materializes the nodes first, because RemoveAll below changes the list the
        // deferred joins read.
        foreach (var r2_1 in memberuewd.ToList())
        {
          // For a repeated node the type-2 row is already converted, so this finds nothing and the
          // node is skipped.
          var item = CII_REST_TBLs.FirstOrDefault(r => r.REST_NODE == r2_1 && r.REST_TYPE == 2);
          if (item != null)
          {
            item.REST_TYPE = 1;
            item.REST_TYPE_S2 = "ANC";
            item.REST_TYPE_S = "ANC";
            // Existing type-1 rows at the node stay, and every other row there is removed.
            CII_REST_TBLs.RemoveAll(r => r.REST_NODE == r2_1 && r.REST_TYPE != 1);
          }
        }
      }
    }
  }
}
