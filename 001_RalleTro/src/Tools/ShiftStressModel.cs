/*
 * Aligns a stress model's node coordinates with a 3D model and stores chosen origins per model
 * file. Coordinates are moved in place, either by the offset between two picked bends (EL_Bend2
 * minus EL_Bend1) or roughly by matching the centres of two coordinate sets. Reset clears the bend
 * markers and line visuals from the scene, and ShowMessage gives the prompts for the picking
 * steps. The static origin methods keep one line per model file in C2_Origins.txt under DBDIR.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using RalleTro.Extensions;
using System.IO;

namespace RalleTro.Tools
{
    public class ShiftStressModel
    {
        public EL_PRITERO EL_Bend1_PreView { get; set; }
        public EL_PRITERO EL_Bend1 { get; set; }
        public EL_PRITERO EL_Bend2_PreView { get; set; }
        public EL_PRITERO EL_Bend2 { get; set; }
        /// <summary>
        /// Removes the bend markers, the element lines and the support lines from the sorting visual
        /// the plot view draws them in.
        /// </summary>
        public void Reset(SortingVisual3D viewPort, List<EL_PRITERO> eL_3DMs, List<SUPP_PRITERO> sUPP_3DMs)
        {
            if (EL_Bend1_PreView != null) viewPort.Children.Remove(EL_Bend1_PreView.V3D);
            if (EL_Bend1 != null) viewPort.Children.Remove(EL_Bend1.V3D);
            if (EL_Bend2_PreView != null) viewPort.Children.Remove(EL_Bend2_PreView.V3D);
            if (EL_Bend2 != null) viewPort.Children.Remove(EL_Bend2.V3D);
            foreach (var r in eL_3DMs)
            {
                viewPort.Children.Remove(r.L3D);
            }
            foreach (var s in sUPP_3DMs)
            {
                foreach (var l in s.L3Ds)
                {
                    viewPort.Children.Remove(l);
                }
            }
        }

        /// <summary>
        /// Expects EL_Bend1 and EL_Bend2 to be set. The difference of their PT_TO points, divided
        /// by EL_PRITERO.GPS, is added to every coordinate row; e.g. X values of 1200 and 1000 with
        /// GPS 2 move every COOR_X by 100.
        /// </summary>
        public void ExecuteShift(List<CII_COOR_TBL> cII_COOR_TBLs)
        {
            var dx = (EL_Bend2.PT_TO.X - EL_Bend1.PT_TO.X) / EL_PRITERO.GPS;
            var dy = (EL_Bend2.PT_TO.Y - EL_Bend1.PT_TO.Y) / EL_PRITERO.GPS;
            var dz = (EL_Bend2.PT_TO.Z - EL_Bend1.PT_TO.Z) / EL_PRITERO.GPS;
            foreach (var r in cII_COOR_TBLs)
            {
                r.COOR_X += dx;
                r.COOR_Y += dy;
                r.COOR_Z += dz;
            }
        }

        /// <summary>
        /// Categories 1 and 2 only inform and return OK, while 3 and 4 ask with OK and Cancel and
        /// return the answer. Any other value shows nothing and returns OK.
        /// </summary>
        public MessageBoxResult ShowMessage(int cate)
        {
            string msg = "";
            MessageBoxResult msgResult = MessageBoxResult.OK;
            if (cate == 1)
            {
                msg = $"Select first bend (Stress Model)!";
                MessageBox.Show(msg, "Confirmation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else if (cate == 2)
            {
                msg = $"First bend (Stress Model) has been selected.\r\nSelect a second bend (3D CAD Model)!";
                MessageBox.Show(msg, "Confirmation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else if (cate == 3)
            {
                msg = $"Do you want to shift stress model (C2) coordinates by matching two bends?";
                msgResult = MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            }
            else if (cate == 4)
            {
                msg = $"Do you want to reference model (C2) coordinates by matching two bends?";
                msgResult = MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            }
            return msgResult;
        }

        public static bool IsShiftedRoughly { get; set; } = false;

        /// <summary>
        /// Returns false without change when either list is empty or the centres are already close.
        /// Otherwise it moves the first set onto the second and returns true.
        /// </summary>
        public static bool ShiftRoughly(List<CII_COOR_TBL> cII_COOR_TBLs1, List<CII_COOR_TBL> cII_COOR_TBLs2)
        {
            if (cII_COOR_TBLs1.Count() == 0 || cII_COOR_TBLs2.Count() == 0) return false;
            // Largest extent over X, Y and Z of each set; the bigger of the two sets the closeness
            // limit.
            var xRange1 = System.Math.Max(System.Math.Max((cII_COOR_TBLs1.Max(r => r.COOR_X) - cII_COOR_TBLs1.Min(r => r.COOR_X)).Abs(), (cII_COOR_TBLs1.Max(r => r.COOR_Y) - cII_COOR_TBLs1.Min(r => r.COOR_Y)).Abs()), (cII_COOR_TBLs1.Max(r => r.COOR_Z) - cII_COOR_TBLs1.Min(r => r.COOR_Z)).Abs());
            var xRange2 = System.Math.Max(System.Math.Max((cII_COOR_TBLs2.Max(r => r.COOR_X) - cII_COOR_TBLs2.Min(r => r.COOR_X)).Abs(), (cII_COOR_TBLs2.Max(r => r.COOR_Y) - cII_COOR_TBLs2.Min(r => r.COOR_Y)).Abs()), (cII_COOR_TBLs2.Max(r => r.COOR_Z) - cII_COOR_TBLs2.Min(r => r.COOR_Z)).Abs());
            var xRange = System.Math.Max(xRange1, xRange2);
            Point3D pc1 = new Point3D(cII_COOR_TBLs1.Average(r => r.COOR_X), cII_COOR_TBLs1.Average(r => r.COOR_Y), cII_COOR_TBLs1.Average(r => r.COOR_Z));
            Point3D pc2 = new Point3D(cII_COOR_TBLs2.Average(r => r.COOR_X), cII_COOR_TBLs2.Average(r => r.COOR_Y), cII_COOR_TBLs2.Average(r => r.COOR_Z));
            // Shifts only when the centroids lie more than half that extent apart. Sets spanning 0
            // to 100 and 1000 to 1100 in X have centres 50 and 1050, which are 1000 apart against
            // a limit of 50, so the first set moves by 1000 in X.
            if (pc1.DistanceTo(pc2) > xRange / 2)
            {
                var dx = pc2.X - pc1.X; var dy = pc2.Y - pc1.Y; var dz = pc2.Z - pc1.Z;
                foreach (var r in cII_COOR_TBLs1)
                {
                    r.COOR_X += dx;
                    r.COOR_Y += dy;
                    r.COOR_Z += dz;
                }
                return true;
            }
            else return false;
        }

        public static string DBDIR { get; set; } = "";
        /// <summary>
        /// Rows are cFile|node|x|y|z, with numbers written in the current culture's format, which
        /// C2_Orgins_Get parses back in the same culture.
        /// </summary>
        public static void C2_Orgins_Update(string cFile, long nODE, double oX, double oY, double oZ)
        {
            var sl = new List<string>();

            var dbD = DBDIR;

            string filePath = dbD + "\\C2_Origins.txt";
            string sRow = cFile + "|" + nODE + "|" + oX.ToString() + "|" + oY.ToString() + "|" + oZ.ToString();

            if (File.Exists(filePath))
            {
                sl = File.ReadAllLines(filePath).ToList();
            }
            // Dropping any line that starts with the file name and a bar before appending keeps
            // one line per file. The whole file is rewritten on each call.
            sl.RemoveAll(r => r.StartsWith(cFile + "|"));
            sl.Add(sRow);
            File.WriteAllLines(filePath, sl);
        }
        /// <summary>
        /// found is cleared first. When the file is missing or no line matches, nODE and the
        /// coordinates keep the caller's values.
        /// </summary>
        public static void C2_Orgins_Get(string cFile, ref long nODE, ref double oX, ref double oY, ref double oZ, ref bool found)
        {
            var dbD = DBDIR;
            string filePath = dbD + "\\C2_Origins.txt";
            var sl = new List<string>();
            found = false;
            if (!File.Exists(filePath)) return;
            sl = File.ReadAllLines(filePath).ToList();
            foreach (var r in sl)
            {
                var items = r.Split('|');
                // The first line whose trimmed first field equals cFile exactly, case included,
                // wins, and its node is read with int.Parse into the long.
                if (cFile == items[0].Trim())
                {
                    found = true;
                    nODE = int.Parse(items[1]);
                    oX = double.Parse(items[2]);
                    oY = double.Parse(items[3]);
                    oZ = double.Parse(items[4]);
                    break;
                }
            }
        }

    }
}
