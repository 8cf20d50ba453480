/*
 * Turns a valve's extent and its pipe-stress displacement results into display strings for IFC
 * property values. Lengths and displacements are formatted in the unit given by EL_PRITERO.UNIT_L.
 * Both GetDisplacement overloads rename and negate source components with the same axis convention
 * CreateValve uses for points: "-Z" maps source X to east and -Z to north, and any other value
 * maps -Z to east and -X to north.
 */
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Xbim.Ifc4.QuantityResource;

namespace RalleTro.IFC
{
    public static partial class MyIFC
    {
        public static string GetDimensions(Point3D pnt_from, Point3D pnt_to)
        {
            string str = "";

            // In inch mode the differences are divided by 25.4, converting millimetres to inches;
            // otherwise they stay as they are.
            double b = (EL_PRITERO.UNIT_L == Unit_Ls.inch) ? 25.4 : 1;
            double dE = (pnt_to.X - pnt_from.X) / b;
            double dN = (pnt_to.Y - pnt_from.Y) / b;
            double dEL = (pnt_to.Z - pnt_from.Z) / b;

            if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
            {
                // 0.0393700787… is 1/25.4, so both branches drop any component under 1 mm; for
                // example 0.5 mm becomes 0.0197 inch and is zeroed.
                if (dE.Abs() < 0.03937007874015748) dE = 0;
                if (dN.Abs() < 0.03937007874015748) dN = 0;
                if (dEL.Abs() < 0.03937007874015748) dEL = 0;
            }
            else
            {
                if (dE.Abs() < 1) dE = 0;
                if (dN.Abs() < 1) dN = 0;
                if (dEL.Abs() < 1) dEL = 0;
            }

            // Only nonzero components are joined with ", ", e.g. "dE= …, dEL= …"; if all are under
            // the threshold the result is an empty string.
            if (dE != 0) str = "dE= " + dE.ToDisplayCoord(EL_PRITERO.UNIT_L);
            if (dN != 0)
            {
                if (str != "") str += ", ";
                str += "dN= " + dN.ToDisplayCoord(EL_PRITERO.UNIT_L);
            }
            if (dEL != 0)
            {
                if (str != "") str += ", ";
                str += "dEL= " + dEL.ToDisplayCoord(EL_PRITERO.UNIT_L);
            }
            return str;
        }



        public static string GetDisplacement(string northDir, List<DISPLACEMENTS_TBL> _dISPLACEMENTS_TBLs)
        {
            string str = "";

            // Exactly two rows are required; any other count returns an empty string.
            if (_dISPLACEMENTS_TBLs.Count() == 2)
            {
                // Each signed component is the two rows' values combined through
                // MyFunctions.BigABS.
                str = "Dv(Wgt)= " + MyFunctions.BigABS(_dISPLACEMENTS_TBLs[0].DY_SUS, _dISPLACEMENTS_TBLs[1].DY_SUS).ToDisplayDisplacement(EL_PRITERO.UNIT_L);

                // The signs and swaps mirror CreateValve's point mapping: (X, -Z, Y) for "-Z" and
                // (-Z, -X, Y) otherwise.
                if (northDir == "-Z")
                {
                    str += ", De= " + MyFunctions.BigABS(_dISPLACEMENTS_TBLs[0].DX_MAX, _dISPLACEMENTS_TBLs[1].DX_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                    str += ", Dn= " + (-MyFunctions.BigABS(_dISPLACEMENTS_TBLs[0].DZ_MAX, _dISPLACEMENTS_TBLs[1].DZ_MAX)).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                }
                else
                {
                    str += ", De= " + (-MyFunctions.BigABS(_dISPLACEMENTS_TBLs[0].DZ_MAX, _dISPLACEMENTS_TBLs[1].DZ_MAX)).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                    str += ", Dn= " + (-MyFunctions.BigABS(_dISPLACEMENTS_TBLs[0].DX_MAX, _dISPLACEMENTS_TBLs[1].DX_MAX)).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                }
                // |Da| and |Dl| take the plain maximum of the two rows rather than going through
                // BigABS.
                str += ", |Da|= " + System.Math.Max(_dISPLACEMENTS_TBLs[0].DA_MAX, _dISPLACEMENTS_TBLs[1].DA_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                str += ", |Dl|= " + System.Math.Max(_dISPLACEMENTS_TBLs[0].DL_MAX, _dISPLACEMENTS_TBLs[1].DL_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                str += ", Dv= " + MyFunctions.BigABS(_dISPLACEMENTS_TBLs[0].DY_MAX, _dISPLACEMENTS_TBLs[1].DY_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
            }
            return str;
        }


        /// <summary>
        /// Single-row overload with the same layout; a null row gives an empty string.
        /// </summary>
        public static string GetDisplacement(string northDir, DISPLACEMENTS_TBL _dISPLACEMENTS_TBL)
        {
            string str = "";
            if (_dISPLACEMENTS_TBL != null)
            {
                str = "Dv(Wgt)= " + _dISPLACEMENTS_TBL.DY_SUS.ToDisplayDisplacement(EL_PRITERO.UNIT_L);

                if (northDir == "-Z")
                {
                    str += ", De= " + _dISPLACEMENTS_TBL.DX_MAX.ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                    str += ", Dn= " + (-_dISPLACEMENTS_TBL.DZ_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                }
                else
                {
                    str += ", De= " + (-_dISPLACEMENTS_TBL.DZ_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                    str += ", Dn= " + (-_dISPLACEMENTS_TBL.DX_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                }
                str += ", |Da|= " + _dISPLACEMENTS_TBL.DA_MAX.ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                str += ", |Dl|= " + _dISPLACEMENTS_TBL.DL_MAX.ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                str += ", Dv= " + _dISPLACEMENTS_TBL.DY_MAX.ToDisplayDisplacement(EL_PRITERO.UNIT_L);
            }
            return str;
        }


    }
}
