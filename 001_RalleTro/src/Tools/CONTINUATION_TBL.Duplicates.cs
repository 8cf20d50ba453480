/*
 * Holds continuation points with node, direction VX to VZ and coordinates; RemoveDuplicate prunes
 * rows at one node whose directions agree with a dot product above 0.99, and IsExists tests for
 * such a row.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public class CONTINUATION_TBL
    {
        public static string KeyValues { get; set; } = "CONTI_ISO;CONTI_NODE;CONTI_PSIZE;CONTI_VX;CONTI_VY;CONTI_VZ;CONTI_X;CONTI_Y;CONTI_Z";

        public int CONTI_FID { get; set; } = -1;
        public string CONTI_ISO { get; set; } = "";
        public int CONTI_NODE { get; set; } = 0;
        public string CONTI_PSIZE { get; set; } = "-1";
        public double CONTI_VX { get; set; } = 0;
        public double CONTI_VY { get; set; } = 0;
        public double CONTI_VZ { get; set; } = 0;
        public double CONTI_X { get; set; } = 0;
        public double CONTI_Y { get; set; } = 0;
        public double CONTI_Z { get; set; } = 0;

        public static void RemoveDuplicate(List<CONTINUATION_TBL> cONTINUATION_TBLs)
        {
            bool found = false;
            // For one licence company, ISO names holding both brackets are cut to the text between
            // them, so the length ordering below sees the shortened names.
            if (MyLicense.Company == Companies.SELTATOR)
            {
                foreach (var d in cONTINUATION_TBLs.Where(r => r.CONTI_ISO.Contains('(') && r.CONTI_ISO.Contains(')')).ToList())
                    d.CONTI_ISO = d.CONTI_ISO.EXTBETWEEN("(", ")");
            }

            do
            {
                found = false;
                // Self-join on node finds pairs of distinct rows pointing the same way; ordering
                // by ISO length makes the first hit the shortest name, e.g. "A1" kept over "A1-B"
                // at node 10 when both point along (1,0,0).
                var keep = (from r1 in cONTINUATION_TBLs
                            join r2 in cONTINUATION_TBLs on r1.CONTI_NODE equals r2.CONTI_NODE
                            orderby r1.CONTI_ISO.Length
                            where r1 != r2 && r1.CONTI_VX * r2.CONTI_VX + r1.CONTI_VY * r2.CONTI_VY + r1.CONTI_VZ * r2.CONTI_VZ > 0.99
                            select r1).FirstOrDefault();
                if (keep != null)
                {
                    found = true;
                    // Every other aligned row at that node goes, at least one per pass, so the
                    // loop ends once no aligned pairs remain.
                    cONTINUATION_TBLs.RemoveAll(r => r != keep && r.CONTI_NODE == keep.CONTI_NODE
                        && r.CONTI_VX * keep.CONTI_VX + r.CONTI_VY * keep.CONTI_VY + r.CONTI_VZ * keep.CONTI_VZ > 0.99);
                }
            } while (found);
        }

        public static bool IsExists(List<CONTINUATION_TBL> cONTINUATION_TBLs, int nODE, double vX, double vY, double vZ)
        {
            if (cONTINUATION_TBLs.Count == 0)
                return false;
            else if (cONTINUATION_TBLs.Where(r => r.CONTI_NODE == nODE && r.CONTI_VX * vX + r.CONTI_VY * vY + r.CONTI_VZ * vZ > 0.99).Count() > 0)
                return true;
            else
                return false;
        }
    }
}
