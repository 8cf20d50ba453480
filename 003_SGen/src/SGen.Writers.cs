using System.IO;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    /// <summary>
    /// The members the CAESAR II input writers (SaveCII and its Write_* pieces) and table fills call:
    /// the CONTROL section, the six-per-line value writer, the restraint table of a 3D model and
    /// the node helpers of the restraint writer.
    /// </summary>
    public partial class SGen
    {
        /// <summary>
        /// Writes values[1..count] six to a line, each in the CFormat of flag, every line opened
        /// by two blanks, as the neutral file's numeric sections are read back (Get6Val).
        /// </summary>
        private void PrintArray6(StreamWriter outFile, int count, double[] values, int flag)
        {
            string line = "";
            for (int i = 1; i <= count; i++)
            {
                line += CFormat(flag, values[i]);
                if (i % 6 == 0 || i == count)
                {
                    outFile.WriteLine(new string(' ', 2) + line);
                    line = "";
                }
            }
        }

        /// <summary>
        /// CONTROL: the counts of elements, nozzles, hangers, node names, reducers and flanges
        /// (the line TableFill_CII_CONTROL_FROM_CII reads), then the counts of elements pointing
        /// into each auxiliary section, in the order the sections are written. A CAESAR II source
        /// keeps its own further control lines.
        /// </summary>
        private void Write_CONTROL(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            outFile.WriteLine("#$ " + "CONTROL".PadRight(8));

            var els = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL).ToList();
            double[] counts = new double[7];
            counts[1] = els.Count;
            counts[2] = CII_NOZZ_TBLs.Count;
            counts[3] = CII_HGRD_TBLs.Count;
            counts[4] = CII_NODENAME_TBLs.Count;
            counts[5] = CII_REDU_TBLs.Count;
            counts[6] = CII_FLAN_TBLs.Select(r => r.FLAN_ID).Distinct().Count();
            PrintArray6(outFile, 6, counts, 1);

            if ((sOURCE_VER.Left(3) == "CII" || sOURCE_VER.Left(3) == "OUT") && CII_CONT_TBLs.Count > 1)
            {
                foreach (CII_CONT_TBL r in CII_CONT_TBLs.Where(r => r.CONT_LN_KEY > 1).OrderBy(r => r.CONT_LN_KEY))
                {
                    outFile.WriteLine(r.CONT_CONTENTS);
                }
                return;
            }

            double[] aux = new double[12];
            aux[1] = els.Count(r => r.EL_BENDAUX > 0);
            aux[2] = els.Count(r => r.EL_RBAUX > 0);
            aux[3] = els.Count(r => r.EL_EJAUX > 0);
            aux[4] = els.Count(r => r.EL_RESAUX > 0);
            aux[5] = els.Count(r => r.EL_DISAUX > 0);
            aux[6] = els.Count(r => r.EL_FORAUX > 0);
            aux[7] = els.Count(r => r.EL_UNIAUX > 0);
            aux[8] = els.Count(r => r.EL_WINAUX > 0);
            aux[9] = els.Count(r => r.EL_OFFAUX > 0);
            aux[10] = els.Count(r => r.EL_ALLOWAUX > 0);
            aux[11] = els.Count(r => r.EL_INTERSAUX > 0);
            PrintArray6(outFile, 11, aux, 1);
        }

        /// <summary>
        /// The restraints of the model in the CAESAR II table: a CAESAR II source keeps the table
        /// it read; for a 3D source each support (hangers, type -1000, aside) at a node of an
        /// available element or of its bend (BEND_NODE1..3 of the bend row its EL_BENDAUX names)
        /// becomes the restraint rows of its C2RestTypes, each in a group of at most four (six above version 8) on an
        /// available element: the node's rows stay in one group until it is full, taken as a group
        /// with room for the node's remaining rows of an element at the node (ending there, else
        /// starting there), else a new group on such an element, else on another element, each row
        /// naming its own node. TableUpdate_CII_RESTRANT then numbers and completes the groups.
        /// </summary>
        public void TableFill_CII_RESTRANT(string sOURCE_VER, double c2_TARGET_VER)
        {
            if (sOURCE_VER.Left(3) != "CII" && sOURCE_VER.Left(3) != "OUT")
            {
                int max_Input = c2_TARGET_VER > 8 ? 6 : 4;
                CII_REST_TBLs.Clear();
                foreach (CII_EL_TBL el in CII_EL_TBLs) el.EL_RESAUX = 0;

                int rEST_ID = 0;
                var els = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL).OrderBy(r => r.EL_REF_SORT).ToList();
                var nodes = els.Select(r => r.EL_FROM).Union(els.Select(r => r.EL_TO))
                    .Union(els.Where(r => r.EL_BENDAUX > 0).Join(CII_BEND_TBLs, r1 => r1.EL_BENDAUX, r2 => r2.BEND_ID, (r1, r2) => r2)
                    .SelectMany(r => new[] { r.BEND_NODE1, r.BEND_NODE2, r.BEND_NODE3 }).Where(n => n != 0)).ToList();
                foreach (var node in REF_REST_TBLs.Where(r => r.REST_NODE > 0 && nodes.Contains(r.REST_NODE)).SelectMany(r => C2RestTypes(r.REST_TYPE), (rest, type) => (rest, type)).GroupBy(r => r.rest.REST_NODE))
                {
                    var atNode = els.Where(r => r.EL_TO == node.Key).Concat(els.Where(r => r.EL_FROM == node.Key)).ToList();
                    int need = node.Count();
                    CII_EL_TBL carrier = null;
                    foreach (var (rest, type) in node)
                    {
                        if (carrier == null || CII_REST_TBLs.Count(g => g.REST_ID == carrier.EL_RESAUX) == max_Input)
                            carrier = atNode.FirstOrDefault(r => r.EL_RESAUX > 0 && CII_REST_TBLs.Count(g => g.REST_ID == r.EL_RESAUX) <= max_Input - need)
                                ?? atNode.Concat(els).FirstOrDefault(r => r.EL_RESAUX == 0)
                                ?? els.FirstOrDefault(r => CII_REST_TBLs.Count(g => g.REST_ID == r.EL_RESAUX) < max_Input);
                        if (carrier == null) break;
                        if (carrier.EL_RESAUX == 0) carrier.EL_RESAUX = ++rEST_ID;
                        CII_REST_TBLs.Add(new CII_REST_TBL
                        {
                            REST_ID = carrier.EL_RESAUX,
                            REST_ID_SUB = CII_REST_TBLs.Count(g => g.REST_ID == carrier.EL_RESAUX) + 1,
                            REST_NODE = rest.REST_NODE,
                            REST_TYPE = type,
                            // The vertical rest of a composite support of several rows takes its
                            // friction only; the gap is its guide's, stop's or horizontal restraints'.
                            REST_GAP = type == (EL_PRITERO.IsZUp ? 15 : 14) && C2RestTypes(rest.REST_TYPE).Length > 1 ? 0 : rest.REST_GAP,
                            REST_MU = rest.REST_MU,
                            REST_TAG = rest.REST_TAG ?? ""
                        });
                        need--;
                    }
                }
                if (CII_REST_TBLs.Count == 0) return;
            }
            TableUpdate_CII_RESTRANT(sOURCE_VER, c2_TARGET_VER);
        }

        /// <summary>
        /// The CAESAR II restraint types a support of type tYPE is written as: a CAESAR II type as
        /// itself; a composite S-Gen type as the rows its name lists, the vertical rest as +Y (+Z
        /// when Z is up); none for a hanger (-1000, written as a hanger), -100 and -10.
        /// </summary>
        private static int[] C2RestTypes(int tYPE)
        {
            int up = EL_PRITERO.IsZUp ? 15 : 14;
            switch (tYPE)
            {
                case -1:    // SLIDING PAD
                case -108:  // SLIDING PAD FOR GUIDE
                case -109:  // SLIDING PAD FOR LIM
                case -114:  // RESTING(+Y)/(+Z) FOR RISER
                    return new[] { up };
                case -8:    // U-BOLT/HOLD-DOWN(GUIDE)
                    return new[] { up, 8 };
                case -9:    // U-BOLT/HOLD-DOWN(GUIDE & LIM)
                case -3:    // 3-WAY(GUIDE & LIM)
                    return new[] { up, 8, 9 };
                case -2:    // 3-WAY(X & Z), 3-WAY(X & Y) when Z is up
                    return new[] { up, 2, EL_PRITERO.IsZUp ? 3 : 4 };
                default:
                    return tYPE > 0 ? new[] { tYPE } : new int[0];
            }
        }

        /// <summary>
        /// The node written for node: its new number in REF_NODEMAPP_TBLs, or node itself when it
        /// has none.
        /// </summary>
        private int NodeMap(int node)
        {
            REF_NODEMAPP_TBL m = REF_NODEMAPP_TBLs.FirstOrDefault(r => r.NODE_OLD == node);
            return IsZero(m) ? node : m.NODE_NEW;
        }

        /// <summary>
        /// True for a missing node map row or one without a new number.
        /// </summary>
        private static bool IsZero(REF_NODEMAPP_TBL m) => m == null || m.NODE_NEW == 0;

        /// <summary>
        /// A node as written: numbers above 1000000 (the offset given to reference models' nodes)
        /// lose the offset, as in Write_BEND.
        /// </summary>
        private static int Rep(int node) => node > 1000000 ? node - 1000000 : node;

        /// <summary>
        /// The CAESAR II restraint type of a row: the one its type text names (REST_TYPE_S, as read
        /// from a report), else its type code.
        /// </summary>
        private static int Rest2ExtractedRest_Type(CII_REST_TBL rest)
        {
            if (!string.IsNullOrEmpty(rest.REST_TYPE_S))
            {
                int type = CII_REST_TBL.GetC2RestType(rest.REST_TYPE_S);
                if (type > 0) return type;
            }
            return rest.REST_TYPE;
        }

        /// <summary>
        /// Starts the execution options afresh before a CAESAR II source's MISCEL_1 lines are read
        /// into them.
        /// </summary>
        private void format_CII_EXEC_TBL()
        {
            CII_EXEC_TBL = new CII_EXEC_TBL();
        }
    }
}
