/*
 * Reads a member's two end node numbers from a late-bound target, using one of three method names
 * chosen by mode 0, 1 or 2, and writes them into the two ref integers.
 */
namespace RalleTro.OpenSTAAD
{
    public static partial class OpenStaadReader
    {
        internal sealed partial class IncidenceResolver
        {
            /// <summary>
            /// Any other mode makes no call and returns false, leaving a and b unchanged. The
            /// call's own result is discarded, so true only means the call returned.
            /// </summary>
            private static bool Call(dynamic target, int mode, int mId, ref int a, ref int b)
            {
                if (mode == 0)
                {
                    object d = target.GetMemberIncidence(mId, ref a, ref b);
                    return true;
                }
                if (mode == 1)
                {
                    object f = target.GetBeamIncidence(mId, ref a, ref b);
                    return true;
                }
                if (mode == 2)
                {
                    object h = target.GetMemberStartAndEndNode(mId, ref a, ref b);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Any exception becomes false instead of propagating, such as a binding failure when
            /// the target lacks the method.
            /// </summary>
            private static bool CallSafe(dynamic target, int mode, int mId, ref int a, ref int b)
            {
                try
                {
                    if (mode == 0)
                    {
                        object d = target.GetMemberIncidence(mId, ref a, ref b);
                        return true;
                    }
                    if (mode == 1)
                    {
                        object g = target.GetBeamIncidence(mId, ref a, ref b);
                        return true;
                    }
                    if (mode == 2)
                    {
                        object i = target.GetMemberStartAndEndNode(mId, ref a, ref b);
                        return true;
                    }
                }
                catch { }
                return false;
            }
        }
    }
}
