/*
 * Turns a tag string into a horizontal direction vector written into the caller's Vector3D and
 * reports whether an angle was found. The first method takes the first "D" token from the tag's
 * pieces, maps its angle to a vector under one of two conventions chosen by whether north is "-X",
 * and then may rotate the result for RV/SV tags. The second method reads the angle from
 * parentheses in the first '-' piece and uses the same two conventions.
 */
using System;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace S_Gen
{
    public partial class SGen
    {
        #region METHODS

        /// <summary>
        /// Returns true only when a D token gives a fixed or numeric angle. A non-numeric D token
        /// sets vD to (1,0,0) but returns false. With no D token, vD keeps its incoming value,
        /// though the RV/SV rotation below still runs on it.
        /// </summary>
        private static bool IsDummyDirectionAvaiable_HWENC(string rEST_TAG, string north_Dir, ref Vector3D vD)
        {
            bool IsDummyDirection = false;

            int dIN_of = -1;

            String[] res = rEST_TAG.Split2("-");

            // Only the first piece whose first character is "D" is used; any later ones are
            // ignored.
            for (int i = 0; i < res.Length; i++)
            {
                if (res[i].Left(1) == "D")
                {
                    dIN_of = i;
                    break;
                }
            }


            // With north "-X", angle θ maps to (-cos θ, 0, -sin θ), so D0 gives -X and D90 gives
            // -Z. The four fixed cases match this formula.
            if (north_Dir == "-X" && dIN_of != -1)
            {

                // Only the text before any '@' is compared, so "D90@x" still matches case D90.
                switch (res[dIN_of].Split('@').First())
                {
                    case "D0":

                        vD.X = -1;
                        vD.Y = 0;
                        vD.Z = 0;
                        IsDummyDirection = true;

                        break;

                    case "D90":

                        vD.X = 0;
                        vD.Y = 0;
                        vD.Z = -1;
                        IsDummyDirection = true;
                        break;

                    case "D180":
                        vD.X = 1;
                        vD.Y = 0;
                        vD.Z = 0;
                        IsDummyDirection = true;
                        break;

                    case "D270":

                        vD.X = 0;
                        vD.Y = 0;
                        vD.Z = 1;
                        IsDummyDirection = true;
                        break;

                    default:

                        // Replace removes every "D", so "D45" becomes "45", which maps to about
                        // (-0.707, 0, -0.707).
                        string angstr = res[dIN_of].Split('@').First().Replace("D", "");

                        if (angstr.IsNumeric())
                        {
                            double angle = angstr.ToDouble() * Math.PI / 180;

                            vD.X = -Math.Cos(angle);
                            vD.Y = 0;
                            vD.Z = -Math.Sin(angle);
                            IsDummyDirection = true;
                        }
                        else
                        {
                            vD.X = 1;
                            vD.Y = 0;
                            vD.Z = 0;
                        }

                        break;
                }



            }
            else
            {
                // Otherwise angle θ maps to (sin θ, 0, -cos θ), so D0 gives -Z and D90 gives +X.
                // The fixed cases agree with this formula.
                if (dIN_of != -1)
                {

                    switch (res[dIN_of].Split('@').First())
                    {
                        case "D0":

                            vD.X = 0;
                            vD.Y = 0;

                            vD.Z = -1;
                            IsDummyDirection = true;
                            break;

                        case "D90":

                            vD.X = 1;
                            vD.Y = 0;

                            vD.Z = 0;
                            IsDummyDirection = true;
                            break;

                        case "D180":
                            vD.X = 0;
                            vD.Y = 0;

                            vD.Z = 1;
                            IsDummyDirection = true;
                            break;

                        case "D270":

                            vD.X = -1;

                            vD.Y = 0;

                            vD.Z = 0;
                            IsDummyDirection = true;
                            break;

                        default:

                            string angstr = res[dIN_of].Split('@').First().Replace("D", "");

                            if (angstr.IsNumeric())
                            {
                                double angle = angstr.ToDouble() * Math.PI / 180;

                                vD.X = Math.Sin(angle);

                                vD.Y = 0;

                                vD.Z = -Math.Cos(angle);
                                IsDummyDirection = true;
                            }
                            else
                            {
                                vD.X = 1;
                                vD.Y = 0;
                                vD.Z = 0;
                            }

                            break;
                    }


                }
            }


            // (0,1,0)×(x,0,z) = (z,0,-x) turns the vector a quarter turn about Y, so (1,0,0)
            // becomes (0,0,-1). This runs whatever the return value is.
            if ((rEST_TAG.StartsWith("RV") || rEST_TAG.StartsWith("SV")) && !rEST_TAG.StartsWith("RV27") && !rEST_TAG.StartsWith("RV37"))
            {
                vD = Vector3D.CrossProduct(new Vector3D(0, 1, 0), vD);
            }
            return IsDummyDirection;
        }

        /// <summary>
        /// Uses the text EXTBETWEEN finds between "(" and ")" in the first '-' piece. If that text
        /// is not numeric, it returns false with vD unchanged. This method does no RV/SV rotation.
        /// </summary>
        public bool IsDummyDirectionAvaiable_HITECHENG(string rEST_TAG, string north_Dir, ref Vector3D vD)
        {

            string angstr = rEST_TAG.Split('-').First().EXTBETWEEN("(", ")");
            double angle = 0;

            if (!angstr.IsNumeric()) return false;


            angle = angstr.ToDouble() * Math.PI / 180;

            // The conventions match the first method, so "(90)" gives (0,0,-1) under "-X" and
            // (1,0,0) otherwise.
            if (north_Dir == "-X")
            {
                vD.X = -Math.Cos(angle);
                vD.Z = -Math.Sin(angle);
                vD.Y = 0;
            }
            else
            {
                vD.X = Math.Sin(angle);
                vD.Z = -Math.Cos(angle);
                vD.Y = 0;
            }

            return true;
        }
        #endregion
    }
}
