/*
 * Equipment wraps one equipment row taken from sGen.REF_EQ_TBLs (the row whose EQ_NOZ_NO is 0) and
 * derives from it a type, an axis letter and an axis vector. The constructor builds the
 * equipment's nozzles into the shared sGen.Nozzles list. Update_EQ_ANCHOR copies anchor
 * coordinates from the equipment row into the nozzle rows' point 3. Update_NOZ_L measures each
 * nozzle's length from its origin, along its direction, to the equipment shell. It writes that
 * length and the derived points back into the nozzle rows, and returns false if any nozzle gets no
 * valid length. Status combines the anchor flag with three public flags that callers set.
 */
using System;
using System.Collections.Generic;
using RalleTro.Tools;
using Dsafa.WpfColorPicker;
using SD = System.Diagnostics;
using System.Windows.Media.Media3D;
using SWF = System.Windows.Forms;
using SWM = System.Windows.Media;
using SWC = System.Windows;
using HelixToolkit.Wpf;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Drawing;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using System.Xml.Linq;
using win = System.Windows;
using ADODB;
using System.Windows;
using System.Linq;
using System.Windows.Documents;
using RalleTro;
using System.Windows.Shell;
using Color = System.Drawing.Color;
using System.Windows.Ink;
using System.Windows.Media;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Windows.Controls.Primitives;
using PdfSharp;
using TextBox = System.Windows.Controls.TextBox;


namespace S_Gen
{
    public partial class Equipment
    {

        //--------------------------------------------------------------

        SGen sGen;
        /// <summary>
        /// Equipment row with EQ_NOZ_NO 0, chosen in the constructor. Its EQ_NOZ_X0/Y0/Z0 give the
        /// equipment's own origin, which the nozzle calculations use as a point on the shell axis.
        /// </summary>
        public RalleTro.Tools.REF_EQ_TBL EQ_TBL;
        public int SEGM_ID;
        public bool IsAnchorAssumed => EQ_TBL.EQ_ANCHOR_ASSUMED;

        public string EQ_NAME => EQ_TBL.EQ_NAME;
        /// <summary>
        /// The checks run in priority order. An assumed anchor always gives "NOT Ready to Add",
        /// even for equipment already added. Added equipment reads "Ready to Update" only when it
        /// is both changed and ready; otherwise it stays "Added".
        /// </summary>
        public string Status
        {
            get
            {
                if (IsAnchorAssumed) return "NOT Ready to Add";
                else if (IsOnceAdded)
                {
                    if (IsDataChanged && IsInputsReady) return "Ready to Update";
                    else return "Added";
                }
                else if (IsInputsReady) return "Ready to Add";
                else return "NOT Ready to Add";
            }
        }
        /// <summary>
        /// Type number 0 maps to a vertical vessel and 10 to 13 map to a horizontal vessel. Every
        /// other number, including negative or unknown ones, falls to Pump.
        /// </summary>
        public EQ_TYPES EQ_Type
        {
            get
            {
                switch (EQ_TBL.EQ_TYPE_NO)
                {
                    case 0: return EQ_TYPES.V_Vessel;
                    case 10: return EQ_TYPES.H_Vessel;
                    case 11: return EQ_TYPES.H_Vessel;
                    case 12: return EQ_TYPES.H_Vessel;
                    case 13: return EQ_TYPES.H_Vessel;
                    default: return EQ_TYPES.Pump;
                }
            }
        }
        /// <summary>
        /// Axis letter of the shell. It is "Y" (vertical) for every type number outside 10 to 13.
        /// For horizontal types, types 10 and 11 lie along X and types 12 and 13 along Z, and a
        /// NorthDir of "-X" swaps the two. For example, type 12 gives "Z" normally and "X" under
        /// "-X". Update_EQ_ANCHOR and Update_NOZ_L use this letter to pick the plane for distance
        /// measurements.
        /// </summary>
        public string EQ_Dir_XYZ
        {
            get
            {
                switch (EQ_TBL.EQ_TYPE_NO)
                {
                    case 10: case 11: case 12: case 13:
                        switch (sGen.NorthDir)
                        {
                            case "-X":
                                if ((EQ_TBL.EQ_TYPE_NO == 10) || (EQ_TBL.EQ_TYPE_NO == 11))
                                    return "Z";
                                else
                                    return "X";
                            default:
                                if ((EQ_TBL.EQ_TYPE_NO == 10) || (EQ_TBL.EQ_TYPE_NO == 11))
                                    return "X";
                                else return "Z";
                        }
                    default: return "Y";
                }
            }
        }

