using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
  public class DISPLACEMENTS_TBL
  {
    /// <summary>
    /// Collection of property names
    /// </summary>
    /// <param name="propNames"></param>
    public static void GetPropertyNames(ref List<string> propNames)
    {
      propNames.Clear();
      propNames.Add("NODE");
      propNames.Add("DY_SUS");
      propNames.Add("DX_MAX");
      propNames.Add("DY_MAX");
      propNames.Add("DZ_MAX");
    }

    /// <summary>
    /// To be used on export PDF file, to calculate Lift-Off displacement
    /// DY_MAX is used as LIFTOFF displacement for the restraint nodes
    /// </summary>
    /// <param name="dISPLACEMENTS_TBLs"></param>
    /// <param name="cII_REST_TBLs"></param>
    /// <param name="cII_COOR_TBLs"></param>
    public static void UpdateLiftOffforsPDF(List<DISPLACEMENTS_TBL> dISPLACEMENTS_TBLs, List<CII_REST_TBL> cII_REST_TBLs, List<CII_COOR_TBL> cII_COOR_TBLs)
    {
      // Only rows with positive DY_MAX at restraints of REST_TYPE 14 get a lift-off value. All
      // other rows keep DY_LIFTOFF at its default of 0.
      var disRestSeleFE_TBLs =
        from r1 in dISPLACEMENTS_TBLs.Where(r => r.DY_MAX > 0)
        join r2 in cII_REST_TBLs.Where(r => r.REST_TYPE == 14) on r1.NODE equals r2.REST_NODE
        select r1;

      foreach (var rd in disRestSeleFE_TBLs)
      {
        rd.DY_LIFTOFF = rd.DY_MAX;
      }
    }
    public static double ShowLimit_AxialDisplacement { get; set; } = 100;
    public static double ShowLimit_LateralDisplacement { get; set; } = 75;
    /// <summary>
    /// Holds 5 in the same unit as the other limits. UpdateShowLimits overwrites all three.
    /// </summary>
    public static double ShowLimit_LiftOffDisplacement { get; set; } = System.Math.Abs(5);


    /// <summary>
    /// To be used on export PDF file, to update limit values
    /// </summary>
    /// <param name="_showLimit_AxialDisplacement"></param>
    /// <param name="_showLimit_LateralDisplacement"></param>
    /// <param name="_showLimit_LiftOffDisplacement"></param>
    /// <param name="_unit_Ls"></param>
    public static void UpdateShowLimits(string _showLimit_AxialDisplacement, string _showLimit_LateralDisplacement, string _showLimit_LiftOffDisplacement, Unit_Ls _unit_Ls)
    {
      // Each string is converted to the unit passed in, so the limits stay in step with that unit.
      ShowLimit_AxialDisplacement = GetValuePerUnit(_showLimit_AxialDisplacement, _unit_Ls);
      ShowLimit_LateralDisplacement = GetValuePerUnit(_showLimit_LateralDisplacement, _unit_Ls);
      ShowLimit_LiftOffDisplacement = GetValuePerUnit(_showLimit_LiftOffDisplacement, _unit_Ls);
    }

    /// <summary>
    /// Converts a value with an optional inch or mm suffix to the given unit
    /// </summary>
    /// <param name="sVal"></param>
    /// <param name="unit_Ls"></param>
    /// <returns></returns>
    public static double GetValuePerUnit(string sVal, Unit_Ls unit_Ls)
    {
      double val = 0;
      // Brings the suffix spellings down to "IN" or "MM". Example: "4 inch." becomes "4 IN", which
      // with a mm target gives 4 * 25.4 = 101.6.
      sVal = sVal.ToUpper().Replace("INCH.", "IN").Replace("INCH", "IN").Replace("MM.", "MM");
      if (sVal.EndsWith("IN") && unit_Ls == Unit_Ls.mm)
      {
        val = sVal.Replace("IN", "").ToDouble() * 25.4;
      }
      else if (sVal.EndsWith("MM") && unit_Ls == Unit_Ls.inch)
      {
        val = sVal.Replace("MM", "").ToDouble() / 25.4;
      }
      else
      {
        // Reached when there is no suffix or the suffix already matches the target unit, so the
        // number is taken as it stands. "3MM" with an inch target lands on the branch above
        // instead: 3 / 25.4 ≈ 0.118.
        val = sVal.Replace("IN", "").Replace("MM", "").ToDouble();
      }
      return val;
    }

    /// <summary>
    /// Marks the displacement rows of the nodes of horizontal bends followed by a horizontal element as flat-turn elbows
    /// </summary>
    /// <param name="cII_EL_TBLs"></param>
    /// <param name="cII_BEND_TBLs"></param>
    /// <param name="dISPLACEMENTS_TBLs"></param>
    public static void UpdateIsFlatTurnElbowforsPDF(List<CII_EL_TBL> cII_EL_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs, List<DISPLACEMENTS_TBL> dISPLACEMENTS_TBLs)
    {
      // Horizontal elements (|VY| < 0.1) that have a bend, joined to the bend row and to the next
      // element by EL_ID + 1, which must also be horizontal.
      var result =
        from r1 in cII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && r.EL_REF_VY.Abs() < 0.1)
        join r2 in cII_BEND_TBLs on r1.EL_BENDAUX equals r2.BEND_ID
        join r3 in cII_EL_TBLs.Where(r => r.EL_REF_VY.Abs() < 0.1) on r1.EL_ID + 1 equals r3.EL_ID
        select new { r1.EL_TO, r2.BEND_NODE1, r2.BEND_NODE2, r2.BEND_NODE3, VX1 = r1.EL_REF_VX, VZ1 = r1.EL_REF_VZ, VX2 = r3.EL_REF_VX, VZ2 = r3.EL_REF_VZ };

      foreach (var rb in result)
      {
        Vector3D vX1 = new Vector3D(rb.VX1, 0, rb.VZ1);
        vX1.Normalize();
        Vector3D vX2 = new Vector3D(rb.VX2, 0, rb.VZ2);
        vX2.Normalize();

        // Every row whose NODE is the element's TO node or any of the three bend nodes is flagged,
        // so rows keyed by CNODE on the same NODE are flagged too.
        var bendNodes = new List<int>() { rb.EL_TO, rb.BEND_NODE1, rb.BEND_NODE2, rb.BEND_NODE3 };
        var disBendsel = dISPLACEMENTS_TBLs.Where(r => bendNodes.Contains(r.NODE));
        foreach (var r3 in disBendsel)
        {
          r3.IsFlatTurnElbow = true;
        }
      }
    }

    /// <summary>
    /// To be updated Displacement value using direction od Vh and dX_MAX, dZ_MAX
    /// </summary>
    /// <param name="cOOR_VH"></param>
    /// <param name="dX_MAX"></param>
    /// <param name="dZ_MAX"></param>
    /// <param name="displ_A"></param>
    /// <param name="displ_L"></param>
    public static void UpdateDADLwithSign(Vector3D cOOR_VH, double dX_MAX, double dZ_MAX, ref double displ_A, ref double displ_L)
    {
      // The dot product of the horizontal direction with (DX, DZ) gives the sign of the axial
      // value. Zero counts as negative.
      if (cOOR_VH.Z * dZ_MAX + cOOR_VH.X * dX_MAX > 0)
      {
        displ_A = displ_A.Abs();
      }
      else
      {
        displ_A = -displ_A.Abs();
      }

      // This is the horizontal cross product (-X*DZ + Z*DX), which gives the sign of the lateral
      // value. Zero is also negative here.
      if (-cOOR_VH.X * dZ_MAX + cOOR_VH.Z * dX_MAX > 0)
      {
        displ_L = displ_L.Abs();
      }
      else
      {
        displ_L = -displ_L.Abs();
      }
    }

    /// <summary>
    /// To remove duplicates data as remaining bigger value.
    /// </summary>
    /// <param name="dISPLACEMENTS_TBLs"></param>
    public static void RemoveDuplcate(List<DISPLACEMENTS_TBL> dISPLACEMENTS_TBLs)
    {
      // Pairs rows with the same NODE and CNODE, with FID ordering each pair once. Three or more
      // rows on one key give several pairs, so the loop removes more than once.
      var resultt =
        from r1 in dISPLACEMENTS_TBLs
        join r2 in dISPLACEMENTS_TBLs on new { NODE = r1.NODE, CNODE = r1.CNODE } equals new { NODE = r2.NODE, CNODE = r2.CNODE }
        where r1.FID < r2.FID
        select new { disTBL1 = r1, disTBL2 = r2 };

      // ToList takes every pair before any removal, so RemoveAll cannot alter the join while it is
      // being enumerated.
      foreach (var r1 in resultt.ToList())
      {
        // On equal DA_MAX the later row (larger FID) is removed and the earlier one kept.
        if (r1.disTBL2.DA_MAX > r1.disTBL1.DA_MAX)
        {
          dISPLACEMENTS_TBLs.RemoveAll(r => r.FID == r1.disTBL1.FID && r.NODE == r1.disTBL1.NODE && r.CNODE == r1.disTBL1.CNODE);

        }
        else
        {
          dISPLACEMENTS_TBLs.RemoveAll(r => r.FID == r1.disTBL2.FID && r.NODE == r1.disTBL2.NODE && r.CNODE == r1.disTBL2.CNODE);

        }
      }
    }

    /// <summary>
    /// Semicolon-separated field list, which also includes DA_MAX, DL_MAX, DY_LIFTOFF and CNODE
    /// beyond what GetPropertyNames lists.
    /// </summary>
    public static string KeyValues { get; set; } = "NODE;DY_SUS;DX_MAX;DY_MAX;DZ_MAX;DA_MAX;DL_MAX;DY_LIFTOFF;CNODE";
    public int NODE { get; set; }
    public int CNODE { get; set; } = 0;
    public string NODE_S
    {
      get
      {
        if (CNODE > 0)
        {
          return String.Format("{0} @{1}", NODE, CNODE);
        }
        else
        {
          return String.Format("{0}", NODE);
        }
      }
    }
    /// <summary>
    /// Taken from COOR_TBL, so COOR_TBL must be set before duplicates are removed or FID is read.
    /// </summary>
    public int FID
    {
      get { return COOR_TBL.COOR_FID; }
    }

    public double DY_SUS { get; set; }
    public double DX_MAX { get; set; }
    public double DY_MAX { get; set; }
    public double DZ_MAX { get; set; }

    private double dA_MAX;
    /// <summary>
    /// Axial Displacement. Positive-value means stresses accummulate AFTER the bend in question (w.r.t. flow)
    /// </summary>
    public double DA_MAX
    {
      get
      {
        return dA_MAX;
      }
      set
      {
        // Stored as a magnitude, so any sign from UpdateDADLwithSign is dropped when the value is
        // assigned here.
        dA_MAX = value.Abs();
      }
    }

    private double dL_MAX;
    /// <summary>
    /// Lateral Displacement. Positive-value means stresses accumulate BEFORE the bend in question (w.r.t. flow)
    /// </summary>
    public double DL_MAX
    {
      get
      {
        return dL_MAX;
      }
      set
      {
        // Lateral values are stored unsigned too, for the same reason.
        dL_MAX = value.Abs();
      }
    }

    public double DY_LIFTOFF { get; set; } = 0;

    public CII_COOR_TBL COOR_TBL { get; set; }

    public bool IsFlatTurnElbow { get; set; } = false;

    /// <summary>
    /// Is Vertical
    /// </summary>
    public bool IsVertical
    {
      get
      {
        // A zero-length horizontal vector means the pipe direction has no X or Z part.
        if (COOR_TBL.COOR_VH.Length == 0)
          return true;
        else
          return false;
      }
    }

    /// <summary>
    /// Is Skewed
    /// </summary>
    public bool IsSkewed
    {
      get
      {
        // Skewed only when both horizontal parts exceed 0.01. A direction along one axis is not
        // skewed.
        if (COOR_TBL.COOR_VH.X.Abs() > 0.01 && COOR_TBL.COOR_VH.Z.Abs() > 0.01)
          return true;
        else
          return false;
      }
    }

    public bool IsCNoded
    {
      get
      {
        return CNODE != 0;
      }
    }

    public string DY_SUS_S
    {
      get
      {
        // A "#" prefix marks CNODE rows. The inch unit shows two decimals and millimetres show
        // none.
        return (IsCNoded ? "#" : "") + DY_SUS.ToString(EL_PRITERO.UNIT_L == Unit_Ls.inch ? "0.00" : "0");
      }
    }
    public string DX_MAX_S
    {
      get
      {
        return (IsCNoded ? "#" : "") + DX_MAX.ToString(EL_PRITERO.UNIT_L == Unit_Ls.inch ? "0.00" : "0");
      }
    }
    public string DY_MAX_S
    {
      get
      {
        return (IsCNoded ? "#" : "") + DY_MAX.ToString(EL_PRITERO.UNIT_L == Unit_Ls.inch ? "0.00" : "0");
      }
    }
    public string DZ_MAX_S
    {
      get
      {
        return (IsCNoded ? "#" : "") + DZ_MAX.ToString(EL_PRITERO.UNIT_L == Unit_Ls.inch ? "0.00" : "0");
      }
    }
    public string DA_MAX_S
    {
      get
      {
        return (IsCNoded ? "#" : "") + DA_MAX.ToString(EL_PRITERO.UNIT_L == Unit_Ls.inch ? "0.00" : "0");
      }
    }
    public string DL_MAX_S
    {
      get
      {
        return (IsCNoded ? "#" : "") + DL_MAX.ToString(EL_PRITERO.UNIT_L == Unit_Ls.inch ? "0.00" : "0");
      }
    }
  }
}
