/*
 * Holds one pipe-restraint row and the static helpers that translate restraint type codes, fill
 * default directions, copy fields and build support tag labels. Type codes run both ways:
 * GetC2RestType looks a name up in the lazily built C2SuppTypes table, and STR_REST_TYPE maps a
 * code back to its name with a switch that also knows the codes -1 and -1000. The jacket checks
 * pair this table's rows with element rows by node to find parallel elements of different
 * diameter. The two GetSupportTags overloads read restraint, hanger and user rows for one node and
 * merge their tags into a single label of bracketed and parenthesized groups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalleTro.Extensions;

namespace RalleTro.Tools;

public class CII_REST_TBL
{

    public static Dictionary<int, string> c2SuppTypes;
    /// <summary>
    /// The table is built on the first read and then cached in c2SuppTypes. Because that field is
    /// public, assigning it before the first read replaces the whole table. Codes 1 to 62 match the
    /// names that STR_REST_TYPE returns.
    /// </summary>
    public static Dictionary<int, string> C2SuppTypes => c2SuppTypes ?? (c2SuppTypes = new Dictionary<int, string>
    {
        { 1, "ANC" },
        { 2, "X" },
        { 3, "Y" },
        { 4, "Z" },
        { 5, "RX" },
        { 6, "RY" },
        { 7, "RZ" },
        { 8, "GUI" },
        { 9, "LIM" },
        { 10, "XSNB" },
        { 11, "YSNB" },
        { 12, "ZSNB" },
        { 13, "+X" },
        { 14, "+Y" },
        { 15, "+Z" },
        { 16, "-X" },
        { 17, "-Y" },
        { 18, "-Z" },
        { 19, "+RX" },
        { 20, "+RY" },
        { 21, "+RZ" },
        { 22, "-RX" },
        { 23, "-RY" },
        { 24, "-RZ" },
        { 25, "+LIM" },
        { 26, "-LIM" },
        { 27, "XROD" },
        { 28, "YROD" },
        { 29, "ZROD" },
        { 30, "+XROD" },
        { 31, "+YROD" },
        { 32, "+ZROD" },
        { 33, "-XROD" },
        { 34, "-YROD" },
        { 35, "-ZROD" },
        { 36, "X2" },
        { 37, "Y2" },
        { 38, "Z2" },
        { 39, "RX2" },
        { 40, "RY2" },
        { 41, "RZ2" },
        { 42, "+X2" },
        { 43, "+Y2" },
        { 44, "+Z2" },
        { 45, "-X2" },
        { 46, "-Y2" },
        { 47, "-Z2" },
        { 48, "+RX2" },
        { 49, "+RY2" },
        { 50, "+RZ2" },
        { 51, "-RX2" },
        { 52, "-RY2" },
        { 53, "-RZ2" },
        { 54, "XSPR" },
        { 55, "YSPR" },
        { 56, "ZSPR" },
        { 57, "+XSNB" },
        { 58, "+YSNB" },
        { 59, "+ZSNB" },
        { 60, "-XSNB" },
        { 61, "-YSNB" },
        { 62, "-ZSNB" },
    });

    /// <summary>
    /// Semicolon-separated list of 17 column names. It is static and settable, so a change is seen
    /// by every caller. Its order differs from GetFieldNames, for example in where REST_CNODE
    /// falls.
    /// </summary>
    public static string KeyValues { get; set; } = "REST_ID;REST_ID_SUB;REST_NODE;REST_TYPE;REST_STIFF;REST_GAP;REST_MU;REST_DIR_X;REST_DIR_Y;REST_DIR_Z;REST_TYPE_S;REST_TYPE_S2;REST_CNODE;REST_TAG;REST_STIFF2;REST_YFORCE;REST_ISJACKET";

    public int REST_FID { get; set; } = 0;
    public int REST_ID = 0;
    public int REST_ID_SUB;
    public int REST_NODE;
    /// <summary>
    /// The default type depends on the axis orientation from EL_PRITERO.IsZUp: 15 ("+Z") when it is
    /// true, otherwise 14 ("+Y").
    /// </summary>
    public int REST_TYPE = EL_PRITERO.IsZUp ? 15 : 14;
    public double REST_STIFF = 0;
    public double REST_STIFF2 = 0;
    public double REST_YFORCE = 0;
    public double REST_GAP = 0;
    public double REST_MU = 0;
    public int REST_CNODE = 0;
    public double REST_DIR_X = 0;
    public double REST_DIR_Y = 0;
    public double REST_DIR_Z = 0;
    public string REST_TYPE_S = "";
    public string REST_TYPE_S2 = "";
    public string REST_TAG = "";
    public string REST_GUID = "";
    public bool REST_ISJACKET = false;

    /// <summary>
    /// Read-only mirrors of the public fields. REST_FID, REST_STIFF2, REST_YFORCE, REST_TAG,
    /// REST_GUID and REST_ISJACKET have no mirror.
    /// </summary>
    public int REST_ID_P => REST_ID;
    public int REST_ID_SUB_P => REST_ID_SUB;
    public int REST_NODE_P => REST_NODE;
    public int REST_TYPE_P => REST_TYPE;
    public double REST_STIFF_P => REST_STIFF;
    public double REST_GAP_P => REST_GAP;
    public double REST_MU_P => REST_MU;
    public int REST_CNODE_P => REST_CNODE;
    public double REST_DIR_X_P => REST_DIR_X;
    public double REST_DIR_Y_P => REST_DIR_Y;
    public double REST_DIR_Z_P => REST_DIR_Z;
    public string REST_TYPE_S_P => REST_TYPE_S;
    public string REST_TYPE_S2_P => REST_TYPE_S2;

    /// <summary>
    /// The name is upper-cased first, so the match ignores case. The long forms "ANCHOR" and
    /// "GUIDE" are folded to the table's "ANC" and "GUI", so "guide" returns 8. A name not in the
    /// table returns 0, and so do "S-PAD" and "SPR", because their codes exist only in
    /// STR_REST_TYPE.
    /// </summary>
    public static int GetC2RestType(string tYPE_STR)
    {
        tYPE_STR = tYPE_STR.ToUpper();
        if (tYPE_STR == "ANCHOR")
            tYPE_STR = "ANC";
        else if (tYPE_STR == "GUIDE")
            tYPE_STR = "GUI";
        if (C2SuppTypes.ContainsValue(tYPE_STR))
        {
            // The ContainsValue check above guarantees a match here, so FirstOrDefault never falls
            // back to the default pair.
            return C2SuppTypes.Where(r => r.Value == tYPE_STR).FirstOrDefault().Key;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// The list is cleared before it is refilled, so whatever the caller passes in is discarded.
    /// These 13 names are the set that CopyFieldValues copies.
    /// </summary>
    public static void GetFieldNames(ref List<string> fldNames)
    {
        fldNames.Clear();
        fldNames.Add("REST_ID");
        fldNames.Add("REST_ID_SUB");
        fldNames.Add("REST_NODE");
        fldNames.Add("REST_CNODE");
        fldNames.Add("REST_TYPE");
        fldNames.Add("REST_STIFF");
        fldNames.Add("REST_GAP");
        fldNames.Add("REST_MU");
        fldNames.Add("REST_DIR_X");
        fldNames.Add("REST_DIR_Y");
        fldNames.Add("REST_DIR_Z");
        fldNames.Add("REST_TYPE_S");
        fldNames.Add("REST_TYPE_S2");
    }

    /// <summary>
    /// Codes 1 to 62 give the same names as C2SuppTypes. Any other code that is neither -1 nor
    /// -1000, including 0, gives an empty string.
    /// </summary>
    public static string STR_REST_TYPE(int rEST_TYPE)
    {
        switch (rEST_TYPE)
        {
            case 1:
                // Anchor
                return "ANC";
            case 2:
                // X
                return "X";
            case 3:
                // Y
                return "Y";
            case 4:
                // Z
                return "Z";
            case 5:
                // RX
                return "RX";
            case 6:
                // RY
                return "RY";
            case 7:
                // RZ
                return "RZ";
            case 8:
                // Guide
                return "GUI";
            case 9:
                // Limit
                return "LIM";
            case 10:
                // XSNB
                return "XSNB";
            case 11:
                // YSNB
                return "YSNB";
            case 12:
                // ZSNB
                return "ZSNB";
            case 13:
                // +X
                return "+X";
            case 14:
                // +Y
                return "+Y";
            case 15:
                // +Z
                return "+Z";
            case 16:
                // -X
                return "-X";
            case 17:
                // -Y
                return "-Y";
            case 18:
                // -Z
                return "-Z";
            case 19:
                // +RX
                return "+RX";
            case 20:
                // +RY
                return "+RY";
            case 21:
                // +RZ
                return "+RZ";
            case 22:
                // -RX
                return "-RX";
            case 23:
                // -RY
                return "-RY";
            case 24:
                // -RZ
                return "-RZ";
            case 25:
                // +Limit
                return "+LIM";
            case 26:
                // -Limit
                return "-LIM";
            case 27:
                // X ROD
                return "XROD";
            case 28:
                // Y ROD
                return "YROD";
            case 29:
                // Z ROD
                return "ZROD";
            case 30:
                // X+ ROD
                return "+XROD";
            case 31:
                // Y+ ROD
                return "+YROD";
            case 32:
                // Z+ ROD
                return "+ZROD";
            case 33:
                // X- ROD
                return "-XROD";
            case 34:
                // Y- ROD
                return "-YROD";
            case 35:
                // Z- ROD
                return "-ZROD";
            case 36:
                // X2
                return "X2";
            case 37:
                // Y2
                return "Y2";
            case 38:
                // Z2
                return "Z2";
            case 39:
                // RX2
                return "RX2";
            case 40:
                // RY2
                return "RY2";
            case 41:
                // RZ2
                return "RZ2";
            case 42:
                // +X2
                return "+X2";
            case 43:
                // +Y2
                return "+Y2";
            case 44:
                // +Z2
                return "+Z2";
            case 45:
                // -X2
                return "-X2";
            case 46:
                // -Y2
                return "-Y2";
            case 47:
                // -Z2
                return "-Z2";
            case 48:
                // +RX2
                return "+RX2";
            case 49:
                // +RY2
                return "+RY2";
            case 50:
                // +RZ2
                return "+RZ2";
            case 51:
                // -RX2
                return "-RX2";
            case 52:
                // -RY2
                return "-RY2";
            case 53:
                // -RZ2
                return "-RZ2";
            case 54:
                // XSPR
                return "XSPR";
            case 55:
                // YSPR
                return "YSPR";
            case 56:
                // ZSPR
                return "ZSPR";
            case 57:
                // +XSNB
                return "+XSNB";
            case 58:
                // +YSNB
                return "+YSNB";
            case 59:
                // +ZSNB
                return "+ZSNB";
            case 60:
                // -XSNB
                return "-XSNB";
            case 61:
                // -YSNB
                return "-YSNB";
            case 62:
                // -ZSNB
                return "-ZSNB";

            case -1:
                return "S-PAD";
            case -1000:
                return "SPR";
            default:
                return "";
        }
    }

    /// <summary>
    /// Every field is a value type or a string, so this shallow copy leaves the clone sharing
    /// nothing that can be changed in place.
    /// </summary>
    public CII_REST_TBL Clone()
    {
        return (CII_REST_TBL)MemberwiseClone();
    }

    /// <summary>
    /// True only when jacket piping is on and the node passes the anchor test or the guide test.
    /// The anchor test runs first.
    /// </summary>
    public static bool IsJacketSupport(int nODE, List<CII_REST_TBL> cII_REST_TBLs, List<CII_EL_TBL> cII_EL_TBLs, bool isJacketPiping)
    {
        if(!isJacketPiping)
            return false;
        if (IsJacketAnchor(nODE, cII_REST_TBLs, cII_EL_TBLs, isJacketPiping) )
            return true;
        if (IsJacketGuide(nODE, cII_REST_TBLs, cII_EL_TBLs, isJacketPiping))
            return true;
        return false;
    }

    /// <summary>
    /// Only anchor rows (type 1) at the node that carry a connected node (REST_CNODE &gt; 0)
    /// qualify, and the first such row's REST_CNODE is used. Every element at the node is paired
    /// with every element at that connected node, skipping rows with a nonzero EL_RBAUX or an
    /// EL_REF_PSIZE of "-1". A pair counts when the dot product of the two reference vectors,
    /// passed through Abs, exceeds 0.999, the IDs differ and the outside diameters differ. For
    /// example, (1,0,0) against (1,0,0) with ODs of 100 and 200 gives a dot product of 1, which
    /// passes.
    /// </summary>
    public static bool IsJacketAnchor(int nODE, List<CII_REST_TBL> cII_REST_TBLs, List<CII_EL_TBL> cII_EL_TBLs, bool isJacketPiping)
    {
        if(!isJacketPiping)
            return false;
        List<CII_REST_TBL> foj_1 = cII_REST_TBLs.Where(r => r.REST_NODE == nODE && r.REST_CNODE > 0 && r.REST_TYPE == 1).ToList();
        if (foj_1.Count == 0)
            return false;
        int cNode = foj_1.First().REST_CNODE;
        var lej_2 = cII_EL_TBLs.Where(r => (r.EL_FROM == nODE || r.EL_TO == nODE) && r.EL_RBAUX == 0 && r.EL_REF_PSIZE != "-1").ToList();
        var liRightTemp_2 = cII_EL_TBLs.Where(r => (r.EL_FROM == cNode || r.EL_TO == cNode) && r.EL_RBAUX == 0 && r.EL_REF_PSIZE != "-1").ToList();
        var foj = lej_2.SelectMany(r1 => liRightTemp_2, (r1, r2) => new { r1, r2 }).Where(a => (a.r1.EL_REF_VX * a.r2.EL_REF_VX + a.r1.EL_REF_VY * a.r2.EL_REF_VY + a.r1.EL_REF_VZ * a.r2.EL_REF_VZ).Abs() > 0.999 && a.r1.EL_ID != a.r2.EL_ID && a.r1.EL_OD != a.r2.EL_OD).Select(a => a.r1).ToList();
        if (foj.Count == 0)
            return false;
        return true;
    }

    public static bool IsJacketGuide(int nODE, List<CII_REST_TBL> cII_REST_TBLs, List<CII_EL_TBL> cII_EL_TBLs, bool isJacketPiping = false)
    {
        if(!isJacketPiping)
            return false;
        // The test is the same as the anchor test, but the qualifying types are 2, 3, 4 and 8,
        // which are X, Y, Z and GUI in the type table.
        List<CII_REST_TBL> foj_1 = cII_REST_TBLs.Where(r => r.REST_NODE == nODE && r.REST_CNODE > 0 &&  (r.REST_TYPE == 2 || r.REST_TYPE == 3 || r.REST_TYPE == 4 || r.REST_TYPE == 8)).ToList();
        if (foj_1.Count == 0)
            return false;
        int cNode = foj_1.First().REST_CNODE;
        var lej_2 = cII_EL_TBLs.Where(r => (r.EL_FROM == nODE || r.EL_TO == nODE) && r.EL_RBAUX == 0 && r.EL_REF_PSIZE != "-1").ToList();
        var liRightTemp_2 = cII_EL_TBLs.Where(r => (r.EL_FROM == cNode || r.EL_TO == cNode) && r.EL_RBAUX == 0 && r.EL_REF_PSIZE != "-1").ToList();
        var foj = lej_2.SelectMany(r1 => liRightTemp_2, (r1, r2) => new { r1, r2 }).Where(a => (a.r1.EL_REF_VX * a.r2.EL_REF_VX + a.r1.EL_REF_VY * a.r2.EL_REF_VY + a.r1.EL_REF_VZ * a.r2.EL_REF_VZ).Abs() > 0.999 && a.r1.EL_ID != a.r2.EL_ID && a.r1.EL_OD != a.r2.EL_OD).Select(a => a.r1).ToList();
        if (foj.Count == 0)
            return false;
        return true;
    }

    /// <summary>
    /// Looks only at Y-type restraints at the node: 3 (Y), 14 (+Y), 17 (-Y) and 37 (Y2). One counts
    /// when the Abs of its Y direction lies strictly between 0.1 and 0.9. A direction of (0.6, 0.8,
    /// 0) is sloped, while (0, 1, 0) is not.
    /// </summary>
    public static bool IsSlopedTOS(List<CII_REST_TBL> cII_REST_TBLs, int sUPPNode)
    {
        return cII_REST_TBLs.Where(r => r.REST_NODE == sUPPNode && (r.REST_TYPE == 3 || r.REST_TYPE == 14 || r.REST_TYPE == 17 || r.REST_TYPE == 37) && r.REST_DIR_Y.Abs() > 0.1 && r.REST_DIR_Y.Abs() < 0.9).Count() > 0;
    }

    /// <summary>
    /// Only rows whose three direction components are all zero are changed, and they are changed in
    /// place. Rows with an explicit direction keep it.
    /// </summary>
    public static void Update_Support_Dir_For_SReport(List<CII_REST_TBL> cII_REST_TBLs)
    {
        foreach (var r in cII_REST_TBLs.Where(r => r.REST_DIR_X == 0 && r.REST_DIR_Y == 0 && r.REST_DIR_Z == 0))
        {
            switch (r.REST_TYPE)
            {
                // An anchor keeps the zero vector.
                case 1:
                    r.REST_DIR_X = 0;
                    r.REST_DIR_Y = 0;
                    r.REST_DIR_Z = 0;
                    break;
                // Y, YSNB, +Y, YROD and +YROD all point along +Y.
                case 3:
                case 11:
                case 14:
                case 28:
                case 31:
                    r.REST_DIR_X = 0;
                    r.REST_DIR_Y = 1;
                    r.REST_DIR_Z = 0;
                    break;
                case 17:
                case 34:
                    r.REST_DIR_X = 0;
                    r.REST_DIR_Y = -1;
                    r.REST_DIR_Z = 0;
                    break;
                // X, XSNB, +X, XROD and +XROD all point along +X.
                case 2:
                case 10:
                case 13:
                case 27:
                case 30:
                    r.REST_DIR_X = 1;
                    r.REST_DIR_Y = 0;
                    r.REST_DIR_Z = 0;
                    break;
                case 16:
                case 33:
                    r.REST_DIR_X = -1;
                    r.REST_DIR_Y = 0;
                    r.REST_DIR_Z = 0;
                    break;
                case 4:
                case 12:
                case 15:
                case 29:
                case 32:
                    r.REST_DIR_X = 0;
                    r.REST_DIR_Y = 0;
                    r.REST_DIR_Z = 1;
                    break;
                case 18:
                case 35:
                    r.REST_DIR_X = 0;
                    r.REST_DIR_Y = 0;
                    r.REST_DIR_Z = -1;
                    break;
                // Every other code takes (1,0,0). This includes the rotational, guide and limit
                // types and the "2" variants, so 37 (Y2) is pointed along X.
                default:
                    r.REST_DIR_X = 1;
                    r.REST_DIR_Y = 0;
                    r.REST_DIR_Z = 0;
                    break;
            }
        }
    }

    /// <summary>
    /// Copies only the 13 names from GetFieldNames, so REST_TAG, REST_GUID, REST_STIFF2,
    /// REST_YFORCE, REST_ISJACKET and REST_FID stay as they were on the target. Each name is tried
    /// as a public field first and then as a property.
    /// </summary>
    public static void CopyFieldValues(CII_REST_TBL sREST, CII_REST_TBL tREST)
    {
        List<string> fldNames = new List<string>();
        GetFieldNames(ref fldNames);
        FieldInfo field;


        for (int i = 0; i < fldNames.Count; i++)
        {
            field = typeof(CII_REST_TBL).GetField(fldNames[i]);
            if(field != null)
            {
                field.SetValue(tREST, field.GetValue(sREST));
            }
            else
            {
                PropertyInfo property = typeof(CII_REST_TBL).GetProperty(fldNames[i]);
                property.SetValue(tREST, property.GetValue(sREST));
            }
        }
    }

    /// <summary>
    /// Builds a label from the restraint tags and, optionally, the hanger tags at one node. It
    /// returns an empty string when neither source has a tag with the required brackets.
    /// </summary>
    public static string GetSupportTags(int rEST_NODE, List<CII_REST_TBL> cII_REST_TBLs, List<CII_HGRD_TBL> cII_HGRD_TBLs, bool isIncludeSpringTag)
    {
        string strSuppTag = "";

        List<string> bracketTags = new List<string>();
        List<string> es_bkTags = new List<string>();
        List<string> parenthis = new List<string>();

        // Keeps tags that hold a complete "[...]" or "(...)" pair. Sorting them makes the result
        // repeatable, because later tags replace earlier ones in the loop below.
        var suppTags = cII_REST_TBLs.Where(r => r.REST_NODE == rEST_NODE && ((r.REST_TAG.Contains("[") && r.REST_TAG.Contains("]")) || (r.REST_TAG.Contains("(") && r.REST_TAG.Contains(")"))))
                .Select(r =>r.REST_TAG).OrderBy(r => r);


        var springTags = cII_HGRD_TBLs.Where(r => r.HGRD_NODE == rEST_NODE && r.HGRD_TAG.Contains("(") && r.HGRD_TAG.Contains(")")).Select(r => r.HGRD_TAG).Distinct().OrderBy(r => r);


        if (suppTags.Count() == 0 && springTags.Count() == 0)
        {
            return "";
        }

        // Each assignment replaces its list rather than adding to it, so the last sorted tag that
        // holds a given bracket kind decides that list.
        foreach (var str1 in suppTags)
        {
            if (str1.Contains("[") && str1.Contains("]"))
            {
                bracketTags = StringExtensions.Split2(str1.EXTBETWEEN("[", "]"), ",").ToList();
            }

            if (str1.Contains("(") && str1.Contains(")"))
            {
                parenthis = StringExtensions.Split2(str1.EXTBETWEEN("(", ")"), ",").ToList();
            }
        }

        if (isIncludeSpringTag)
        {
            foreach (var str1 in springTags)
            {
                if (str1.Contains("(") && str1.Contains(")"))
                {
                    // Hanger entries that already appear in the restraint's parenthesized list are
                    // dropped, so they are not written twice.
                    es_bkTags = StringExtensions.Split2(str1.EXTBETWEEN("(", ")"), ",").ToList();
                    es_bkTags.RemoveAll(r => parenthis.Contains(r));
                }
            }
        }

        // The groups are joined with single spaces in a fixed order: brackets, then hanger
        // parentheses, then restraint parentheses. With bracketTags S1,S2, es_bkTags H1 and
        // parenthis G1, the result is "[S1,S2] (H1) (G1)".
        if (bracketTags.Count() > 0)
        {
            strSuppTag = "[" + string.Join(",", bracketTags) + "]";
        }

        if (es_bkTags.Count() > 0)
        {
            strSuppTag = (strSuppTag == "" ? "" : strSuppTag + " ") + "(" + string.Join(",", es_bkTags) + ")";
        }

        if (parenthis.Count() > 0)
        {
            strSuppTag = (strSuppTag == "" ? "" : strSuppTag + " ") + "(" + string.Join(",", parenthis) + ")";
        }

        return strSuppTag;
    }

    /// <summary>
    /// Builds the label from reference restraint tags. Each tag goes into exactly one of three
    /// groups: the node's spring tag, tags of user restraints whose type string starts with
    /// "SPECIAL,", or ordinary tags. In every group, parentheses inside a tag become braces.
    /// </summary>
    public static string GetSupportTags(int rEST_NODE, List<REF_REST_TBL> rEF_REST_TBLs, List<CII_HGRD_TBL> cII_HGRD_TBLs, List<USER_REST_TBL> uSER_REST_TBLs, bool isIncludeSpringTag)
    {
        // ":PART-1" and ":PART-2" are removed before Distinct, so both parts of one support
        // collapse into a single tag.
        var REF_SUPTAGS = rEF_REST_TBLs.Where(r => r.REST_NODE == rEST_NODE && r.REST_TAG != null).Select(r => r.REST_TAG.Replace(":PART-1", "").Replace(":PART-2", "")).Distinct().OrderBy(r => r);
        // Only the alphabetically first hanger tag at the node is used. Its part suffixes and
        // parentheses are removed, so it can equal only a reference tag that is written without
        // parentheses.
        string spr = cII_HGRD_TBLs.Where(r => r.HGRD_NODE == rEST_NODE && r.HGRD_TAG != "").Select(r => r.HGRD_TAG.Replace(":PART-1", "").Replace(":PART-2", "").Replace("(", "").Replace(")", "")).Distinct().OrderBy(r => r).FirstOrDefault();

        // This list is not filtered by node, so a tag in it matches no matter which node its user
        // row belongs to.
        var SPRING_SIMPLE = uSER_REST_TBLs.Where(r => r.REST_TYPE_STR.StartsWith("SPECIAL,")).Select(r => r.REST_TAG);

        string strN = "", strE = "", strS2 = "", strS3 = "";

        // With no reference tags the result is empty, even if the node has a spring tag.
        if (REF_SUPTAGS.Count() == 0)
            return "";

        foreach (var str1 in REF_SUPTAGS)
        {
            // The spring test comes first, so a tag that equals spr and is also in SPRING_SIMPLE
            // lands in strS2.
            if (isIncludeSpringTag && spr != null && str1 == spr)
            {
                strS2 = str1.Replace('(', '{').Replace(')', '}');
            }
            else if (SPRING_SIMPLE.Count() > 0 && SPRING_SIMPLE.Contains(str1))
            {
                if (strS3 == "")
                {
                    strS3 = str1.Replace('(', '{').Replace(')', '}');
                }
                else
                {
                    strS3 = strS3 + "," + str1.Replace('(', '{').Replace(')', '}');
                }
            }
            else
            {
                if (strN == "")
                {
                    strN = str1.Replace('(', '{').Replace(')', '}');
                }
                else
                {
                    strN = strN + "," + str1.Replace('(', '{').Replace(')', '}');
                }
            }
        }

        // Reference tags "A", "B" and "H1", with spr "H1" and spring tags included, give "[A,B]
        // (H1)".
        if (strN != "")
        {
            strE = "[" + strN + "]";
        }

        // The spring group is left out when its text already appears as a substring of the
        // special-tag group.
        if (isIncludeSpringTag && strS2 != "" && !strS3.Contains(strS2))
        {
            strE = (strE == "" ? "" : strE + " ") + "(" + strS2 + ")";
        }

        if (strS3 != "")
        {
            strE = (strE == "" ? "" : strE + " ") + "(" + strS3 + ")";
        }

        return strE;
    }
}
