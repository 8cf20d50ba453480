/*
 * Fills an SPDF's design data from line, pipe and insulation specification tables and can write
 * that data into the PDF's attributes. It also compares bend and reducer nodes against isometric
 * sources to find which nodes have changed. UpdateDesignData first completes and normalizes the
 * '|'-separated LINE_NO5 entries. It then picks one line spec row for each entry and appends that
 * row's values to parallel '|'-separated fields, ordered like the sorted entries. GetChangedBends
 * and GetChangedReducers start from every node, build and process one SGenM per SPDF that has an
 * ISO source, cache it on that SPDF, and drop any node that one of them matches.
 */
using RalleTro.Extensions;
using RalleTro.S_GenM;
using RalleTro.Tools;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

#nullable enable
namespace RalleTro;

public partial class SPDF
{
  /// <summary>
  /// Returns false at once when LINE_NOs is empty, leaving LINE_NO5 unchanged and skipping the
  /// save. When the line spec list is null or empty, the lookup is skipped but the save still runs,
  /// and the result is false.
  /// </summary>
  public bool UpdateDesignData(
    List<S_LINE_SPEC_TBL> s_LINE_SPEC_TBLs,
    List<S_PIPE_SPEC_TBL> s_PIPE_SPEC_TBLs,
    List<S_INSUL_SPEC_TBL> s_INSUL_SPEC_TBLs,
    List<DB_MATL_TBL> dB_MATL_TBLs,
    string uNIT_P,
    string uNIT_T,
    string uNIT_D,
    bool isAreaUsed,
    bool isPipeSpecUsed,
    bool isSave)
  {
    // The units are assigned before any early return, so they change even when the method returns
    // false.
    this.Unit_P = uNIT_P;
    this.Unit_T = uNIT_T;
    this.Unit_D = uNIT_D;
    bool isLineSpecFound = false;
    if (s_LINE_SPEC_TBLs != null && s_LINE_SPEC_TBLs.Count > 0)
    {
      if (this.LINE_NOs.Count == 0)
        return false;
      int index1 = 0;
      // LINE_NO5 holds entries separated by '|'. Each entry splits on '-' into area, fluid, line,
      // class and NPS, and '^' encodes a '-' inside a field so that it survives the split.
      List<string> lineNo5s = StringExtensions.Split2(this.LINE_NO5, "|").ToList<string>();
      int count = lineNo5s.Count;
      for (index1 = 0; index1 < count; ++index1)
      {
        string[] entryFields = StringExtensions.Split2(lineNo5s[index1], "-");
        string newAREA = entryFields[0];
        string newFLUID = entryFields[1];
        string newLINE = entryFields[2].Replace('^', '-');
        string newCLASS = entryFields[3];
        string newNPS = entryFields[4];
        // The first pass fills a class only when pipe specs are not used and the class is "N/A" or
        // "_". Entries that already carry a class are left as they are.
        if (!isPipeSpecUsed && (newCLASS == "N/A" || newCLASS == "_"))
        {
          if (isAreaUsed)
          {
            // The class is taken only if the rows matching unit, fluid and line agree on exactly
            // one distinct class. Zero or several candidates leave the entry unchanged.
            List<string> lineClasses = s_LINE_SPEC_TBLs.Where<S_LINE_SPEC_TBL>(r => r.UNIT == newAREA && r.FLUID == newFLUID && r.LINE == newLINE).Select<S_LINE_SPEC_TBL, string>(r => r.CLASS).Distinct<string>().ToList<string>();
            if (lineClasses.Count<string>() == 1)
              lineNo5s[index1] = $"{newAREA}-{newFLUID}-{newLINE.Replace('-', '^')}-{lineClasses.First<string>().Replace('-', '^')}-{newNPS}";
          }
          else
          {
            // Without areas the unit is ignored, so the rows must yield exactly one distinct class
            // and unit pair. For example, class B1 in units U1 and U2 counts as two pairs and
            // fills nothing. A placeholder area then takes that pair's unit, and a real area is
            // kept.
            var classAreaPairs = s_LINE_SPEC_TBLs.Where<S_LINE_SPEC_TBL>(r => r.FLUID == newFLUID && r.LINE == newLINE).Select(r => new { r.CLASS, r.UNIT }).Distinct().ToList();
            if (classAreaPairs.Count() == 1)
            {
              if (newAREA == "_" || newAREA == "N/A")
                newAREA = classAreaPairs.First().UNIT;
              lineNo5s[index1] = $"{newAREA}-{newFLUID}-{newLINE.Replace('-', '^')}-{classAreaPairs.First().CLASS.Replace('-', '^')}-{newNPS}";
            }
          }
        }
      }
      // Trimming, upper-casing and removing duplicates collapse entries that resolved to the same
      // text before they are sorted.
      this.LINE_NO5 = string.Join("|", lineNo5s.Select<string, string>(r => r.Trim().ToUpper()).Distinct<string>().OrderBy<string, string>(r => r));
      string newLineNo5 = "";
      index1 = 0;
      // index1 is 1 for the first entry, and every field below uses index1 == 1 to drop its
      // previous value. Each field therefore ends with one '|'-separated value per entry, in this
      // sorted order.
      foreach (string lineNo5 in StringExtensions.Split2(this.LINE_NO5, "|").OrderBy<string, string>(r => r))
      {
        S_LINE_SPEC_TBL s_lineSpecTbl = null;
        ++index1;
        string[] lineFields = StringExtensions.Split2(lineNo5, "-");
        string lineAreaNo = lineFields[0];
        string newFLUID = lineFields[1];
        string newLINE = lineFields[2].Replace('^', '-');
        string lineClass = lineFields[3].Replace('^', '-');
        string newNPS = lineFields[4];
        // isAreaUsed decides whether the row's UNIT must also equal the entry's area.
        List<S_LINE_SPEC_TBL> lineSpecRows = !isAreaUsed ? s_LINE_SPEC_TBLs.Where<S_LINE_SPEC_TBL>(r => r.FLUID == newFLUID && r.LINE == newLINE).ToList<S_LINE_SPEC_TBL>() : s_LINE_SPEC_TBLs.Where<S_LINE_SPEC_TBL>(r => r.UNIT == lineAreaNo && r.FLUID == newFLUID && r.LINE == newLINE).ToList<S_LINE_SPEC_TBL>();
        // When several rows match, the one with the largest PSIZE as parsed by ToInt32 wins. With
        // pipe specs used, the row's class must also equal the entry's class; otherwise the class
        // is ignored.
        if (isPipeSpecUsed)
          s_lineSpecTbl = lineSpecRows.Where<S_LINE_SPEC_TBL>(r => r.CLASS == lineClass).OrderByDescending<S_LINE_SPEC_TBL, int>(r => r.PSIZE.ToInt32()).FirstOrDefault<S_LINE_SPEC_TBL>();
        else
          s_lineSpecTbl = lineSpecRows.OrderByDescending<S_LINE_SPEC_TBL, int>(r => r.PSIZE.ToInt32()).FirstOrDefault<S_LINE_SPEC_TBL>();
        if (s_lineSpecTbl != null)
        {
          if (newLineNo5 != "")
            newLineNo5 += "|";
          // An entry rebuilt from its row writes N/A for an empty or "_" unit or class and for an
          // empty NPS, and encodes '-' in line and class back as '^'. Unmatched entries keep their
          // own text.
          newLineNo5 = $"{newLineNo5}{(!(s_lineSpecTbl.UNIT == "" || s_lineSpecTbl.UNIT == "_") ? s_lineSpecTbl.UNIT : "N/A")}-{s_lineSpecTbl.FLUID}-{s_lineSpecTbl.LINE.Replace('-', '^')}-{(!(s_lineSpecTbl.CLASS == "" || s_lineSpecTbl.CLASS == "_") ? s_lineSpecTbl.CLASS.Replace('-', '^') : "N/A")}-{(s_lineSpecTbl.NPS != "" ? s_lineSpecTbl.NPS : "N/A")}";
        }
        else
        {
          if (newLineNo5 != "")
            newLineNo5 += "|";
          newLineNo5 += lineNo5;
        }
        if (s_lineSpecTbl != null)
        {
          this.INSUL_SPEC = (index1 == 1 ? "" : this.INSUL_SPEC + "|") + s_lineSpecTbl.ITCODE;
          this.LINE_SG = (index1 == 1 ? "" : this.LINE_SG + "|") + s_lineSpecTbl.T_SG;
          this.OPER_TEMP = (index1 == 1 ? "" : this.OPER_TEMP + "|") + s_lineSpecTbl.OPER_TEMP;
          this.OPER_PRESS = (index1 == 1 ? "" : this.OPER_PRESS + "|") + s_lineSpecTbl.OPER_PRESS;
          this.DGN_TEMP = (index1 == 1 ? "" : this.DGN_TEMP + "|") + s_lineSpecTbl.DGN_TEMP;
          this.DGN_PRESS = (index1 == 1 ? "" : this.DGN_PRESS + "|") + s_lineSpecTbl.DGN_PRESS;
          this.LINE_PID = (index1 == 1 ? "" : this.LINE_PID + "|") + s_lineSpecTbl.PID;
          this.LINE_NOTEFOR_ISO = (index1 == 1 ? "" : this.LINE_NOTEFOR_ISO + "|") + s_lineSpecTbl.NOTEFOR_ISO;
          this.LINE_FROM = (index1 == 1 ? "" : this.LINE_FROM + "|") + s_lineSpecTbl.FROM_P;
          this.LINE_TO = (index1 == 1 ? "" : this.LINE_TO + "|") + s_lineSpecTbl.TO_P;
          this.LINE_RATING = (index1 == 1 ? "" : this.LINE_RATING + "|") + s_lineSpecTbl.LINE_RATING;
          this.LINE_PHASE = (index1 == 1 ? "" : this.LINE_PHASE + "|") + s_lineSpecTbl.PHASE;
          this.TEST_PRESS = (index1 == 1 ? "" : this.TEST_PRESS + "|") + s_lineSpecTbl.TEST_HYD;
          this.TEST_FLAG = (index1 == 1 ? "" : this.TEST_FLAG + "|") + s_lineSpecTbl.TEST_FLAG;
          // TBD stays when no pipe spec row has the row's CLASS and PSIZE. The material alone also
          // stays TBD when the material code has no DB_MATL_TBL row.
          string pipeMatl = "TBD";
          string pipeSch = "TBD";
          string pipeCA = "TBD";
          S_PIPE_SPEC_TBL eq = s_PIPE_SPEC_TBLs.Where<S_PIPE_SPEC_TBL>(r => r.PIPE_PIPESPEC == s_lineSpecTbl.CLASS && r.PIPE_PSIZE == s_lineSpecTbl.PSIZE).FirstOrDefault<S_PIPE_SPEC_TBL>();
          if (eq != null)
          {
            int pipeMatcode = eq.PIPE_MATCODE;
            pipeSch = eq.PIPE_PSCH;
            pipeCA = eq.PIPE_CA.ToString();
            DB_MATL_TBL dbMatlTbl = dB_MATL_TBLs.Where<DB_MATL_TBL>(r => r.MATL_ID == pipeMatcode).FirstOrDefault<DB_MATL_TBL>();
            if (dbMatlTbl != null)
              pipeMatl = dbMatlTbl.MATL_C2_DESC.Replace("(" + pipeMatcode.ToString() + ")", "");
          }
          this.PIPE_MATL = (index1 == 1 ? "" : this.PIPE_MATL + "|") + pipeMatl;
          this.PIPE_SCH = (index1 == 1 ? "" : this.PIPE_SCH + "|") + pipeSch;
          this.PIPE_CA = (index1 == 1 ? "" : this.PIPE_CA + "|") + pipeCA;
          string itthk = "";
          double insulThk = 0.0;
          double den = 0.0;
          // Thickness and density come back through ref. If ReturnInsulMatlnThk leaves them
          // unchanged, their 0.0 start values are written.
          S_INSUL_SPEC_TBL.ReturnInsulMatlnThk(s_INSUL_SPEC_TBLs, s_lineSpecTbl.PSIZE, s_lineSpecTbl.ITCODE, s_lineSpecTbl.OPER_TEMP_MAX, s_lineSpecTbl.OPER_TEMP_MIN, s_lineSpecTbl.HOLD_TEMP, ref itthk, ref insulThk, ref den);
          this.INSUL_THK = (index1 == 1 ? "" : this.INSUL_THK + "|") + insulThk.ToString();
          this.INSUL_DEN = (index1 == 1 ? "" : this.INSUL_DEN + "|") + den.ToString();
          isLineSpecFound = true;
        }
        else
        {
          // Writes N/A into each of the same fields the matched branch fills, so every field keeps
          // one value per entry.
          this.LINE_SG = (index1 == 1 ? "" : this.LINE_SG + "|") + "N/A";
          this.INSUL_SPEC = (index1 == 1 ? "" : this.INSUL_SPEC + "|") + "N/A";
          this.OPER_TEMP = (index1 == 1 ? "" : this.OPER_TEMP + "|") + "N/A";
          this.OPER_PRESS = (index1 == 1 ? "" : this.OPER_PRESS + "|") + "N/A";
          this.DGN_TEMP = (index1 == 1 ? "" : this.DGN_TEMP + "|") + "N/A";
          this.DGN_PRESS = (index1 == 1 ? "" : this.DGN_PRESS + "|") + "N/A";
          this.LINE_PID = (index1 == 1 ? "" : this.LINE_PID + "|") + "N/A";
          this.LINE_NOTEFOR_ISO = (index1 == 1 ? "" : this.LINE_NOTEFOR_ISO + "|") + "N/A";
          this.LINE_FROM = (index1 == 1 ? "" : this.LINE_FROM + "|") + "N/A";
          this.LINE_TO = (index1 == 1 ? "" : this.LINE_TO + "|") + "N/A";
          this.PIPE_MATL = (index1 == 1 ? "" : this.PIPE_MATL + "|") + "N/A";
          this.PIPE_SCH = (index1 == 1 ? "" : this.PIPE_SCH + "|") + "N/A";
          this.PIPE_CA = (index1 == 1 ? "" : this.PIPE_CA + "|") + "N/A";
          this.INSUL_THK = (index1 == 1 ? "" : this.INSUL_THK + "|") + "N/A";
          this.LINE_RATING = (index1 == 1 ? "" : this.LINE_RATING + "|") + "N/A";
          this.LINE_PHASE = (index1 == 1 ? "" : this.LINE_PHASE + "|") + "N/A";
          this.INSUL_DEN = (index1 == 1 ? "" : this.INSUL_DEN + "|") + "N/A";
          this.TEST_PRESS = (index1 == 1 ? "" : this.TEST_PRESS + "|") + "N/A";
          this.TEST_FLAG = (index1 == 1 ? "" : this.TEST_FLAG + "|") + "N/A";
          // isLineSpecFound is overwritten on every entry, so the result reports only whether the last entry
          // in sorted order found a line spec row.
          isLineSpecFound = false;
        }
      }
      // The rebuilt entries are normalized the same way as after the first pass: trimmed,
      // upper-cased, made distinct and sorted.
      this.LINE_NO5 = string.Join("|", StringExtensions.Split2(newLineNo5, "|").Select<string, string>(r => r.Trim().ToUpper()).Distinct<string>().OrderBy<string, string>(r => r));
      // IsTobeUpdated marks unsaved changes, and it is cleared only after a save below reports
      // success.
      this.IsTobeUpdated = true;
    }
    if (isSave)
    {
      // The PDF at Path_sPDF is opened and every attribute is written through the shared isDone
      // flag. The pending flag is cleared only when isDone is true after PDFSaveClose.
      PdfDocument pdfDocument = PdfReader.Open(this.Path_sPDF);
      bool isDone = false;
      this.SetAttribute(pdfDocument, SPDF.KeyValues.LINE_NO5.ToString(), this.LINE_NO5, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.LINE_AREA.ToString(), this.LINE_AREA, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.LINE_NO.ToString(), this.LINE_NO, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.LINE_CLASS.ToString(), this.LINE_CLASS, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.NPS.ToString(), this.LINE_NPS, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.PRJ_NAME.ToString(), this.PRJ_NAME, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.LINE_SG.ToString(), this.LINE_SG, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.INSUL_SPEC.ToString(), this.INSUL_SPEC, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.OPER_TEMP.ToString(), this.OPER_TEMP, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.OPER_PRESS.ToString(), this.OPER_PRESS, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.DGN_TEMP.ToString(), this.DGN_TEMP, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.DGN_PRESS.ToString(), this.DGN_PRESS, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.LINE_PID.ToString(), this.LINE_PID, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.LINE_NOTEFOR_ISO.ToString(), this.LINE_NOTEFOR_ISO, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.LINE_FROM.ToString(), this.LINE_FROM, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.LINE_TO.ToString(), this.LINE_TO, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.PIPE_MATL.ToString(), this.PIPE_MATL, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.PIPE_SCH.ToString(), this.PIPE_SCH, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.PIPE_CA.ToString(), this.PIPE_CA, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.INSUL_THK.ToString(), this.INSUL_THK, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.LINE_PHASE.ToString(), this.LINE_PHASE, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.LINE_RATING.ToString(), this.LINE_RATING.ToString(), ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.INSUL_DEN.ToString(), this.INSUL_DEN, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.TEST_PRESS.ToString(), this.TEST_PRESS, ref isDone);
      this.SetAttribute(pdfDocument, SPDF.KeyValues.TEST_FLAG.ToString(), this.TEST_FLAG, ref isDone);
      // The COMPANY attribute comes from MyLicense rather than from this instance.
      this.SetAttribute(pdfDocument, SPDF.KeyValues.COMPANY.ToString(), MyLicense.Company.ToString(), ref isDone);
      this.PDFSaveClose(pdfDocument, ref isDone);
      if (isDone)
        this.IsTobeUpdated = false;
    }
    return isLineSpecFound;
  }

