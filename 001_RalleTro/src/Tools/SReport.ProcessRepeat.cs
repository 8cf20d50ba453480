/*
 * Reads a sectioned report text into the typed row lists held by SReport. Each section starts at a
 * line beginning with four asterisks, and the exact header text picks the column-name list. Each
 * following semicolon-separated row becomes a new object whose fields or properties are set by
 * reflection, converted to int, double, bool or string according to the member's type. Several
 * sections look up lists filled by earlier sections, such as coordinates, elements and restraints,
 * so the order of sections in the text matters. Once every section is read, a fixed chain of
 * static helpers and instance routines derives further tables, links loads, applies
 * license-dependent adjustments and finally sets isCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows.Media.Media3D;

using System.Windows;

using System.Windows.Threading;

using Microsoft.WindowsAPICodePack.Dialogs;


using RalleTro.Extensions;
using System.Xml.Linq;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Parses strData into this instance's tables. fILE_ID is stamped on most row types as
        /// their file id. name_SPDF2 is copied onto every LOADS_TBL row as ISONAME. isCompleted is
        /// set to true only as the very last statement, so if any earlier step throws, it keeps the
        /// value the caller passed in. isforExoStructure is passed to the loads update near the end
        /// and also switches FUNITS2 to kN or kip.
        /// </summary>
        public void Process(string strData, string name_SPDF2, int fILE_ID, ref bool isCompleted, bool isforExoStructure = false)
        {
            string aLine;
            // aVs holds every line of the input, and aRows holds the indices of the header lines
            // in aVs, in ascending order.
            List<string> aVs = new List<string>();
            List<int> aRows = new List<int>();


            // aKeyvalues holds the member names for the current section and aKeyvalues2 holds the
            // values of the current row. Position j in one list pairs with position j in the
            // other.
            List<string> aKeyvalues = new List<string>();
            List<string> aKeyvalues2 = new List<string>();
            // Reflection handles reused by every section. Each lookup is by the exact member name
            // taken from the key list.
            FieldInfo aField1;
            PropertyInfo aPro;

            // First data row of the CONFIG section; only the CONFIG case uses it.
            int aRow1 = 0;




            // The whole text is broken into lines by the Split2 extension on a CRLF separator; the
            // header scan and the data rows both index into this list.
            aVs = strData.Split2("\r\n").ToList();

            // Records every line whose first four characters are asterisks. Such a line is treated
            // as a section header, even if its text matches no case below.
            for (int i = 0; i < aVs.Count; i++)
            {
                if (aVs[i].Left(4) == "****") aRows.Add(i);
            }
            for (int i = 0; i < aRows.Count - 1; i++)
            {
                // The match is on the whole header line, so any extra characters after the section
                // name make it fall through. The switch has no default, so headers it does not
                // list are skipped together with their rows.
                switch (aVs[aRows[i]])
                {
                    // CONFIG rows carry unit and job settings as tokens, not table rows. They set
                    // instance-level strings that the report formatting uses, and create no list
                    // entries.
                    case "****CONFIG":
                        {
                            aRow1 = aRows[i] + 1;
                            for (int i1 = aRow1; i1 < aRows[i + 1]; i1++)
                            {
                                // A CONFIG line may hold several settings separated by ';'. Each
                                // one has the form KEY||value and is handled on its own.
                                string[] aKeys = aVs[i1].Split2(";");
                                for (int i2 = 0; i2 < aKeys.Length; i2++)
                                {
                                    // Matches only when InStr returns 1 for the tag, meaning the
                                    // token starts with that key followed by the double bar.
                                    // Because the checks run in this order, the first matching key
                                    // wins.
                                    if (aKeys[i2].InStr("FUNITS2||") == 1)
                                    {
                                        string[] aVsx = aKeys[i2].Split2("||");
                                        // FUNITS2 and JOBNAME take the second part without
                                        // checking its count, so these tokens must carry a value
                                        // after the double bar.
                                        FUNITS2 = aVsx[1];
                                    }
                                    else if (aKeys[i2].InStr("JOBNAME||") == 1)
                                    {
                                        string[] aVsx = aKeys[i2].Split2("||");
                                        // The JOBNAME value is kept as ReportFileFullPath.
                                        ReportFileFullPath = aVsx[1];
                                    }
                                    else if (aKeys[i2].InStr("LENUNITS||") == 1)
                                    {
                                        string[] aVsx = aKeys[i2].Split2("||");
                                        // "inch" is normalised to "in" before the format check, so
                                        // both spellings set the one-decimal display format.
                                        DISUNITS = aVsx[1]; if (DISUNITS == "inch") DISUNITS = "in";
                                        // DIS_NUM_FORMAT changes only for inch lengths. For any
                                        // other length unit it keeps whatever value it held before
                                        // this call.
                                        if (DISUNITS == "in") DIS_NUM_FORMAT = "0.0";

                                    }
                                    else if (aKeys[i2].InStr("PUNITS||") == 1)
                                    {
                                        string[] aVsx = aKeys[i2].Split2("||");
                                        // PUNITS, TUNITS and STUNITS change only when a value
                                        // follows the double bar; otherwise they keep their
                                        // previous values.
                                        if (aVsx.Count() > 1) PUNITS = aVsx[1];

                                    }
                                    else if (aKeys[i2].InStr("TUNITS||") == 1)
                                    {
                                        string[] aVsx = aKeys[i2].Split2("||");
                                        if (aVsx.Count() > 1) TUNITS = aVsx[1];

                                    }
                                    else if (aKeys[i2].InStr("STUNITS||") == 1)
                                    {
                                        string[] aVsx = aKeys[i2].Split2("||");
                                        if (aVsx.Count() > 1) STUNITS = aVsx[1];

                                    }
                                }
                            }
                            break;
                        }
                    // Element rows. Column names come from the static CII_EL_TBL.KeyValues list,
                    // not from the text, so the value order in each row must follow that list.
                    case "****CII_EL_TBL":
                        {
                            aKeyvalues = CII_EL_TBL.KeyValues.Split(';').ToList();
                            // Each section clears its list before filling it, so a second section
                            // with the same header replaces the rows of the first rather than
                            // adding to them.
                            CII_EL_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {

                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                CII_EL_TBLs.Add(new CII_EL_TBL());
                                CII_EL_TBL aNew = CII_EL_TBLs.Last();
                                // Only as many columns as both lists share are assigned. For
                                // example, with 40 key names and a row of 25 values, only the
                                // first 25 members are set and the rest keep their defaults;
                                // values beyond the key list are ignored.
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    // A field of that name is tried first. Only when none exists
                                    // does the code fall back to a property, so each key name must
                                    // be one or the other.
                                    aField1 = typeof(CII_EL_TBL).GetField(aKeyvalues[j]);
                                    if (aField1 != null)
                                    {
                                        if (aField1.FieldType == typeof(int))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aField1.FieldType == typeof(double))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aField1.FieldType == typeof(bool))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            // Any other member type gets the raw string. An empty
                                            // value is not assigned, so the member keeps its
                                            // default instead of becoming an empty string.
                                            if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                        }

                                    }
                                    else
                                    {
                                        aPro = typeof(CII_EL_TBL).GetProperty(aKeyvalues[j]);
                                        if (aPro.PropertyType == typeof(int))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aPro.PropertyType == typeof(double))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aPro.PropertyType == typeof(bool))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aPro.SetValue(aNew, aKeyvalues2[j]);
                                        }
                                    }
                                    

                                }
                                // EL_REF_SORT starts out equal to EL_ID, and the row is tagged
                                // with the file it came from.
                                aNew.EL_REF_SORT = aNew.EL_ID;
                                aNew.EL_REF_FID = fILE_ID;
                            }
                            break;
                        }
                    // Coordinate rows. The key list is fixed here, and its last two names, VHX and
                    // VHZ, sit at value positions 7 and 8.
                    case "****CII_COOR_TBL":
                        {
                            aKeyvalues = "COOR_NODE;COOR_X;COOR_Y;COOR_Z;COOR_FID;COOR_REF_PSIZEN;COOR_UNIT_L;VHX;VHZ".Split(';').ToList();
                            bool isVHPresents = false;
                            CII_COOR_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {

                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                CII_COOR_TBLs.Add(new CII_COOR_TBL());
                                CII_COOR_TBL aNew = CII_COOR_TBLs.Last();
                                // The loop covers all nine key names whatever the row length.
                                // Positions 0 to 6 are always read, so every coordinate row needs
                                // at least seven values.
                                for (int j = 0; j < aKeyvalues.Count; j++)
                                {
                                    // The row-length test is repeated at j == 0 for each row, so
                                    // rows with and without the two direction values are judged
                                    // one by one.
                                    if (j == 0)
                                    {
                                        isVHPresents = (aKeyvalues2.Count == 9); //올려놓는 verticle 에대한 항목이 생기면서 아에 넣지 않도록 
                                    }
                                    // VHX and VHZ are not set by reflection; when present, they
                                    // are combined into COOR_VH after the column loop.
                                    if (aKeyvalues[j] == "VHX" || aKeyvalues[j] == "VHZ")
                                    {

                                    }
                                    else
                                    {
                                        aField1 = typeof(CII_COOR_TBL).GetField(aKeyvalues[j]);
                                        if (aField1 != null)
                                        {
                                            if (aField1.FieldType == typeof(int))
                                            {
                                                aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                            }
                                            else if (aField1.FieldType == typeof(double))
                                            {
                                                aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                            }
                                            else if (aField1.FieldType == typeof(bool))
                                            {
                                                aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                            }
                                            else
                                            {
                                                if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                            }
                                        }
                                        else
                                        {
                                            aPro = typeof(CII_COOR_TBL).GetProperty(aKeyvalues[j]);
                                            if (aPro.PropertyType == typeof(int))
                                            {
                                                aPro.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                            }
                                            else if (aPro.PropertyType == typeof(double))
                                            {
                                                aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                            }
                                            else if (aPro.PropertyType == typeof(bool))
                                            {
                                                aPro.SetValue(aNew, aKeyvalues2[j].ToBool());
                                            }
                                            else
                                            {
                                                if (aKeyvalues2[j] != "") aPro.SetValue(aNew, aKeyvalues2[j]);
                                            }
                                        }
                                       

                                    }

                                }
                                if (isVHPresents)
                                {
                                    // The direction is built in the horizontal plane with Y fixed
                                    // at 0. For example, values 0.6 and 0.8 at positions 7 and 8
                                    // give COOR_VH = (0.6, 0, 0.8).
                                    aNew.COOR_VH = new Vector3D(aKeyvalues2[7].ToDouble(), 0.0, aKeyvalues2[8].ToDouble());

                                }
                                // COOR_FID is set after the column loop, so the file id replaces
                                // any COOR_FID value read from the row.
                                aNew.COOR_FID = fILE_ID;
                            }
                            break;
                        }
                    // Bend rows. The key list is fixed, and each name must be a field of
                    // CII_BEND_TBL because the lookup result is used without a null check.
                    case "****CII_BEND_TBL":
                        {
                            aKeyvalues = "BEND_ID;BEND_R;BEND_TYPE;BEND_ANG1;BEND_NODE1;BEND_ANG2;BEND_NODE2;BEND_ANG2;BEND_NODE2;BEND_REF_NODE;BEND_DEG;BEND_UNIT_L".Split(';').ToList();
                            CII_BEND_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                CII_BEND_TBLs.Add(new CII_BEND_TBL());
                                CII_BEND_TBL aNew = CII_BEND_TBLs.Last();
                                // The loop runs over all key names, so each bend row must carry at
                                // least as many values as there are names.
                                for (int j = 0; j < aKeyvalues.Count; j++)
                                {
                                    aField1 = typeof(CII_BEND_TBL).GetField(aKeyvalues[j]);


                                    if (aField1.FieldType == typeof(int))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                    }
                                    else if (aField1.FieldType == typeof(double))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                    }
                                    else if (aField1.FieldType == typeof(bool))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                    }
                                    else
                                    {
                                        if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                    }

                                }
                                aNew.BEND_FID = fILE_ID;

                            }

                            // When no coordinate row received a nonzero COOR_VH from its own
                            // columns, directions are derived from the elements instead. This runs
                            // inside the bend case, so it uses the element and coordinate lists
                            // already read, and it does not run at all when the text has no bend
                            // section.
                            if (CII_COOR_TBLs.Where(r => r.COOR_VH.Length > 0).Count() == 0)
                            {
                                // Union and Distinct give each node number once, whether it occurs
                                // as a start node, an end node or both.
                                foreach (int r1 in CII_EL_TBLs.Select(r => r.EL_FROM).Union(
                                        CII_EL_TBLs.Select(r => r.EL_TO)).Distinct())
                                {
                                    // The node's controlling element is the one with the largest
                                    // EL_OD, with ties going to the smallest absolute EL_REF_VY.
                                    // For example, two elements of equal OD with VY 0.9 and 0.1
                                    // give the one with VY 0.1.
                                    var aEL = CII_EL_TBLs.Where(r => r.EL_FROM == r1 || r.EL_TO == r1)
                                        .OrderByDescending(r => r.EL_OD).ThenBy(r => Math.Abs(r.EL_REF_VY)).FirstOrDefault();
                                    if (aEL != null)
                                    {
                                        // First throws when a node used by an element has no
                                        // coordinate row, so every element end node must appear in
                                        // the coordinate section.
                                        var aNode = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1).First();
                                        // A pipe size is derived from the element's outside
                                        // diameter only when the coordinate row left
                                        // COOR_REF_PSIZEN at 0.
                                        if (aNode.COOR_REF_PSIZEN == 0)
                                        {
                                            aNode.COOR_REF_PSIZEN = aEL.EL_OD.NPSFROMOD(COOR_UNIT_L.ToString().ToUpper()).PSize().PSize_NPS_INCH();
                                        }

                                        Vector3D aVH;
                                        // Elements whose |EL_REF_VY| exceeds 0.99 count as
                                        // vertical and give a zero direction. Otherwise the X and
                                        // Z parts are normalised; for example, VX = 3 and VZ = 4
                                        // give (0.6, 0, 0.8).
                                        if (Math.Abs(aEL.EL_REF_VY) > 0.99)
                                        {
                                            aVH = new Vector3D(0, 0, 0);
                                        }
                                        else
                                        {
                                            aVH = new Vector3D(aEL.EL_REF_VX, 0, aEL.EL_REF_VZ);
                                            aVH.Normalize();
                                        }
                                        aNode.COOR_VH = aVH;
                                    }

                                }
                                // Each bend is paired with the coordinate row of its reference
                                // node, so the bend's nodes can take over the reference node's
                                // direction.
                                var aVV = from r1 in CII_BEND_TBLs
                                          join r2 in CII_COOR_TBLs on r1.BEND_REF_NODE equals r2.COOR_NODE
                                          select new
                                          {
                                              r2.COOR_NODE,
                                              C_VH = r2.COOR_VH,
                                              r1.BEND_NODE1,
                                              r1.BEND_NODE2,
                                              r1.BEND_NODE3
                                          };


                                // Every coordinate row named as one of a bend's nodes receives a
                                // copy of the reference node's direction. A node that belongs to
                                // several bends ends up with the value from the last bend joined.
                                foreach (var aV in aVV)
                                {

                                    foreach (var aCOOR in CII_COOR_TBLs.Where(r => r.COOR_NODE == aV.BEND_NODE1 || r.COOR_NODE == aV.BEND_NODE2
                                     || r.COOR_NODE == aV.BEND_NODE3))
                                    {
                                        aCOOR.COOR_VH = new Vector3D(aV.C_VH.X, aV.C_VH.Y, aV.C_VH.Z);
                                    }


                                }

                            }
                            break;
                        }

                    // Reducer rows use the same field-then-property mapping as element rows, with
                    // columns from CII_REDU_TBL.KeyValues.
                    case "****CII_REDU_TBL":
                        {
                            aKeyvalues = CII_REDU_TBL.KeyValues.Split(';').ToList();
                            CII_REDU_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                CII_REDU_TBLs.Add(new CII_REDU_TBL());
                                CII_REDU_TBL aNew = CII_REDU_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aField1 = typeof(CII_REDU_TBL).GetField(aKeyvalues[j]);
                                    if (aField1 != null)
                                    {
                                        if (aField1.FieldType == typeof(int))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aField1.FieldType == typeof(double))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aField1.FieldType == typeof(bool))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                        }

                                    }
                                    else
                                    {
                                        aPro = typeof(CII_REDU_TBL).GetProperty(aKeyvalues[j]);
                                        if (aPro.PropertyType == typeof(int))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aPro.PropertyType == typeof(double))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aPro.PropertyType == typeof(bool))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aPro.SetValue(aNew, aKeyvalues2[j]);
                                        }
                                    }

                                }
                                aNew.REDU_FID = fILE_ID;
                            }
                            break;
                        }


                    // Restraint rows are mapped to fields only. There is no property fallback, so
                    // every name in CII_REST_TBL.KeyValues must be a field.
                    case "****CII_REST_TBL":
                        {
                            aKeyvalues = CII_REST_TBL.KeyValues.Split(';').ToList();
                            CII_REST_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                CII_REST_TBLs.Add(new CII_REST_TBL());
                                CII_REST_TBL aNew = CII_REST_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aField1 = typeof(CII_REST_TBL).GetField(aKeyvalues[j]);
                                    if (aField1.FieldType == typeof(int))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                    }
                                    else if (aField1.FieldType == typeof(double))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                    }
                                    else if (aField1.FieldType == typeof(bool))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                    }
                                    else
                                    {
                                        if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                    }
                                }
                                aNew.REST_FID = fILE_ID;

                            }
                            // Support directions are updated once, after the full restraint list
                            // is built, because the helper receives the whole list.
                            CII_REST_TBL.Update_Support_Dir_For_SReport(CII_REST_TBLs);
                            break;
                        }

                    // Rigid rows use a fixed key list. RIGI_ENG_TAGNO is later turned into element
                    // names.
                    case "****CII_RIGID_TBL":
                        {
                            aKeyvalues = "RIGI_ID;RIGI_WGT;RIGI_REF_TAG;RIGI_REF_CONN;RIGI_REF_PSIZE;RIGI_REF_RATI;RIGI_REF_NODE;RIGI_UNIT_L;RIGI_UNIT_WEIGHT;RIGI_ENG_TAGNO".Split(';').ToList();
                            CII_RIGID_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
                                CII_RIGID_TBL aNew = CII_RIGID_TBLs.Last();
                                for (int j = 0; j < aKeyvalues.Count; j++)
                                {
                                    // Rows shorter than the key list are allowed; members past the
                                    // row's last value keep their defaults.
                                    if (j < aKeyvalues2.Count)
                                    {
                                        aField1 = typeof(CII_RIGID_TBL).GetField(aKeyvalues[j]);
                                        if (aField1 != null)
                                        {
                                            if (aField1.FieldType == typeof(int))
                                            {
                                                aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                            }
                                            else if (aField1.FieldType == typeof(double))
                                            {
                                                aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                            }
                                            else if (aField1.FieldType == typeof(bool))
                                            {
                                                aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                            }
                                            else
                                            {
                                                if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                            }
                                        }
                                        else
                                        {
                                            aPro = typeof(CII_RIGID_TBL).GetProperty(aKeyvalues[j]);
                                            if (aPro.PropertyType == typeof(int))
                                            {
                                                aPro.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                            }
                                            else if (aPro.PropertyType == typeof(double))
                                            {
                                                aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                            }
                                            else if (aPro.PropertyType == typeof(bool))
                                            {
                                                aPro.SetValue(aNew, aKeyvalues2[j].ToBool());
                                            }
                                            else
                                            {
                                                if (aKeyvalues2[j] != "") aPro.SetValue(aNew, aKeyvalues2[j]);
                                            }

                                        }

                                    }
                                }
                                aNew.RIGI_FID = fILE_ID;

                            }

                            break;
                        }
                    // Load rows map to properties only, so every name in LOADS_TBL.KeyValues must
                    // be a property of LOADS_TBL.
                    case "****LOADS_TBL":
                        {
                            aKeyvalues = LOADS_TBL.KeyValues.Split(';').ToList();

                            LOADS_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {

                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                LOADS_TBLs.Add(new LOADS_TBL());
                                LOADS_TBL aNew = LOADS_TBLs.Last();
                                // At most 67 columns are read, even when both the key list and the
                                // row are longer.
                                for (int j = 0; j < Math.Min(Math.Min(aKeyvalues.Count, aKeyvalues2.Count), 67); j++)
                                {
                                    aPro = typeof(LOADS_TBL).GetProperty(aKeyvalues[j]);
                                    if (aPro.PropertyType == typeof(int))
                                    {
                                        aPro.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                    }
                                    else if (aPro.PropertyType == typeof(double))
                                    {
                                        if (aKeyvalues[j] == "FY_OPE" || aKeyvalues[j] == "FN_OPE" || aKeyvalues[j] == "FE_OPE")
                                        {
                                            if (aKeyvalues2[j].IsNumeric())
                                                aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                            else
                                                aPro.SetValue(aNew, "9999999999".ToDouble());
                                        }
                                        else
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                    }
                                    else if (aPro.PropertyType == typeof(bool))
                                    {
                                        aPro.SetValue(aNew, aKeyvalues2[j].ToBool());
                                    }
                                    else
                                    {
                                        // Backslashes are removed from string values before they
                                        // are stored; for example, A\B is stored as AB.
                                        if (aKeyvalues2[j] != "") aPro.SetValue(aNew, aKeyvalues2[j].Replace(@"\", ""));
                                    }
                                }
                                // Every load row carries the name_SPDF2 argument as its ISONAME.
                                aNew.ISONAME = name_SPDF2;
                                // First throws when a load's node has no coordinate row, so the
                                // coordinate section has to come earlier in the text than the
                                // loads section.
                                var aNode = CII_COOR_TBLs.Where(r => r.COOR_NODE == aNew.NODE).First();
                                aNew.COOR_TBL = aNode;
                            }
                            // SORT numbers the loads from 1 by node, then by load case number. For
                            // example, rows (node 20, case 2), (node 10, case 1) and (node 20,
                            // case 1) get SORT 3, 1 and 2.
                            int i2 = 0;
                            foreach (LOADS_TBL r in LOADS_TBLs.OrderBy(r => r.NODE).ThenBy(r => r.LCASE_NUM))
                            {
                                i2++;
                                r.SORT = i2;
                            }

                            break;
                        }
                    // User load rows map to properties only, including nullable doubles, which the
                    // other sections do not handle.
                    case "****LOADS_USER_TBL":
                        {
                            aKeyvalues = LOADS_USER_TBL.KeyValues.Split(';').ToList();
                            LOADS_USER_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {

                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                LOADS_USER_TBLs.Add(new LOADS_USER_TBL());
                                LOADS_USER_TBL aNew = LOADS_USER_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aPro = typeof(LOADS_USER_TBL).GetProperty(aKeyvalues[j]);
                                    if (aPro.PropertyType == typeof(int))
                                    {
                                        aPro.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                    }
                                    else if (aPro.PropertyType == typeof(double))
                                    {
                                        aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                    }
                                    else if (aPro.PropertyType == typeof(double?))
                                    {
                                        // A blank or whitespace value gives null, not 0, for
                                        // nullable doubles, so a missing value stays different
                                        // from an explicit zero.
                                        aPro.SetValue(aNew, string.IsNullOrWhiteSpace(aKeyvalues2[j]) ? (double?)null : aKeyvalues2[j].ToDouble());
                                    }
                                    else if (aPro.PropertyType == typeof(bool))
                                    {
                                        aPro.SetValue(aNew, aKeyvalues2[j].ToBool());
                                    }
                                    else
                                    {
                                        if (aKeyvalues2[j] != "") aPro.SetValue(aNew, aKeyvalues2[j].Replace(@"\", ""));
                                    }
                                }
                                aNew.ISO_FID = fILE_ID;
                            }

                            break;
                        }
                    // Displacement rows. bs8 and bs9 record the value count of the section's first
                    // data row and decide which derived values are recalculated after reading.
                    case "****DISPLACEMENTS_TBL":
                        {
                            bool bs8 = false;
                            bool bs9 = false;
                            aKeyvalues = DISPLACEMENTS_TBL.KeyValues.Split(';').ToList();
                            DISPLACEMENTS_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                DISPLACEMENTS_TBLs.Add(new DISPLACEMENTS_TBL());
                                DISPLACEMENTS_TBL aNew = DISPLACEMENTS_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    // Only the first data row sets the flags. If the section has
                                    // no data rows, both stay false and both later recalculations
                                    // run.
                                    if (i1 == aRows[i] + 1)
                                    {
                                        bs8 = (aKeyvalues2.Count == 7);
                                        bs9 = (aKeyvalues2.Count == 8);
                                    }
                                    aPro = typeof(DISPLACEMENTS_TBL).GetProperty(aKeyvalues[j]);
                                    if (aPro.PropertyType == typeof(int))
                                    {
                                        aPro.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                    }
                                    else if (aPro.PropertyType == typeof(double))
                                    {
                                        aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                    }
                                    else if (aPro.PropertyType == typeof(bool))
                                    {
                                        aPro.SetValue(aNew, aKeyvalues2[j].ToBool());
                                    }
                                    else
                                    {
                                        if (aKeyvalues2[j] != "") aPro.SetValue(aNew, aKeyvalues2[j]);
                                    }
                                }
                                // Every displacement is linked to its coordinate row; First throws
                                // when the node is missing from the coordinate section.
                                aNew.COOR_TBL = CII_COOR_TBLs.Where(r => r.COOR_NODE == aNew.NODE).First();
                            }

                            // Unless the first row had exactly 7 values, DA_MAX and DL_MAX are
                            // recomputed from the maximum X, Y and Z displacements and the node's
                            // horizontal direction.
                            if (!bs8)
                            {
                                foreach (DISPLACEMENTS_TBL r in DISPLACEMENTS_TBLs)
                                {

                                    if (r.IsVertical)
                                    {
                                        // For vertical points, the axial value is the Y
                                        // displacement magnitude and the lateral value is the
                                        // length of the horizontal (X, Z) displacement; for
                                        // example, DX = 3 and DZ = 4 give DL_MAX = 5.
                                        r.DA_MAX = r.DY_MAX.Abs();
                                        r.DL_MAX = (new System.Windows.Vector(r.DX_MAX, r.DZ_MAX)).Length;
                                    }
                                    else
                                    {
                                        // For other points, (DX, DZ) is projected onto COOR_VH (X,
                                        // Z) for the axial part and onto the perpendicular (Z, -X)
                                        // for the lateral part. With COOR_VH = (0.6, 0, 0.8), DX =
                                        // 3 and DZ = 4, this gives DA_MAX = 5 and DL_MAX = 0.
                                        r.DA_MAX = (r.DX_MAX * r.COOR_TBL.COOR_VH.X + r.DZ_MAX * r.COOR_TBL.COOR_VH.Z).Abs();
                                        r.DL_MAX = (r.DX_MAX * r.COOR_TBL.COOR_VH.Z + r.DZ_MAX * (-r.COOR_TBL.COOR_VH.X)).Abs();
                                    }
                                }

                            }

                            // Unless the first row had exactly 8 values, lift-off is derived from
                            // the restraints and coordinates, so those sections must already have
                            // been read.
                            if (!bs9)
                            {
                                DISPLACEMENTS_TBL.UpdateLiftOffforsPDF(DISPLACEMENTS_TBLs, CII_REST_TBLs, CII_COOR_TBLs);
                            }


                            // Duplicates are removed only after the derived values are filled in.
                            DISPLACEMENTS_TBL.RemoveDuplcate(DISPLACEMENTS_TBLs);
                            break;
                        }
                    // CNODE rows map to fields only, so every name in CNODE_TBL.KeyValues must be
                    // a field.
                    case "****CNODE_TBL":
                        {
                            aKeyvalues = CNODE_TBL.KeyValues.Split(';').ToList();
                            CNODE_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                CNODE_TBLs.Add(new CNODE_TBL());
                                CNODE_TBL aNew = CNODE_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aField1 = typeof(CNODE_TBL).GetField(aKeyvalues[j]);
                                    if (aField1.FieldType == typeof(int))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                    }
                                    else if (aField1.FieldType == typeof(double))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                    }
                                    else if (aField1.FieldType == typeof(bool))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                    }
                                    else
                                    {
                                        if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                    }
                                }
                            }
                            // Only when rows exist and none of them is marked as an anchor, rows
                            // whose NODE has a type 1 restraint in the restraint list are marked
                            // as anchors.
                            if (CNODE_TBLs.Count > 0 && CNODE_TBLs.Count == CNODE_TBLs.Where(r => r.ISANCHOR == false).Count())
                            {
                                // Joining with the type 1 restraints depends on the restraint
                                // section having been read earlier in the text.
                                var aJoin = from r1 in CNODE_TBLs
                                        .Where(r => r.ISANCHOR == false)
                                            join r2 in CII_REST_TBLs.Where(r => r.REST_TYPE == 1)
                                             on r1.NODE equals r2.REST_NODE
                                            select new
                                            {
                                                AdjCNODE = r1,
                                            };

                                foreach (var anA in aJoin.ToList())
                                {
                                    anA.AdjCNODE.ISANCHOR = true;
                                }
                            }


                            break;
                        }
                    // Hanger rows use the same field-then-property mapping as element rows.
                    case "****L_HANGERS_TBL":
                        {
                            aKeyvalues = L_HANGERS_TBL.KeyValues.Split(';').ToList();
                            L_HANGERS_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                L_HANGERS_TBLs.Add(new L_HANGERS_TBL());
                                L_HANGERS_TBL aNew = L_HANGERS_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aField1 = typeof(L_HANGERS_TBL).GetField(aKeyvalues[j]);
                                    if (aField1 != null)
                                    {
                                        if (aField1.FieldType == typeof(int))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aField1.FieldType == typeof(double))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aField1.FieldType == typeof(bool))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                        }
                                    }
                                    else
                                    {
                                        aPro = typeof(L_HANGERS_TBL).GetProperty(aKeyvalues[j]);
                                        if (aPro.PropertyType == typeof(int))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aPro.PropertyType == typeof(double))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aPro.PropertyType == typeof(bool))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aPro.SetValue(aNew, aKeyvalues2[j]);
                                        }

                                    }

                                }
                                aNew.HGR_FID = fILE_ID;
                            }

                            // Duplicate hangers are removed once the whole list is built.
                            L_HANGERS_TBL.RemoveDuplicate(L_HANGERS_TBLs);

                            break;
                        }
                    // Node name rows map to fields only. The key list is fixed and split with
                    // Split2.
                    case "****CII_NODENAME_TBL":
                        {
                            aKeyvalues = "NNAM_ID;NNAM_NODE_FROM;NNAM_NODE_TO;NNAM_FROM;NNAM_TO".
                                Split2(';').ToList();
                            CII_NODENAME_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                CII_NODENAME_TBLs.Add(new CII_NODENAME_TBL());
                                CII_NODENAME_TBL aNew = CII_NODENAME_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aField1 = typeof(CII_NODENAME_TBL).GetField(aKeyvalues[j]);
                                    if (aField1.FieldType == typeof(int))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                    }
                                    else if (aField1.FieldType == typeof(double))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                    }
                                    else if (aField1.FieldType == typeof(bool))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                    }
                                    else
                                    {
                                        if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                    }
                                }
                                aNew.NNAM_FID = fILE_ID;
                            }
                            // The reference node-name table is filled only when this section
                            // produced rows. It also takes the restraint list, so restraint rows
                            // read earlier are included.
                            if (CII_NODENAME_TBLs.Count > 0)
                            {
                                REF_NODENAME_TBL.TableFill_from_REF_NODENAME_TBLs(CII_NODENAME_TBLs, REF_NODENAME_TBLs, CII_REST_TBLs);
                            }
                            break;
                        }
                    case "****CII_SIFS_TBL":
                        {
                            aKeyvalues = "SIFS_ID;SIFS_LN_KEY;SIFS_CONTENTS;SIFS_REF_NODE;SIFS_REF_TYPECODE;SIFS_REF_TYPECODE_SBORE;SIFS_BR_ELID;SIFS_BR_OD;SIFS_BR_PSIZE;SIFS_COMP_NO;SIFS_MULTI_BR;SIFS_RPAD_THK;SIFS_I;SIFS_O".
                                Split2(';').ToList();
                            CII_SIFS_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                                CII_SIFS_TBL aNew = CII_SIFS_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aField1 = typeof(CII_SIFS_TBL).GetField(aKeyvalues[j]);
                                    // Nullable int fields are assigned the int returned by
                                    // ToInt32, so a blank value gets whatever ToInt32 returns for
                                    // it, not null.
                                    if (aField1.FieldType == typeof(int) || aField1.FieldType == typeof(int?))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                    }
                                    else if (aField1.FieldType == typeof(double))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                    }
                                    else if (aField1.FieldType == typeof(bool))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                    }
                                    else
                                    {
                                        if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                    }
                                }
                                aNew.SIFS_FID = fILE_ID;
                            }
                            break;
                        }
                    // The input units section fills a single object, not a list. The key list is
                    // built here from four string pieces.
                    case "****INPUT_UNITS_TBL":
                        {
                            string aKeyString = "JOBNAME;UPDATE_TIME;NAME;NOMAUTOCONV;LENGTH;LENGTH_CONVF;FORCE;FORCE_CONVF;MASS_DYN;MASS_DYN_CONVF;MOMENT_IN;MOMENT_IN_CONVF;MOMENT_OUT;MOMENT_OUT_CONVF;STRESS;STRESS_CONVF;";
                            aKeyString += "TEMP;TEMP_CONVF;TEMP_OFFSET;TEMP_OFFSET_CONVF;PRESSURE;PRESSURE_CONVF;ELASTIC;ELASTIC_CONVF;PIPE_DENSITY;PIPE_DENSITY_CONVF;INSUL_DENSITY;INSUL_DENSITY_CONVF;";
                            aKeyString += "FLUID_DENSITY;FLUID_DENSITY_CONVF;TRANS_STIFF;TRANS_STIFF_CONVF;ROTAT_STIFF;ROTAT_STIFF_CONVF;UNIFORM_LOAD;UNIFORM_LOAD_CONVF;G_LOAD;G_LOAD_CONVF;WIND_LOAD;WIND_LOAD_CONVF;";
                            aKeyString += "ELEVATION;ELEVATION_CONVF;COMP_LEN;COMP_LEN_CONVF;DIAMETER;DIAMETER_CONVF;WALL_THK;WALL_THK_CONVF";
                            aKeyvalues = aKeyString.Split2(';').ToList();
                            // A new object with NAME "N/A" replaces any earlier one. If the
                            // section has no rows, it stays that way.
                            this.INPUT_UNITS_TBL = new INPUT_UNITS_TBL();
                            this.INPUT_UNITS_TBL.NAME = "N/A";
                            // Every data row writes into the same object, so when there are
                            // several rows the last row's values are what remain.
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();


                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aPro = typeof(INPUT_UNITS_TBL).GetProperty(aKeyvalues[j]);
                                    if (aPro.PropertyType == typeof(int))
                                    {
                                        aPro.SetValue(INPUT_UNITS_TBL, aKeyvalues2[j].ToInt32());
                                    }
                                    else if (aPro.PropertyType == typeof(double))
                                    {
                                        aPro.SetValue(INPUT_UNITS_TBL, aKeyvalues2[j].ToDouble());
                                    }
                                    else if (aPro.PropertyType == typeof(bool))
                                    {
                                        aPro.SetValue(INPUT_UNITS_TBL, aKeyvalues2[j].ToBool());
                                    }
                                    else if (aPro.PropertyType == typeof(DateTime))
                                    {
                                        // DateTime members are set only when IsDataTime accepts
                                        // the text; otherwise they keep their default.
                                        if (aKeyvalues2[j].IsDataTime())
                                        {
                                            aPro.SetValue(INPUT_UNITS_TBL, Convert.ToDateTime(aKeyvalues2[j]));
                                        }

                                    }
                                    else
                                    {
                                        if (aKeyvalues2[j] != "") aPro.SetValue(INPUT_UNITS_TBL, aKeyvalues2[j]);
                                    }
                                }

                            }
                            break;
                        }
                    // Displacement input rows use a fixed key list and are mapped to fields only.
                    case "****CII_DISP_TBL":
                        {
                            aKeyvalues = "DISP_ID;DISP_ID_SUB;DISP_NODE;DX;DY;DZ;RX;RY;RZ".Split2(';').ToList();
                            CII_DISP_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                CII_DISP_TBLs.Add(new CII_DISP_TBL());
                                CII_DISP_TBL aNew = CII_DISP_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aField1 = typeof(CII_DISP_TBL).GetField(aKeyvalues[j]);
                                    if (aField1.FieldType == typeof(int) || aField1.FieldType == typeof(int?))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                    }
                                    else if (aField1.FieldType == typeof(double))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                    }
                                    else if (aField1.FieldType == typeof(bool))
                                    {
                                        aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                    }
                                    else
                                    {
                                        if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                    }
                                }
                                aNew.DISP_FID = fILE_ID;
                            }
                            break;
                        }
                    // Restraint note rows use the field-then-property mapping. If the text has
                    // none, notes are built from other tables after the section loop.
                    case "****REST_NOTE_TBL":
                        {
                            aKeyvalues = REST_NOTE_TBL.KeyValues.Split2(';').ToList();
                            REST_NOTE_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                REST_NOTE_TBLs.Add(new REST_NOTE_TBL());
                                REST_NOTE_TBL aNew = REST_NOTE_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aField1 = typeof(REST_NOTE_TBL).GetField(aKeyvalues[j]);
                                    if (aField1 != null)
                                    {
                                        if (aField1.FieldType == typeof(int) || aField1.FieldType == typeof(int?))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aField1.FieldType == typeof(double))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aField1.FieldType == typeof(bool))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                        }
                                    }
                                    else
                                    {
                                        aPro = typeof(REST_NOTE_TBL).GetProperty(aKeyvalues[j]);
                                        if (aPro.PropertyType == typeof(int))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aPro.PropertyType == typeof(double))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aPro.PropertyType == typeof(bool))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aPro.SetValue(aNew, aKeyvalues2[j]);
                                        }
                                    }
                                }
                                aNew.REST_FID = fILE_ID;
                            }
                            break;
                        }
                    case "****CONTINUATION_TBL":
                        {
                            // Continuation rows use the field-then-property mapping; duplicates
                            // are removed once the whole list is built.
                            aKeyvalues = CONTINUATION_TBL.KeyValues.Split2(';').ToList();
                            CONTINUATION_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                CONTINUATION_TBLs.Add(new CONTINUATION_TBL());
                                CONTINUATION_TBL aNew = CONTINUATION_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aField1 = typeof(CONTINUATION_TBL).GetField(aKeyvalues[j]);
                                    if (aField1 != null)
                                    {
                                        if (aField1.FieldType == typeof(int) || aField1.FieldType == typeof(int?))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aField1.FieldType == typeof(double))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aField1.FieldType == typeof(bool))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                        }
                                    }
                                    else
                                    {
                                        aPro = typeof(CONTINUATION_TBL).GetProperty(aKeyvalues[j]);
                                        if (aPro.PropertyType == typeof(int))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aPro.PropertyType == typeof(double))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aPro.PropertyType == typeof(bool))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aPro.SetValue(aNew, aKeyvalues2[j]);
                                        }
                                    }
                                }
                                aNew.CONTI_FID = fILE_ID;
                            }

                            CONTINUATION_TBL.RemoveDuplicate(CONTINUATION_TBLs);

                            break;
                        }
                    // Output restraint rows use the field-then-property mapping, and the file id
                    // goes into FID.
                    case "****OUTPUT_RESTRAINTS_TBL":
                        {
                            aKeyvalues = OUTPUT_RESTRAINTS_TBL.KeyValues.Split2(';').ToList();
                            OUTPUT_RESTRAINTS_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                OUTPUT_RESTRAINTS_TBLs.Add(new OUTPUT_RESTRAINTS_TBL());
                                OUTPUT_RESTRAINTS_TBL aNew = OUTPUT_RESTRAINTS_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aField1 = typeof(OUTPUT_RESTRAINTS_TBL).GetField(aKeyvalues[j]);
                                    if (aField1 != null)
                                    {
                                        if (aField1.FieldType == typeof(int) || aField1.FieldType == typeof(int?))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aField1.FieldType == typeof(double))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aField1.FieldType == typeof(bool))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                        }
                                    }
                                    else
                                    {
                                        aPro = typeof(OUTPUT_RESTRAINTS_TBL).GetProperty(aKeyvalues[j]);
                                        if (aPro.PropertyType == typeof(int))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aPro.PropertyType == typeof(double))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aPro.PropertyType == typeof(bool))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aPro.SetValue(aNew, aKeyvalues2[j]);
                                        }
                                    }
                                }
                                aNew.FID = fILE_ID;
                            }

                            break;
                        }
                    // Allowable rows use the field-then-property mapping, tagged with ALLO_FID.
                    case "****CII_ALLO_TBL":
                        {
                            aKeyvalues = CII_ALLO_TBL.KeyValues.Split2(';').ToList();
                            CII_ALLO_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                CII_ALLO_TBLs.Add(new CII_ALLO_TBL());
                                CII_ALLO_TBL aNew = CII_ALLO_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aField1 = typeof(CII_ALLO_TBL).GetField(aKeyvalues[j]);
                                    if (aField1 != null)
                                    {
                                        if (aField1.FieldType == typeof(int) || aField1.FieldType == typeof(int?))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aField1.FieldType == typeof(double))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aField1.FieldType == typeof(bool))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                        }
                                    }
                                    else
                                    {
                                        aPro = typeof(CII_ALLO_TBL).GetProperty(aKeyvalues[j]);
                                        if (aPro.PropertyType == typeof(int))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aPro.PropertyType == typeof(double))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aPro.PropertyType == typeof(bool))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aPro.SetValue(aNew, aKeyvalues2[j]);
                                        }
                                    }
                                }
                                aNew.ALLO_FID = fILE_ID;
                            }

                            break;
                        }
                    // Stress rows use the field-then-property mapping, tagged with FID.
                    case "****STRESSES_TBL":
                        {
                            aKeyvalues = STRESSES_TBL.KeyValues.Split2(';').ToList();
                            STRESSES_TBLs.Clear();
                            for (int i1 = aRows[i] + 1; i1 < aRows[i + 1]; i1++)
                            {
                                aLine = aVs[i1];
                                aKeyvalues2 = aLine.Split(';').ToList();
                                STRESSES_TBLs.Add(new STRESSES_TBL());
                                STRESSES_TBL aNew = STRESSES_TBLs.Last();
                                for (int j = 0; j < Math.Min(aKeyvalues.Count, aKeyvalues2.Count); j++)
                                {
                                    aField1 = typeof(STRESSES_TBL).GetField(aKeyvalues[j]);
                                    if (aField1 != null)
                                    {
                                        if (aField1.FieldType == typeof(int) || aField1.FieldType == typeof(int?))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aField1.FieldType == typeof(double))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aField1.FieldType == typeof(bool))
                                        {
                                            aField1.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aField1.SetValue(aNew, aKeyvalues2[j]);
                                        }
                                    }
                                    else
                                    {
                                        aPro = typeof(STRESSES_TBL).GetProperty(aKeyvalues[j]);
                                        if (aPro.PropertyType == typeof(int))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToInt32());
                                        }
                                        else if (aPro.PropertyType == typeof(double))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToDouble());
                                        }
                                        else if (aPro.PropertyType == typeof(bool))
                                        {
                                            aPro.SetValue(aNew, aKeyvalues2[j].ToBool());
                                        }
                                        else
                                        {
                                            if (aKeyvalues2[j] != "") aPro.SetValue(aNew, aKeyvalues2[j]);
                                        }
                                    }
                                }
                                aNew.FID = fILE_ID;
                            }
                            break;
                        }
                }

            }

            // Post-processing starts once every section has been read. The helpers run in a fixed
            // order, because later ones read the element, bend and displacement lists that earlier
            // ones update.
            CII_EL_TBL.Upgrade_CII_EL_TBLforEffectiveNumbers(CII_EL_TBLs);
            DISPLACEMENTS_TBL.UpdateIsFlatTurnElbowforsPDF(CII_EL_TBLs, CII_BEND_TBLs, DISPLACEMENTS_TBLs);
            // The output displacement table is filled from the summary displacements together with
            // bends and restraints.
            OUTPUT_DISPLACEMENTS_TBL.TableFillFromSummaryTable(DISPLACEMENTS_TBLs, CII_BEND_TBLs, CII_REST_TBLs, OUTPUT_DISPLACEMENTS_TBLs);


            // A license-specific routine runs only for one company value with one project name,
            // and another only for a second company value. Either one runs only when some element
            // has EL_REF_PSIZE "-1" and EL_MATCODE 20.
            if (MyLicense.Company == Companies.SELTATOR && MyLicense.PRJ_NAME == "HSC_COSMOS" && CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20).Count() > 0)
            {
                ProcessforFRPODforSELTATOR();
            }
            else if (MyLicense.Company == Companies.VELRIVEX && CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20).Count() > 0)
            {
                ProcessforFRPODforVELRIVEX();
            }

            // Continuation references on the elements are updated using NODES_ContinuedOnly and
            // EndNodes.
            CII_EL_TBL.ContinuationReferenceUpdateFIDtoMinusOne(CII_EL_TBLs, NODES_ContinuedOnly, EndNodes);

            // The segment tables are created here, so the file id can only be stamped on
            // PCF_SEGM_TBLs after this call.
            CreatePCFTables(true, false);



            foreach (var aSegm in PCF_SEGM_TBLs)
            {
                aSegm.SEGM_FID = fILE_ID;
            }


            // The length unit follows the first element row: "INCH" gives inch, and any other
            // value gives mm. With no elements, COOR_UNIT_L keeps its earlier value.
            var aFirstEL = CII_EL_TBLs.FirstOrDefault();
            if (aFirstEL != null)
            {
                if (aFirstEL.EL_UNIT_L == "INCH") COOR_UNIT_L = Unit_Ls.inch;
                else COOR_UNIT_L = Unit_Ls.mm;

            }

            // Reducer rows are built from the elements only when some element has EL_REDAUX > 0
            // and the reducer section produced no rows.
            if (CII_EL_TBLs.Where(r => r.EL_REDAUX > 0).Count() > 0 &&
                CII_REDU_TBLs.Count() == 0)
            {
                CII_REDU_TBL.AddTablePerCII_EL_TBL(CII_EL_TBLs, CII_REDU_TBLs, CII_COOR_TBLs);
            }


            CreateVBoxes();


            // For one company value, when IsForSGen is false, ANC loads and type 1 restraints at
            // the RBNodes are dropped first.
            if (MyLicense.Company == Companies.SELTATOR && !IsForSGen)
            {
                LOADS_TBLs.RemoveAll(r => RBNodes.Contains(r.NODE) && r.TYPE == "ANC");
                CII_REST_TBLs.RemoveAll(r => RBNodes.Contains(r.REST_NODE) && r.REST_TYPE == 1);

                // Nodes of the remaining type 1 restraints whose REST_CNODE is in
                // RBwithZeroWgtNodes are collected next, and every load and restraint at those
                // nodes is then removed.
                var aNodes = CII_REST_TBLs.Where(r => RBwithZeroWgtNodes.Contains(r.REST_CNODE) && r.REST_TYPE == 1).Select(r => r.REST_NODE).ToList();
                if (aNodes.Count() > 0)
                {
                    LOADS_TBLs.RemoveAll(r => aNodes.Contains(r.NODE));
                    CII_REST_TBLs.RemoveAll(r => aNodes.Contains(r.REST_NODE));
                }
            }



            // Each rigid row with a non-empty tag renames the first element whose EL_RBAUX equals
            // its RIGI_ID; for example, tag V12 gives EL_NAME "(V12)".
            foreach (var aReigid in CII_RIGID_TBLs.Where(r => r.RIGI_ENG_TAGNO != ""))
            {
                var aEL = CII_EL_TBLs.FirstOrDefault(r => r.EL_RBAUX == aReigid.RIGI_ID);

                if (aEL != null)
                {
                    aEL.EL_NAME = "(" + aReigid.RIGI_ENG_TAGNO + ")";
                }
            }


            // Default restraint notes are generated only when the text held none, and they are
            // then stamped with this file id.
            if (REST_NOTE_TBLs.Count() == 0)
            {
                TableFill_REST_NOTE_TBL();
                foreach (var anItem in REST_NOTE_TBLs)
                {
                    anItem.REST_FID = fILE_ID;
                }

            }

            String aReturnMsg = "";
            // The nozzle table is filled next, with a message string passed by reference.
            TableFill_L_NOZZLES_CAESARII(ref aReturnMsg);





            // Loads are adjusted using restraints, elements, segments and coordinates. This runs
            // before FUNITS2 is rewritten below.
            LOADS_TBL.UpdateLoadsforSTAAD(isforExoStructure, LOADS_TBLs, CII_REST_TBLs, CII_EL_TBLs, PCF_SEGM_TBLs, CII_COOR_TBLs);

            // The check runs on an upper-cased copy, so both "N" and "lbf" match; for example, "N"
            // becomes kN and "lbf" becomes kip, while other units stay unchanged.
            if (isforExoStructure)
            {
           
                    if (FUNITS2.ToUpper().StartsWith("N")) FUNITS2 = "kN";
                    else if (FUNITS2.ToUpper().StartsWith("LB")) FUNITS2 = "kip";
                
            }


            // Only MAX load rows are paired with user load rows at the same node.
            var aLoadsx = from r1 in LOADS_TBLs.Where(r => r.CASE == "MAX")
                          join r2 in LOADS_USER_TBLs on r1.NODE equals r2.NODE
                          select new
                          {
                              LOADS_TBL = r1,
                              LOADS_USER_TBL = r2
                          };

            // Each pair is linked both ways. When several user rows share a node, the last pair
            // processed decides which one the load row keeps.
            foreach (var aL in aLoadsx)
            {
                aL.LOADS_TBL.LOADS_USER = aL.LOADS_USER_TBL;
                aL.LOADS_USER_TBL.LOADS_C2 = aL.LOADS_TBL;
            }


            // A further loads update runs only for one licensed company value.
            if (MyLicense.Company == Companies.GARNEMEX)
            {
                LOADS_TBL.UpdateLoadsforValidTs_GARNEMEX(LOADS_TBLs);
            }

            isCompleted = true;
        }

    }
}
