/*
 * Collects IDs of members whose incidence lookup succeeds with two nonzero nodes, probing upward
 * from ID 1 until the reported member count is found.
 */
using System.Collections.Generic;

namespace RalleTro.OpenSTAAD
{
    public static partial class OpenStaadReader
    {
        private static HashSet<int> CollectAllBeamIds(dynamic os, dynamic geometry)
        {
            var ids = new HashSet<int>();

            int beamCount = (int)geometry.GetMemberCount();
            // Probing runs 200 past the count so higher IDs are still reached; a count of 10
            // probes IDs 1 through 210.
            for (int id = 1; id <= beamCount + 200; id++)
            {
                int n1 = 0, n2 = 0;
                if (!TryMemberIncidence(geometry, id, ref n1, ref n2)) continue;
                if (n1 == 0 || n2 == 0) continue;

                ids.Add(id);
                if (ids.Count == beamCount) break;
            }

            return ids;
        }
    }
}
