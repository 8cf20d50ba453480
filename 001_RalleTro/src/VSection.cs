/*
 * Describes a vertical section line between two points in CII coordinates and labels it for
 * display. The constructors fix the points, Dist, the unit direction MainVDir and IsSkewed once.
 * Desc reads those values on every call: it gives a distance for skewed sections and a compass
 * range for axis-aligned ones. The properties ending in 9 add the CII_COOR_TBL shift at read time.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace RalleTro
{
    public class VSection
    {
        public string Name { get; set; }

        public string Desc
        {
            get
            {
                string vSectionDesc = "";
                // When EL_PRITERO.UNIT_L is zero, values print with no decimals; otherwise they
                // print with one.
                string fmt = (int)EL_PRITERO.UNIT_L == 0 ? "0" : "0.0";
                // A skewed section has no single axis range, so the label shows Dist instead. A
                // Name of ALL, in any letter case, shows a range from 0 to Dist.
                if (IsSkewed == true)
                {
                    string disMark = Dist.ToString(fmt);

                    if (Name.ToUpper() == "ALL")
                        vSectionDesc = $"{Name} [Dist.0 ~ {disMark}]";
                    else
                        vSectionDesc = $"{Name} [Dist.{disMark}]";
                }
                else
                {
                    // North/south labels are used only when the section runs along the axis
                    // NorthDir names. Every other case falls to east/west labels, including every
                    // case where NorthDir is neither -X nor -Z.
                    if (NorthDir == "-X" && MainVDir.X.Abs() > 0.99 || NorthDir == "-Z" && MainVDir.Z.Abs() > 0.99)
                    {
                        double zA = 0, zB = 0;
                        if (NorthDir == "-X")
                        {
                            // North lies toward the negative axis, so coordinates are negated.
                            // With NorthDir -X and points at X -50 and -20, zA is 50 and zB is 20,
                            // giving N.20 ~ N.50 when fmt is 0.
                            zA = -CoordPointA.X;
                            zB = -CoordPointB.X;
                        }
                        else
                        {
                            zA = -CoordPointA.Z;
                            zB = -CoordPointB.Z;
                        }

                        if (zA > 0)
                            vSectionDesc = $"{Name} [N.{Math.Min(zA, zB).ToString(fmt)} ~ N.{Math.Max(zA, zB).ToString(fmt)}]";
                        else
                            vSectionDesc = $"{Name} [S.{Math.Min(-zA, -zB).ToString(fmt)} ~ S.{Math.Max(-zA, -zB).ToString(fmt)}]";
                    }
                    else
                    {
                        double xA = 0, xB = 0;
                        if (NorthDir == "-X")
                        {
                            // With north along -X, east is taken as -Z; otherwise east is +X.
                            // Example: a band on Z from 100 to 300 with NorthDir -X gives xA -100
                            // and xB -300, so the label reads W.100 ~ W.300.
                            xA = -CoordPointA.Z;
                            xB = -CoordPointB.Z;
                        }
                        else
                        {
                            xA = CoordPointA.X;
                            xB = CoordPointB.X;
                        }

                        // Point A's sign picks E or W; when A lies at 0, point B's sign does.
                        if (xA > 0 || xA == 0 && xB > 0)
                            vSectionDesc = $"{Name} [E.{Math.Min(xA, xB).ToString(fmt)} ~ E.{Math.Max(xA, xB).ToString(fmt)}]";
                        else
                            vSectionDesc = $"{Name} [W.{Math.Min(-xA, -xB).ToString(fmt)} ~ W.{Math.Max(-xA, -xB).ToString(fmt)}]";
                    }

                }
                return vSectionDesc;
            }
        }

        public string NorthDir { get; set; } = "-X";

        public double Dist { get; set; } = 0;

        public Point3D CoordPointA { get; set; } // CII
        public Point3D CoordPointB { get; set; } // CII

        /// <summary>
        /// Recomputed from the current shift on every read, so it follows later shift changes.
        /// </summary>
        public Point3D CoordPointA9 => new Point3D(CoordPointA.X + CII_COOR_TBL.Shift_X, CoordPointA.Y + CII_COOR_TBL.Shift_Y, CoordPointA.Z + CII_COOR_TBL.Shift_Z);
        public Point3D CoordPointB9 => new Point3D(CoordPointB.X + CII_COOR_TBL.Shift_X, CoordPointB.Y + CII_COOR_TBL.Shift_Y, CoordPointB.Z + CII_COOR_TBL.Shift_Z);

        public Vector3D MainVDir { get; set; }

        public bool IsByUser { get; set; } = false;
        public bool IsSkewed { get; set; } = false;

        /// <summary>
        /// Model axis ("X" or "Z") across which a band section lies between LowerVal and UpperVal.
        /// </summary>
        public string MainDir { get; set; }
        /// <summary>
        /// The point constructor leaves MainDir null, so for those sections LowerVal9 and UpperVal9
        /// add the Z shift.
        /// </summary>
        public double LowerVal { get; set; } = -1000000000;
        public double UpperVal { get; set; } = 1000000000;
        /// <summary>
        /// The band bounds with the current CII_COOR_TBL shift of MainDir's axis.
        /// </summary>
        public double LowerVal9 => LowerVal + (MainDir == "X" ? CII_COOR_TBL.Shift_X : CII_COOR_TBL.Shift_Z);
        public double UpperVal9 => UpperVal + (MainDir == "X" ? CII_COOR_TBL.Shift_X : CII_COOR_TBL.Shift_Z);

        /// <summary>
        /// Band section from lowerVal to upperVal along the model axis mainDir ("X", else Z): its
        /// points lie on that axis at the two bounds, so Desc and MainVDir follow from them.
        /// </summary>
        public VSection(string name, string northDir, string mainDir, double lowerVal, double upperVal)
            : this(name, northDir, upperVal - lowerVal,
                  mainDir == "X" ? new Point3D(lowerVal, 0, 0) : new Point3D(0, 0, lowerVal),
                  mainDir == "X" ? new Point3D(upperVal, 0, 0) : new Point3D(0, 0, upperVal))
        {
            // These are set after the chained constructor has already set Dist to upperVal minus
            // lowerVal and MainVDir along the chosen axis. The band is therefore not skewed unless
            // its bounds are equal.
            MainDir = mainDir;
            LowerVal = lowerVal;
            UpperVal = upperVal;
        }

        public VSection(string name, string northDir, double dist, Point3D coordPointA, Point3D coordPointB)
        {
            Name = name;
            Dist = dist;
            NorthDir = northDir;
            CoordPointA = coordPointA;
            CoordPointB = coordPointB;

            Vector3D lineV = CoordPointB - CoordPointA;
            // If A and B coincide, normalizing gives NaN components, so both tests below fail and
            // the section counts as skewed.
            lineV.Normalize();

            MainVDir = lineV;
            // A component above 0.99 means the direction is within about 8 degrees of that axis.
            if (lineV.X.Abs() > 0.99 || lineV.Z.Abs() > 0.99) IsSkewed = false;
            else IsSkewed = true;
        }
    }
}
