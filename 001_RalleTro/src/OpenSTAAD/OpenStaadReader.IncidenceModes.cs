/*
 * Resolves a member's two end node ids through a primary or fallback target, each called in a
 * probed mode.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace RalleTro.OpenSTAAD
{
    public static partial class OpenStaadReader
    {
        internal sealed partial class IncidenceResolver
        {
            public bool TryGet(int memberId, ref int a, ref int b)
            {
                // A successful primary call decides the result even if an id is zero; the fallback
                // runs only when the primary call fails or has no mode.
                if (_modePrimary >= 0 && Call((dynamic)_primary, _modePrimary, memberId, ref a, ref b)) return a != 0 && b != 0;
                if (_modeFallback >= 0 && Call((dynamic)_fallback, _modeFallback, memberId, ref a, ref b)) return a != 0 && b != 0;
                return false;
            }

            private static int DetectMode(dynamic target, IReadOnlyList<int> sampleIds)
            {
                if (target == null || sampleIds == null || sampleIds.Count == 0) return -1;
                // Modes 0 to 2 are probed in order on up to three sample ids; the first yielding
                // two nonzero ids wins, else -1.
                for (int mode = 0; mode <= 2; mode++)
                {
                    for (int tried = 0, i = 0; i < sampleIds.Count && tried < 3; i++)
                    {
                        int a = 0, b = 0;
                        if (CallSafe(target, mode, sampleIds[i], ref a, ref b) && a != 0 && b != 0) return mode;
                        tried++;
                    }
                }
                return -1;
            }
        }
    }
}