        /// <summary>
        /// Unit vector along the shell axis, matching the axis letter of EQ_Dir_XYZ. Under "-X",
        /// types 10 and 11 give +Z and -Z, and types 12 and 13 give +X and -X. Otherwise types 10
        /// and 11 give -X and +X, and types 12 and 13 give +Z and -Z. Any other type gives +Y.
        /// </summary>
        public Vector3D EQ_Vector
        {
            get
            {
                switch (EQ_TBL.EQ_TYPE_NO)
                {
                    case 10: case 11: case 12: case 13:
                        switch (sGen.NorthDir)
                        {
                            case "-X":
                                if (EQ_TBL.EQ_TYPE_NO == 10) return new Vector3D(0, 0, 1);
                                else
                                {
                                    if (EQ_TBL.EQ_TYPE_NO == 11) return new Vector3D(0, 0, -1);
                                    else
                                    {
                                        if (EQ_TBL.EQ_TYPE_NO == 12) return new Vector3D(1, 0, 0);
                                        else return new Vector3D(-1, 0, 0);
                                    }
                                }
                            default:
                                if (EQ_TBL.EQ_TYPE_NO == 10) return new Vector3D(-1, 0, 0);
                                else
                                {
                                    if (EQ_TBL.EQ_TYPE_NO == 11) return new Vector3D(1, 0, 0);
                                    else
                                    {
                                        if (EQ_TBL.EQ_TYPE_NO == 12) return new Vector3D(0, 0, 1);
                                        else return new Vector3D(0, 0, -1);
                                    }
                                }
                        }
                    default: return new Vector3D(0, 1, 0);
                }
            }
        }

        //**************** Genaral Functions *********************
        //-------------------------------------------------------------------

        public bool IsOnceAdded = false;
        /// <summary>
        /// Set by callers when the stored data differs from what was added. Status reads it only
        /// together with IsOnceAdded and IsInputsReady.
        /// </summary>
        public bool IsDataChanged = false;
        public bool IsInputsReady = false;
        /// <summary>
        /// First() throws InvalidOperationException when no row has this name with EQ_NOZ_NO 0, so
        /// the equipment row must exist before construction. CreateNozzles runs last because it
        /// reads EQ_NAME, which depends on EQ_TBL.
        /// </summary>
        public Equipment(SGen _sgen, string nAME)
        {
            sGen = _sgen;
            EQ_TBL = sGen.REF_EQ_TBLs.Where(r => r.EQ_NAME == nAME && r.EQ_NOZ_NO == 0).First();
            CreateNozzles();
        }
        private string fILE_PATH = "";
        /// <summary>
        /// The path is stored upper-cased, so comparisons with FILE_PATH see upper case only.
        /// Assigning null throws when ToUpper is called.
        /// </summary>
        public string FILE_PATH
        {
            get { return fILE_PATH; }
            set { fILE_PATH = value.ToUpper(); }
        }