  /// <summary>
  /// Wraps the single SPDF in a list. If it has no ISO source, no node can match, so every bend
  /// node is returned.
  /// </summary>
  public static List<int> GetChangedBends(
    Unit_Ls cOOR_UNIT_L,
    List<int> bendNodes,
    List<CII_COOR_TBL> cII_COOR_TBLs,
    List<CII_EL_TBL> cII_EL_TBLs,
    SPDF _sPDF)
  {
    List<SPDF> sPdFs = new List<SPDF>();
    sPdFs.Add(_sPDF);
    return SPDF.GetChangedBends(cOOR_UNIT_L, bendNodes, cII_COOR_TBLs, cII_EL_TBLs, sPdFs);
  }

  public static List<int> GetChangedBends(
    Unit_Ls cOOR_UNIT_L,
    List<int> bendNodes,
    List<CII_COOR_TBL> cII_COOR_TBLs,
    List<CII_EL_TBL> cII_EL_TBLs,
    List<SPDF> sPDFs)
  {
    // This factor is handed to the elbow matching: 25.4 when the unit value is 0, otherwise 1.0.
    double num1 = cOOR_UNIT_L == 0 ? 25.4 : 1.0;
    List<int> list = new List<int>();
    // The result starts as the full node list, so nodes that nothing matches are reported as
    // changed. With no SPDFs at all the result stays empty.
    if (sPDFs.Count > 0)
      list.AddRange((IEnumerable<int>) bendNodes);
    // The join chain runs from the node to its coordinate row, then to an element with EL_BENDAUX
    // > 0 whose EL_TO is that node, then to the element whose EL_ID is one higher. v1 and v2 are
    // the reference vectors of those two elements. Nodes lacking such rows produce no tuples and
    // stay in the result.
    var anonymousTypes = bendNodes
      .Join(cII_COOR_TBLs, r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
      .Join(cII_EL_TBLs.Where<CII_EL_TBL>(r => r.EL_BENDAUX > 0), a => a.r2.COOR_NODE, r3 => r3.EL_TO, (a, r3) => new { a, r3 })
      .Join(cII_EL_TBLs, a => a.r3.EL_ID + 1, r4 => r4.EL_ID, (a, r4) => new
      {
        b = a.a.r2,
        v1 = new Vector3D(a.r3.EL_REF_VX, a.r3.EL_REF_VY, a.r3.EL_REF_VZ),
        v2 = new Vector3D(r4.EL_REF_VX, r4.EL_REF_VY, r4.EL_REF_VZ)
      });
    foreach (var data2 in anonymousTypes)
    {
      foreach (SPDF sPdf in sPDFs.Where<SPDF>(r => r.IsWithISOSource))
      {
        // The SGenM is created and processed only once per SPDF and kept on that instance. Later
        // calls with the same SPDF objects reuse its processed state.
        if (sPdf.sGenM == null)
        {
          sPdf.sGenM = new SGenM(sPdf.NorthDir)
          {
            ISOSource = sPdf.ISOSource,
            ISOTYPE = sPdf.ISOTYPE,
            FILE_ID = sPdf.FILE_ID
          };
          sPdf.sGenM.Process(sPdf.ORIREST, sPdf.FILE_ID);
        }
        if (sPdf.sGenM.GetMatchingElbowPerSizenCoordinates(data2.b, data2.v1, data2.v2, num1))
        {
          // Remove drops one occurrence of the node. The break stops at the first SPDF that
          // matches, so later sources are not consulted for this tuple.
          list.Remove(data2.b.COOR_NODE);
          break;
        }
      }
    }
    return list;
  }

  public static List<int> GetChangedReducers(
    Unit_Ls cOOR_UNIT_L,
    List<int> reducerNodes,
    List<CII_COOR_TBL> cII_COOR_TBLs,
    List<SPDF> sPDFs)
  {
    // The same factor as for bends: 25.4 when the unit value is 0, otherwise 1.0.
    double num1 = cOOR_UNIT_L == 0 ? 25.4 : 1.0;
    List<int> list = new List<int>();
    if (sPDFs.Count > 0)
      list.AddRange((IEnumerable<int>) reducerNodes);
    // Reducers need only their coordinate row; there is no element join. Nodes without a
    // coordinate row are never checked and stay in the result.
    var anonymousTypes = reducerNodes.Join(cII_COOR_TBLs, r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => new
    {
      b = r2
    });
    foreach (var data2 in anonymousTypes)
    {
      foreach (SPDF sPdf in sPDFs.Where<SPDF>(r => r.IsWithISOSource))
      {
        if (sPdf.sGenM == null)
        {
          sPdf.sGenM = new SGenM(sPdf.NorthDir)
          {
            ISOSource = sPdf.ISOSource,
            ISOTYPE = sPdf.ISOTYPE,
            FILE_ID = sPdf.FILE_ID
          };
          sPdf.sGenM.Process(sPdf.ORIREST, sPdf.FILE_ID);
        }
        // A match by size and coordinates removes the node, so only reducers that no ISO source
        // matches are returned.
        if (sPdf.sGenM.GetMatchingReducerPerSizenCoordinates(data2.b, num1))
        {
          list.Remove(data2.b.COOR_NODE);
          break;
        }
      }
    }
    return list;
  }

  public static void UpdateComboBoxforsPDFs(ComboBox cmbsPDF, List<SPDF> sPDFs)
  {
    // Delegates to the overload with an empty list of ints.
    SPDF.UpdateComboBoxforsPDFs(cmbsPDF, sPDFs, new List<int>());
  }
}
