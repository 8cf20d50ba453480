/*
 * Holds small sealed classes that each keep one or more values in public fields and offer
 * predicate methods that test a table row (SOURCE_TBL, CII_EL_TBL, CII_SIFS_TBL, CII_COOR_TBL,
 * DB_RB_TBL, CII_RIGID_TBL, CII_BEND_TBL, REF_REST_TBL) against those values. The fields must be
 * set before a method is called, and each call reads them afresh. Several holders point to a
 * parent holder (arj to ari, asa to arz to ary, ase to asd to ary, asj to asi) and read shared
 * values such as ary.rATI through that chain. Nullable node numbers are compared in two ways:
 * either null equals null, or a null node never matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;

using System.Windows;
using HelixToolkit.Wpf;
using System.Windows.Controls;
using ADODB;
using ASSG = System.Windows.Shapes;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using PW = System.Windows;
using static RalleTro.Tools.CII_SIFS_TBL;

using RalleTro.Extensions;
using RalleTro.Tools;
using static RalleTro.Extensions.StringExtensions;
using static RalleTro.Extensions.DoubleExtensions;
using static RalleTro.Extensions.DateTimeExtensions;

using static RalleTro.Tools.EL_PRITERO;
using static RalleTro.Tools.MyFunctions;
using S_Gen.Properties;

namespace S_Gen
{
  public partial class SGen
  {
    /// <summary>
    /// Matches SOURCE_TBL rows against the captured row r0_1. Both tests require a different
    /// SOUR_COMP_NO and SOUR_CATEN equal to 100.
    /// </summary>
    private sealed class aqx
    {
      public SOURCE_TBL r0_1;

      internal bool xwp(SOURCE_TBL r)
      {
        bool result;
        // A row that shares r0_1's component number is never a match, even if its nodes agree.
        if (r.SOUR_COMP_NO != this.r0_1.SOUR_COMP_NO && r.SOUR_CATEN == 100)
        {
          int? sour_NODE = r.SOUR_NODE;
          int? sour_NODE2 = this.r0_1.SOUR_NODE2;
          // The GetValueOrDefault and HasValue pair gives nullable equality. Two nulls match, 7
          // and 7 match, but null and 0 do not, because HasValue differs.
          result = (sour_NODE.GetValueOrDefault() == sour_NODE2.GetValueOrDefault() && sour_NODE.HasValue == sour_NODE2.HasValue);
        }
        else
        {
          result = false;
        }
        return result;
      }

      /// <summary>
      /// Same test as xwp, but it compares the row's SOUR_NODE2 rather than its SOUR_NODE with
      /// r0_1.SOUR_NODE2.
      /// </summary>
      internal bool xwq(SOURCE_TBL r)
      {
        bool result;
        if (r.SOUR_COMP_NO != this.r0_1.SOUR_COMP_NO && r.SOUR_CATEN == 100)
        {
          int? sour_NODE = r.SOUR_NODE2;
          int? sour_NODE2 = this.r0_1.SOUR_NODE2;
          result = (sour_NODE.GetValueOrDefault() == sour_NODE2.GetValueOrDefault() && sour_NODE.HasValue == sour_NODE2.HasValue);
        }
        else
        {
          result = false;
        }
        return result;
      }
    }

    /// <summary>
    /// Selects the element whose EL_ID equals the G_ID held in r4_1.
    /// </summary>
    private sealed class aqy
    {
      public pr<int, int, int, double, double, double, int, int, int, double, double, double> r4_1;

      internal bool xwr(CII_EL_TBL r)
      {
        return r.EL_ID == this.r4_1.G_ID;
      }
    }

    /// <summary>
    /// Same EL_ID lookup as aqy, but keyed on the G_ID of a differently typed record.
    /// </summary>
    private sealed class aqz
    {
      public ps<int, int, int, double, double, double, int, int, int, double, double, double> r4_4;

      internal bool xws(CII_EL_TBL r)
      {
        return r.EL_ID == this.r4_4.G_ID;
      }
    }

    /// <summary>
    /// Selects CII_SIFS_TBL rows whose SIFS_REF_NODE equals the NODE held in r9_2.
    /// </summary>
    private sealed class ara
    {
      public ev<int> r9_2;

      internal bool xwt(CII_SIFS_TBL r)
      {
        return r.SIFS_REF_NODE == this.r9_2.NODE;
      }
    }

    /// <summary>
    /// Compares SIFS rows with the captured row r9_3, and with r9_5 for exclusion.
    /// </summary>
    private sealed class arb
    {
      public CII_SIFS_TBL r9_3;

      public CII_SIFS_TBL r9_5;

      internal bool xwu(CII_SIFS_TBL r)
      {
        return r.SIFS_REF_NODE == this.r9_3.SIFS_REF_NODE;
      }

      /// <summary>
      /// Gives the same result as xwu for every row.
      /// </summary>
      internal bool xwv(CII_SIFS_TBL r)
      {
        return r.SIFS_REF_NODE == this.r9_3.SIFS_REF_NODE;
      }

      internal bool xww(CII_SIFS_TBL r)
      {
        // Matches rows on r9_3's reference node but drops the row whose SIFS_ID equals r9_5's, so
        // r9_5 is excluded from its own node group.
        return r.SIFS_REF_NODE == this.r9_3.SIFS_REF_NODE && r.SIFS_ID != this.r9_5.SIFS_ID;
      }
    }

    /// <summary>
    /// Tests elements and restraints against a single node number held in sUPPNODE.
    /// </summary>
    private sealed class arc
    {
      public int sUPPNODE;

      internal bool xwx(CII_EL_TBL r)
      {
        // An element matches if either end (EL_FROM or EL_TO) is the node.
        return r.EL_FROM == this.sUPPNODE || r.EL_TO == this.sUPPNODE;
      }

      internal bool xwy(REF_REST_TBL r)
      {
        return r.REST_NODE == this.sUPPNODE;
      }
    }

    /// <summary>
    /// Selects the element whose EL_ID equals the EL_ID in r13_1.
    /// </summary>
    private sealed class ard
    {
      public pw<int, string, string, string> r13_1;

      internal bool xwz(CII_EL_TBL r)
      {
        return r.EL_ID == this.r13_1.EL_ID;
      }
    }

    /// <summary>
    /// Selects the element whose EL_ID equals the EL_ID in r13_22.
    /// </summary>
    private sealed class are
    {
      public py<int, string, string> r13_22;

      internal bool xxa(CII_EL_TBL r)
      {
        return r.EL_ID == this.r13_22.EL_ID;
      }
    }

    /// <summary>
    /// Matches elements on line number taken from r13_5 and outside diameter taken from the parent
    /// holder xxb.
    /// </summary>
    private sealed class arf
    {
      public pz<double, string, string> r13_5;

      public aqw xxb;

      internal bool xxc(CII_EL_TBL r)
      {
        // EL_OD is compared with == on doubles, so the diameters must be exactly equal. A
        // difference in the last digit fails the match.
        return r.EL_REF_LINENO == this.r13_5.EL_REF_LINENO && r.EL_OD == this.xxb.eL_OD;
      }
    }

    /// <summary>
    /// Matches elements on the reference fields held in r13_3.
    /// </summary>
    private sealed class arg
    {
      public qa<string, string, int, string, string, string> r13_3;

      internal bool xxd(CII_EL_TBL r)
      {
        // All five reference fields (schedule, line number, size, pipe spec, area) must be equal.
        return r.EL_REF_PSCH == this.r13_3.EL_REF_PSCH && r.EL_REF_LINENO == this.r13_3.EL_REF_LINENO && r.EL_REF_PSIZE == this.r13_3.EL_REF_PSIZE && r.EL_REF_PIPESPEC == this.r13_3.EL_REF_PIPESPEC && r.EL_REF_AREA == this.r13_3.EL_REF_AREA;
      }

      internal bool xxe(CII_EL_TBL r)
      {
        // Same test as xxd without EL_REF_PSCH, so every row xxd accepts also passes here, plus
        // rows whose schedule differs.
        return r.EL_REF_LINENO == this.r13_3.EL_REF_LINENO && r.EL_REF_PSIZE == this.r13_3.EL_REF_PSIZE && r.EL_REF_PIPESPEC == this.r13_3.EL_REF_PIPESPEC && r.EL_REF_AREA == this.r13_3.EL_REF_AREA;
      }
    }

    /// <summary>
    /// Tests SOURCE_TBL rows against the record r1_2 and node numbers read from the parent holder
    /// xxf.
    /// </summary>
    private sealed class arh
    {
      public pc<int?, int?, double, string, string, string, string, int, int, int, bool, double, double, double, double, double, double, int, int, string> r1_2;

      public aqw xxf;

      internal bool xxg(SOURCE_TBL r)
      {
        bool result;
        // Accepts only rows from another component whose SOUR_PSIZEN is strictly larger. Equal
        // sizes are rejected.
        if (r.SOUR_COMP_NO != this.r1_2.SOUR_COMP_NO && r.SOUR_PSIZEN > this.r1_2.SOUR_PSIZEN)
        {
          int? sour_NODE = r.SOUR_NODE;
          int node = this.xxf.nODE1;
          // A null SOUR_NODE never matches, even when nODE1 is 0, because HasValue is also
          // required.
          if (sour_NODE.GetValueOrDefault() == node && sour_NODE.HasValue)
          {
            result = true;
          }
          else
          {
            // If the first node does not match, SOUR_NODE2 is tried against the same nODE1. Either
            // end of the row is enough.
            sour_NODE = r.SOUR_NODE2;
            node = this.xxf.nODE1;
            result = (sour_NODE.GetValueOrDefault() == node && sour_NODE.HasValue);
          }
        }
        else
        {
          result = false;
        }
        return result;
      }

      internal bool xxh(SOURCE_TBL r)
      {
        int? sour_NODE = r.SOUR_NODE;
        int? sour_NODE2 = r.SOUR_NODE2;
        // Accepts rows of the same component whose two nodes are equal under nullable equality. A
        // row with both nodes null also passes.
        return sour_NODE.GetValueOrDefault() == sour_NODE2.GetValueOrDefault() && sour_NODE.HasValue == sour_NODE2.HasValue && r.SOUR_COMP_NO == this.r1_2.SOUR_COMP_NO;
      }

      internal bool xxi(SOURCE_TBL r)
      {
        int? sour_NODE = r.SOUR_NODE;
        int? sour_NODE2 = r.SOUR_NODE2;
        // Gives the same result as xxh.
        return sour_NODE.GetValueOrDefault() == sour_NODE2.GetValueOrDefault() && sour_NODE.HasValue == sour_NODE2.HasValue && r.SOUR_COMP_NO == this.r1_2.SOUR_COMP_NO;
      }

      internal bool xxj(SOURCE_TBL r)
      {
        int? sour_NODE = r.SOUR_NODE;
        int? sour_NODE2 = r.SOUR_NODE2;
        // Gives the same result as xxh.
        return sour_NODE.GetValueOrDefault() == sour_NODE2.GetValueOrDefault() && sour_NODE.HasValue == sour_NODE2.HasValue && r.SOUR_COMP_NO == this.r1_2.SOUR_COMP_NO;
      }

      internal bool xxk(SOURCE_TBL r)
      {
        int? sour_NODE = r.SOUR_NODE;
        int? sour_NODE2 = r.SOUR_NODE2;
        // Gives the same result as xxh.
        return sour_NODE.GetValueOrDefault() == sour_NODE2.GetValueOrDefault() && sour_NODE.HasValue == sour_NODE2.HasValue && r.SOUR_COMP_NO == this.r1_2.SOUR_COMP_NO;
      }

      internal bool xxl(SOURCE_TBL r)
      {
        bool result;
        // Mirror of xxg: the row must come from another component with a strictly smaller
        // SOUR_PSIZEN, and it is matched against nODE2 instead of nODE1.
        if (r.SOUR_COMP_NO != this.r1_2.SOUR_COMP_NO && r.SOUR_PSIZEN < this.r1_2.SOUR_PSIZEN)
        {
          int? sour_NODE = r.SOUR_NODE;
          int node = this.xxf.nODE2;
          if (sour_NODE.GetValueOrDefault() == node && sour_NODE.HasValue)
          {
            result = true;
          }
          else
          {
            sour_NODE = r.SOUR_NODE2;
            node = this.xxf.nODE2;
            result = (sour_NODE.GetValueOrDefault() == node && sour_NODE.HasValue);
          }
        }
        else
        {
          result = false;
        }
        return result;
      }
    }

    /// <summary>
    /// Finds three-way valve elements at node r1_1A. The class list ThreeWAYValves and the element
    /// table come from the parent xxm.
    /// </summary>
    private sealed class ari
    {
      public int r1_1A;

      public aqw xxm;

      internal bool xxn(CII_EL_TBL r)
      {
        // The element's class must be in ThreeWAYValves, and one of its ends must be r1_1A.
        return this.xxm.ThreeWAYValves.Contains(r.EL_REF_CLASS) && (r.EL_FROM == this.r1_1A || r.EL_TO == this.r1_1A);
      }

      internal IEnumerable<CII_EL_TBL> xxo(CII_EL_TBL r1)
      {
        // Applies the xxn test to every row of xxm.xvw.CII_EL_TBLs. The query is deferred, so it
        // reads r1_1A when it is enumerated.
        return from r in this.xxm.xvw.CII_EL_TBLs
               where this.xxm.ThreeWAYValves.Contains(r.EL_REF_CLASS) && (r.EL_FROM == this.r1_1A || r.EL_TO == this.r1_1A)
               select r;
      }
    }

    /// <summary>
    /// Extends ari's valve search and excludes the two elements held in r1_1B.
    /// </summary>
    private sealed class arj
    {
      public pg<CII_EL_TBL, CII_EL_TBL> r1_1B;

      public ari xxq;

      internal bool xxr(CII_EL_TBL r)
      {
        // Node and valve list are read through xxq, so they follow whatever ari currently holds.
        // An element matches only if its EL_ID differs from both EL_TBL1 and EL_TBL2.
        return this.xxq.xxm.ThreeWAYValves.Contains(r.EL_REF_CLASS) && r.EL_ID != this.r1_1B.EL_TBL1.EL_ID && r.EL_ID != this.r1_1B.EL_TBL2.EL_ID && (r.EL_FROM == this.xxq.r1_1A || r.EL_TO == this.xxq.r1_1A);
      }
    }

    /// <summary>
    /// Tests elements and SIFS rows against the source node and maximum size held in r1_12.
    /// </summary>
    private sealed class ark
    {
      public pl<double, int?, string, int, double> r1_12;

      public aqw xxs;

      public Func<CII_SIFS_TBL, bool> xxt;

      internal bool xxu(CII_EL_TBL r)
      {
        bool result;
        // Only elements with EL_REF_BRAN equal to 0 are considered.
        if (r.EL_REF_BRAN == 0)
        {
          int el_FROM = r.EL_FROM;
          int? sour_NODE = this.r1_12.SOUR_NODE;
          // A null SOUR_NODE sets atNode to false for both ends, so the element is rejected.
          bool atNode = el_FROM == sour_NODE.GetValueOrDefault() && sour_NODE.HasValue;
          if (!atNode)
          {
            el_FROM = r.EL_TO;
            sour_NODE = this.r1_12.SOUR_NODE;
            atNode = el_FROM == sour_NODE.GetValueOrDefault() && sour_NODE.HasValue;
          }
          // Accepts when EL_OD differs from the diameter derived from MAX_PSIZEN by more than 0.25
          // in inch mode or 6.4 otherwise. For example, in inch mode a gap of 0.3 passes and 0.2
          // fails.
          result = atNode && DoubleExtensions.Abs(r.EL_OD - StringExtensions.ToDouble(StringExtensions.OD(this.r1_12.MAX_PSIZEN.ToString(), EL_PRITERO.UNIT_L))) > (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 0.25 : 6.4);
        }
        else
        {
          result = false;
        }
        return result;
      }

      internal bool xxv(CII_EL_TBL r)
      {
        // First branch: EL_FROM does not match, or SOUR_NODE is null. With a null node the EL_TO
        // check below also fails, so the result is false.
        if (r.EL_FROM != this.r1_12.SOUR_NODE.GetValueOrDefault() || this.r1_12.SOUR_NODE == null)
        {
          int el_TO = r.EL_TO;
          int? sour_NODE = this.r1_12.SOUR_NODE;
          return el_TO == sour_NODE.GetValueOrDefault() && sour_NODE != null;
        }
        return true;
      }

      internal IEnumerable<CII_EL_TBL> xxw(CII_EL_TBL r1)
      {
        // Because && binds tighter than ||, each end is checked together with its own non-null
        // test. The result is every element touching SOUR_NODE, read from xxs.xvw.
        return from r in this.xxs.xvw.CII_EL_TBLs
               where r.EL_FROM == this.r1_12.SOUR_NODE.GetValueOrDefault() && this.r1_12.SOUR_NODE != null || r.EL_TO == this.r1_12.SOUR_NODE.GetValueOrDefault() && this.r1_12.SOUR_NODE != null
               select r;
      }

      internal IEnumerable<CII_EL_TBL> xxy(c<CII_EL_TBL, CII_EL_TBL> a)
      {
        // Same node test as xxw, restricted to elements with EL_REF_BRAN equal to 0.
        return from r in this.xxs.xvw.CII_EL_TBLs
               where r.EL_REF_BRAN == 0 && (r.EL_FROM == this.r1_12.SOUR_NODE.GetValueOrDefault() && this.r1_12.SOUR_NODE != null || r.EL_TO == this.r1_12.SOUR_NODE.GetValueOrDefault() && this.r1_12.SOUR_NODE != null)
               select r;
      }

      internal bool xya(CII_SIFS_TBL r)
      {
        // Requires SOUR_NODE to have a value. Nullable.Value throws InvalidOperationException when
        // it is null.
        return r.SIFS_REF_NODE == this.r1_12.SOUR_NODE.Value;
      }
    }

    /// <summary>
    /// Tests pipe elements and SIFS rows against the nullable node in r1_12A.
    /// </summary>
    private sealed class arl
    {
      public pm<int?, string, int> r1_12A;

      internal bool xyb(CII_EL_TBL r)
      {
        bool result;
        // The class must be exactly "PIPE" (case-sensitive) with EL_REF_BRAN 0. Only the EL_FROM
        // end is checked, so a pipe ending at the node is not matched.
        if (r.EL_REF_CLASS == "PIPE" && r.EL_REF_BRAN == 0)
        {
          int el_FROM = r.EL_FROM;
          int? sour_NODE = this.r1_12A.SOUR_NODE;
          result = (el_FROM == sour_NODE.GetValueOrDefault() && sour_NODE.HasValue);
        }
        else
        {
          result = false;
        }
        return result;
      }

      internal bool xyc(CII_SIFS_TBL r)
      {
        // Like ark.xya, this throws if SOUR_NODE is null.
        return r.SIFS_REF_NODE == this.r1_12A.SOUR_NODE.Value;
      }
    }

    /// <summary>
    /// Tests elements against the SIFS row r2_1 and against direction and node data read from the
    /// parent xyd.
    /// </summary>
    private sealed class arm
    {
      public CII_SIFS_TBL r2_1;

      public aqw xyd;

      internal bool xye(CII_EL_TBL r)
      {
        // An element matches when either end is r2_1's reference node.
        return r.EL_FROM == this.r2_1.SIFS_REF_NODE || r.EL_TO == this.r2_1.SIFS_REF_NODE;
      }

      internal bool xyf(CII_EL_TBL r)
      {
        int? el_REF_COMP_NO = r.EL_REF_COMP_NO;
        int? sIFS_COMP_NO = this.r2_1.SIFS_COMP_NO;
        // Requires equal nullable component numbers, the node in xyd.sIFS_REF_NODE at either end,
        // and an absolute dot product with the direction at index xyd.kk below 0.9. For example,
        // (1,0,0) against (0,1,0) gives 0 and passes, while against (1,0,0) it gives 1 and fails.
        // The value of kk is read on each call.
        return el_REF_COMP_NO.GetValueOrDefault() == sIFS_COMP_NO.GetValueOrDefault() && el_REF_COMP_NO.HasValue == sIFS_COMP_NO.HasValue && Math.Abs(r.EL_REF_VX * this.xyd.hD_VX[this.xyd.kk] + r.EL_REF_VY * this.xyd.hD_VY[this.xyd.kk] + r.EL_REF_VZ * this.xyd.hD_VZ[this.xyd.kk]) < 0.9 && (r.EL_FROM == this.xyd.sIFS_REF_NODE || r.EL_TO == this.xyd.sIFS_REF_NODE);
      }
    }

    /// <summary>
    /// Selects the bend whose BEND_ID equals the one in r3_1.
    /// </summary>
    private sealed class arn
    {
      public po<int, double, double, double, double, double, double, double, double, double, double> r3_1;

      internal bool xyg(CII_BEND_TBL r)
      {
        return r.BEND_ID == this.r3_1.BEND_ID;
      }
    }

    private sealed class aro
    {
      public pp<int, int, double> r3_4;

      /// <summary>
      /// Accepts only rows with category "BEFL" whose SOUR_NODE2 is non-null and equals NODE0.
      /// SOUR_NODE is not consulted.
      /// </summary>
      internal bool xyh(SOURCE_TBL r)
      {
        bool result;
        if (r.SOUR_CATE == "BEFL")
        {
          int? sour_NODE = r.SOUR_NODE2;
          int node = this.r3_4.NODE0;
          result = (sour_NODE.GetValueOrDefault() == node && sour_NODE.HasValue);
        }
        else
        {
          result = false;
        }
        return result;
      }

      /// <summary>
      /// Same BEND_ID lookup as arn, using the record r3_4.
      /// </summary>
      internal bool xyi(CII_BEND_TBL r)
      {
        return r.BEND_ID == this.r3_4.BEND_ID;
      }
    }

    private sealed class arq
    {
      public mr<int?, int?> r22;

      /// <summary>
      /// Accepts "SUPP" rows whose SOUR_NODE equals NODE2 under nullable equality, so two nulls
      /// also match.
      /// </summary>
      internal bool xyl(SOURCE_TBL r23)
      {
        bool result;
        if (r23.SOUR_CATE == "SUPP")
        {
          int? sour_NODE = r23.SOUR_NODE;
          int? node = this.r22.NODE2;
          result = (sour_NODE.GetValueOrDefault() == node.GetValueOrDefault() && sour_NODE.HasValue == node.HasValue);
        }
        else
        {
          result = false;
        }
        return result;
      }
    }

    /// <summary>
    /// Selects the element whose EL_ID equals the EL_ID in r1_1.
    /// </summary>
    private sealed class art
    {
      public qh<int, string, int?, string, bool, double, int, double, string, int, string> r1_1;

      internal bool xyu(CII_EL_TBL r)
      {
        return r.EL_ID == this.r1_1.EL_ID;
      }
    }

    /// <summary>
    /// Matches rigid-body catalogue rows and rigid elements against the reference data in r1_3.
    /// </summary>
    private sealed class aru
    {
      public qi<string, string, string, double> r1_3;

      internal bool xyv(DB_RB_TBL r)
      {
        // Tag, connection and size strings must all be equal, with case-sensitive comparison.
        return r.RB_TAG == this.r1_3.RIGI_REF_TAG && r.RB_CONN == this.r1_3.RIGI_REF_CONN && r.RB_PSIZE == this.r1_3.RIGI_REF_PSIZE;
      }

      internal bool xyw(DB_RB_TBL r)
      {
        // Accepts a catalogue length within 1.5 of RIGI_REF_RBL. Rows with a null RB_REF2 are
        // skipped before .Value is read.
        return r.RB_REF2 != null && Math.Abs((double)r.RB_REF2.Value - this.r1_3.RIGI_REF_RBL) < 1.5;
      }

      internal bool xyx(DB_RB_TBL r)
      {
        // Scales RIGI_REF_RBL by 25.4 (inches to millimetres) before the 1.5 tolerance. For
        // example, RBL 4 gives 101.6, so RB_REF2 from 100.2 to 103.0 (exclusive) passes. Reading
        // .Value throws if RB_REF2 is null.
        return Math.Abs((double)r.RB_REF2.Value - this.r1_3.RIGI_REF_RBL * 25.4) < 1.5;
      }

      internal bool xyy(CII_RIGID_TBL r)
      {
        // Requires RIGI_REF_RATI equal to 0 and exact equality on all four reference fields. RBL
        // is compared as a double with ==.
        return r.RIGI_REF_RATI == 0 && r.RIGI_REF_TAG == this.r1_3.RIGI_REF_TAG && r.RIGI_REF_CONN == this.r1_3.RIGI_REF_CONN && r.RIGI_REF_PSIZE == this.r1_3.RIGI_REF_PSIZE && r.RIGI_REF_RBL == this.r1_3.RIGI_REF_RBL;
      }
    }

    /// <summary>
    /// Selects the rigid element whose RIGI_ID equals the one in r2_1.
    /// </summary>
    private sealed class arw
    {
      public ql<int, int> r2_1;

      internal bool xza(CII_RIGID_TBL r)
      {
        return r.RIGI_ID == this.r2_1.RIGI_ID;
      }
    }

    /// <summary>
    /// Uses the record r3_1 to find gaskets, rigid rows and elements at its nodes.
    /// </summary>
    private sealed class arx
    {
      public qm<int, int, int> r3_1;

      internal bool xzb(SOURCE_TBL r)
      {
        bool result;
        // Accepts "GASK" rows with either node non-null and equal to r3_1.EL_TO.
        if (r.SOUR_CATE == "GASK")
        {
          int? sour_NODE = r.SOUR_NODE;
          int el_TO = this.r3_1.EL_TO;
          if (sour_NODE.GetValueOrDefault() == el_TO && sour_NODE.HasValue)
          {
            result = true;
          }
          else
          {
            sour_NODE = r.SOUR_NODE2;
            el_TO = this.r3_1.EL_TO;
            result = (sour_NODE.GetValueOrDefault() == el_TO && sour_NODE.HasValue);
          }
        }
        else
        {
          result = false;
        }
        return result;
      }

      internal bool xzc(CII_RIGID_TBL r)
      {
        return r.RIGI_ID == this.r3_1.RIGI_ID;
      }

      internal bool xzd(CII_EL_TBL r)
      {
        // Matches elements touching r3_1.EL_TO at either end.
        return r.EL_FROM == this.r3_1.EL_TO || r.EL_TO == this.r3_1.EL_TO;
      }

      internal bool xze(CII_RIGID_TBL r)
      {
        return r.RIGI_ID == this.r3_1.RIGI_ID;
      }

      internal bool xzf(CII_EL_TBL r)
      {
        // Matches elements with EL_RBAUX 0 touching r3_1.EL_FROM at either end.
        return r.EL_RBAUX == 0 && (r.EL_FROM == this.r3_1.EL_FROM || r.EL_TO == this.r3_1.EL_FROM);
      }

      internal bool xzg(CII_RIGID_TBL r)
      {
        return r.RIGI_ID == this.r3_1.RIGI_ID;
      }

      internal bool xzh(CII_RIGID_TBL r)
      {
        return r.RIGI_ID == this.r3_1.RIGI_ID;
      }
    }

    /// <summary>
    /// Root holder for the flange lookups. It keeps the node list, the rating and the owning SGen
    /// that the asa, asb, asd, ase and asf holders reach through their parent links.
    /// </summary>
    private sealed class ary
    {
      public List<int> NodesFlange;

      public int rATI;

      public SGen xzi;

      internal bool xzj(CII_EL_TBL r)
      {
        // Accepts "FPFL" elements with neither end in NodesFlange. List.Contains scans the list,
        // so cost grows with its length.
        return r.EL_REF_CLASS == "FPFL" && !this.NodesFlange.Contains(r.EL_FROM) && !this.NodesFlange.Contains(r.EL_TO);
      }
    }

    /// <summary>
    /// Selects the element whose EL_ID equals r1_1's. It keeps the link xzk so that asa can reach
    /// rATI.
    /// </summary>
    private sealed class arz
    {
      public qn<int, int, double, double, string> r1_1;

      public ary xzk;

      internal bool xzl(CII_EL_TBL r)
      {
        return r.EL_ID == this.r1_1.EL_ID;
      }
    }

    private sealed class asa
    {
      public CII_EL_TBL r1_1A;

      public arz xzm;

      /// <summary>
      /// Catalogue rows must be tagged "FLG" with connection "SO" and a non-null RB_REF2, match the
      /// element's size, and match the rating read through xzm.xzk.
      /// </summary>
      internal bool xzn(DB_RB_TBL r)
      {
        return r.RB_TAG == "FLG" && r.RB_CONN == "SO" && r.RB_REF2 != null && r.RB_PSIZE == this.r1_1A.EL_REF_PSIZE && r.RB_RATI == this.xzm.xzk.rATI;
      }

      /// <summary>
      /// xzo and xzp find the coordinate rows of the element's FROM and TO nodes respectively.
      /// </summary>
      internal bool xzo(CII_COOR_TBL r)
      {
        return r.COOR_NODE == this.r1_1A.EL_FROM;
      }

      internal bool xzp(CII_COOR_TBL r)
      {
        return r.COOR_NODE == this.r1_1A.EL_TO;
      }
    }

    private sealed class asb
    {
      public qq<int, int, double, string, int, int, int, double, string, int, int, int, double, double, double, string> r2_1;

      public ary xzq;

      /// <summary>
      /// Same catalogue test as asa.xzn, but sized by PSIZE1 from r2_1.
      /// </summary>
      internal bool xzr(DB_RB_TBL r)
      {
        return r.RB_TAG == "FLG" && r.RB_CONN == "SO" && r.RB_REF2 != null && r.RB_PSIZE == this.r2_1.PSIZE1 && r.RB_RATI == this.xzq.rATI;
      }

      internal bool xzs(CII_BEND_TBL r)
      {
        return r.BEND_ID == this.r2_1.BEND_ID;
      }

      /// <summary>
      /// xzt and xzu pick the two elements named by EL_ID1 and EL_ID2.
      /// </summary>
      internal bool xzt(CII_EL_TBL r)
      {
        return r.EL_ID == this.r2_1.EL_ID1;
      }

      internal bool xzu(CII_EL_TBL r)
      {
        return r.EL_ID == this.r2_1.EL_ID2;
      }
    }

    private sealed class asd
    {
      public qu<int, int, double, string, int, int, string, double, double, string> r3_1;

      public ary xzx;

      internal bool xzy(CII_EL_TBL r)
      {
        return r.EL_ID == this.r3_1.EL_ID;
      }

      internal bool xzz(CII_EL_TBL r)
      {
        // Finds neighbours of r3_1's element: a different EL_ID, any class except "REFL", and a
        // shared end node in any of the four from/to combinations.
        return r.EL_ID != this.r3_1.EL_ID && r.EL_REF_CLASS != "REFL" && (r.EL_FROM == this.r3_1.EL_FROM || r.EL_FROM == this.r3_1.EL_TO || r.EL_TO == this.r3_1.EL_FROM || r.EL_TO == this.r3_1.EL_TO);
      }

      internal bool yaa(DB_RB_TBL r)
      {
        return r.RB_TAG == "FLG" && r.RB_CONN == "SO" && r.RB_REF2 != null && r.RB_PSIZE == this.r3_1.PSIZE1 && r.RB_RATI == this.xzx.rATI;
      }
    }

    /// <summary>
    /// Holds a neighbour element r3_1A and a second size pSIZE2. The rating and the SGen tables
    /// come through yab.xzx.
    /// </summary>
    private sealed class ase
    {
      public CII_EL_TBL r3_1A;

      public string pSIZE2;

      public asd yab;

      internal bool yac(CII_COOR_TBL r)
      {
        return r.COOR_NODE == this.r3_1A.EL_FROM;
      }

      internal bool yad(DB_RB_TBL r)
      {
        // Flange catalogue test like the others, sized by pSIZE2 instead of a field of the parent
        // record.
        return r.RB_TAG == "FLG" && r.RB_CONN == "SO" && r.RB_REF2 != null && r.RB_PSIZE == this.pSIZE2 && r.RB_RATI == this.yab.xzx.rATI;
      }

      internal bool yae(CII_COOR_TBL r)
      {
        return r.COOR_NODE == this.r3_1A.EL_TO;
      }

      internal bool yaf(CII_COOR_TBL r)
      {
        return r.COOR_NODE == this.r3_1A.EL_FROM;
      }

      internal IEnumerable<CII_COOR_TBL> yag(CII_COOR_TBL r1)
      {
        // Deferred query over the owning SGen's CII_COOR_TBLs for the TO node of r3_1A. It gives
        // the same rows as yae would select.
        return from r in this.yab.xzx.xzi.CII_COOR_TBLs
               where r.COOR_NODE == this.r3_1A.EL_TO
               select r;
      }
    }

    /// <summary>
    /// Handles three sizes and elements, labelled A, B and C, from one record r4_1. Each size gets
    /// a catalogue test and each element an EL_ID lookup, all sharing yai.rATI.
    /// </summary>
    private sealed class asf
    {
      public ri<int, int?, int, double, string, int, int, int, double, string, int, int, int, double, string, int, int, double, double, double, string> r4_1;

      public ary yai;

      internal bool yaj(DB_RB_TBL r)
      {
        return r.RB_TAG == "FLG" && r.RB_CONN == "SO" && r.RB_REF2 != null && r.RB_PSIZE == this.r4_1.PSIZE_A && r.RB_RATI == this.yai.rATI;
      }

      internal bool yak(CII_EL_TBL r)
      {
        return r.EL_ID == this.r4_1.EL_ID_A;
      }

      internal bool yal(DB_RB_TBL r)
      {
        return r.RB_TAG == "FLG" && r.RB_CONN == "SO" && r.RB_REF2 != null && r.RB_PSIZE == this.r4_1.PSIZE_B && r.RB_RATI == this.yai.rATI;
      }

      internal bool yam(CII_EL_TBL r)
      {
        return r.EL_ID == this.r4_1.EL_ID_B;
      }

      internal bool yan(DB_RB_TBL r)
      {
        return r.RB_TAG == "FLG" && r.RB_CONN == "SO" && r.RB_REF2 != null && r.RB_PSIZE == this.r4_1.PSIZE_C && r.RB_RATI == this.yai.rATI;
      }

      internal bool yao(CII_EL_TBL r)
      {
        return r.EL_ID == this.r4_1.EL_ID_C;
      }
    }

    private sealed class ash
    {
      public string cATE;

      internal bool yas(SOURCE_TBL r)
      {
        // Keeps rows of category cATE whose SOUR_CONTENTS does not contain cATE. string.Contains
        // is ordinal and case-sensitive.
        return r.SOUR_CATE == this.cATE && !r.SOUR_CONTENTS.Contains(this.cATE);
      }
    }

    /// <summary>
    /// Shared node sets and the coordinate unit used by asj's proximity tests.
    /// </summary>
    private sealed class asi
    {
      public List<int> nODEsAll;

      public IEnumerable<int> nODEsFLFace;

      public string uNITS_CO_ORDS;

      internal bool yat(REF_REST_TBL r)
      {
        // Keeps restraints whose node is not in nODEsAll.
        return !this.nODEsAll.Contains(r.REST_NODE);
      }
    }

    private sealed class asj
    {
      public rn<REF_REST_TBL, int, double, double, double, double> r1_1;

      public asi yau;

      internal bool yav(CII_COOR_TBL r)
      {
        // Accepts flange-face nodes other than OldNode whose Dis to r1_1's point is below a
        // size-based radius: 0.5 times PSIZEN for "INCH", otherwise 12.7 times PSIZEN. For
        // example, size 6 gives 3 or 76.2. Enumerable.Contains enumerates nODEsFLFace on every
        // call.
        return this.yau.nODEsFLFace.Contains(r.COOR_NODE) && r.COOR_NODE != this.r1_1.OldNode && Dis(r.COOR_X, r.COOR_Y, r.COOR_Z, this.r1_1.COOR_X, this.r1_1.COOR_Y, this.r1_1.COOR_Z) < ((this.yau.uNITS_CO_ORDS == "INCH") ? (0.5 * this.r1_1.COOR_REF_PSIZEN) : (12.7 * this.r1_1.COOR_REF_PSIZEN));
      }

      internal double yaw(CII_COOR_TBL r)
      {
        // Returns the same Dis value that yav compares against its radius.
        return Dis(r.COOR_X, r.COOR_Y, r.COOR_Z, this.r1_1.COOR_X, this.r1_1.COOR_Y, this.r1_1.COOR_Z);
      }
    }

    private sealed partial class asl
    {
      /// <summary>
      /// Fields and delegates set by the caller before the methods of this partial class are used.
      /// </summary>
      public string cO_ORDS;

      public string cO_UNITS;

      public int dEL_NODE;

      public List<int> aVAIL_COMP_NO;

      public double x1;

      public double y1;

      public double z1;

      public List<int> _del_COMP_NO;

      public IEnumerable<sp<int, int?, int?>> rs11_12;

      public string cOMP_PCF_FLUID;

      public string cOMP_PCF_LINE;

      public string cOMP_PCF_AREA;

      public string cOMP_PCF_RATI;

      public Func<d<c<MERG_TBL, CII_COOR_TBL>, CII_COOR_TBL>, bool> yay;

      public Predicate<CII_COOR_TBL> yaz;

      public Func<SOURCE_TBL, bool> yba;

      public Func<CII_COOR_TBL, bool> ybb;

      public Func<CII_COOR_TBL, bool> ybc;

      public Func<CII_COOR_TBL, bool> ybd;

      public Func<CII_COOR_TBL, bool> ybe;

      internal bool ybf(c<CII_COOR_TBL, CII_COOR_TBL> a)
      {
        // COOR_NODE of r1 below that of r2 keeps each pair once and excludes self-pairs. The
        // tolerance is 1.0 for "MM", otherwise 1/25.4, which is 1 mm expressed in inches.
        return a.r1.COOR_NODE < a.r2.COOR_NODE && Dis(a.r1.COOR_X, a.r1.COOR_Y, a.r1.COOR_Z, a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z) < ((this.cO_ORDS == "MM") ? 1.0 : 0.03937007874015748);
      }
    }
  }
}
