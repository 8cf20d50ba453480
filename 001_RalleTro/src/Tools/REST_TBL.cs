/*
 * Stores and looks up data for 3D text labels and user restraint rows. TEXT_RELO_TBL keeps a
 * label's manual and automatic placements in shifted, scaled model units and converts them to
 * display positions through static shift and scale values. Its static helpers search the scene's
 * text visuals under a ray or a mouse point, by a fixed category priority, and match a visual to a
 * saved placement. USER_REST_TBL loads one job's restraint rows through OleDb and translates
 * restraint type lists between full names and short codes. A pipe-size validation attribute, a PCF
 * file descriptor and a three-integer holder are also defined here.
 */
using RalleTro.Extensions;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    /// <summary>
    /// Each instance records one 3D text label of a stress file with two independent placements,
    /// manual and automatic. The Position, TextDirection and UpDirection getters all choose between
    /// them using only the length of TextDirection_Auto.
    /// </summary>
    public class TEXT_RELO_TBL
    {
        public Text_3D_Types Text_3D_Type;
        /// <summary>
        /// Returns the text before the first underscore, e.g. "A12_run.cii" gives "A12"; a name
        /// with no underscore is returned whole.
        /// </summary>
        public string StressFileID { get { string[] str2 = StressFile.Split('_'); return str2[0]; } }
        public string StressFile { get; set; } = "";
        public string Text { get; set; } = "";
        public Point3D Coords_Org { get; set; } = new Point3D(0,0,0);
        /// <summary>
        /// Stored without the global shift and scale; written only through Position_Manual and
        /// Position_Auto, which apply the inverse transform.
        /// </summary>
        private Point3D coords_Manual;
        private Point3D coords_Auto;

        public Point3D Coords_Manual => coords_Manual;
        public Point3D Coords_Auto => coords_Auto;
        /// <summary>
        /// Converts the chosen stored point to display space as (coord + shift) * GPS on each axis;
        /// e.g. stored X 5 with Shift_X 10 and GPS 2 gives 30. Because shift and scale are static,
        /// the result follows any later change to those values.
        /// </summary>
        public Point3D Position
        {
            get
            {
                if (TextDirection_Auto.Length > 0)
                {
                    return new Point3D((Coords_Auto.X + CII_COOR_TBL.Shift_X) * EL_PRITERO.GPS, (Coords_Auto.Y + CII_COOR_TBL.Shift_Y) * EL_PRITERO.GPS, (Coords_Auto.Z + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS);
                }
                else
                {
                    return new Point3D((Coords_Manual.X + CII_COOR_TBL.Shift_X) * EL_PRITERO.GPS, (Coords_Manual.Y + CII_COOR_TBL.Shift_Y) * EL_PRITERO.GPS, (Coords_Manual.Z + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS);
                }
            }
        }
        /// <summary>
        /// Inverse of the Position getter, value / GPS - shift: writing X 30 with GPS 2 and Shift_X
        /// 10 stores 5. Both setters are write-only and use the shift and scale in effect at the
        /// moment of the write.
        /// </summary>
        public Point3D Position_Manual { set{ coords_Manual = new Point3D(value.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X, value.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y, value.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z); } }
        public Point3D Position_Auto { set{ coords_Auto = new Point3D(value.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X, value.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y, value.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z); } }

        public Vector3D TextDirection_Manual { get; set; }
        /// <summary>
        /// A default Vector3D has zero length, so until this is set to a non-zero vector every
        /// selector falls back to the manual values.
        /// </summary>
        public Vector3D TextDirection_Auto { get; set; }
        public Vector3D TextDirection
        {
            get
            {
                if (TextDirection_Auto.Length > 0) return TextDirection_Auto; else return TextDirection_Manual;
            }
        }

        public Vector3D UpDirection_Manual { get; set; }
        public Vector3D UpDirection_Auto { get; set; }
        /// <summary>
        /// Chosen by TextDirection_Auto's length, not UpDirection_Auto's, so a non-zero automatic
        /// text direction also selects the automatic up vector, even if that vector is zero.
        /// </summary>
        public Vector3D UpDirection
        {
            get
            {
                if (TextDirection_Auto.Length > 0) return UpDirection_Auto; else return UpDirection_Manual;
            }
        }

        public bool IsVisible { get; set; } = true;
        public DateTime LastUseedDate { get; set; }
        /// <summary>
        /// Gives LastUseedDate as an int and sets it back from one, converting both ways through
        /// the ToInt and ToDateTime extensions.
        /// </summary>
        public int LastUseedDatei { get => LastUseedDate.ToInt(); set => LastUseedDate = value.ToDateTime(); }

        public int Node { get; set; }
        public Point3D CoordsRef { get; set; }
        public Point3D CoordsCenter { get; set; }

        /// <summary>
        /// isforManual decides which placement slot receives Position, textDirection and
        /// uPDirection; the other slot keeps its defaults of the origin and zero vectors. With
        /// isforManual false and a non-zero textDirection, the label resolves to its automatic
        /// placement at once. LastUseedDate is stamped with the current local time.
        /// </summary>
        public TEXT_RELO_TBL(string stressFile, bool isforManual, Text_3D_Types text_3D_Type, string text, Point3D coords_Org, Point3D Position, int node, Point3D coordsRef, Point3D coordsCenter, Vector3D textDirection, Vector3D uPDirection)
        {
            StressFile = stressFile;
            Text_3D_Type = text_3D_Type;
            Text = text;
            Coords_Org = coords_Org;
            Node = node;
            LastUseedDate = DateTime.Now;
            CoordsRef = coordsRef;
            CoordsCenter = coordsCenter;

            if (isforManual)
            {
                Position_Manual = Position;
                TextDirection_Manual = textDirection;
                UpDirection_Manual = uPDirection;
            }
            else
            {
                Position_Auto = Position;
                TextDirection_Auto = textDirection;
                UpDirection_Auto = uPDirection;
            }
        }

        /// <summary>
        /// Static, so a single selected visual and a single hovered visual are shared by all code
        /// using this class rather than kept per label.
        /// </summary>
        public static TextVisual3D_JS SelectedText;
        public static TextVisual3D_JS MouseOverText;
        /// <summary>
        /// Returns the first stored placement, in list order, with the same stress file ID, text
        /// type and text whose center lies strictly closer than the tolerance to the visual's
        /// center. The result comes through the out parameter, or null with false when none
        /// matches.
        /// </summary>
        public static bool IsExisting(List<TEXT_RELO_TBL> tEXT_RELO_TBLs, TextVisual3D_JS text3D, out TEXT_RELO_TBL tEXT_RELO_TBL)
        {
            // Tolerance is 0.125 when the length unit is inch and 3.2 for any other unit.
            double maxDis = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 0.125 : 3.2;
            tEXT_RELO_TBL = tEXT_RELO_TBLs.Where(r => r.StressFileID == text3D.StressFileID && r.Text_3D_Type == text3D.Text_3D_Type && r.Text == text3D.Text && r.CoordsCenter.DistanceTo(text3D.CoordsCenter) < maxDis).FirstOrDefault();
            if (tEXT_RELO_TBL != null) return true; else return false;
        }

        /// <summary>
        /// Ray-based twin of GetTV_3D. It tests the categories in a fixed priority and, within a
        /// category, takes the hit nearest by GetDistance. The first category with any hit wins
        /// even if a lower-priority hit is nearer. nODE_3Ds, sLOADS_3Ds, rESTNOTE_3Ds, eLNOTE_3Ds
        /// and dIM_3Ds are used without null checks and must be non-null. cOOR_3Ds, contText_3Ds
        /// and dISPL_3Ds are skipped when null.
        /// </summary>
        public static bool GetTV_3D_BU(Ray3D ray, List<NODE_3D> nODE_3Ds, List<SLOADS_3D> sLOADS_3Ds, List<COOR_3D> cOOR_3Ds, List<RESTNOTE_3D> rESTNOTE_3Ds, List<ELNOTE_3D> eLNOTE_3Ds, List<DIM_3D> dIM_3Ds, List<TextVisual3D_JS> contText_3Ds, List<DISPL_3D> dISPL_3Ds, out TextVisual3D_JS tV3D)
        {
            bool isOK = false;

            //Reset
            tV3D = null;

            // Priority order: nODE_3Ds, sLOADS_3Ds, cOOR_3Ds, rESTNOTE_3Ds, eLNOTE_3Ds, the
            // visuals of each dIM_3D, contText_3Ds, then the visuals of each dISPL_3D.
            NODE_3D node = nODE_3Ds.Where(r => r.T_V3D.IsInside(ray)).OrderBy(r => r.T_V3D.GetDistance(ray)).FirstOrDefault();
            SLOADS_3D sLOADS_3D;
            RESTNOTE_3D rESTNOTE_3D;
            ELNOTE_3D ELNOTE_3D;

            if (node != null) { tV3D = node.T_V3D; isOK = true; }
            else
            {
                sLOADS_3D = sLOADS_3Ds.Where(r => r.T_V3D.IsInside(ray)).OrderBy(r => r.T_V3D.GetDistance(ray)).FirstOrDefault();
                if (sLOADS_3D != null) { tV3D = sLOADS_3D.T_V3D; isOK = true; }
                else
                {
                    //COORD
                    if (cOOR_3Ds != null)
                    {
                        COOR_3D cOOR_3D = cOOR_3Ds.Where(r => r.T_V3D.IsInside(ray)).OrderBy(r => r.T_V3D.GetDistance(ray)).FirstOrDefault();
                        // Hits in the coordinate, dimension, contText and displacement lists
                        // return at once. The other categories set isOK and reach the final
                        // return, with the same outcome.
                        if (cOOR_3D != null) { tV3D = cOOR_3D.T_V3D; return true; }
                    }


                    rESTNOTE_3D = rESTNOTE_3Ds.Where(r => r.T_V3D.IsInside(ray)).OrderBy(r => r.T_V3D.GetDistance(ray)).FirstOrDefault();
                    if (rESTNOTE_3D != null) { tV3D = rESTNOTE_3D.T_V3D; isOK = true; }
                    else
                    {
                        ELNOTE_3D = eLNOTE_3Ds.Where(r => r.T_V3D.IsInside(ray)).OrderBy(r => r.T_V3D.GetDistance(ray)).FirstOrDefault();
                        if (ELNOTE_3D != null) { tV3D = ELNOTE_3D.T_V3D; isOK = true; }
                        else
                        {
                            //Dim
                            foreach (DIM_3D dIM_3D in dIM_3Ds)
                            {
                                TextVisual3D_JS TV3D = dIM_3D.T_V3Ds.Where(r => r.IsInside(ray)).OrderBy(r => r.GetDistance(ray)).FirstOrDefault();
                                if (TV3D != null) { tV3D = TV3D; return true; }
                            }

                            if (contText_3Ds != null)
                            {
                                TextVisual3D_JS TV3D = contText_3Ds.Where(r => r.IsInside(ray)).OrderBy(r => r.GetDistance(ray)).FirstOrDefault();
                                if (TV3D != null) { tV3D = TV3D; return true; }
                            }

                            if (dISPL_3Ds!= null)
                            {
                                // Same first-hit rule as the dimension loop: list order decides
                                // between displacements, and distance decides only within one.
                                foreach (DISPL_3D dISPL_3D in dISPL_3Ds)
                                {
                                    TextVisual3D_JS TV3D_Dis = dISPL_3D.T_V3Ds.Where(r => r.IsInside(ray)).OrderBy(r => r.GetDistance(ray)).FirstOrDefault();
                                    if (TV3D_Dis != null) { tV3D = TV3D_Dis; return true; }
                                }
                            }
                        }
                    }
                }
            }
            // False, with tV3D left null, when no category reports a hit.
            return isOK;

        }

        /// <summary>
        /// Same search, priority and null rules as GetTV_3D_BU, but hit tests and distances are
        /// computed from a 2D mouse point in the viewport instead of a ray.
        /// </summary>
        public static bool GetTV_3D(Viewport3D viewport3D, System.Windows.Point mousePoint2D, List<NODE_3D> nODE_3Ds, List<SLOADS_3D> sLOADS_3Ds, List<COOR_3D> cOOR_3Ds, List<RESTNOTE_3D> rESTNOTE_3Ds, List<ELNOTE_3D> eLNOTE_3Ds, List<DIM_3D> dIM_3Ds, List<TextVisual3D_JS> contText_3Ds, List<DISPL_3D> dISPL_3Ds, out TextVisual3D_JS tV3D)
        {
            bool isOK = false;

            //Reset
            tV3D = null;

            NODE_3D node = nODE_3Ds.Where(r => r.T_V3D.IsInside(viewport3D, mousePoint2D)).OrderBy(r => r.T_V3D.GetDistance(viewport3D, mousePoint2D)).FirstOrDefault();
            SLOADS_3D sLOADS_3D;
            RESTNOTE_3D rESTNOTE_3D;
            ELNOTE_3D ELNOTE_3D;

            if (node != null) { tV3D = node.T_V3D; isOK = true; }
            else
            {
                sLOADS_3D = sLOADS_3Ds.Where(r => r.T_V3D.IsInside(viewport3D, mousePoint2D)).OrderBy(r => r.T_V3D.GetDistance(viewport3D, mousePoint2D)).FirstOrDefault();
                if (sLOADS_3D != null) { tV3D = sLOADS_3D.T_V3D; isOK = true; }
                else
                {
                    //COORD
                    if (cOOR_3Ds != null)
                    {
                        COOR_3D cOOR_3D = cOOR_3Ds.Where(r => r.T_V3D.IsInside(viewport3D, mousePoint2D)).OrderBy(r => r.T_V3D.GetDistance(viewport3D, mousePoint2D)).FirstOrDefault();
                        if (cOOR_3D != null) { tV3D = cOOR_3D.T_V3D; return true; }
                    }


                    rESTNOTE_3D = rESTNOTE_3Ds.Where(r => r.T_V3D.IsInside(viewport3D, mousePoint2D)).OrderBy(r => r.T_V3D.GetDistance(viewport3D, mousePoint2D)).FirstOrDefault();
                    if (rESTNOTE_3D != null) { tV3D = rESTNOTE_3D.T_V3D; isOK = true; }
                    else
                    {
                        ELNOTE_3D = eLNOTE_3Ds.Where(r => r.T_V3D.IsInside(viewport3D, mousePoint2D)).OrderBy(r => r.T_V3D.GetDistance(viewport3D, mousePoint2D)).FirstOrDefault();
                        if (ELNOTE_3D != null) { tV3D = ELNOTE_3D.T_V3D; isOK = true; }
                        else
                        {
                            //Dim
                            foreach (DIM_3D dIM_3D in dIM_3Ds)
                            {
                                TextVisual3D_JS TV3D = dIM_3D.T_V3Ds.Where(r => r.IsInside(viewport3D, mousePoint2D)).OrderBy(r => r.GetDistance(viewport3D, mousePoint2D)).FirstOrDefault();
                                if (TV3D != null) { tV3D = TV3D; return true; }
                            }

                            if (contText_3Ds != null)
                            {
                                TextVisual3D_JS TV3D = contText_3Ds.Where(r => r.IsInside(viewport3D, mousePoint2D)).OrderBy(r => r.GetDistance(viewport3D, mousePoint2D)).FirstOrDefault();
                                if (TV3D != null) { tV3D = TV3D; return true; }
                            }

                            if (dISPL_3Ds != null)
                            {
                                foreach (DISPL_3D dISPL_3D in dISPL_3Ds)
                                {
                                    TextVisual3D_JS TV3D_Dis = dISPL_3D.T_V3Ds.Where(r => r.IsInside(viewport3D, mousePoint2D)).OrderBy(r => r.GetDistance(viewport3D, mousePoint2D)).FirstOrDefault();
                                    if (TV3D_Dis != null) { tV3D = TV3D_Dis; return true; }
                                }
                            }
                        }
                    }
                }
            }
            return isOK;

        }
    }
    //REST_GAP	REST_MU	REST_D_PSIZE	REST_D_LENGTH	REST_D_CLASSOPT
    public class USER_REST_TBL
    {
        /// <summary>
        /// All columns are kept as strings exactly as ToString gives them. REST_TYPE_STR holds
        /// comma-separated full type names, led by a SPECIAL marker when several types are
        /// combined.
        /// </summary>
        public string JOBNO { get; set; }
        public string REST_TAG { get; set; }
        public string REST_TYPE_STR { get; set; }
        public string REST_GAP { get; set; }
        public string REST_MU { get; set; }
        public string REST_D_PSIZE { get; set; }
        public string REST_D_LENGTH { get; set; }
        public string REST_D_CLASSOPT { get; set; }
        /// <summary>
        /// Refills PRJ_USER_REST_TBLs with the user restraints of jOBNO stored in the S-Gen user
        /// database (USER_REST_TBL), by tag.
        /// </summary>
        public static void Support_User_Table_Project_Retrieve(OleDbConnection ConnDB_User, string jOBNO, List<USER_REST_TBL> PRJ_USER_REST_TBLs)
        {
            // Cleared first, so the caller's list ends holding only this job's rows, or nothing
            // when none match; the list is filled in place and must not be null.
            PRJ_USER_REST_TBLs.Clear();
            // OleDb binds parameters by position, so the single ? takes the one value added below
            // whatever its name.
            var sql = @"Select * From USER_REST_TBL Where JOBNO = ?";
            sql += " Order by REST_TAG";

            var cmd = new OleDbCommand(sql, ConnDB_User);
            // A null job number is replaced with "_" so the query still runs with a value.
            cmd.Parameters.AddWithValue("@JOBNO", jOBNO ?? "_");
            // ExecuteReader needs ConnDB_User to be open; the using declaration disposes the
            // reader when the method ends.
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                // The REST_TYPE_STR column goes through the REST_TYPES_FROMDB setter, which
                // expands codes and adds the SPECIAL marker for multi-type entries.
                PRJ_USER_REST_TBLs.Add(new USER_REST_TBL()
                {
                    JOBNO = reader["JOBNO"].ToString(),
                    REST_TAG = reader["REST_TAG"].ToString(),
                    REST_TYPES_FROMDB = reader["REST_TYPE_STR"].ToString(),
                    REST_GAP = reader["REST_GAP"].ToString(),
                    REST_MU = reader["REST_MU"].ToString(),
                    REST_D_PSIZE = reader["REST_D_PSIZE"].ToString(),
                    REST_D_LENGTH = reader["REST_D_LENGTH"].ToString(),
                    REST_D_CLASSOPT = reader["REST_D_CLASSOPT"].ToString()
                });
            }
        }

        /// <summary>
        /// True when Split2 yields more than one comma-separated entry, or when the whole string is
        /// exactly "SPECIAL" (case-sensitive); null gives false.
        /// </summary>
        public bool REST_ISSPECIAL
        {
            get
            {
                if (REST_TYPE_STR != null && REST_TYPE_STR.Split2(",").Count() > 1) { return true; }
                else if(REST_TYPE_STR != null && REST_TYPE_STR=="SPECIAL") { return true; }
                else { return false; }
            }
        }
        /// <summary>
        /// Display form: entries equal to SPECIAL in any letter case are dropped and the rest are
        /// rejoined, e.g. "SPECIAL,GUIDE,SLIDING PAD" gives "GUIDE,SLIDING PAD".
        /// </summary>
        public string REST_TYPES_SHOW
        {
            get
            {
                string types = "";
                List<string> _restType_STR = (REST_TYPE_STR ?? "").Split2(",").ToList();
                if (_restType_STR.Count > 0)
                {
                    _restType_STR.RemoveAll(r => r.ToUpper() == "SPECIAL");
                    types = string.Join(",", _restType_STR);
                }
                return types;
            }
        }
        /// <summary>
        /// Maps each full type name to its code using exact, case-sensitive matches; unknown
        /// entries pass through unchanged.
        /// </summary>
        public string REST_TYPES_TODB
        {
            get
            {
                string types = "";
                List<string> _restType_STR = (REST_TYPE_STR ?? "").Split2(",").ToList();
                if (_restType_STR.Count > 0)
                {
                    for (int i = 0; i < _restType_STR.Count; i++)
                    {
                        switch (_restType_STR[i])
                        {
                            case "BASE SUPPORT":
                                _restType_STR[i] = "BS";
                                break;
                            case "HORIZONTAL DUMMY":
                                _restType_STR[i] = "HDU";
                                break;
                            case "HORIZONTAL TWO DUMMIES":
                                _restType_STR[i] = "HTD";
                                break;
                            case "GUIDE":
                                _restType_STR[i] = "GUI";
                                break;
                            case "FULL ANCHOR":
                                _restType_STR[i] = "ANC";
                                break;
                            case "RESTING(+Y) FOR RISER":
                                _restType_STR[i] = "RFR";
                                break;
                            case "PICK-UP FOR OTHER":
                                _restType_STR[i] = "PFO";
                                break;
                            case "SLIDING PAD":
                                _restType_STR[i] = "SP";
                                break;
                            case "SLIDING PAD FOR GUIDE":
                                _restType_STR[i] = "SPG";
                                break;
                            case "SLIDING PAD FOR LIM":
                                _restType_STR[i] = "SPL";
                                break;
                            case "SPRING HANGER":
                                _restType_STR[i] = "SH";
                                break;
                            default:
                                break;
                        }
                    }
                    // SPECIAL is dropped only when more than two entries exist:
                    // "SPECIAL,GUIDE,SLIDING PAD" gives "GUI,SP", while "SPECIAL,GUIDE" gives
                    // "SPECIAL,GUI".
                    if (_restType_STR.Count > 2) _restType_STR.RemoveAll(r => r == "SPECIAL");
                    types = string.Join(",", _restType_STR);
                }
                return types;
            }
        }

        /// <summary>
        /// Write-only. A single entry is stored exactly as given, without expansion. Two or more
        /// entries are each expanded from code to full name, and "SPECIAL," is prefixed unless it
        /// already leads. For example, "GUI,SP" becomes "SPECIAL,GUIDE,SLIDING PAD", which
        /// REST_TYPES_TODB turns back into "GUI,SP".
        /// </summary>
        public string REST_TYPES_FROMDB
        {
            set
            {
                string _values = value;
                List<string> _restType_STR = (value ?? "").Split2(",").ToList();
                if (_restType_STR.Count > 1)
                {
                    for (int i = 0; i < _restType_STR.Count; i++)
                    {
                        switch (_restType_STR[i])
                        {
                            case "BS":
                                _restType_STR[i] = "BASE SUPPORT";
                                break;
                            case "HDU":
                                _restType_STR[i] = "HORIZONTAL DUMMY";
                                break;
                            case "HTD":
                                _restType_STR[i] = "HORIZONTAL TWO DUMMIES";
                                break;
                            case "GUI":
                                _restType_STR[i] = "GUIDE";
                                break;
                            case "ANC":
                                _restType_STR[i] = "FULL ANCHOR";
                                break;
                            case "RFR":
                                _restType_STR[i] = "RESTING(+Y) FOR RISER";
                                break;
                            case "PFO":
                                _restType_STR[i] = "PICK-UP FOR OTHER";
                                break;
                            case "SP":
                                _restType_STR[i] = "SLIDING PAD";
                                break;
                            case "SPG":
                                _restType_STR[i] = "SLIDING PAD FOR GUIDE";
                                break;
                            case "SPL":
                                _restType_STR[i] = "SLIDING PAD FOR LIM";
                                break;
                            case "SH":
                                _restType_STR[i] = "SPRING HANGER";
                                break;
                            default:
                                break;
                        }
                    }
                    _values = string.Join(",", _restType_STR);
                    // A value that already starts with "SPECIAL," keeps its single marker, so
                    // loading an already-marked string does not add a second one.
                    if (!_values.StartsWith("SPECIAL,")) _values = "SPECIAL," + _values;
                }
                REST_TYPE_STR = _values;
            }
        }

    }
    /// <summary>
    /// Data-annotation check for a pipe size. A null value is tested as an empty string, and a "-1"
    /// result from the PSize extension marks the value invalid with a fixed message; anything else
    /// passes.
    /// </summary>
    public class ValidationNPS : ValidationAttribute
    {
        protected override System.ComponentModel.DataAnnotations.ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            string valueStr = value == null ? "": value.ToString();
            if (valueStr.PSize() == "-1")
                return new System.ComponentModel.DataAnnotations.ValidationResult("Entered value is not Pipe Size");
            else
                return System.ComponentModel.DataAnnotations.ValidationResult.Success;
        }
    }
    /// <summary>
    /// Describes one PCF file by its full path, the node numbers and file IDs collected for it, and
    /// a starting segment ID that defaults to 0.
    /// </summary>
    public class C2PCF
    {
        public string Path_PCF;
        /// <summary>
        /// Recomputed from Path_PCF on each read; e.g. "dir\line1.pcf" gives "line1.pcf".
        /// </summary>
        public string File_Name { get => Path.GetFileName(Path_PCF); }
        /// <summary>
        /// Both lists start empty and non-null, so callers can add to them without creating them
        /// first.
        /// </summary>
        public List<int> Nodes = new List<int>();
        public List<int> FILE_IDs = new List<int>();
        public int StartSEGM_ID { get; set; } = 0;

        public C2PCF(string _path)
        {
            Path_PCF = _path;
        }

        private string fILE_IDs_Str;
        /// <summary>
        /// Rebuilt on each read: "-" for an empty FILE_IDs list, otherwise the IDs joined by
        /// commas, e.g. [3, 7] gives "3,7". The backing field holds only the last result.
        /// </summary>
        public string FILE_IDs_Str
        {
            get
            {
                fILE_IDs_Str = "-";
                if (FILE_IDs.Count > 0)
                {
                    fILE_IDs_Str = string.Join(",", FILE_IDs);
                }
                return fILE_IDs_Str;
            }
        }
    }

    /// <summary>
    /// Plain holder of three integer fields, each zero until assigned; it has no behaviour of its
    /// own.
    /// </summary>
    public class CAESARIICate
    {
        public int CodeNO;
        public int SLN;
        public int ELN;
    }
}