        /// <summary>
        /// Removes this equipment's entries from the shared sGen.Nozzles list before adding new
        /// ones, so calling it again does not duplicate nozzles. Only rows with a nonzero nozzle
        /// number and EQ_NOZ_AVAIL set become Nozzle objects.
        /// </summary>
        private void CreateNozzles()
        {
            sGen.Nozzles.RemoveAll(r => r.NOZ_EQ_NAME == EQ_NAME);
            var e = sGen.REF_EQ_TBLs.Where(r => r.EQ_NAME == EQ_NAME && r.EQ_NOZ_NO == 0).First();
            foreach (var nz in sGen.REF_EQ_TBLs.Where(r => r.EQ_NAME == EQ_NAME && r.EQ_NOZ_NO != 0 && r.EQ_NOZ_AVAIL))
            {
                sGen.Nozzles.Add(new Nozzle(sGen, e, nz));

            }
        }

        /// <summary>
        /// Sets point 3 of every available nozzle row from the equipment's origin, keeping each
        /// nozzle's own coordinate along the shell axis. For a pump or vertical vessel only X3 and
        /// Z3 are written, and Y3 keeps its value. For a horizontal vessel on X, the nozzle keeps
        /// its X0 while Y3 and Z3 come from the equipment. On Z, the nozzle keeps its Z0 while X3
        /// and Y3 come from the equipment.
        /// </summary>
        public void Update_EQ_ANCHOR()
        {
            var eqRow = sGen.REF_EQ_TBLs.Where(r => r.EQ_NAME == EQ_NAME && r.EQ_NOZ_NO == 0).Select(r => new { r.EQ_TYPE, r.EQ_DIR, XA = r.EQ_NOZ_X0, YA = r.EQ_NOZ_Y0, ZA = r.EQ_NOZ_Z0 }).First();
            var nozls = sGen.REF_EQ_TBLs.Where(r => r.EQ_NAME == EQ_NAME && r.EQ_NOZ_NO != 0 && r.EQ_NOZ_AVAIL);
            foreach (var nozl in nozls)
            {
                switch (EQ_Type)
                {
                    case EQ_TYPES.Pump:
                    case EQ_TYPES.V_Vessel:
                        nozl.EQ_NOZ_X3 = eqRow.XA;
                        nozl.EQ_NOZ_Z3 = eqRow.ZA;
                        break;
                    case EQ_TYPES.H_Vessel:
                        switch (EQ_Dir_XYZ)
                        {
                            case "X":
                                nozl.EQ_NOZ_X3 = nozl.EQ_NOZ_X0;
                                nozl.EQ_NOZ_Y3 = eqRow.YA;
                                nozl.EQ_NOZ_Z3 = eqRow.ZA;
                                break;
                            case "Z":
                                nozl.EQ_NOZ_X3 = eqRow.XA;
                                nozl.EQ_NOZ_Y3 = eqRow.YA;
                                nozl.EQ_NOZ_Z3 = nozl.EQ_NOZ_Z0;
                                break;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Wraps the single nozzle in a list so both overloads share one calculation path and one
        /// return value.
        /// </summary>
        public bool Update_NOZ_L(Nozzle nozzle)
        {
            List<Nozzle> nozzles = new List<Nozzle>();
            nozzles.Add(nozzle);
            return Update_NOZ_L(nozzles);
        }

        /// <summary>
        /// Returns true only if every nozzle in the list receives a usable length. A failing nozzle
        /// sets chk to false, and the loop still goes on to the remaining nozzles. Results are
        /// written straight into each nozzle's NOZ_TBL row and points rather than returned.
        /// </summary>
        public bool Update_NOZ_L(List<Nozzle> nozzles)
        {
            int n, iter = 0;
            double x0, y0, z0, od, nozL, nozX, nozY, nozZ, vx, vy, vz, pointX, pointY, pointZ,
                distance1, distance2 = 0, x_distance1, x_distance2;
            bool chk = true;
            bool isTypeB = false;
            x0 = EQ_TBL.EQ_NOZ_X0;
            y0 = EQ_TBL.EQ_NOZ_Y0;
            z0 = EQ_TBL.EQ_NOZ_Z0;

            // Points 1, 2 and 5 are reset to the origin first, so a nozzle that fails below keeps
            // zero points instead of values from an earlier run.
            foreach (Nozzle noz in nozzles)
            {
                noz.NOZ_Point1 = new Point3D(0, 0, 0);
                noz.NOZ_Point2 = new Point3D(0, 0, 0);
                noz.NOZ_Point5 = new Point3D(0, 0, 0);
                od = noz.NOZ_TBL.EQ_OD;
                nozL = noz.NOZ_TBL.EQ_NOZ_L;
                nozX = noz.NOZ_TBL.EQ_NOZ_X0;
                nozY = noz.NOZ_TBL.EQ_NOZ_Y0;
                nozZ = noz.NOZ_TBL.EQ_NOZ_Z0;
                vx = noz.NOZ_TBL.EQ_NOZ_VX;
                vy = noz.NOZ_TBL.EQ_NOZ_VY;
                vz = noz.NOZ_TBL.EQ_NOZ_VZ;

                // A "type B" nozzle points along the shell axis: for a vertical vessel, nearly
                // vertical (|VY| > 0.99) or marked as an elbow. For other nozzles, distance2
                // becomes the distance from the nozzle origin to the axis, measured in the plane
                // across the axis (Y ignored).
                if (EQ_Type == EQ_TYPES.V_Vessel)
                {
                    if ((Math.Abs(vy) > 0.99) || noz.NOZ_TBL.EQ_NOZ_ELBOW) isTypeB = true;
                    else
                    {
                        isTypeB = false;
                        distance2 = MyFunctions.Dis(nozX, 0, nozZ, x0, 0, z0);
                    }
                } else if (EQ_Type == EQ_TYPES.H_Vessel)
                {
                    // For a horizontal vessel, a nozzle counts as type B when its direction is
                    // within about 8 degrees of the shell axis (|dot| > 0.99). The radial distance
                    // is taken in the plane normal to the axis: Z is dropped for a Z-axis shell,
                    // and X otherwise.
                    if (Math.Abs(Vector3D.DotProduct(EQ_Vector, noz.NOZ_Vector)) > 0.99) isTypeB = true;
                    else
                    {
                        isTypeB = false;
                        if (EQ_Dir_XYZ == "Z") distance2 = MyFunctions.Dis(nozX, nozY, 0, x0, y0, 0);
                        else distance2 = MyFunctions.Dis(0, nozY, nozZ, 0, y0, z0);

                    }
                }
                // A side nozzle whose origin lies on or inside the shell radius, or more than a
                // full diameter from the axis, gets length -1. Only an origin between od/2 and od
                // from the axis reaches the search below.
                if (!isTypeB && distance2 <= od / 2) //Pipe center in the DATUM PLANE OR inside the Header
                {
                    noz.NOZ_TBL.EQ_NOZ_L = -1;
                    chk = false;
                }
                else if (!isTypeB && distance2 > od) // OD of Header > Vector Perpendicular
                {
                    noz.NOZ_TBL.EQ_NOZ_L = -1;
                    chk = false;
                }
                else if (isTypeB) // for Flange and Shell Junctions
                {
                    //--------------X_Sh+OD+L<>X_0-------------
                    if (noz.NOZ_TBL.EQ_NOZ_L <= 0)
                    {
                        // A type B nozzle keeps its stored length. Only a length that is zero or
                        // negative is rejected, clamped to 0 and counted as a failure.
                        noz.NOZ_TBL.EQ_NOZ_L = 0;
                        chk = false;
                    }
                    else
                    {

                        // The reinforcement length follows the nozzle length up to the backup
                        // value and is capped at the backup above it. In non-metre units it is two
                        // less. For example, with backup 10 a length of 5 gives 3, and a length of
                        // 12 gives 10.
                        if (noz.NOZ_TBL.EQ_NOZ_L <= noz.NOZ_TBL.EQ_NOZ_RB_L_BACKUP)
                        {
                            if (EL_PRITERO.UNIT_L == Unit_Ls.m) noz.NOZ_TBL.EQ_NOZ_RB_L = noz.NOZ_TBL.EQ_NOZ_L;
                            else noz.NOZ_TBL.EQ_NOZ_RB_L = noz.NOZ_TBL.EQ_NOZ_L - 2;
                        }
                        else
                        {
                            noz.NOZ_TBL.EQ_NOZ_RB_L = noz.NOZ_TBL.EQ_NOZ_RB_L_BACKUP;
                        }
                        // Point 1 lies RB_L along the nozzle direction from point 0.
                        noz.NOZ_Point1 = Point3D.Add(noz.NOZ_Point0, Vector3D.Multiply(noz.NOZ_TBL.EQ_NOZ_RB_L, noz.NOZ_Vector));

                        // An elbow on a shell junction is routed onto the vessel axis. Points 5, 3
                        // and 2 take the equipment's X0 and Z0. Point 2 sits one nozzle length
                        // vertically from the nozzle origin, toward the equipment origin's height,
                        // and point 3 shares that height.
                        if (noz.NOZ_TBL.EQ_NOZ_ELBOW && noz.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                        {
                            noz.NOZ_TBL.EQ_NOZ_X5 = EQ_TBL.EQ_NOZ_X0;
                            noz.NOZ_TBL.EQ_NOZ_Y5 = noz.NOZ_TBL.EQ_NOZ_Y0;
                            noz.NOZ_TBL.EQ_NOZ_Z5 = EQ_TBL.EQ_NOZ_Z0;

                            noz.NOZ_TBL.EQ_NOZ_X3 = EQ_TBL.EQ_NOZ_X0;
                            noz.NOZ_TBL.EQ_NOZ_Z3 = EQ_TBL.EQ_NOZ_Z0;

                            noz.NOZ_TBL.EQ_NOZ_X2 = EQ_TBL.EQ_NOZ_X0;
                            noz.NOZ_TBL.EQ_NOZ_Z2 = EQ_TBL.EQ_NOZ_Z0;

                            if (EQ_TBL.EQ_NOZ_Y0 <= noz.NOZ_TBL.EQ_NOZ_Y0)
                            {
                                noz.NOZ_TBL.EQ_NOZ_Y2 = noz.NOZ_TBL.EQ_NOZ_Y0 - noz.NOZ_TBL.EQ_NOZ_L;
                            }
                            else
                            {
                                noz.NOZ_TBL.EQ_NOZ_Y2 = noz.NOZ_TBL.EQ_NOZ_Y0 + noz.NOZ_TBL.EQ_NOZ_L;
                            }
                            noz.NOZ_TBL.EQ_NOZ_Y3 = noz.NOZ_TBL.EQ_NOZ_Y2;
                        }
                    }
                }
                else
                {
                    // Bisection along the nozzle direction for the parameter t where the radial
                    // distance minus od/2 reaches zero, which is where the nozzle meets the shell.
                    // The bracket starts at t = 0 and t = od/2. Whichever end is farther from the
                    // shell moves to the midpoint. The loop stops when the two offsets sum below
                    // 0.01 or after 100 steps.
                    switch (EQ_Type)
                    {
                        case EQ_TYPES.V_Vessel:
                            n = 0;
                            // Example: axis at x0 = z0 = 0, od = 2, origin x = 1.5, direction -X.
                            // Then d1 = 0.5 at t = 0 and d2 = -0.5 at t = 1. Equal offsets move t1
                            // to 0.5, where d1 = 0. After that t2 halves toward 0.5 until |d2| <
                            // 0.01, so the length becomes 0.5.
                            x_distance2 = od / 2;
                            x_distance1 = 0;
                            nozX = noz.NOZ_TBL.EQ_NOZ_X0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VX;
                            nozZ = noz.NOZ_TBL.EQ_NOZ_Z0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VZ;
                            distance1 = MyFunctions.Dis(nozX, 0, nozZ, x0, 0, z0) - od / 2;

                            nozX = noz.NOZ_TBL.EQ_NOZ_X0 + x_distance2 * noz.NOZ_TBL.EQ_NOZ_VX;
                            nozZ = noz.NOZ_TBL.EQ_NOZ_Z0 + x_distance2 * noz.NOZ_TBL.EQ_NOZ_VZ;
                            distance2 = MyFunctions.Dis(nozX, 0, nozZ, x0, 0, z0) - od / 2;

                            while ((Math.Abs(distance1) + Math.Abs(distance2) >= 0.01) && (n < 100))
                            {
                                n += 1;
                                if (Math.Abs(distance1) < Math.Abs(distance2))
                                {
                                    x_distance2 = 0.5 * (x_distance1 + x_distance2);
                                    nozX = noz.NOZ_TBL.EQ_NOZ_X0 + x_distance2 * noz.NOZ_TBL.EQ_NOZ_VX;
                                    nozZ = noz.NOZ_TBL.EQ_NOZ_Z0 + x_distance2 * noz.NOZ_TBL.EQ_NOZ_VZ;
                                    distance2 = MyFunctions.Dis(nozX, 0, nozZ, x0, 0, z0) - od / 2;
                                }
                                else
                                {
                                    x_distance1 = 0.5 * (x_distance1 + x_distance2);
                                    nozX = noz.NOZ_TBL.EQ_NOZ_X0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VX;
                                    nozZ = noz.NOZ_TBL.EQ_NOZ_Z0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VZ;
                                    distance1 = MyFunctions.Dis(nozX, 0, nozZ, x0, 0, z0) - od / 2;
                                }
                            }
                            // Success is judged by the offsets, not by the step count. When the
                            // shell is not crossed between t = 0 and t = od/2, the ends cannot
                            // both reach it and the nozzle fails with length -1.
                            if ((Math.Abs(distance1) + Math.Abs(distance2)) < 0.01)
                            {
                                nozX = noz.NOZ_TBL.EQ_NOZ_X0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VX;
                                nozY = noz.NOZ_TBL.EQ_NOZ_Y0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VY;
                                nozZ = noz.NOZ_TBL.EQ_NOZ_Z0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VZ;
                                noz.NOZ_TBL.EQ_NOZ_L = x_distance1;
                                noz.NOZ_Point2 = new Point3D(nozX, nozY, nozZ);
                                //--------------X_Sh+OD+L<>X_0-------------
                                if (!noz.NOZ_TBL.EQ_NOZ_FLANGE || !noz.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                                    noz.NOZ_TBL.EQ_NOZ_NODE1 = 0;
                                else
                                {
                                    if (noz.NOZ_TBL.EQ_NOZ_ELBOW)
                                    {
                                        // For a flanged shell-junction elbow, the length is
                                        // replaced by the distance from point 0 to point 5 before
                                        // the reinforcement length is derived.
                                        noz.NOZ_TBL.EQ_NOZ_L = Point3D.Subtract(noz.NOZ_Point0, noz.NOZ_Point5).Length;
                                    }
                                    if (noz.NOZ_TBL.EQ_NOZ_L <= noz.NOZ_TBL.EQ_NOZ_RB_L_BACKUP)
                                    {
                                        if (EL_PRITERO.UNIT_L == Unit_Ls.m) noz.NOZ_TBL.EQ_NOZ_RB_L = noz.NOZ_TBL.EQ_NOZ_L;
                                        else noz.NOZ_TBL.EQ_NOZ_RB_L = noz.NOZ_TBL.EQ_NOZ_L - 2;
                                    }
                                    else
                                    {
                                        noz.NOZ_TBL.EQ_NOZ_RB_L = noz.NOZ_TBL.EQ_NOZ_RB_L_BACKUP;
                                    }
                                    noz.NOZ_Point1 = Point3D.Add(noz.NOZ_Point0, Vector3D.Multiply(noz.NOZ_TBL.EQ_NOZ_RB_L, noz.NOZ_Vector));
                                }
                                // A non-elbow nozzle that is not nearly vertical takes the
                                // shell-contact height as its point 3 height.
                                if (!noz.NOZ_ELBOW && Math.Abs(noz.NOZ_TBL.EQ_NOZ_VY) < 0.9)
                                {
                                    noz.NOZ_TBL.EQ_NOZ_Y3 = nozY;
                                }
                            }
                            else
                            {
                                // A failed search clears point 2 in the row, and the -1 length
                                // marks the nozzle as unresolved.
                                noz.NOZ_TBL.EQ_NOZ_L = -1;
                                noz.NOZ_TBL.EQ_NOZ_X2 = 0;
                                noz.NOZ_TBL.EQ_NOZ_Y2 = 0;
                                noz.NOZ_TBL.EQ_NOZ_Z2 = 0;
                                chk = false;
                            }

                            break;
                        case EQ_TYPES.H_Vessel:
                            n = 0;
                            x_distance2 = od / 2;
                            x_distance1 = 0;
                            nozY = noz.NOZ_TBL.EQ_NOZ_Y0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VY;
                            // Same bisection as for the vertical vessel, but the radial distance
                            // drops the axis coordinate of the shell. X is ignored for an X-axis
                            // shell and Z for a Z-axis shell. Y always enters, through the
                            // nozzle's VY.
                            if (EQ_Dir_XYZ == "X")
                            {
                                nozZ = noz.NOZ_TBL.EQ_NOZ_Z0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VZ;
                                distance1 = MyFunctions.Dis(0, nozY, nozZ, 0, y0, z0) - od / 2;
                            }
                            else
                            {
                                nozX = noz.NOZ_TBL.EQ_NOZ_X0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VX;
                                distance1 = MyFunctions.Dis(nozX, nozY, 0, x0, y0, 0) - od / 2;
                            }
                            nozY = noz.NOZ_TBL.EQ_NOZ_Y0 + x_distance2 * noz.NOZ_TBL.EQ_NOZ_VY;
                            if (EQ_Dir_XYZ == "X")
                            {
                                nozZ = noz.NOZ_TBL.EQ_NOZ_Z0 + x_distance2 * noz.NOZ_TBL.EQ_NOZ_VZ;
                                distance2 = MyFunctions.Dis(0, nozY, nozZ, 0, y0, z0) - od / 2;
                            }
                            else
                            {
                                nozX = noz.NOZ_TBL.EQ_NOZ_X0 + x_distance2 * noz.NOZ_TBL.EQ_NOZ_VX;
                                distance2 = MyFunctions.Dis(nozX, nozY, 0, x0, y0, 0) - od / 2;
                            }

                            while ((Math.Abs(distance1) + Math.Abs(distance2) >= 0.01) && (n < 100))
                            {
                                n += 1;
                                if (Math.Abs(distance1) < Math.Abs(distance2))
                                {
                                    x_distance2 = 0.5 * (x_distance1 + x_distance2);
                                    nozY = noz.NOZ_TBL.EQ_NOZ_Y0 + x_distance2 * noz.NOZ_TBL.EQ_NOZ_VY;
                                    if (EQ_Dir_XYZ == "X")
                                    {
                                        nozZ = noz.NOZ_TBL.EQ_NOZ_Z0 + x_distance2 * noz.NOZ_TBL.EQ_NOZ_VZ;
                                        distance2 = MyFunctions.Dis(0, nozY, nozZ, 0, y0, z0) - od / 2;
                                    }
                                    else
                                    {
                                        nozX = noz.NOZ_TBL.EQ_NOZ_X0 + x_distance2 * noz.NOZ_TBL.EQ_NOZ_VX;
                                        distance2 = MyFunctions.Dis(nozX, nozY, 0, x0, y0, 0) - od / 2;
                                    }
                                }
                                else
                                {
                                    x_distance1 = 0.5 * (x_distance1 + x_distance2);
                                    nozY = noz.NOZ_TBL.EQ_NOZ_Y0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VY;
                                    if (EQ_Dir_XYZ == "X")
                                    {
                                        nozZ = noz.NOZ_TBL.EQ_NOZ_Z0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VZ;
                                        distance1 = MyFunctions.Dis(0, nozY, nozZ, 0, y0, z0) - od / 2;
                                    }
                                    else
                                    {
                                        nozX = noz.NOZ_TBL.EQ_NOZ_X0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VX;
                                        distance1 = MyFunctions.Dis(nozX, nozY, 0, x0, y0, 0) - od / 2;
                                    }
                                }
                            }

                            // On success the contact point is stored as the X2/Y2/Z2 columns of
                            // the row, while the vertical case stores it in NOZ_Point2.
                            if ((Math.Abs(distance1) + Math.Abs(distance2)) < 0.01)
                            {
                                nozX = noz.NOZ_TBL.EQ_NOZ_X0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VX;
                                nozY = noz.NOZ_TBL.EQ_NOZ_Y0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VY;
                                nozZ = noz.NOZ_TBL.EQ_NOZ_Z0 + x_distance1 * noz.NOZ_TBL.EQ_NOZ_VZ;
                                noz.NOZ_TBL.EQ_NOZ_L = x_distance1;
                                noz.NOZ_TBL.EQ_NOZ_X2 = nozX;
                                noz.NOZ_TBL.EQ_NOZ_Y2 = nozY;
                                noz.NOZ_TBL.EQ_NOZ_Z2 = nozZ;

                                if (!noz.NOZ_TBL.EQ_NOZ_FLANGE || !noz.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                                    noz.NOZ_TBL.EQ_NOZ_NODE1 = 0;
                                else
                                {
                                    if (noz.NOZ_TBL.EQ_NOZ_ELBOW)
                                    {
                                        noz.NOZ_TBL.EQ_NOZ_L = Point3D.Subtract(noz.NOZ_Point0, noz.NOZ_Point5).Length;
                                    }
                                    if (noz.NOZ_TBL.EQ_NOZ_L <= noz.NOZ_TBL.EQ_NOZ_RB_L_BACKUP)
                                    {
                                        if (EL_PRITERO.UNIT_L == Unit_Ls.m) noz.NOZ_TBL.EQ_NOZ_RB_L = noz.NOZ_TBL.EQ_NOZ_L;
                                        else noz.NOZ_TBL.EQ_NOZ_RB_L = noz.NOZ_TBL.EQ_NOZ_L - 2;
                                    }
                                    else
                                    {
                                        noz.NOZ_TBL.EQ_NOZ_RB_L = noz.NOZ_TBL.EQ_NOZ_RB_L_BACKUP;
                                    }
                                    noz.NOZ_Point1 = Point3D.Add(noz.NOZ_Point0, Vector3D.Multiply(noz.NOZ_TBL.EQ_NOZ_RB_L, noz.NOZ_Vector));
                                }
                            }
                            else
                            {
                                noz.NOZ_TBL.EQ_NOZ_L = -1;
                                noz.NOZ_TBL.EQ_NOZ_X2 = 0;
                                noz.NOZ_TBL.EQ_NOZ_Y2 = 0;
                                noz.NOZ_TBL.EQ_NOZ_Z2 = 0;
                                chk = false;
                            }

                            break;
                    }

                }
            }

            // False when any nozzle in the list failed, even if later nozzles succeeded.
            return chk;
        }

        /// <summary>
        /// Passes a fresh empty list to the ref overload. Whatever that overload writes into the
        /// list is not used here.
        /// </summary>
        public void Delete_Equipments_Element()
        {
            List<int> n = new List<int>();
            Delete_Equipments_Element(ref n);
        }
    }
}
