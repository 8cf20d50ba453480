/*
 * Loads one text export into the report's in-memory tables and then derives the values that other
 * code reads from them. Process splits the text into lines and treats lines beginning with "****"
 * as section headers. It parses each block by mapping ";"-separated values onto new row objects
 * through reflection, guided by a key list for each table. Rows go into list members of SReport
 * that the rest of the partial class shares, and several sections read lists that earlier sections
 * filled, so the order of sections in the file matters. Once all blocks are read, a fixed sequence
 * of post-processing, client rules and load links runs before the completion flag is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro;


namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Parses every section of the export into this report's table lists, stamps each parsed
        /// row with fILE_ID, then runs the cross-table post-processing and the client-specific
        /// adjustments. Sections are handled in file order, and several read lists filled by
        /// earlier sections. The coordinate section must therefore come before the bend, load and
        /// displacement sections, and the restraint section before displacements, CNODE and node
        /// names. isCompleted is set to true only as the last statement. If any step throws, the
        /// caller's flag keeps the value it had.
        /// </summary>
        public void Process(string strData, string name_SPDF2, int fILE_ID, ref bool isCompleted, bool isforExoStructure = false)
        {
            // Holds the text of the row being parsed. After the section loop it is emptied and
            // passed by reference to the nozzle table fill, and it is not read again after that
            // call.
            string strLine;
            // Holds one CONFIG line while that block is parsed. In every other section it holds
            // the ";"-joined key list that gives the column order of that section's rows.
            string strKeyValue;
            // Every line of the export, in order. Header positions in lstKeysLines are indexes
            // into this list, and each section reads its rows from it through those indexes.
            List<string> lstLines = new List<string>();
            List<int> lstKeysLines = new List<int>();
            // Column names for the sections that map values onto properties only: loads, user
            // loads, displacements and input units. The other sections use _lstKeys and try a
            // public field before falling back to a property.
            List<string> _lstPropNames = new List<string>();

            // Values of the current row, replaced for every row. Its count decides how many
            // columns are mapped. In the coordinate and displacement sections it also decides
            // which layout a row is taken to have.
            List<string> lstPropValues = new List<string>();
            // Key list of the current field-first section. It is rebuilt each time such a header
            // is met, so no section reads keys left over from another one.
            List<string> _lstKeys = new List<string>();

            // Reflection handles reused by every section: PropInfo for public fields and pInfo for
            // properties. Each is looked up again for every column, so nothing relies on a handle
            // left from an earlier column or section.
            System.Reflection.FieldInfo PropInfo;
            System.Reflection.PropertyInfo pInfo;
            // Shared counters: i walks the headers, k the lines of one section, and j the columns
            // of one row or the parts of one CONFIG line. Nested loops never share a counter, so
            // the outer position survives the inner loops.
            int i = 0;
            int k = 0;
            int j = 0;

            // Split2 is the project's own string extension, called here with the two-character CR
            // LF separator. From this point on, rows are addressed only by their index in
            // lstLines.
            lstLines = strData.Split2("\r\n").ToList();
            // One pass over all lines records the header positions before any section is parsed,
            // so each section's end is already known when its rows are read.
            for (i = 0; i < lstLines.Count; i++)
            {
                // The indexes of header lines delimit the sections: a section's rows are the lines
                // strictly between its header and the next header.
                if (lstLines[i].Left(4) == "****")
                {
                    lstKeysLines.Add(i);
                }
            }
            // The loop stops one header short. The last header only closes the previous section,
            // and its own block is never parsed, so an export must end with a header line or it
            // loses its final section.
            for (i = 0; i < lstKeysLines.Count - 1; i++)
            {
                // Headers are compared with the whole line. A header carrying trailing text or
                // spaces falls into default, and its block is skipped.
                switch (lstLines[lstKeysLines[i]])
                {
                    // CONFIG sets report-level unit and job settings instead of filling a table.
                    // Every line of the block is read in turn, so when two lines give the same
                    // key, the later line wins.
                    case "****CONFIG":
                        {
                            // This range runs from the line after the header up to, but not
                            // including, the next header, and every section below uses the same
                            // range. A header directly followed by another header gives an empty
                            // range, and no rows are added.
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                // Each CONFIG line is handled on its own, and the keys on one line
                                // may come in any order because every part is tested against every
                                // key.
                                strKeyValue = lstLines[k];
                                // A CONFIG line holds parts separated by ";", and each part is a
                                // key and a value joined by "||".
                                string[] aParts = strKeyValue.Split2(";");
                                // Parts are checked one by one. A part that matches none of the
                                // keys below is passed over without error, so extra settings in a
                                // CONFIG line are simply not stored.
                                for (j = 0; j < aParts.Length; j++)
                                {
                                    // A part is taken only when InStr finds the key at position 1,
                                    // so the key must start the part. STUNITS is tested after
                                    // TUNITS without clashing, because "STUNITS||" does not start
                                    // with "TUNITS||".
                                    if (aParts[j].InStr("FUNITS2||") == 1)
                                    {
                                        // FUNITS2, JOBNAME and LENUNITS index aPart[1] directly,
                                        // so these keys must be followed by a value. PUNITS,
                                        // TUNITS and STUNITS accept a bare key and then keep their
                                        // previous value.
                                        string[] aPart = aParts[j].Split2("||");
                                        // FUNITS2 keeps this text until near the end of Process,
                                        // where the isforExoStructure branch may replace it with a
                                        // scaled label.
                                        FUNITS2 = aPart[1];

                                    }
                                    else if (aParts[j].InStr("JOBNAME||") == 1)
                                    {
                                        string[] aPart = aParts[j].Split2("||");
                                        // The job name value is stored exactly as given, with no
                                        // path handling in this method.
                                        ReportFileFullPath = aPart[1];
                                    }
                                    else if (aParts[j].InStr("LENUNITS||") == 1)
                                    {
                                        string[] aPart = aParts[j].Split2("||");
                                        // The raw unit text is stored first, so any spelling other
                                        // than "inch" or "in", for example "mm", reaches DISUNITS
                                        // unchanged and leaves DIS_NUM_FORMAT as it was.
                                        DISUNITS = aPart[1];
                                        // "inch" is normalized to "in" first, so both spellings
                                        // switch the displacement format to one decimal. Every
                                        // other length unit keeps the current DIS_NUM_FORMAT.
                                        if (DISUNITS == "inch")
                                            DISUNITS = "in";
                                        if (DISUNITS == "in")
                                            DIS_NUM_FORMAT = "0.0";
                                    }
                                    else if (aParts[j].InStr("PUNITS||") == 1)
                                    {
                                        string[] aPart = aParts[j].Split2("||");
                                        if (aPart.Count() > 1)
                                            PUNITS = aPart[1];
                                    }
                                    else if (aParts[j].InStr("TUNITS||") == 1)
                                    {
                                        string[] aPart = aParts[j].Split2("||");
                                        if (aPart.Count() > 1)
                                            TUNITS = aPart[1];
                                    }
                                    else if (aParts[j].InStr("STUNITS||") == 1)
                                    {
                                        string[] aPart = aParts[j].Split2("||");
                                        if (aPart.Count() > 1)
                                            STUNITS = aPart[1];
                                    }


                                }
                            }
                            break;
                        }
                    // Element rows are mapped field-first, with a fallback to a property of the
                    // same name. Later steps read this list: the tangent pass in the bend section,
                    // the post-processing after the loop, the client rules and the unit choice.
                    case "****CII_EL_TBL":
                        {
                            // The element column order comes from CII_EL_TBL.KeyValues, so a
                            // reordered export must be matched there. Each key is looked up as a
                            // public field first and then as a property; a key that names neither
                            // throws at prop.
                            strKeyValue = CII_EL_TBL.KeyValues;
                            // The built-in string.Split keeps empty entries, so the key list and
                            // each row are split the same way, and value j of a row always meets
                            // key j.
                            _lstKeys = strKeyValue.Split(';').ToList();
                            // Clearing makes a repeated header replace the earlier block instead
                            // of appending to it. The same holds for every section below that
                            // clears its list.
                            CII_EL_TBLs.Clear();
                            // Each line of the block becomes exactly one element row. A blank line
                            // still adds a row: it splits into one empty value, so only the first
                            // key is offered "".
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                // A blank column stays in place: "7;;3" splits into "7", "" and
                                // "3", so the third value still meets the third key.
                                lstPropValues = strLine.Split(';').ToList();

                                // The new row is appended before its values are set and is then
                                // filled in place through the reference that Last() returns.
                                CII_EL_TBLs.Add(new CII_EL_TBL());
                                CII_EL_TBL cII_EL_TBL = CII_EL_TBLs.Last();
                                // Short rows leave the remaining members at their defaults, and
                                // columns beyond the key list are ignored.
                                for (j = 0; j < Math.Min(_lstKeys.Count, lstPropValues.Count); j++)
                                {
                                    // GetField with only a name finds public fields, instance or
                                    // static. A name with no such field returns null and sends the
                                    // key to the property branch.
                                    PropInfo = typeof(CII_EL_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo != null)
                                    {
                                        // The declared type of the member picks the converter, and
                                        // exact type matches are required. Any other member type
                                        // reaches the last branch with the raw text, which
                                        // SetValue accepts only where text is assignable.
                                        if (PropInfo.FieldType == typeof(int))
                                        {
                                            PropInfo.SetValue(cII_EL_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (PropInfo.FieldType == typeof(double))
                                        {
                                            PropInfo.SetValue(cII_EL_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (PropInfo.FieldType == typeof(bool))
                                        {
                                            PropInfo.SetValue(cII_EL_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            // Empty text is never assigned, so a string member
                                            // keeps its initial value when its column is blank.
                                            if (lstPropValues[j] != "")
                                                PropInfo.SetValue(cII_EL_TBL, lstPropValues[j]);
                                        }
                                    }
                                    else
                                    {
                                        // A key that is not a public field is treated as a public
                                        // property. The same type switch applies, and blank text
                                        // again leaves a string property at its current value.
                                        PropertyInfo prop = typeof(CII_EL_TBL).GetProperty(_lstKeys[j]);
                                        if (prop.PropertyType == typeof(int))
                                        {
                                            prop.SetValue(cII_EL_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (prop.PropertyType == typeof(double))
                                        {
                                            prop.SetValue(cII_EL_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (prop.PropertyType == typeof(bool))
                                        {
                                            prop.SetValue(cII_EL_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                prop.SetValue(cII_EL_TBL, lstPropValues[j]);
                                        }
                                    }
                                }
                                // The sort key starts out equal to the element id.
                                cII_EL_TBL.EL_REF_SORT = cII_EL_TBL.EL_ID;
                                // The file id is stamped after the column mapping, so it replaces
                                // any value that a column may have given EL_REF_FID.
                                cII_EL_TBL.EL_REF_FID = fILE_ID;
                            }

                            break;
                        }
                    // Coordinate rows give the node positions that the bend, load and displacement
                    // sections later look up by node number. This header must therefore come
                    // before those sections in the same file.
                    case "****CII_COOR_TBL":
                        {
                            // The coordinate column order is fixed here rather than taken from the
                            // class. COOR_FID is part of the list but is overwritten with fILE_ID
                            // after each row.
                            strKeyValue = "COOR_NODE;COOR_X;COOR_Y;COOR_Z;COOR_FID;COOR_REF_PSIZEN;COOR_UNIT_L;VHX;VHZ";
                            // The keys are positional. Value 0 is the node, values 1 to 3 are the
                            // position, and the remaining values follow in the order of this list.
                            _lstKeys = strKeyValue.Split(';').ToList();
                            // Declared once per section but set again at the first key of every
                            // row, so each row decides on its own whether it carries direction
                            // columns.
                            bool IsContains_VH = false;
                            CII_COOR_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                CII_COOR_TBLs.Add(new CII_COOR_TBL());
                                CII_COOR_TBL cII_COOR_TBL = CII_COOR_TBLs.Last();
                                for (j = 0; j < _lstKeys.Count; j++)
                                {
                                    if (j == 0)
                                    {
                                        // The direction columns count as present only for a row
                                        // with exactly nine values. In that case values 7 and 8
                                        // become X and Z of COOR_VH, with Y fixed at 0. Any other
                                        // count leaves COOR_VH at its default.
                                        IsContains_VH = lstPropValues.Count == 9;
                                    }
                                    // VHX and VHZ are not mapped by reflection and are combined
                                    // into COOR_VH after the loop. Because they are the last two
                                    // keys and are skipped before indexing, a row needs only the
                                    // first seven values.
                                    if (_lstKeys[j] == "VHX" || _lstKeys[j] == "VHZ") continue;
                                    PropInfo = typeof(CII_COOR_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo != null)
                                    {
                                        if (PropInfo.FieldType == typeof(int))
                                        {
                                            PropInfo.SetValue(cII_COOR_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (PropInfo.FieldType == typeof(double))
                                        {
                                            PropInfo.SetValue(cII_COOR_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (PropInfo.FieldType == typeof(bool))
                                        {
                                            PropInfo.SetValue(cII_COOR_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                PropInfo.SetValue(cII_COOR_TBL, lstPropValues[j]);
                                        }
                                    }
                                    else
                                    {
                                        // A coordinate key that is not a public field must be a
                                        // public property. COOR_VH is not in the key list and is
                                        // set only by direct assignment.
                                        PropertyInfo prop = typeof(CII_COOR_TBL).GetProperty(_lstKeys[j]);
                                        if (prop.PropertyType == typeof(int))
                                        {
                                            prop.SetValue(cII_COOR_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (prop.PropertyType == typeof(double))
                                        {
                                            prop.SetValue(cII_COOR_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (prop.PropertyType == typeof(bool))
                                        {
                                            prop.SetValue(cII_COOR_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                prop.SetValue(cII_COOR_TBL, lstPropValues[j]);
                                        }
                                    }
                                }
                                if (IsContains_VH)
                                {
                                    // Indexes 7 and 8 are the positions of VHX and VHZ in the key
                                    // list. The Y component is set to 0, so a direction read here
                                    // always lies in the horizontal plane.
                                    cII_COOR_TBL.COOR_VH = new Vector3D(lstPropValues[7].ToDouble(), 0, lstPropValues[8].ToDouble());
                                }
                                // COOR_FID is listed as a column, so the file's own value is
                                // written first and then replaced here. The stored id is always
                                // the caller's fILE_ID.
                                cII_COOR_TBL.COOR_FID = fILE_ID;
                            }
                            break;
                        }
                    // Bend rows are read by fixed positions and stamped with the file id. The
                    // tangent pass that follows reads the element and coordinate rows, so those
                    // sections must come before this header.
                    case "****CII_BEND_TBL":
                        {
                            // All keys are read without limiting to the row length, so every bend
                            // row needs at least as many values as there are keys. Every key must
                            // also be a public field of CII_BEND_TBL.
                            strKeyValue = "BEND_ID;BEND_R;BEND_TYPE;BEND_ANG1;BEND_NODE1;BEND_ANG2;BEND_NODE2;BEND_ANG2;BEND_NODE2;BEND_REF_NODE;BEND_DEG;BEND_UNIT_L";
                            _lstKeys = strKeyValue.Split(';').ToList();
                            CII_BEND_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                // As in the other sections, the new row is appended first and then
                                // filled through the reference taken from the list.
                                CII_BEND_TBLs.Add(new CII_BEND_TBL());
                                CII_BEND_TBL cII_BEND_TBL = CII_BEND_TBLs.Last();
                                for (j = 0; j < _lstKeys.Count; j++)
                                {
                                    PropInfo = typeof(CII_BEND_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo.FieldType == typeof(int))
                                    {
                                        PropInfo.SetValue(cII_BEND_TBL, lstPropValues[j].ToInt32());
                                    }
                                    else if (PropInfo.FieldType == typeof(double))
                                    {
                                        PropInfo.SetValue(cII_BEND_TBL, lstPropValues[j].ToDouble());
                                    }
                                    else if (PropInfo.FieldType == typeof(bool))
                                    {
                                        PropInfo.SetValue(cII_BEND_TBL, lstPropValues[j].ToBool());
                                    }
                                    else
                                    {
                                        if (lstPropValues[j] != "")
                                            PropInfo.SetValue(cII_BEND_TBL, lstPropValues[j]);
                                    }
                                }
                                // The tangent pass after this stamp runs only when no coordinate
                                // row has a non-zero COOR_VH, which happens when the coordinate
                                // section supplied no usable direction columns. Otherwise the
                                // exported directions are kept as they are.
                                cII_BEND_TBL.BEND_FID = fILE_ID;
                            }
                            //---Processing to get tangents
                            if (CII_COOR_TBLs.Count(r => r.COOR_VH.Length > 0) == 0)
                            {
                                // Every node that is the start or the end of at least one element
                                // is visited once.
                                foreach (int ijk in CII_EL_TBLs.Select(r => r.EL_FROM).Union(CII_EL_TBLs.Select(r => r.EL_TO)).Distinct())
                                {
                                    // The element that defines a node's direction is the one with
                                    // the largest outside diameter touching it. Among equal
                                    // diameters the smallest absolute vertical component wins, so
                                    // a horizontal run of the same size is preferred over a riser.
                                    CII_EL_TBL r0 = CII_EL_TBLs.Where(r => r.EL_FROM == ijk || r.EL_TO == ijk).OrderByDescending(r => r.EL_OD).ThenBy(r => Math.Abs(r.EL_REF_VY)).FirstOrDefault();
                                    if (r0 != null)
                                    {
                                        // First() throws InvalidOperationException when an element
                                        // end node has no coordinate row, so every EL_FROM and
                                        // EL_TO must appear in the coordinate section.
                                        CII_COOR_TBL r1 = CII_COOR_TBLs.Where(r => r.COOR_NODE == ijk).First();
                                        // The pipe size is derived from the chosen element's
                                        // outside diameter only when the coordinate row did not
                                        // already carry a non-zero COOR_REF_PSIZEN.
                                        if (r1.COOR_REF_PSIZEN == 0)
                                        {
                                            // The call chain runs NPSFROMOD, then PSize, then
                                            // PSize_NPS_INCH. COOR_UNIT_L is set from the element
                                            // units only after all sections are read, so this
                                            // conversion uses whatever value the field held when
                                            // Process began.
                                            r1.COOR_REF_PSIZEN = r0.EL_OD.NPSFROMOD(COOR_UNIT_L.ToString().ToUpper()).PSize().PSize_NPS_INCH();
                                        }
                                        Vector3D v;
                                        // An element with |VY| above 0.99 gets a zero horizontal
                                        // direction. Normalizing a zero or near-zero XZ part would
                                        // give NaN components or a meaningless direction. For VX 3
                                        // and VZ 4 the stored direction is (0.6, 0, 0.8).
                                        if (Math.Abs(r0.EL_REF_VY) > 0.99)
                                        {
                                            v = new Vector3D(0, 0, 0);
                                        }
                                        else
                                        {
                                            v = new Vector3D(r0.EL_REF_VX, 0, r0.EL_REF_VZ);
                                            v.Normalize();
                                        }
                                        // r1 is the row object held in CII_COOR_TBLs, so this
                                        // assignment updates the list itself. A node touched by
                                        // several elements gets the direction of the single
                                        // element chosen above.
                                        r1.COOR_VH = v;
                                    }
                                }

                                // Each bend is paired with the coordinate row of its reference
                                // node. Bends whose reference node has no coordinate row are
                                // dropped by the inner join.
                                var nFlat = CII_BEND_TBLs.Join(CII_COOR_TBLs,
                                    r1 => r1.BEND_REF_NODE,
                                    r2 => r2.COOR_NODE,
                                    (r1, r2) =>
                                        new
                                        {
                                            NODE = r1.BEND_REF_NODE,
                                            COOR_VH = r2.COOR_VH,
                                            BEND_NODE1 = r1.BEND_NODE1,
                                            BEND_NODE2 = r1.BEND_NODE2,
                                            BEND_NODE3 = r1.BEND_NODE3
                                        });
                                // The reference node's horizontal direction overwrites whatever
                                // the element pass gave the coordinate row of BEND_NODE1.
                                foreach (var v1 in nFlat)
                                {
                                    // nFlat is evaluated lazily as this loop runs, and the join
                                    // reads r2.COOR_VH as each pair is produced. A direction
                                    // written to one bend's BEND_NODE1 is therefore seen by a
                                    // later bend whose reference node is that same node.
                                    foreach (CII_COOR_TBL v2 in CII_COOR_TBLs.Where(r => r.COOR_NODE == v1.BEND_NODE1))
                                    {
                                        // Every coordinate row with the node BEND_NODE1 receives
                                        // the copy, so duplicate rows for one node stay in
                                        // agreement.
                                        v2.COOR_VH = new Vector3D(v1.COOR_VH.X, v1.COOR_VH.Y, v1.COOR_VH.Z);
                                    }
                                }
                            }

                            break;
                        }
                    // Reducer rows use the class key list and field-first mapping. When this
                    // section is absent or has no rows, reducers may be generated from element
                    // data after the loop.
                    case "****CII_REDU_TBL":
                        {
                            // The reducer column order comes from CII_REDU_TBL.KeyValues, so a
                            // change in the export layout must be matched there.
                            strKeyValue = CII_REDU_TBL.KeyValues;
                            _lstKeys = strKeyValue.Split(';').ToList();
                            CII_REDU_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                CII_REDU_TBLs.Add(new CII_REDU_TBL());
                                CII_REDU_TBL cII_REDU_TBL = CII_REDU_TBLs.Last();
                                for (j = 0; j < Math.Min(_lstKeys.Count, lstPropValues.Count); j++)
                                {
                                    PropInfo = typeof(CII_REDU_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo != null)
                                    {
                                        if (PropInfo.FieldType == typeof(int))
                                        {
                                            PropInfo.SetValue(cII_REDU_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (PropInfo.FieldType == typeof(double))
                                        {
                                            PropInfo.SetValue(cII_REDU_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (PropInfo.FieldType == typeof(bool))
                                        {
                                            PropInfo.SetValue(cII_REDU_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                PropInfo.SetValue(cII_REDU_TBL, lstPropValues[j]);
                                        }
                                    }
                                    else
                                    {
                                        // Reducer keys that are not public fields are set as
                                        // properties through the same type switch.
                                        PropertyInfo prop = typeof(CII_REDU_TBL).GetProperty(_lstKeys[j]);
                                        if (prop.PropertyType == typeof(int))
                                        {
                                            prop.SetValue(cII_REDU_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (prop.PropertyType == typeof(double))
                                        {
                                            prop.SetValue(cII_REDU_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (prop.PropertyType == typeof(bool))
                                        {
                                            prop.SetValue(cII_REDU_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                prop.SetValue(cII_REDU_TBL, lstPropValues[j]);
                                        }
                                    }
                                }
                                // REDU_FID is written after the columns, so the caller's id takes
                                // precedence over any column value.
                                cII_REDU_TBL.REDU_FID = fILE_ID;
                            }
                            break;
                        }
                    // Restraint rows must be read before the displacement, CNODE and node-name
                    // sections use them. A repeated header clears the list, and the direction
                    // update then runs again on the new rows only.
                    case "****CII_REST_TBL":
                        {
                            strKeyValue = CII_REST_TBL.KeyValues;
                            _lstKeys = strKeyValue.Split(';').ToList();
                            CII_REST_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                CII_REST_TBLs.Add(new CII_REST_TBL());
                                CII_REST_TBL cII_REST_TBL = CII_REST_TBLs.Last();
                                // Columns beyond the row length are not read, so a short restraint
                                // row leaves its remaining fields at their defaults.
                                for (j = 0; j < Math.Min(_lstKeys.Count, lstPropValues.Count); j++)
                                {
                                    // Restraint keys are looked up as fields only, so every key in
                                    // CII_REST_TBL.KeyValues must be a public field.
                                    PropInfo = typeof(CII_REST_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo.FieldType == typeof(int))
                                    {
                                        PropInfo.SetValue(cII_REST_TBL, lstPropValues[j].ToInt32());
                                    }
                                    else if (PropInfo.FieldType == typeof(double))
                                    {
                                        PropInfo.SetValue(cII_REST_TBL, lstPropValues[j].ToDouble());
                                    }
                                    else if (PropInfo.FieldType == typeof(bool))
                                    {
                                        PropInfo.SetValue(cII_REST_TBL, lstPropValues[j].ToBool());
                                    }
                                    else
                                    {
                                        if (lstPropValues[j] != "")
                                            PropInfo.SetValue(cII_REST_TBL, lstPropValues[j]);
                                    }
                                }
                                cII_REST_TBL.REST_FID = fILE_ID;
                            }
                            // Support directions are adjusted once the whole list is read, so the
                            // adjustment sees every restraint of this file.
                            CII_REST_TBL.Update_Support_Dir_For_SReport(CII_REST_TBLs);
                            break;
                        }
                    // Rigid rows carry the optional engineering tag that is applied to element
                    // names after the loop.
                    case "****CII_RIGID_TBL":
                        {
                            // Ten fixed keys in this order, with the engineering tag last. A row
                            // that stops earlier leaves the tag at its initial value.
                            strKeyValue = "RIGI_ID;RIGI_WGT;RIGI_REF_TAG;RIGI_REF_CONN;RIGI_REF_PSIZE;RIGI_REF_RATI;RIGI_REF_NODE;RIGI_UNIT_L;RIGI_UNIT_WEIGHT;RIGI_ENG_TAGNO";
                            _lstKeys = strKeyValue.Split(';').ToList();
                            CII_RIGID_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
                                CII_RIGID_TBL cII_RIGID_TBL = CII_RIGID_TBLs.Last();
                                for (j = 0; j < _lstKeys.Count; j++)
                                {
                                    // This index guard has the same effect as the Math.Min limit
                                    // used by the other sections.
                                    if (j < lstPropValues.Count)
                                    {
                                        PropInfo = typeof(CII_RIGID_TBL).GetField(_lstKeys[j]);
                                        if (PropInfo != null)
                                        {
                                            if (PropInfo.FieldType == typeof(int))
                                            {
                                                PropInfo.SetValue(cII_RIGID_TBL, lstPropValues[j].ToInt32());
                                            }
                                            else if (PropInfo.FieldType == typeof(double))
                                            {
                                                PropInfo.SetValue(cII_RIGID_TBL, lstPropValues[j].ToDouble());
                                            }
                                            else if (PropInfo.FieldType == typeof(bool))
                                            {
                                                PropInfo.SetValue(cII_RIGID_TBL, lstPropValues[j].ToBool());
                                            }
                                            else
                                            {
                                                if (lstPropValues[j] != "")
                                                    PropInfo.SetValue(cII_RIGID_TBL, lstPropValues[j]);
                                            }
                                        }
                                        else
                                        {
                                            PropertyInfo prop = typeof(CII_RIGID_TBL).GetProperty(_lstKeys[j]);
                                            if (prop.PropertyType == typeof(int))
                                            {
                                                prop.SetValue(cII_RIGID_TBL, lstPropValues[j].ToInt32());
                                            }
                                            else if (prop.PropertyType == typeof(double))
                                            {
                                                prop.SetValue(cII_RIGID_TBL, lstPropValues[j].ToDouble());
                                            }
                                            else if (prop.PropertyType == typeof(bool))
                                            {
                                                prop.SetValue(cII_RIGID_TBL, lstPropValues[j].ToBool());
                                            }
                                            else
                                            {
                                                if (lstPropValues[j] != "")
                                                    prop.SetValue(cII_RIGID_TBL, lstPropValues[j]);
                                            }
                                        }
                                    }
                                }
                                // RIGI_FID is written after all columns, so the caller's id takes
                                // precedence over any column value.
                                cII_RIGID_TBL.RIGI_FID = fILE_ID;

                            }
                            break;
                        }
                    // Load rows are mapped onto properties only, and each row is linked to its
                    // coordinate row. The coordinate section must therefore have been read first.
                    case "****LOADS_TBL":
                        {
                            strKeyValue = LOADS_TBL.KeyValues;
                            // The load key list goes into _lstPropNames, the list that this
                            // section and the other property-only sections share.
                            _lstPropNames = strKeyValue.Split(';').ToList();
                            LOADS_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                // Rows are split with string.Split, so an empty column keeps its
                                // position, as in the other sections.
                                lstPropValues = strLine.Split(';').ToList();
                                LOADS_TBLs.Add(new LOADS_TBL());
                                LOADS_TBL lOADS_TBL = LOADS_TBLs.Last();
                                // At most 67 columns are mapped, and later keys or values are
                                // ignored. Every mapped key must be a property of LOADS_TBL.
                                for (j = 0; j < Math.Min(Math.Min(_lstPropNames.Count, lstPropValues.Count), 67) ; j++)
                                {
                                    // A load key with no matching public property fails at the
                                    // PropertyType check, so LOADS_TBL.KeyValues and the class
                                    // must stay in step.
                                    pInfo = typeof(LOADS_TBL).GetProperty(_lstPropNames[j]);
                                    if (pInfo.PropertyType == typeof(int))
                                    {
                                        pInfo.SetValue(lOADS_TBL, lstPropValues[j].ToInt32());
                                    }
                                    else if (pInfo.PropertyType == typeof(double))
                                    {
                                        // The three operating-force columns may hold non-numeric
                                        // text. Such a value is replaced by the fixed large
                                        // constant so the double property is still set; other
                                        // double columns are converted as they are.
                                        if (_lstPropNames[j] == "FY_OPE" || _lstPropNames[j] == "FN_OPE" || _lstPropNames[j] == "FE_OPE")
                                        {
                                            if(lstPropValues[j].IsNumeric())
                                                pInfo.SetValue(lOADS_TBL, lstPropValues[j].ToDouble());
                                            else
                                                pInfo.SetValue(lOADS_TBL, "9999999999".ToDouble());
                                        }
                                        else
                                        {
                                            pInfo.SetValue(lOADS_TBL, lstPropValues[j].ToDouble());
                                        }
                                    }
                                    else if (pInfo.PropertyType == typeof(bool))
                                    {
                                        pInfo.SetValue(lOADS_TBL, lstPropValues[j].ToBool());
                                    }
                                    else
                                    {
                                        if (lstPropValues[j] != "")
                                            pInfo.SetValue(lOADS_TBL, lstPropValues[j].Replace("\\", ""));
                                    }
                                }
                                // Every load row gets the same name from the name_SPDF2 argument.
                                // This happens after the column mapping, so it replaces any
                                // ISONAME a column may have set.
                                lOADS_TBL.ISONAME = name_SPDF2;
                                // First() throws when a load node has no coordinate row, so the
                                // coordinate section must precede this one.
                                CII_COOR_TBL tCS = CII_COOR_TBLs.Where(r => r.COOR_NODE == lOADS_TBL.NODE).First();
                                // The link stores the coordinate row object itself, so later
                                // changes to that row, such as a new COOR_VH, are visible through
                                // COOR_TBL.
                                lOADS_TBL.COOR_TBL = tCS;

                            }
                            // iSORT starts at 0 and is incremented before each use. The first row
                            // in sorted order gets SORT 1, and the last gets the number of load
                            // rows.
                            int iSORT = 0;
                            // SORT is a 1-based rank by node and then by load case, and OrderBy is
                            // stable, so equal pairs keep their file order. Rows read as (node 20,
                            // case 2), (10, 3), (10, 1) get SORT 3, 2, 1.
                            foreach (LOADS_TBL lOADS_TBL in LOADS_TBLs.OrderBy(r => r.NODE).ThenBy(r => r.LCASE_NUM))
                            {
                                lOADS_TBL.SORT = ++iSORT;
                            }
                            break;
                        }
                    // User loads are mapped onto properties and stamped with the file id. No
                    // coordinate link is made here; they are paired with MAX-case loads near the
                    // end of Process.
                    case "****LOADS_USER_TBL":
                        {
                            strKeyValue = LOADS_USER_TBL.KeyValues;
                            _lstPropNames = strKeyValue.Split(';').ToList();
                            LOADS_USER_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                LOADS_USER_TBLs.Add(new LOADS_USER_TBL());
                                LOADS_USER_TBL lOADS_USER_TBL = LOADS_USER_TBLs.Last();
                                // User-load columns are limited only by the key list and the row
                                // length, not by the fixed cap used for loads.
                                for (j = 0; j < Math.Min(_lstPropNames.Count, lstPropValues.Count); j++)
                                {
                                    pInfo = typeof(LOADS_USER_TBL).GetProperty(_lstPropNames[j]);
                                    if (pInfo.PropertyType == typeof(int))
                                    {
                                        pInfo.SetValue(lOADS_USER_TBL, lstPropValues[j].ToInt32());
                                    }
                                    else if (pInfo.PropertyType == typeof(double))
                                    {
                                        pInfo.SetValue(lOADS_USER_TBL, lstPropValues[j].ToDouble());
                                    }
                                    else if (pInfo.PropertyType == typeof(double?))
                                    {
                                        // A blank or whitespace value in a nullable double column
                                        // becomes null, which keeps "not given" distinct from 0.
                                        pInfo.SetValue(lOADS_USER_TBL, string.IsNullOrWhiteSpace(lstPropValues[j]) ? (double?)null: lstPropValues[j].ToDouble());
                                    }
                                    else if (pInfo.PropertyType == typeof(bool))
                                    {
                                        pInfo.SetValue(lOADS_USER_TBL, lstPropValues[j].ToBool());
                                    }
                                    else
                                    {
                                        if (lstPropValues[j] != "")
                                            pInfo.SetValue(lOADS_USER_TBL, lstPropValues[j].Replace("\\", ""));
                                    }
                                }
                                // ISO_FID is the only member set after the columns, so the
                                // caller's id takes precedence over any column that names it.
                                lOADS_USER_TBL.ISO_FID = fILE_ID;
                            }

                            break;
                        }
                    // Displacement rows are mapped onto properties and linked to coordinate rows.
                    // They then get derived maxima, a lift-off update and duplicate removal, in
                    // that order.
                    case "****DISPLACEMENTS_TBL":
                        {
                            strKeyValue = DISPLACEMENTS_TBL.KeyValues;


                            _lstPropNames = strKeyValue.Split(';').ToList();
                            // Both layout flags live for the whole section. They are written only
                            // while the first data row is mapped, so later rows cannot change
                            // them.
                            bool IsUsedPointDirbased = false;
                            bool ispCase = false;
                            DISPLACEMENTS_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                DISPLACEMENTS_TBLs.Add(new DISPLACEMENTS_TBL());
                                DISPLACEMENTS_TBL dISPLACEMENTS_TBL = DISPLACEMENTS_TBLs.Last();
                                for (j = 0; j < Math.Min(_lstPropNames.Count, lstPropValues.Count); j++)
                                {
                                    
                                    // The layout is decided from the first data row only: seven
                                    // values set IsUsedPointDirbased and eight set ispCase. Later
                                    // rows are assumed to match, and an empty section leaves both
                                    // flags false.
                                    if (k == lstKeysLines[i] + 1)
                                    {
                                        IsUsedPointDirbased = lstPropValues.Count == 7;
                                        ispCase = lstPropValues.Count == 8;
                                    }
                                    // Displacement keys are looked up as properties only, so every
                                    // name in DISPLACEMENTS_TBL.KeyValues must be a public
                                    // property.
                                    pInfo = typeof(DISPLACEMENTS_TBL).GetProperty(_lstPropNames[j]);
                                    if (pInfo.PropertyType == typeof(int))
                                    {
                                        pInfo.SetValue(dISPLACEMENTS_TBL, lstPropValues[j].ToInt32());
                                    }
                                    else if (pInfo.PropertyType == typeof(double))
                                    {
                                        pInfo.SetValue(dISPLACEMENTS_TBL, lstPropValues[j].ToDouble());
                                    }
                                    else if (pInfo.PropertyType == typeof(bool))
                                    {
                                        pInfo.SetValue(dISPLACEMENTS_TBL, lstPropValues[j].ToBool());
                                    }
                                    else
                                    {
                                        if (lstPropValues[j] != "")
                                            pInfo.SetValue(dISPLACEMENTS_TBL, lstPropValues[j]);
                                    }
                                }
                                // Each displacement row is linked to its coordinate row. First()
                                // throws for a node that is missing from CII_COOR_TBLs.
                                dISPLACEMENTS_TBL.COOR_TBL = CII_COOR_TBLs.First(r => r.COOR_NODE == dISPLACEMENTS_TBL.NODE);
                            }
                            // Axial and lateral maxima are derived only when the first row was not
                            // seven values wide.
                            if (!IsUsedPointDirbased)
                            {
                                // Each row reads COOR_TBL, linked above, to get the horizontal
                                // direction of its node.
                                foreach (var dISPLACEMENTS_TBL in DISPLACEMENTS_TBLs)
                                {
                                    if (dISPLACEMENTS_TBL.IsVertical)
                                    {
                                        // For a vertical node the axial part is |DY| and the
                                        // lateral part is the horizontal magnitude. DX 3 with DZ 4
                                        // gives DL_MAX 5.
                                        dISPLACEMENTS_TBL.DA_MAX = dISPLACEMENTS_TBL.DY_MAX.Abs();
                                        // System.Windows.Vector is a two-dimensional vector, and
                                        // its Length is the square root of DX_MAX squared plus
                                        // DZ_MAX squared.
                                        dISPLACEMENTS_TBL.DL_MAX = new System.Windows.Vector(dISPLACEMENTS_TBL.DX_MAX, dISPLACEMENTS_TBL.DZ_MAX).Length;
                                    }
                                    else
                                    {
                                        // Otherwise the axial part is the projection of (DX, DZ)
                                        // on the node's horizontal direction, and the lateral part
                                        // is the projection on its perpendicular (VHZ, -VHX). With
                                        // VH (0.6, 0, 0.8), DX 3 and DZ 4 give DA_MAX 5 and DL_MAX
                                        // 0, while DX 4 and DZ -3 give DA_MAX 0 and DL_MAX 5. A
                                        // zero COOR_VH yields 0 for both.
                                        dISPLACEMENTS_TBL.DA_MAX = (dISPLACEMENTS_TBL.DX_MAX * dISPLACEMENTS_TBL.COOR_TBL.COOR_VH.X +
                                                                    dISPLACEMENTS_TBL.DZ_MAX * dISPLACEMENTS_TBL.COOR_TBL.COOR_VH.Z).Abs();

                                        dISPLACEMENTS_TBL.DL_MAX = (dISPLACEMENTS_TBL.DX_MAX * dISPLACEMENTS_TBL.COOR_TBL.COOR_VH.Z +
                                                                    dISPLACEMENTS_TBL.DZ_MAX * -dISPLACEMENTS_TBL.COOR_TBL.COOR_VH.X).Abs();
                                    }
                                }
                            }

                            // The lift-off update is skipped when the first row had eight values.
                            // It reads the restraint and coordinate lists as parsed so far.
                            if (!ispCase)
                            {
                                DISPLACEMENTS_TBL.UpdateLiftOffforsPDF(DISPLACEMENTS_TBLs, CII_REST_TBLs, CII_COOR_TBLs);
                            }
                            // Duplicates are removed only after the derivation and the lift-off
                            // update have run on every row.
                            DISPLACEMENTS_TBL.RemoveDuplcate(DISPLACEMENTS_TBLs);
                            break;
                        }
                    // CNODE rows are read field-first without a property fallback. This method
                    // does not stamp them with the file id.
                    case "****CNODE_TBL":
                        {
                            strKeyValue = CNODE_TBL.KeyValues;
                            _lstKeys = strKeyValue.Split(';').ToList();
                            CNODE_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                CNODE_TBLs.Add(new CNODE_TBL());
                                CNODE_TBL cNODE_TBL = CNODE_TBLs.Last();
                                // A short CNODE row leaves its remaining fields, ISANCHOR
                                // included, at their defaults, and the anchor inference below
                                // reads those defaults.
                                for (j = 0; j < Math.Min(_lstKeys.Count, lstPropValues.Count); j++)
                                {
                                    // CNODE keys are looked up as fields only, so each key must be
                                    // a public field of CNODE_TBL.
                                    PropInfo = typeof(CNODE_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo.FieldType == typeof(int))
                                    {
                                        PropInfo.SetValue(cNODE_TBL, lstPropValues[j].ToInt32());
                                    }
                                    else if (PropInfo.FieldType == typeof(double))
                                    {
                                        PropInfo.SetValue(cNODE_TBL, lstPropValues[j].ToDouble());
                                    }
                                    else if (PropInfo.FieldType == typeof(bool))
                                    {
                                        PropInfo.SetValue(cNODE_TBL, lstPropValues[j].ToBool());
                                    }
                                    else
                                    {
                                        if (lstPropValues[j] != "")
                                            PropInfo.SetValue(cNODE_TBL, lstPropValues[j]);
                                    }
                                }
                            }
                            // Anchors are inferred only when the export flagged none. If any row
                            // already has ISANCHOR set, all flags stay as read. Otherwise every
                            // node that has a restraint of REST_TYPE 1 is marked, which needs the
                            // restraint section parsed before this one.
                            if (CNODE_TBLs.Count > 0 && CNODE_TBLs.Count == CNODE_TBLs.Where(r => r.ISANCHOR == false).Count())
                            {
                                // Only rows still without ISANCHOR take part, and only restraints
                                // of REST_TYPE 1. A node with two such restraints is paired twice
                                // and is simply set to true twice.
                                var nData = CNODE_TBLs.Where(r => r.ISANCHOR == false).Join(CII_REST_TBLs.Where(r => r.REST_TYPE == 1),
                                            r1 => r1.NODE, r2 => r2.REST_NODE,
                                            (r1, r2) => new {cNODE_TBL = r1});
                                // ToList builds every pair before any flag changes, so setting
                                // ISANCHOR cannot alter the filtered sequence while it is being
                                // read.
                                foreach (var data in nData.ToList())
                                {
                                    data.cNODE_TBL.ISANCHOR = true;
                                }
                            }
                            break;
                        }
                    // Hanger rows use field-first mapping with a property fallback. The list is
                    // cleared for each header, so a repeated header replaces the earlier hangers.
                    case "****L_HANGERS_TBL":
                        {
                            strKeyValue = L_HANGERS_TBL.KeyValues;
                            _lstKeys = strKeyValue.Split(';').ToList();
                            L_HANGERS_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                L_HANGERS_TBLs.Add(new L_HANGERS_TBL());
                                L_HANGERS_TBL lNODE_TBL = L_HANGERS_TBLs.Last();
                                for (j = 0; j < Math.Min(_lstKeys.Count, lstPropValues.Count); j++)
                                {
                                    PropInfo = typeof(L_HANGERS_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo != null)
                                    {
                                        if (PropInfo.FieldType == typeof(int))
                                        {
                                            PropInfo.SetValue(lNODE_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (PropInfo.FieldType == typeof(double))
                                        {
                                            PropInfo.SetValue(lNODE_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (PropInfo.FieldType == typeof(bool))
                                        {
                                            PropInfo.SetValue(lNODE_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                PropInfo.SetValue(lNODE_TBL, lstPropValues[j]);
                                        }
                                    }
                                    else
                                    {
                                        PropertyInfo prop = typeof(L_HANGERS_TBL).GetProperty(_lstKeys[j]);
                                        if (prop.PropertyType == typeof(int))
                                        {
                                            prop.SetValue(lNODE_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (prop.PropertyType == typeof(double))
                                        {
                                            prop.SetValue(lNODE_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (prop.PropertyType == typeof(bool))
                                        {
                                            prop.SetValue(lNODE_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                prop.SetValue(lNODE_TBL, lstPropValues[j]);
                                        }
                                    }
                                }
                                // HGR_FID is stamped before duplicate removal, so rows from this
                                // file all carry the same id when the removal compares them.
                                lNODE_TBL.HGR_FID = fILE_ID;
                            }
                            // Duplicates are removed after the whole block is read.
                            L_HANGERS_TBL.RemoveDuplicate(L_HANGERS_TBLs);
                            break;
                        }
                    // Node-name rows use a fixed five-column key list and field-only lookup, and
                    // they then feed the reference node-name table.
                    case "****CII_NODENAME_TBL":
                        {
                            strKeyValue = "NNAM_ID;NNAM_NODE_FROM;NNAM_NODE_TO;NNAM_FROM;NNAM_TO";
                            // The key list is split with the project's Split2 extension and a char
                            // separator, while the rows below use string.Split.
                            _lstKeys = strKeyValue.Split2(';').ToList();
                            CII_NODENAME_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                CII_NODENAME_TBLs.Add(new CII_NODENAME_TBL());
                                CII_NODENAME_TBL cII_NODENAME_TBL = CII_NODENAME_TBLs.Last();
                                for (j = 0; j < Math.Min(_lstKeys.Count, lstPropValues.Count); j++)
                                {
                                    PropInfo = typeof(CII_NODENAME_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo.FieldType == typeof(int))
                                    {
                                        PropInfo.SetValue(cII_NODENAME_TBL, lstPropValues[j].ToInt32());
                                    }
                                    else if (PropInfo.FieldType == typeof(double))
                                    {
                                        PropInfo.SetValue(cII_NODENAME_TBL, lstPropValues[j].ToDouble());
                                    }
                                    else if (PropInfo.FieldType == typeof(bool))
                                    {
                                        PropInfo.SetValue(cII_NODENAME_TBL, lstPropValues[j].ToBool());
                                    }
                                    else
                                    {
                                        if (lstPropValues[j] != "")
                                            PropInfo.SetValue(cII_NODENAME_TBL, lstPropValues[j]);
                                    }
                                }
                                cII_NODENAME_TBL.NNAM_FID = fILE_ID;
                            }
                            // Reference node names are built only when the block had rows, using
                            // the restraint rows read so far.
                            if (CII_NODENAME_TBLs.Count > 0)
                            {
                                // REF_NODENAME_TBLs is passed in to be filled. The restraint list
                                // passed alongside is whatever CII_REST_TBLs holds at this point,
                                // so restraints in a later section are not seen.
                                REF_NODENAME_TBL.TableFill_from_REF_NODENAME_TBLs(CII_NODENAME_TBLs, REF_NODENAME_TBLs, CII_REST_TBLs);
                            }
                            break;
                        }
                    // SIFS rows use a fixed fourteen-column key list and field-only lookup, and
                    // are stamped with the file id.
                    case "****CII_SIFS_TBL":
                        {
                            strKeyValue = "SIFS_ID;SIFS_LN_KEY;SIFS_CONTENTS;SIFS_REF_NODE;SIFS_REF_TYPECODE;SIFS_REF_TYPECODE_SBORE;SIFS_BR_ELID;SIFS_BR_OD;SIFS_BR_PSIZE;SIFS_COMP_NO;SIFS_MULTI_BR;SIFS_RPAD_THK;SIFS_I;SIFS_O";
                            _lstKeys = strKeyValue.Split2(';').ToList();
                            CII_SIFS_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                                CII_SIFS_TBL cII_SIFS_TBL = CII_SIFS_TBLs.Last();
                                for (j = 0; j < Math.Min(_lstKeys.Count, lstPropValues.Count); j++)
                                {
                                    PropInfo = typeof(CII_SIFS_TBL).GetField(_lstKeys[j]);
                                    // Nullable int fields receive the converted int, so a column
                                    // that is present never leaves them null.
                                    if (PropInfo.FieldType == typeof(int) || PropInfo.FieldType == typeof(int?))
                                    {
                                        PropInfo.SetValue(cII_SIFS_TBL, lstPropValues[j].ToInt32());
                                    }
                                    else if (PropInfo.FieldType == typeof(double))
                                    {
                                        PropInfo.SetValue(cII_SIFS_TBL, lstPropValues[j].ToDouble());
                                    }
                                    else if (PropInfo.FieldType == typeof(bool))
                                    {
                                        PropInfo.SetValue(cII_SIFS_TBL, lstPropValues[j].ToBool());
                                    }
                                    else
                                    {
                                        if (lstPropValues[j] != "")
                                            PropInfo.SetValue(cII_SIFS_TBL, lstPropValues[j]);
                                    }
                                }
                                cII_SIFS_TBL.SIFS_FID = fILE_ID;
                            }
                            break;
                        }
                    // The input-unit block fills a single object instead of a list, and no file id
                    // is stamped on it.
                    case "****INPUT_UNITS_TBL":
                        {
                            // The key list is built from four pieces. Each piece except the last
                            // must end with ";", or two names merge into one key that matches no
                            // property.
                            strKeyValue = "JOBNAME;UPDATE_TIME;NAME;NOMAUTOCONV;LENGTH;LENGTH_CONVF;FORCE;FORCE_CONVF;MASS_DYN;MASS_DYN_CONVF;MOMENT_IN;MOMENT_IN_CONVF;MOMENT_OUT;MOMENT_OUT_CONVF;STRESS;STRESS_CONVF;";
                            strKeyValue += "TEMP;TEMP_CONVF;TEMP_OFFSET;TEMP_OFFSET_CONVF;PRESSURE;PRESSURE_CONVF;ELASTIC;ELASTIC_CONVF;PIPE_DENSITY;PIPE_DENSITY_CONVF;INSUL_DENSITY;INSUL_DENSITY_CONVF;";
                            strKeyValue += "FLUID_DENSITY;FLUID_DENSITY_CONVF;TRANS_STIFF;TRANS_STIFF_CONVF;ROTAT_STIFF;ROTAT_STIFF_CONVF;UNIFORM_LOAD;UNIFORM_LOAD_CONVF;G_LOAD;G_LOAD_CONVF;WIND_LOAD;WIND_LOAD_CONVF;";
                            strKeyValue += "ELEVATION;ELEVATION_CONVF;COMP_LEN;COMP_LEN_CONVF;DIAMETER;DIAMETER_CONVF;WALL_THK;WALL_THK_CONVF";


                            // The four pieces, once joined, form one key list that is read by
                            // property name only.
                            _lstPropNames = strKeyValue.Split2(';').ToList();
                            // A new object is created each time the header is met. NAME stays
                            // "N/A" unless a row supplies non-empty text for it.
                            INPUT_UNITS_TBL = new INPUT_UNITS_TBL();
                            INPUT_UNITS_TBL.NAME = "N/A";
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                // All rows write into the same object, so later rows overwrite
                                // earlier ones. Blank text and unparsable dates do not overwrite.
                                for (j = 0; j < Math.Min(_lstPropNames.Count, lstPropValues.Count); j++)
                                {
                                    pInfo = typeof(INPUT_UNITS_TBL).GetProperty(_lstPropNames[j]);
                                    // Input units are mapped onto properties only, and DateTime is
                                    // supported here in addition to int, double, bool and text.
                                    if (pInfo.PropertyType == typeof(int))
                                    {
                                        pInfo.SetValue(INPUT_UNITS_TBL, lstPropValues[j].ToInt32());
                                    }
                                    else if (pInfo.PropertyType == typeof(double))
                                    {

                                        pInfo.SetValue(INPUT_UNITS_TBL, lstPropValues[j].ToDouble());
                                    }
                                    else if (pInfo.PropertyType == typeof(bool))
                                    {
                                        pInfo.SetValue(INPUT_UNITS_TBL, lstPropValues[j].ToBool());
                                    }
                                    else if (pInfo.PropertyType == typeof(DateTime))
                                    {
                                        // A date is set only when IsDataTime accepts the text.
                                        // Convert.ToDateTime then parses it with the current
                                        // culture.
                                        if (lstPropValues[j].IsDataTime())
                                        {
                                            pInfo.SetValue(INPUT_UNITS_TBL, Convert.ToDateTime(lstPropValues[j]));
                                        }
                                    }
                                    else
                                    {
                                        if (lstPropValues[j] != "")
                                            pInfo.SetValue(INPUT_UNITS_TBL, lstPropValues[j]);
                                    }
                                }
                            }
                            break;
                        }
                    // This table uses a fixed nine-column list: DISP_ID, DISP_ID_SUB and
                    // DISP_NODE, then DX, DY, DZ, RX, RY and RZ. The columns are read by public
                    // field only.
                    case "****CII_DISP_TBL":
                        {
                            strKeyValue = "DISP_ID;DISP_ID_SUB;DISP_NODE;DX;DY;DZ;RX;RY;RZ";
                            _lstKeys = strKeyValue.Split2(';').ToList();
                            CII_DISP_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                CII_DISP_TBLs.Add(new CII_DISP_TBL());
                                CII_DISP_TBL cII_DISP_TBL = CII_DISP_TBLs.Last();
                                for (j = 0; j < Math.Min(_lstKeys.Count, lstPropValues.Count); j++)
                                {
                                    PropInfo = typeof(CII_DISP_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo.FieldType == typeof(int) || PropInfo.FieldType == typeof(int?))
                                    {
                                        PropInfo.SetValue(cII_DISP_TBL, lstPropValues[j].ToInt32());
                                    }
                                    else if (PropInfo.FieldType == typeof(double))
                                    {
                                        PropInfo.SetValue(cII_DISP_TBL, lstPropValues[j].ToDouble());
                                    }
                                    else if (PropInfo.FieldType == typeof(bool))
                                    {
                                        PropInfo.SetValue(cII_DISP_TBL, lstPropValues[j].ToBool());
                                    }
                                    else
                                    {
                                        if (lstPropValues[j] != "")
                                            PropInfo.SetValue(cII_DISP_TBL, lstPropValues[j]);
                                    }
                                }
                                // DISP_FID is written after the columns, so the caller's id takes
                                // precedence.
                                cII_DISP_TBL.DISP_FID = fILE_ID;
                            }
                            break;
                        }
                    // Restraint notes read here take the place of generated ones, because notes
                    // are built after the loop only when this list is empty.
                    case "****REST_NOTE_TBL":
                        {
                            strKeyValue = REST_NOTE_TBL.KeyValues;
                            _lstKeys = strKeyValue.Split2(';').ToList();
                            REST_NOTE_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                REST_NOTE_TBLs.Add(new REST_NOTE_TBL());
                                REST_NOTE_TBL rEST_NOTE_TBL = REST_NOTE_TBLs.Last();
                                for (j = 0; j < Math.Min(_lstKeys.Count, lstPropValues.Count); j++)
                                {
                                    PropInfo = typeof(REST_NOTE_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo != null)
                                    {
                                        if (PropInfo.FieldType == typeof(int) || PropInfo.FieldType == typeof(int?))
                                        {
                                            PropInfo.SetValue(rEST_NOTE_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (PropInfo.FieldType == typeof(double))
                                        {
                                            PropInfo.SetValue(rEST_NOTE_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (PropInfo.FieldType == typeof(bool))
                                        {
                                            PropInfo.SetValue(rEST_NOTE_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                PropInfo.SetValue(rEST_NOTE_TBL, lstPropValues[j]);
                                        }
                                    }
                                    else
                                    {
                                        PropertyInfo prop = typeof(REST_NOTE_TBL).GetProperty(_lstKeys[j]);
                                        if (prop.PropertyType == typeof(int))
                                        {
                                            prop.SetValue(rEST_NOTE_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (prop.PropertyType == typeof(double))
                                        {
                                            prop.SetValue(rEST_NOTE_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (prop.PropertyType == typeof(bool))
                                        {
                                            prop.SetValue(rEST_NOTE_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                prop.SetValue(rEST_NOTE_TBL, lstPropValues[j]);
                                        }
                                    }
                                }
                                // Parsed notes are stamped here. Generated notes are stamped
                                // separately after they are built.
                                rEST_NOTE_TBL.REST_FID = fILE_ID;
                            }
                            break;
                        }
                    // Continuation rows use the class key list, field-first with a property
                    // fallback. They are stamped before duplicates are removed, so the removal
                    // sees the final file id.
                    case "****CONTINUATION_TBL":
                        {
                            strKeyValue = CONTINUATION_TBL.KeyValues;
                            _lstKeys = strKeyValue.Split2(';').ToList();
                            CONTINUATION_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                CONTINUATION_TBLs.Add(new CONTINUATION_TBL());
                                CONTINUATION_TBL cONTINUATION_TBL = CONTINUATION_TBLs.Last();
                                for (j = 0; j < Math.Min(_lstKeys.Count, lstPropValues.Count); j++)
                                {
                                    PropInfo = typeof(CONTINUATION_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo != null)
                                    {
                                        if (PropInfo.FieldType == typeof(int) || PropInfo.FieldType == typeof(int?))
                                        {
                                            PropInfo.SetValue(cONTINUATION_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (PropInfo.FieldType == typeof(double))
                                        {
                                            PropInfo.SetValue(cONTINUATION_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (PropInfo.FieldType == typeof(bool))
                                        {
                                            PropInfo.SetValue(cONTINUATION_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                PropInfo.SetValue(cONTINUATION_TBL, lstPropValues[j]);
                                        }
                                    }
                                    else
                                    {
                                        PropertyInfo prop = typeof(CONTINUATION_TBL).GetProperty(_lstKeys[j]);
                                        if (prop.PropertyType == typeof(int))
                                        {
                                            prop.SetValue(cONTINUATION_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (prop.PropertyType == typeof(double))
                                        {
                                            prop.SetValue(cONTINUATION_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (prop.PropertyType == typeof(bool))
                                        {
                                            prop.SetValue(cONTINUATION_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                prop.SetValue(cONTINUATION_TBL, lstPropValues[j]);
                                        }
                                    }
                                }
                                cONTINUATION_TBL.CONTI_FID = fILE_ID;
                            }

                            // Duplicates are removed after the whole block is read.
                            CONTINUATION_TBL.RemoveDuplicate(CONTINUATION_TBLs);
                            break;
                        }
                    // Output restraint rows use the class key list and field-first mapping, and
                    // their file id goes to the member named FID.
                    case "****OUTPUT_RESTRAINTS_TBL":
                        {
                            strKeyValue = OUTPUT_RESTRAINTS_TBL.KeyValues;
                            _lstKeys = strKeyValue.Split2(';').ToList();
                            OUTPUT_RESTRAINTS_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                OUTPUT_RESTRAINTS_TBLs.Add(new OUTPUT_RESTRAINTS_TBL());
                                OUTPUT_RESTRAINTS_TBL oUTPUT_RESTRAINTS_TBL = OUTPUT_RESTRAINTS_TBLs.Last();
                                for (j = 0; j < Math.Min(_lstKeys.Count, lstPropValues.Count); j++)
                                {
                                    PropInfo = typeof(OUTPUT_RESTRAINTS_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo != null)
                                    {
                                        if (PropInfo.FieldType == typeof(int) || PropInfo.FieldType == typeof(int?))
                                        {
                                            PropInfo.SetValue(oUTPUT_RESTRAINTS_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (PropInfo.FieldType == typeof(double))
                                        {
                                            PropInfo.SetValue(oUTPUT_RESTRAINTS_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (PropInfo.FieldType == typeof(bool))
                                        {
                                            PropInfo.SetValue(oUTPUT_RESTRAINTS_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                PropInfo.SetValue(oUTPUT_RESTRAINTS_TBL, lstPropValues[j]);
                                        }
                                    }
                                    else
                                    {
                                        PropertyInfo prop = typeof(OUTPUT_RESTRAINTS_TBL).GetProperty(_lstKeys[j]);
                                        if (prop.PropertyType == typeof(int))
                                        {
                                            prop.SetValue(oUTPUT_RESTRAINTS_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (prop.PropertyType == typeof(double))
                                        {
                                            prop.SetValue(oUTPUT_RESTRAINTS_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (prop.PropertyType == typeof(bool))
                                        {
                                            prop.SetValue(oUTPUT_RESTRAINTS_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                prop.SetValue(oUTPUT_RESTRAINTS_TBL, lstPropValues[j]);
                                        }
                                    }
                                }
                                // The stamp follows the column mapping, so the caller's id takes
                                // precedence over any FID column.
                                oUTPUT_RESTRAINTS_TBL.FID = fILE_ID;
                            }
                            break;
                        }
                    // Rows are kept in file order and in full. No duplicate removal or further
                    // processing follows for this table in this method.
                    case "****CII_ALLO_TBL":
                        {
                            strKeyValue = CII_ALLO_TBL.KeyValues;
                            _lstKeys = strKeyValue.Split2(';').ToList();
                            CII_ALLO_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                CII_ALLO_TBLs.Add(new CII_ALLO_TBL());
                                CII_ALLO_TBL cII_ALLO_TBL = CII_ALLO_TBLs.Last();
                                for (j = 0; j < Math.Min(_lstKeys.Count, lstPropValues.Count); j++)
                                {
                                    PropInfo = typeof(CII_ALLO_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo != null)
                                    {
                                        if (PropInfo.FieldType == typeof(int) || PropInfo.FieldType == typeof(int?))
                                        {
                                            PropInfo.SetValue(cII_ALLO_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (PropInfo.FieldType == typeof(double))
                                        {
                                            PropInfo.SetValue(cII_ALLO_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (PropInfo.FieldType == typeof(bool))
                                        {
                                            PropInfo.SetValue(cII_ALLO_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                PropInfo.SetValue(cII_ALLO_TBL, lstPropValues[j]);
                                        }
                                    }
                                    else
                                    {
                                        PropertyInfo prop = typeof(CII_ALLO_TBL).GetProperty(_lstKeys[j]);
                                        if (prop.PropertyType == typeof(int))
                                        {
                                            prop.SetValue(cII_ALLO_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (prop.PropertyType == typeof(double))
                                        {
                                            prop.SetValue(cII_ALLO_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (prop.PropertyType == typeof(bool))
                                        {
                                            prop.SetValue(cII_ALLO_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                prop.SetValue(cII_ALLO_TBL, lstPropValues[j]);
                                        }
                                    }

                                }
                                // ALLO_FID is written after the columns, so the caller's id takes
                                // precedence.
                                cII_ALLO_TBL.ALLO_FID = fILE_ID;
                            }
                            break;
                        }
                    // Stress rows use the class key list and field-first mapping, and, like output
                    // restraints, they store the file id in FID.
                    case "****STRESSES_TBL":
                        {
                            strKeyValue = STRESSES_TBL.KeyValues;
                            _lstKeys = strKeyValue.Split2(';').ToList();
                            STRESSES_TBLs.Clear();
                            for (k = lstKeysLines[i] + 1; k < lstKeysLines[i + 1]; k++)
                            {
                                strLine = lstLines[k];
                                lstPropValues = strLine.Split(';').ToList();
                                STRESSES_TBLs.Add(new STRESSES_TBL());
                                STRESSES_TBL sTRESSES_TBL = STRESSES_TBLs.Last();
                                for (j = 0; j < Math.Min(_lstKeys.Count, lstPropValues.Count); j++)
                                {
                                    PropInfo = typeof(STRESSES_TBL).GetField(_lstKeys[j]);
                                    if (PropInfo != null)
                                    {
                                        if (PropInfo.FieldType == typeof(int) || PropInfo.FieldType == typeof(int?))
                                        {
                                            PropInfo.SetValue(sTRESSES_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (PropInfo.FieldType == typeof(double))
                                        {
                                            PropInfo.SetValue(sTRESSES_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (PropInfo.FieldType == typeof(bool))
                                        {
                                            PropInfo.SetValue(sTRESSES_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                PropInfo.SetValue(sTRESSES_TBL, lstPropValues[j]);
                                        }
                                    }
                                    else
                                    {
                                        PropertyInfo prop = typeof(STRESSES_TBL).GetProperty(_lstKeys[j]);
                                        if (prop.PropertyType == typeof(int))
                                        {
                                            prop.SetValue(sTRESSES_TBL, lstPropValues[j].ToInt32());
                                        }
                                        else if (prop.PropertyType == typeof(double))
                                        {
                                            prop.SetValue(sTRESSES_TBL, lstPropValues[j].ToDouble());
                                        }
                                        else if (prop.PropertyType == typeof(bool))
                                        {
                                            prop.SetValue(sTRESSES_TBL, lstPropValues[j].ToBool());
                                        }
                                        else
                                        {
                                            if (lstPropValues[j] != "")
                                                prop.SetValue(sTRESSES_TBL, lstPropValues[j]);
                                        }
                                    }

                                }
                                // The stamp follows the column mapping, so the caller's id takes
                                // precedence over any FID column.
                                sTRESSES_TBL.FID = fILE_ID;
                            }
                            break;
                        }

                    // A header naming a table not listed here is skipped without error, and its
                    // rows are not read.
                    default: break;
                }
            }
            // Post-processing runs once, after all sections and in this order. The displacement
            // update needs elements, bends and displacements. The summary fill reads the
            // displacement list after its duplicates were removed.
            CII_EL_TBL.Upgrade_CII_EL_TBLforEffectiveNumbers(CII_EL_TBLs);
            // This runs over the whole element list once all sections are read, so it sees every
            // element no matter where its section appeared in the file.
            DISPLACEMENTS_TBL.UpdateIsFlatTurnElbowforsPDF(CII_EL_TBLs, CII_BEND_TBLs, DISPLACEMENTS_TBLs);
            // OUTPUT_DISPLACEMENTS_TBLs is filled from the displacement, bend and restraint lists
            // after the flat-turn flags of the line above are set.
            OUTPUT_DISPLACEMENTS_TBL.TableFillFromSummaryTable(DISPLACEMENTS_TBLs, CII_BEND_TBLs, CII_REST_TBLs, OUTPUT_DISPLACEMENTS_TBLs);

            // Client-specific processing runs for one licensed company on one project, or for a
            // second company on any project. In both cases it runs only when some element has
            // EL_REF_PSIZE "-1" together with EL_MATCODE 20.
            if (MyLicense.Company == Companies.SELTATOR
                && MyLicense.PRJ_NAME == "EVNODOR_COSMOS"
                && CII_EL_TBLs.Count(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20) > 0)
            {
                // The first rule needs the licensed company, the exact project name and a matching
                // element. If any test fails, control falls to the second test, so at most one of
                // the two routines runs per call.
                this.ProcessforFRPODforSELTATOR();
            }
            else if (MyLicense.Company == Companies.VELRIVEX && 
                CII_EL_TBLs.Count(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20) > 0)
            {
                // This branch is tested only when the first condition fails, and it does not check
                // the project name.
                this.ProcessforFRPODforVELRIVEX();
            }

            // Continuation references are updated before CreatePCFTables builds the segment
            // tables. The segments it creates are stamped with fILE_ID right after.
            CII_EL_TBL.ContinuationReferenceUpdateFIDtoMinusOne(CII_EL_TBLs, NODES_ContinuedOnly, EndNodes);
            // Segment tables are built only after the continuation references are updated and the
            // client routines have run, so both affect the segments that are created.
            CreatePCFTables(true, false);
            foreach (REF_SEGM_TBL rEF_SEGM_TBL in PCF_SEGM_TBLs)
            {
                // Every segment in PCF_SEGM_TBLs gets fILE_ID, including any that were already in
                // the list before this call.
                rEF_SEGM_TBL.SEGM_FID = fILE_ID;
            }
            // The unit test is case-sensitive: a first element with EL_UNIT_L "inch" fails the
            // comparison, and mm is chosen.
            CII_EL_TBL tEL_TBL = CII_EL_TBLs.FirstOrDefault();
            if (tEL_TBL != null)
            {
                // Only the first element decides the unit. Exactly "INCH" selects inch and any
                // other text selects mm; an empty element table leaves COOR_UNIT_L unchanged.
                if (tEL_TBL.EL_UNIT_L == "INCH")
                    COOR_UNIT_L = Unit_Ls.inch;
                else
                    COOR_UNIT_L = Unit_Ls.mm;
            }
            // Reducer rows are generated from elements only when the export had none and at least
            // one element has EL_REDAUX above 0. An exported reducer table is never supplemented.
            if (CII_EL_TBLs.Count(r => r.EL_REDAUX > 0) > 0 && CII_REDU_TBLs.Count() == 0)
            {
                // Generated reducers read element and coordinate rows. Because the count is
                // checked after the loop, a reducer section with rows anywhere in the file
                // prevents this step.
                CII_REDU_TBL.AddTablePerCII_EL_TBL(CII_EL_TBLs, CII_REDU_TBLs, CII_COOR_TBLs);
            }
            // This is called after the segment tables, the length unit and any generated reducers
            // are in place.
            CreateVBoxes();
            // For one licensed company, unless IsForSGen is set, anchor loads and REST_TYPE 1
            // restraints at RBNodes are dropped first.
            if (MyLicense.Company == Companies.SELTATOR && !IsForSGen)
            {
                // RemoveAll changes the shared lists in place, so every later step, including the
                // load update and the MAX-case linking, sees the reduced lists.
                LOADS_TBLs.RemoveAll(r => RBNodes.Contains(r.NODE) && r.TYPE == "ANC");
                
                CII_REST_TBLs.RemoveAll(r => RBNodes.Contains(r.REST_NODE) && r.REST_TYPE == 1);
                // The node list is taken after that removal, so restraints already dropped at
                // RBNodes do not contribute. Nodes whose remaining REST_TYPE 1 restraint has
                // REST_CNODE in RBwithZeroWgtNodes then lose every load and every restraint, of
                // any type.
                var aNodes = CII_REST_TBLs.Where(r => RBwithZeroWgtNodes.Contains(r.REST_CNODE) && r.REST_TYPE == 1).Select(r => r.REST_NODE).ToList();
                // With aNodes [12, 30], every load at node 12 or 30 is removed, and so is every
                // restraint at those nodes, whatever its type or case.
                if (aNodes.Count() > 0)
                {
                    LOADS_TBLs.RemoveAll(r => aNodes.Contains(r.NODE));
                    CII_REST_TBLs.RemoveAll(r => aNodes.Contains(r.REST_NODE));
                }

            }

            // A rigid row with a non-empty engineering tag renames only the first element whose
            // EL_RBAUX equals RIGI_ID, to the tag in parentheses. Other elements referencing the
            // same rigid keep their name.
            foreach (var cII_RIGID_TBL in CII_RIGID_TBLs.Where(r => r.RIGI_ENG_TAGNO != ""))
            {
                // For RIGI_ID 4 and the tag "R-7", the first element in list order with EL_RBAUX 4
                // becomes "(R-7)". When no element has that EL_RBAUX, the tag is not used.
                CII_EL_TBL r1 = CII_EL_TBLs.FirstOrDefault(r => r.EL_RBAUX == cII_RIGID_TBL.RIGI_ID);
                if (r1 != null)
                {
                    r1.EL_NAME = "(" + cII_RIGID_TBL.RIGI_ENG_TAGNO + ")";
                }
            }

            // Restraint notes are generated only when the export had none. Generated rows are
            // stamped with fILE_ID here, because only parsed rows were stamped in the section
            // loop.
            if (REST_NOTE_TBLs.Count() == 0)
            {
                TableFill_REST_NOTE_TBL(false);
                foreach (REST_NOTE_TBL rEST_NOTE_TBL in REST_NOTE_TBLs)
                {
                    rEST_NOTE_TBL.REST_FID = fILE_ID;
                }

            }
            // strLine is reused as the ref argument and cleared, so no row text left from parsing
            // is passed in.
            strLine = "";
            // This runs after the restraint notes are in place and before the load update, with
            // strLine passed by reference.
            TableFill_L_NOZZLES_CAESARII(ref strLine);
            // Loads are updated with isforExoStructure before the force unit label is renamed
            // below.
            LOADS_TBL.UpdateLoadsforSTAAD(isforExoStructure, LOADS_TBLs, CII_REST_TBLs, CII_EL_TBLs, PCF_SEGM_TBLs, CII_COOR_TBLs);

            // Only the label changes in this method. A unit starting with N becomes "kN" and one
            // starting with LB becomes "kip", ignoring case; any other label stays.
            if (isforExoStructure)
            {
                // FUNITS2 "N" or "newton" becomes "kN", and "lbf" becomes "kip". "kN" stays as it
                // is, because after upper-casing it starts with "K".
                if (FUNITS2.ToUpper().StartsWith("N"))
                    FUNITS2 = "kN";
                else if (FUNITS2.ToUpper().StartsWith("LB"))
                    FUNITS2 = "kip";
            }
            // Each MAX-case load is linked both ways with the user load row on the same node.
            // Links are overwritten, so when several rows share a node on either side, the last
            // pairing wins for that side.
            var q5 = from x1 in LOADS_TBLs.Where(r => r.CASE == "MAX")
                     join x2 in LOADS_USER_TBLs
                         on x1.NODE equals x2.NODE
                     select new { lOADS_TBL = x1, lOADS_USER_TBL = x2 };

            // Links are set on both sides, so each row can reach the other. A MAX load with no
            // user row on its node keeps LOADS_USER as it was.
            foreach (var v in q5)
            {
                v.lOADS_TBL.LOADS_USER = v.lOADS_USER_TBL;
                v.lOADS_USER_TBL.LOADS_C2 = v.lOADS_TBL;
            }
            // Company-specific load updates come last, after the links above exist. One company
            // gets an update over all loads, and another gets restraint directions recomputed for
            // MAX-case loads only.
            if (MyLicense.Company == Companies.GARNEMEX)
            {
                // This runs over every load row, after the removals and links above.
                LOADS_TBL.UpdateLoadsforValidTs_GARNEMEX(LOADS_TBLs);
            }
            else if (MyLicense.Company == Companies.SELTATOR)
            {
                if (MyLicense.Company == Companies.SELTATOR)
                {
                    // Only MAX-case rows are passed, as a new list. The restraint and element
                    // lists are the shared ones, after any removals above.
                    LOADS_TBL.UpdateRestDirs_HW(LOADS_TBLs.Where(r => r.CASE == "MAX").ToList(), CII_REST_TBLs, CII_EL_TBLs);
                }

            }

            // Reached only when every step finished without throwing.
            isCompleted = true;
        }
    }
}
