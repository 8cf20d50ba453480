/*
 * Groups 3D points into clusters along one chosen axis (X, Z, or Y for any other axis string) and
 * writes each cluster's member points and mean coordinate into a caller-supplied list. Points are
 * first bucketed by scaling their coordinate by a unit-dependent step, and only buckets with two
 * or more points are kept. Clusters whose mean coordinates lie close together are then merged one
 * pair at a time, closest pair first, with outliers trimmed after each merge. Emptied clusters are
 * dropped at the end.
 */
namespace RalleTro
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media.Media3D;
    using RalleTro.Extensions;
    using RalleTro.Tools;
    public static partial class PlotTools
    {
        /// <summary>
        /// Fills coordAndPointss as the result and returns nothing; the caller's point3Ds list is
        /// not modified, since each cluster holds its own list built by ToList.
        /// </summary>
        public static void ReturnPointsforGroupedCoordinates(string axis, List<Point3D> point3Ds, List<CoordAndPoints> coordAndPointss)
        {
            // Upper-casing lets "x" and "z" select their branches; any string other than X or Z,
            // including "y", takes the Y branch.
            axis = axis.ToUpper();
            // Clearing first means entries from an earlier call never survive into this result.
            coordAndPointss.Clear();
            if (axis == "X")
            {
                double disStep;
                // The X and Z buckets are much wider than the Y buckets (6 or 250).
                if (EL_PRITERO.UNIT_L == Unit_Ls.inch) disStep = 60; else disStep = 1500;

                // Points whose coordinate divided by disStep converts to the same integer share
                // one bucket key, so each bucket spans about one disStep of X.
                var xCoords = point3Ds.Select(r => (r.X / disStep).ToInt32() * disStep).Distinct().ToList();
                foreach (var item in xCoords.OrderBy(r => r))
                {
                    var xCoordss = point3Ds.Where(r => (r.X / disStep).ToInt32() * disStep == item).ToList();
                    // A bucket holding a single point never becomes a cluster, so isolated points
                    // are excluded from the result.
                    if (xCoordss.Count() > 1) coordAndPointss.Add(new CoordAndPoints() { Point3Ds = xCoordss, Coord = xCoordss.Select(r => r.X).Average() });
                }

                bool done = true;
                do
                {
                    // Pairs every cluster with every other non-empty cluster whose means differ by
                    // at most 1.55 steps (2325 when disStep is 1500) and takes the closest pair.
                    // Both orderings of a pair qualify, and the first in enumeration order wins.
                    var res = coordAndPointss.SelectMany(r1 => coordAndPointss, (r1, r2) => new { r1, r2 })
                   .Where(a => a.r1 != a.r2 && a.r1.Point3Ds.Count != 0 && a.r2.Point3Ds.Count != 0 && Math.Abs(a.r1.Coord - a.r2.Coord) <= disStep * 1.55)
                   .OrderBy(a => Math.Abs(a.r1.Coord - a.r2.Coord))
                   .Select(a => new { a.r1, a.r2 })
                   .FirstOrDefault();

                    // The loop ends once no two non-empty clusters are within range. It always
                    // terminates because each merge empties at least the absorbed cluster.
                    if (res == null) { done = false; }
                    else
                    {
                        // The cluster with more points absorbs the other. On equal counts r2
                        // absorbs r1.
                        if (res.r1.Point3Ds.Count > res.r2.Point3Ds.Count)
                        {
                            res.r1.Point3Ds.AddRange(res.r2.Point3Ds);
                            var avg = res.r1.Point3Ds.Select(r => r.X).Average();
                            var stdev = res.r1.Point3Ds.Select(r => r.X).StandardDeviation();
                            // Points more than two standard deviations from the merged mean are
                            // dropped. When all values are equal the deviation is 0 and nothing is
                            // removed, because the comparisons are strict.
                            res.r1.Point3Ds.RemoveAll(r => r.X < avg - 2 * stdev);
                            res.r1.Point3Ds.RemoveAll(r => r.X > avg + 2 * stdev);
                            // If trimming leaves fewer than two points the whole cluster is
                            // emptied, matching the two-point minimum used when the buckets were
                            // built.
                            if (res.r1.Point3Ds.Count > 1) res.r1.Coord = res.r1.Point3Ds.Select(r => r.X).Average();
                            else res.r1.Point3Ds.Clear();
                            // The absorbed cluster is emptied rather than removed, so the list is
                            // not changed while it is being searched; the empty-count filter above
                            // skips it.
                            res.r2.Point3Ds.Clear();
                        }
                        else
                        {
                            res.r2.Point3Ds.AddRange(res.r1.Point3Ds);
                            var avg = res.r2.Point3Ds.Select(r => r.X).Average();
                            var stdev = res.r2.Point3Ds.Select(r => r.X).StandardDeviation();
                            res.r2.Point3Ds.RemoveAll(r => r.X < avg - 2 * stdev);
                            res.r2.Point3Ds.RemoveAll(r => r.X > avg + 2 * stdev);
                            if (res.r2.Point3Ds.Count > 1) res.r2.Coord = res.r2.Point3Ds.Select(r => r.X).Average();
                            else res.r2.Point3Ds.Clear();
                            res.r1.Point3Ds.Clear();
                        }

                    }

                } while (done);
            }

            else if (axis == "Z")
            {
                double disStep;
                if (EL_PRITERO.UNIT_L == Unit_Ls.inch) disStep = 60; else disStep = 1500;

                var zCoords = point3Ds.Select(r => (r.Z / disStep).ToInt32() * disStep).Distinct().ToList();
                foreach (var item in zCoords.OrderBy(r => r))
                {
                    var zCoordss = point3Ds.Where(r => (r.Z / disStep).ToInt32() * disStep == item).ToList();
                    if (zCoordss.Count() > 1) coordAndPointss.Add(new CoordAndPoints() { Point3Ds = zCoordss, Coord = zCoordss.Select(r => r.Z).Average() });
                }

                bool done = true;
                do
                {
                    // The Z merge range is 1.5 steps, so 2250 when disStep is 1500 and 90 for
                    // inch.
                    var res = coordAndPointss.SelectMany(r1 => coordAndPointss, (r1, r2) => new { r1, r2 })
                   .Where(a => a.r1 != a.r2 && a.r1.Point3Ds.Count != 0 && a.r2.Point3Ds.Count != 0 && Math.Abs(a.r1.Coord - a.r2.Coord) <= disStep * 1.5)
                   .OrderBy(a => Math.Abs(a.r1.Coord - a.r2.Coord))
                   .Select(a => new { a.r1, a.r2 })
                   .FirstOrDefault();

                    if (res == null) { done = false; }
                    else
                    {
                        if (res.r1.Point3Ds.Count > res.r2.Point3Ds.Count)
                        {
                            res.r1.Point3Ds.AddRange(res.r2.Point3Ds);
                            var avg = res.r1.Point3Ds.Select(r => r.Z).Average();
                            var stdev = res.r1.Point3Ds.Select(r => r.Z).StandardDeviation();
                            res.r1.Point3Ds.RemoveAll(r => r.Z < avg - 2 * stdev);
                            res.r1.Point3Ds.RemoveAll(r => r.Z > avg + 2 * stdev);
                            if (res.r1.Point3Ds.Count > 1) res.r1.Coord = res.r1.Point3Ds.Select(r => r.Z).Average();
                            else res.r1.Point3Ds.Clear();
                            res.r2.Point3Ds.Clear();
                        }
                        else
                        {
                            // This branch mirrors the X merge on Z: r2 absorbs r1, is trimmed at
                            // two standard deviations, and is kept only if at least two points
                            // remain.
                            res.r2.Point3Ds.AddRange(res.r1.Point3Ds);
                            var avg = res.r2.Point3Ds.Select(r => r.Z).Average();
                            var stdev = res.r2.Point3Ds.Select(r => r.Z).StandardDeviation();
                            res.r2.Point3Ds.RemoveAll(r => r.Z < avg - 2 * stdev);
                            res.r2.Point3Ds.RemoveAll(r => r.Z > avg + 2 * stdev);
                            if (res.r2.Point3Ds.Count > 1) res.r2.Coord = res.r2.Point3Ds.Select(r => r.Z).Average();
                            else res.r2.Point3Ds.Clear();
                            res.r1.Point3Ds.Clear();
                        }

                    }
                } while (done);
            }
            else
            {
                double disStep;
                // The Y step is far smaller, so Y clusters merge only when their means are within
                // 1.5 steps: 375 when disStep is 250, or 9 for inch.
                if (EL_PRITERO.UNIT_L == Unit_Ls.inch) disStep = 6; else disStep = 250;

                var yCoords = point3Ds.Select(r => (r.Y / disStep).ToInt32() * disStep).Distinct().ToList();
                foreach (var item in yCoords.OrderBy(r => r))
                {
                    var yCoordss = point3Ds.Where(r => (r.Y / disStep).ToInt32() * disStep == item).ToList();
                    if (yCoordss.Count() > 1) coordAndPointss.Add(new CoordAndPoints() { Point3Ds = yCoordss, Coord = yCoordss.Select(r => r.Y).Average() });
                }

                bool done = true;
                do
                {
                    // Same closest-pair search as on X and Z, applied to the Y means.
                    var res = coordAndPointss.SelectMany(r1 => coordAndPointss, (r1, r2) => new { r1, r2 })
                   .Where(a => a.r1 != a.r2 && a.r1.Point3Ds.Count != 0 && a.r2.Point3Ds.Count != 0 && Math.Abs(a.r1.Coord - a.r2.Coord) <= disStep * 1.5)
                   .OrderBy(a => Math.Abs(a.r1.Coord - a.r2.Coord))
                   .Select(a => new { a.r1, a.r2 })
                   .FirstOrDefault();

                    if (res == null) { done = false; }
                    else
                    {
                        if (res.r1.Point3Ds.Count > res.r2.Point3Ds.Count)
                        {
                            res.r1.Point3Ds.AddRange(res.r2.Point3Ds);
                            var avg = res.r1.Point3Ds.Select(r => r.Y).Average();
                            var stdev = res.r1.Point3Ds.Select(r => r.Y).StandardDeviation();
                            res.r1.Point3Ds.RemoveAll(r => r.Y < avg - 2 * stdev);
                            res.r1.Point3Ds.RemoveAll(r => r.Y > avg + 2 * stdev);
                            if (res.r1.Point3Ds.Count > 1) res.r1.Coord = res.r1.Point3Ds.Select(r => r.Y).Average();
                            else res.r1.Point3Ds.Clear();
                            res.r2.Point3Ds.Clear();
                        }
                        else
                        {
                            res.r2.Point3Ds.AddRange(res.r1.Point3Ds);
                            var avg = res.r2.Point3Ds.Select(r => r.Y).Average();
                            var stdev = res.r2.Point3Ds.Select(r => r.Y).StandardDeviation();
                            res.r2.Point3Ds.RemoveAll(r => r.Y < avg - 2 * stdev);
                            res.r2.Point3Ds.RemoveAll(r => r.Y > avg + 2 * stdev);
                            if (res.r2.Point3Ds.Count > 1) res.r2.Coord = res.r2.Point3Ds.Select(r => r.Y).Average();
                            else res.r2.Point3Ds.Clear();
                            res.r1.Point3Ds.Clear();
                        }

                    }

                } while (done);
            }
            // Removes every cluster emptied by absorption or trimming. Each remaining entry holds
            // at least two points, and its Coord is the mean of those points on the chosen axis.
            coordAndPointss.RemoveAll(r => r.Point3Ds.Count == 0);

            return;
        }
    }
}
