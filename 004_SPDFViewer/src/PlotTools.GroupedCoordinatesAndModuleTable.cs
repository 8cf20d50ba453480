/*
 * Splits 3D points into bands along one chosen axis, and reads a comma-separated module table;
 * both write into lists the caller supplies. ReturnPointsforGroupedCoordinates snaps each
 * coordinate to a grid step and keeps cells holding at least two points. It then repeatedly merges
 * the closest pair of nearby bands, trimming outliers after each merge. ReadModuleDefineTable
 * checks every data row and either fills the list with ModuleDefineTable entries or returns false;
 * it multiplies values by 12 when the header marks the columns as (FT).
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using OxyPlot.Wpf;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Series;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using RalleTro.Draw;
using System.Windows.Controls;
using System.Windows.Threading;
using SetupClass.Tools;
using System.Windows.Documents;
using Xbim.Ifc4.IdentityResource;
using System.Windows.Markup;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using Syncfusion.Pdf.Parsing;

namespace SPDFViewer
{
    public static partial class PlotTools
    {
        /// <summary>
        /// The axis text is compared after ToUpper, so "x" selects X and "z" selects Z. Any other
        /// value falls through to Y, which uses a much finer step. Each resulting band's Coord is
        /// the mean of its surviving points on that axis.
        /// </summary>
        public static void ReturnPointsforGroupedCoordinates(string axis, List<Point3D> point3Ds, List<CoordAndPoints> coordAndPointss)
        {
            double disStep;
            double avg;
            double stdev;
            axis = axis.ToUpper();
            coordAndPointss.Clear();
            if (axis == "X")
            {
                // The grid step depends on the length unit: 60 when EL_PRITERO.UNIT_L is
                // Unit_Ls.Meter, otherwise 1500.
                if (EL_PRITERO.UNIT_L == Unit_Ls.Meter) disStep = 60; else disStep = 1500;
                // Each X is divided by the step, converted to an integer and multiplied back, so
                // points in the same grid cell share a key. With step 1500, X values 3000 and 3100
                // both give 2 times 1500, key 3000.
                List<int> coords = (from r in point3Ds select ((r.X / disStep).ToInt32() * disStep).ToInt32()).Distinct().ToList();
                foreach (var item in coords.OrderBy(r => r))
                {
                    List<Point3D> g = point3Ds.Where(r => ((r.X / disStep).ToInt32() * disStep).ToInt32() == item).ToList();
                    // A cell with a single point is dropped here, so isolated points never form a
                    // band. The band's Coord starts as the mean X of its points, not the grid key.
                    if (g.Count() > 1) coordAndPointss.Add(new CoordAndPoints() { Point3Ds = g, Coord = g.Select(r => r.X).Average() });
                }
                // Each pass merges one pair, and the loop stops when no pair qualifies. It always
                // ends, because every merge empties at least one band.
                bool key = true;
                do
                {
                    // The list is paired with itself, so each pair appears in both orders. The
                    // Count checks skip emptied bands, and the closest qualifying pair within
                    // disStep * 1.55 is taken.
                    var cap = (from r1 in coordAndPointss
                               from r2 in coordAndPointss
                               where r1 != r2 && r1.Point3Ds.Count > 0 && r2.Point3Ds.Count > 0 && Math.Abs(r1.Coord - r2.Coord) <= disStep * 1.55
                               orderby Math.Abs(r1.Coord - r2.Coord)
                               select new { r1, r2 }).FirstOrDefault();
                    if (cap is null) key = false;
                    else
                    {
                        // The band with more points absorbs the other; on a tie the else branch
                        // runs and r2 absorbs r1.
                        if (cap.r1.Point3Ds.Count > cap.r2.Point3Ds.Count)
                        {
                            cap.r1.Point3Ds.AddRange(cap.r2.Point3Ds);
                            avg = cap.r1.Point3Ds.Select(r => r.X).Average();
                            stdev = cap.r1.Point3Ds.Select(r => r.X).StandardDeviation();
                            // Trimming applies to the whole merged band, so points of either
                            // origin can go. For 3000, 3010, 3020, 3030, 3040 and 9000 the mean is
                            // about 4017, so only 9000 falls outside two deviations. If all values
                            // are equal the deviation is 0 and nothing is removed.
                            cap.r1.Point3Ds.RemoveAll(r => r.X < avg - 2 * stdev);
                            cap.r1.Point3Ds.RemoveAll(r => r.X > avg + 2 * stdev);
                            // A band left with fewer than two points is emptied, so it takes no
                            // further part in merging and is dropped at the end.
                            if (cap.r1.Point3Ds.Count > 1) cap.r1.Coord = cap.r1.Point3Ds.Select(r => r.X).Average(); else cap.r1.Point3Ds.Clear();
                            // The absorbed band is emptied rather than removed: the Count filter
                            // then ignores it, and the final RemoveAll discards it.
                            cap.r2.Point3Ds.Clear();
                        }
                        else
                        {
                            // Same steps as the branch above with r1 and r2 swapped.
                            cap.r2.Point3Ds.AddRange(cap.r1.Point3Ds);
                            avg = cap.r2.Point3Ds.Select(r => r.X).Average();
                            stdev = cap.r2.Point3Ds.Select(r => r.X).StandardDeviation();
                            cap.r2.Point3Ds.RemoveAll(r => r.X < avg - 2 * stdev);
                            cap.r2.Point3Ds.RemoveAll(r => r.X > avg + 2 * stdev);
                            if (cap.r2.Point3Ds.Count > 1) cap.r2.Coord = cap.r2.Point3Ds.Select(r => r.X).Average(); else cap.r2.Point3Ds.Clear();
                            cap.r1.Point3Ds.Clear();
                        }
                    }
                }
                while (key);
            }
            else if (axis == "Z")
            {
                // Same procedure on Z with the same steps, but the merge limit is disStep * 1.5,
                // so with step 1500 bands up to 2250 apart merge, against 2325 for X.
                if (EL_PRITERO.UNIT_L == Unit_Ls.Meter) disStep = 60; else disStep = 1500;
                List<int> coords = (from r in point3Ds select ((r.Z / disStep).ToInt32() * disStep).ToInt32()).Distinct().ToList();
                foreach (var item in coords.OrderBy(r => r))
                {
                    List<Point3D> g = point3Ds.Where(r => ((r.Z / disStep).ToInt32() * disStep).ToInt32() == item).ToList();
                    if (g.Count() > 1) coordAndPointss.Add(new CoordAndPoints() { Point3Ds = g, Coord = g.Select(r => r.Z).Average() });
                }
                bool key = true;
                do
                {
                    var cap = (from r1 in coordAndPointss
                               from r2 in coordAndPointss
                               where r1 != r2 && r1.Point3Ds.Count > 0 && r2.Point3Ds.Count > 0 && Math.Abs(r1.Coord - r2.Coord) <= disStep * 1.5
                               orderby Math.Abs(r1.Coord - r2.Coord)
                               select new { r1, r2 }).FirstOrDefault();
                    if (cap is null) key = false;
                    else
                    {
                        if (cap.r1.Point3Ds.Count > cap.r2.Point3Ds.Count)
                        {
                            cap.r1.Point3Ds.AddRange(cap.r2.Point3Ds);
                            avg = cap.r1.Point3Ds.Select(r => r.Z).Average();
                            stdev = cap.r1.Point3Ds.Select(r => r.Z).StandardDeviation();
                            cap.r1.Point3Ds.RemoveAll(r => r.Z < avg - 2 * stdev);
                            cap.r1.Point3Ds.RemoveAll(r => r.Z > avg + 2 * stdev);
                            if (cap.r1.Point3Ds.Count > 1) cap.r1.Coord = cap.r1.Point3Ds.Select(r => r.Z).Average(); else cap.r1.Point3Ds.Clear();
                            cap.r2.Point3Ds.Clear();
                        }
                        else
                        {
                            cap.r2.Point3Ds.AddRange(cap.r1.Point3Ds);
                            avg = cap.r2.Point3Ds.Select(r => r.Z).Average();
                            stdev = cap.r2.Point3Ds.Select(r => r.Z).StandardDeviation();
                            cap.r2.Point3Ds.RemoveAll(r => r.Z < avg - 2 * stdev);
                            cap.r2.Point3Ds.RemoveAll(r => r.Z > avg + 2 * stdev);
                            if (cap.r2.Point3Ds.Count > 1) cap.r2.Coord = cap.r2.Point3Ds.Select(r => r.Z).Average(); else cap.r2.Point3Ds.Clear();
                            cap.r1.Point3Ds.Clear();
                        }
                    }
                }
                while (key);
            }
            else
            {
                // Y uses finer steps, 6 in Meter units and 250 otherwise, with a 1.5-step merge
                // limit, so with step 250 bands up to 375 apart merge.
                if (EL_PRITERO.UNIT_L == Unit_Ls.Meter) disStep = 6; else disStep = 250;
                List<int> coords = (from r in point3Ds select ((r.Y / disStep).ToInt32() * disStep).ToInt32()).Distinct().ToList();
                foreach (var item in coords.OrderBy(r => r))
                {
                    List<Point3D> g = point3Ds.Where(r => ((r.Y / disStep).ToInt32() * disStep).ToInt32() == item).ToList();
                    if (g.Count() > 1) coordAndPointss.Add(new CoordAndPoints() { Point3Ds = g, Coord = g.Select(r => r.Y).Average() });
                }
                bool key = true;
                do
                {
                    var cap = (from r1 in coordAndPointss
                               from r2 in coordAndPointss
                               where r1 != r2 && r1.Point3Ds.Count > 0 && r2.Point3Ds.Count > 0 && Math.Abs(r1.Coord - r2.Coord) <= disStep * 1.5
                               orderby Math.Abs(r1.Coord - r2.Coord)
                               select new { r1, r2 }).FirstOrDefault();
                    if (cap is null) key = false;
                    else
                    {
                        if (cap.r1.Point3Ds.Count > cap.r2.Point3Ds.Count)
                        {
                            cap.r1.Point3Ds.AddRange(cap.r2.Point3Ds);
                            avg = cap.r1.Point3Ds.Select(r => r.Y).Average();
                            stdev = cap.r1.Point3Ds.Select(r => r.Y).StandardDeviation();
                            cap.r1.Point3Ds.RemoveAll(r => r.Y < avg - 2 * stdev);
                            cap.r1.Point3Ds.RemoveAll(r => r.Y > avg + 2 * stdev);
                            if (cap.r1.Point3Ds.Count > 1) cap.r1.Coord = cap.r1.Point3Ds.Select(r => r.Y).Average(); else cap.r1.Point3Ds.Clear();
                            cap.r2.Point3Ds.Clear();
                        }
                        else
                        {
                            cap.r2.Point3Ds.AddRange(cap.r1.Point3Ds);
                            avg = cap.r2.Point3Ds.Select(r => r.Y).Average();
                            stdev = cap.r2.Point3Ds.Select(r => r.Y).StandardDeviation();
                            cap.r2.Point3Ds.RemoveAll(r => r.Y < avg - 2 * stdev);
                            cap.r2.Point3Ds.RemoveAll(r => r.Y > avg + 2 * stdev);
                            if (cap.r2.Point3Ds.Count > 1) cap.r2.Coord = cap.r2.Point3Ds.Select(r => r.Y).Average(); else cap.r2.Point3Ds.Clear();
                            cap.r1.Point3Ds.Clear();
                        }
                    }
                }
                while (key);
            }
            // Removes every band emptied by merging or trimming; if no cell held two points, the
            // list ends empty.
            coordAndPointss.RemoveAll(r => r.Point3Ds.Count == 0);
        }

        /// <summary>
        /// Column 0 becomes Name, and columns 1 to 4 become East1, East2, North1 and North2 as
        /// integers. The first line is always treated as a header and is never stored.
        /// </summary>
        public static bool ReadModuleDefineTable(string path_moduleTable, List<ModuleDefineTable> moduleDefineTables)
        {
            // If the file is reported in use, a warning is shown and false is returned before the
            // list is cleared, so the caller's previous entries stay.
            if (MyFunctions.IsFileExistsAndInUsebyOther(path_moduleTable))
            {
                MessageBox.Show("Selected file is being used by other program.\rPlease try again after closing it.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            moduleDefineTables.Clear();
            // Exceptions from reading the file are not caught here and reach the caller.
            var lines = File.ReadAllLines(path_moduleTable);
            // count starts at -1, so the first increment gives the header line index 0.
            int count = -1;
            bool key_ft = false;
            foreach (var line in lines)
            {
                count++;
                string[] words = line.Split2(",");
                // The feet flag is set only when the header has exactly five fields and each of
                // fields 1 to 4 contains (FT) in any letter case.
                if (count == 0 && words.Length == 5 && words[1].Trim().ToUpper().Contains("(FT)") && words[2].Trim().ToUpper().Contains("(FT)") && words[3].Trim().ToUpper().Contains("(FT)") && words[4].Trim().ToUpper().Contains("(FT)"))
                {
                    key_ft = true;
                }
                else if (count > 0)
                {
                    if (words.Length == 5 && words[1].IsNumeric() && words[2].IsNumeric() && words[3].IsNumeric() && words[4].IsNumeric())
                    {
                        if (key_ft)
                        {
                            // Feet become inches by multiplying by 12, and the int cast truncates
                            // toward zero: 10.5 gives 126, and 0.05 gives 0 rather than 0.6.
                            moduleDefineTables.Add(new ModuleDefineTable(NorthDir) { Name = words[0], East1 = (int)(words[1].ToDouble() * 12), East2 = (int)(words[2].ToDouble() * 12), North1 = (int)(words[3].ToDouble() * 12), North2 = (int)(words[4].ToDouble() * 12) });
                        }
                        else
                        {
                            // Without the feet header, the fields are converted directly with
                            // ToInt32.
                            moduleDefineTables.Add(new ModuleDefineTable(NorthDir) { Name = words[0], East1 = words[1].ToInt32(), East2 = words[2].ToInt32(), North1 = words[3].ToInt32(), North2 = words[4].ToInt32() });
                        }
                    }
                    else
                    {
                        // One malformed row, whether a wrong field count or a non-numeric value,
                        // discards all rows read so far and fails the whole load.
                        moduleDefineTables.Clear();
                        return false;
                    }
                }
            }
            // A file holding only the header returns false even though no row was malformed.
            if (moduleDefineTables.Count > 0) return true; else return false;
        }

    }
}
