using System;
using System.Collections.Generic;
using Microsoft.CSharp.RuntimeBinder;
using Binder=Microsoft.CSharp.RuntimeBinder.Binder;

namespace RalleTro.OpenSTAAD
{
    /// <summary>
    /// Static facade that reads raw OpenSTAAD COM data.
    /// </summary>
    public static partial class OpenStaadReader
    {
        /// <summary>
        /// Merges node IDs from two sources into one set, so an ID reported by both appears once.
        /// </summary>
        private static System.Collections.Generic.HashSet<int> CollectAllNodeIds(dynamic os, dynamic geometry)
        {
            var oIDs = new System.Collections.Generic.HashSet<int>();
            AddIntArray(oIDs, SafeGet(geometry, "GetNodeList"));
            AddIntArray(oIDs, SafeGet(os, "GetAllNodeNumbers"));
            // Uses the higher last node number from either source; ToInt gets 0 as its fallback.
            int last = (int)Math.Max(ToInt(SafeGet(geometry, "GetLastNodeNo"), 0), ToInt(SafeGet(os, "GetLastNodeNo"), 0));
            // As final fallback: enumerate 1..GetLastNodeNo
            if (oIDs.Count == 0 && last > 0)
            {
                // Runs only when both lists added nothing; for example, last = 4 yields {1, 2, 3,
                // 4}.
                for (int i = 1; i <= last; i++) oIDs.Add(i);
            }
            return oIDs;
        }

        /// <summary>
        /// Tries three incidence calls in order and stops at the first one that returns true with
        /// both end nodes nonzero; exceptions are ignored.
        /// </summary>
        private static bool TryMemberIncidence(dynamic target, int mId, ref int a, ref int b)
        {
            try { object res = target.GetMemberIncidence(mId, ref a, ref b); if (ToBool(res) && a != 0 && b != 0) return true; } catch { }
            try { object res = target.GetBeamIncidence(mId, ref a, ref b); if (ToBool(res) && a != 0 && b != 0) return true; } catch { }
            try { object res = target.GetMemberStartAndEndNode(mId, ref a, ref b); if (ToBool(res) && a != 0 && b != 0) return true; } catch { }
            // a and b keep whatever the last failed attempt wrote into them.
            return false;
        }
        /// <summary>
        /// Plate incidence counts as found when the call returns true and n1 to n3 are nonzero; n4
        /// is not checked, so it may be zero.
        /// </summary>
        private static bool TryPlateIncidence(dynamic target, int pid, ref int n1, ref int n2, ref int n3, ref int n4)
        {
            try { object res = target.GetPlateIncidence(pid, ref n1, ref n2, ref n3, ref n4); if (ToBool(res) && n1 != 0 && n2 != 0 && n3 != 0) return true; } catch { }
            try { object res = target.GetElementIncidence(pid, ref n1, ref n2, ref n3, ref n4); if (ToBool(res) && n1 != 0 && n2 != 0 && n3 != 0) return true; } catch { }
            return false;
        }
    }
}
