/*
 * Reflection helpers for the OpenStaadReader partial class. SafeGet calls a parameterless public
 * instance method by name; if reflection fails, it retries a fixed set of list and count getters
 * through dynamic binding, and it returns null when neither works. AddIntArray folds what such a
 * getter returns (an Array, a sequence of ints or a single value) into a set of positive ids.
 * TryGetNodeXYZ_ObjectRefs reads one node's coordinates through by-reference arguments, first by
 * reflection and then by a dynamic call if the first reports failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace RalleTro.OpenSTAAD
{
    /// <summary>
    /// Reads geometry + results from OpenSTAAD at runtime via reflection.
    /// </summary>
    public static partial class OpenStaadReader
    {
        // -------------------------
        // reflection helpers
        // -------------------------
        private static object SafeGet(object target, string methodName)
        {
            try
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod;
                // InvokeMethod binds methods only, and the empty argument array means only a
                // parameterless overload can match.
                return target.GetType().InvokeMember(methodName, flags, binder: null, target: target, args: Array.Empty<object>());
            }
            catch
            {
                // Late-bound fallbacks for the known list and count getters.
                try
                {
                    // Only the names tested below get the dynamic retry; any other name falls
                    // through to null.
                    if (methodName == "GetBeamList")
                        return ((dynamic)target).GetBeamList();

                    if (methodName == "GetMemberList")
                        return ((dynamic)target).GetMemberList();

                    if (methodName == "GetAnalyticalMemberList")
                        return ((dynamic)target).GetAnalyticalMemberList();

                    if (methodName == "GetPlateList")
                        return ((dynamic)target).GetPlateList();

                    if (methodName == "GetElementList")
                        return ((dynamic)target).GetElementList();

                    if (methodName == "GetNodeList")
                        return ((dynamic)target).GetNodeList();

                    if (methodName == "GetAllMemberNumbers")
                        return ((dynamic)target).GetAllMemberNumbers();

                    if (methodName == "GetAllAnalyticalMembers")
                        return ((dynamic)target).GetAllAnalyticalMembers();

                    if (methodName == "GetBeamNos")
                        return ((dynamic)target).GetBeamNos();

                    if (methodName == "GetAnalyticalBeamNos")
                        return ((dynamic)target).GetAnalyticalBeamNos();

                    if (methodName == "GetAllPlateNumbers")
                        return ((dynamic)target).GetAllPlateNumbers();

                    if (methodName == "GetAllNodeNumbers")
                        return ((dynamic)target).GetAllNodeNumbers();

                    if (methodName == "GetMemberCount")
                        return ((dynamic)target).GetMemberCount();

                    if (methodName == "GetLastMemberNo")
                        return ((dynamic)target).GetLastMemberNo();

                    if (methodName == "GetLastPlateNo")
                        return ((dynamic)target).GetLastPlateNo();

                    if (methodName == "GetLastNodeNo")
                        return ((dynamic)target).GetLastNodeNo();

                    return null;
                }
                catch
                {
                    // A null target or a missing method on the dynamic path also ends here.
                    return null;
                }
            }
        }

        private static void AddIntArray(HashSet<int> target, object arrObj)
        {
            // Null input leaves the set unchanged.
            if (arrObj == null) return;
            Array arr = arrObj as Array;
            if (arr != null)
            {
                foreach (object o in arr)
                {
                    try
                    {
                        // Convert.ToInt32 rounds fractional values to the nearest even integer, so
                        // 3.5 gives 4 and 2.5 gives 2; elements that cannot convert are skipped by
                        // the empty catch.
                        int n = Convert.ToInt32(o, CultureInfo.InvariantCulture);
                        // Zero and negative values are dropped, so they never count as ids.
                        if (n > 0) target.Add(n);
                    }
                    catch { }
                }
            }
            else
            {
                // This is reached only for non-array inputs such as a List<int>.
                IEnumerable<int> e = arrObj as IEnumerable<int>;
                if (e != null)
                    foreach (int n in e) { if (n > 0) target.Add(n); }
                else
                {
                    // Anything else is treated as one scalar id; the default 0 is then filtered
                    // out by the positive check.
                    int n = ToInt(arrObj, 0);
                    if (n > 0) target.Add(n);
                }
            }
        }

        private static bool TryGetNodeXYZ_ObjectRefs(object geometryOrOs, int n, out double x, out double y, out double z)
        {
            // The outputs are preset so they hold zeros on every failure path.
            x = y = z = 0;
            try
            {
                // The slots are boxed doubles so the late-bound call sees values of double type in
                // the by-reference positions. NaN marks a slot the call did not fill.
                object xo = double.NaN, yo = double.NaN, zo = double.NaN;
                // InvokeMember writes by-reference results back into this array, not into the
                // locals, which is why the slots are read back right after the call.
                object[] args = new object[] { n, xo, yo, zo };
                object ret = geometryOrOs.GetType().InvokeMember(
                    "GetNodeCoordinates",
                    BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                    binder: null,
                    target: geometryOrOs,
                    args: args);
                xo = args[1];
                yo = args[2];
                zo = args[3];

                // If the return value does not read as true, the dynamic call retries with the
                // current slot contents passed by reference.
                bool ok = ToBool(ret);
                if (!ok)
                {
                    try
                    {
                        ((dynamic)geometryOrOs).GetNodeCoordinates(n, ref xo, ref yo, ref zo);
                    }
                    catch { }
                }
                // Missing or unconvertible values fall back to 0. Success means all three slots
                // were written, whatever the call returned.
                x = ToDouble(xo, 0);
                y = ToDouble(yo, 0);
                z = ToDouble(zo, 0);
                return !(double.IsNaN(x) || double.IsNaN(y) || double.IsNaN(z));
            }
            catch
            {
                // Any reflection exception, for example no GetNodeCoordinates method on the
                // target, yields false with zero coordinates.
                return false;
            }
        }
    }
}
