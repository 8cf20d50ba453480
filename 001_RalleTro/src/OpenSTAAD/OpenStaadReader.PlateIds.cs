using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.OpenSTAAD
{
    public static partial class OpenStaadReader
    {
        /// <summary>
        /// Collects all Plate numbers from Geometry and OpenSTAAD API. When no list is returned,
        /// probes Plate numbers up to the highest reported last Plate number.
        /// </summary>
        private static HashSet<int> CollectAllPlateIds(dynamic os, dynamic geometry)
        {
            // A HashSet means numbers reported by more than one source are kept once.
            var plateIds = new HashSet<int>();

            AddIntArray(plateIds, SafeGet(geometry, "GetPlateList"));
            AddIntArray(plateIds, SafeGet(geometry, "GetElementList"));
            AddIntArray(plateIds, SafeGet(os, "GetAllPlateNumbers"));
            AddIntArray(plateIds, SafeGet(os, "GetPlateList"));

            // Without a Plate list, probe by number up to the larger last Plate number.
            int lastPlateNo = (int)ToInt(SafeGet(geometry, "GetLastPlateNo"), 0);
            int lastAnalysisPlateNo = (int)ToInt(SafeGet(os, "GetLastPlateNo"), 0);
            int lastPlateProbeNo = Math.Max(lastPlateNo, lastAnalysisPlateNo);
            // Probing runs only when every list came back empty, so any reported list replaces the
            // probe entirely.
            if (plateIds.Count == 0 && lastPlateProbeNo > 0)
            {
                for (int plateNo = 1; plateNo <= lastPlateProbeNo; plateNo++)
                {
                    int n1 = 0, n2 = 0, n3 = 0, n4 = 0;
                    // The analysis object is asked only when the geometry object yields no
                    // incidence.
                    if (TryPlateIncidence(geometry, plateNo, ref n1, ref n2, ref n3, ref n4)
                        || TryPlateIncidence(os, plateNo, ref n1, ref n2, ref n3, ref n4))
                    {
                        // A plate needs at least three corner nodes, so a zero in any of the first
                        // three means no real plate; the fourth may be zero for triangles.
                        if (n1 != 0 && n2 != 0 && n3 != 0) plateIds.Add(plateNo);
                    }
                }
            }

            return plateIds;
        }
    }
}
