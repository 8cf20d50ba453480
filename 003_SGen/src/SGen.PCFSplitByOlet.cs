/*
 * Snaps piping elements that hang off the network by a free start node onto the best-matching
 * non-OLET host element. It either moves an existing host node to the contact point or splits the
 * host in two. Both shared tables, CII_EL_TBLs and CII_COOR_TBLs, are read through LINQ and edited
 * in place. New elements take IDs above mAXELID, and the raised value goes back to the caller
 * through the ref parameter. Each candidate's EL_REF_BRAN ends as 1 when a host was accepted and 0
 * when none was.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using HelixToolkit.Wpf;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;
using PdfSharp.Pdf.IO;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Runs one pass over the candidates picked by the first query. For each candidate, the
        /// second query finds hosts, and at most one change is applied because the inner loop
        /// breaks after the first accepted host.
        /// </summary>
        private void TableFill_PCF_ELEMENTS_SPLIT_BY_OLET(ref int mAXNODE, ref int mAXELID, string uNITS_BORE, string uNITS_CO_ORDS)
        {
            // x1..z1 hold the candidate's start point and x4..z4 its end point, both rounded to
            // three decimals below.
            double x1 = 0, y1 = 0, z1 = 0, x4 = 0, y4 = 0, z4 = 0;
            int nODE0 = 0, nODE1 = 0, nODE2 = 0, nODE3 = 0;
            int i = 0, j = 0, e = 0;

            // These are the current candidate's reference direction. The host query reads these
            // captured locals only when it is enumerated, so they must be set before its foreach.
            double vX1 = 0, vY1 = 0, vZ1 = 0;

            double x, y, z, t;
            double d, dX, dY, dZ;

            // nf is the lowest existing EL_REF_COMP_NO capped at 0, or 0 when none is set. New
            // elements count down from it, so a minimum of -3 gives -4, -5, and all-positive
            // numbers give -1, -2.
            int nf = Math.Min(0, CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Count() == 0 ? 0 : CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Min(r => r.EL_REF_COMP_NO.Value));
            // A ref parameter cannot be captured in a lambda, so the starting maximum is copied.
            // Elements added during this pass therefore never become candidates.
            int mAXELID1 = mAXELID;
            // Candidates are elements whose start node is not an end of any non-OLET element: the
            // left join keeps only rows with no match. Each is joined to the coordinates of both
            // its ends, and orderby makes them run in EL_ID order.
            var query = from a in (from r1 in CII_EL_TBLs.Where(r => r.EL_ID <= mAXELID1)
                                   join r2 in CII_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
                                   select new { r1, r2 })
                        join r3 in CII_COOR_TBLs on a.r1.EL_TO equals r3.COOR_NODE
                        join r4 in (from r in CII_EL_TBLs where r.EL_REF_CLASS != "OLET" select new { NODE1 = r.EL_FROM })
                                   .Union(from r in CII_EL_TBLs where r.EL_REF_CLASS != "OLET" select new { NODE1 = r.EL_TO }).Distinct()
                            on a.r1.EL_FROM equals r4.NODE1 into r4D
                        from r4 in r4D.DefaultIfEmpty()
                        where r4 == null
                        orderby a.r1.EL_ID
                        select new { a.r1.EL_REF_FID, a.r1.EL_ID, a.r1.EL_FROM, a.r1.EL_TO, a.r1.EL_OD, a.r1.EL_REF_VX, a.r1.EL_REF_VY, a.r1.EL_REF_VZ, X1 = a.r2.COOR_X, Y1 = a.r2.COOR_Y, Z1 = a.r2.COOR_Z, X4 = r3.COOR_X, Y4 = r3.COOR_Y, Z4 = r3.COOR_Z };
            foreach (var olet in query)
            {
                i++;
                nODE1 = olet.EL_FROM;
                vX1 = olet.EL_REF_VX;
                vY1 = olet.EL_REF_VY;
                vZ1 = olet.EL_REF_VZ;

                j = 0;
                // Coordinates are rounded to 0.001 by formatting and reparsing, so 12.34567
                // becomes 12.346.
                x1 = olet.X1.ToString("0.000").ToDouble();
                y1 = olet.Y1.ToString("0.000").ToDouble();
                z1 = olet.Z1.ToString("0.000").ToDouble();
                x4 = olet.X4.ToString("0.000").ToDouble();
                y4 = olet.Y4.ToString("0.000").ToDouble();
                z4 = olet.Z4.ToString("0.000").ToDouble();
                // Builds one row per non-OLET host element with its end coordinates and A, the
                // squared length of its stored EL_DX/EL_DY/EL_DZ deltas.
                var query1 = from q in (from a in (from r1 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS != "OLET")
                                        select new { EL_REF_FID = r1.EL_REF_FID, EL_MATCODE = r1.EL_MATCODE, EL_ID = r1.EL_ID, EL_FROM = r1.EL_FROM, EL_TO = r1.EL_TO, EL_OD = r1.EL_OD, EL_REF_COMP_NO = r1.EL_REF_COMP_NO, EL_THK = r1.EL_THK, EL_REF_CLASS = r1.EL_REF_CLASS, EL_REF_PIPESPEC = r1.EL_REF_PIPESPEC, EL_REF_PSIZE = r1.EL_REF_PSIZE, EL_REF_PSCH = r1.EL_REF_PSCH, EL_REF_LINENO = r1.EL_REF_LINENO, EL_REF_AREA = r1.EL_REF_AREA, EL_REF_BRAN = r1.EL_REF_BRAN, EL_REF_VX = r1.EL_REF_VX, EL_REF_VY = r1.EL_REF_VY, EL_REF_VZ = r1.EL_REF_VZ, EL_UNIT_L = r1.EL_UNIT_L, A = Math.Pow(r1.EL_DX, 2) + Math.Pow(r1.EL_DY, 2) + Math.Pow(r1.EL_DZ, 2) })
                            from r2 in CII_COOR_TBLs.Select(r => new { COOR_NODE = r.COOR_NODE, COOR_X = r.COOR_X, COOR_Y = r.COOR_Y, COOR_Z = r.COOR_Z })
                            where a.EL_FROM == r2.COOR_NODE
                            join r3 in (from r in CII_COOR_TBLs.Select(r => new { COOR_NODE = r.COOR_NODE, COOR_X = r.COOR_X, COOR_Y = r.COOR_Y, COOR_Z = r.COOR_Z }) select new { COOR_NODE = r.COOR_NODE, COOR_X = r.COOR_X, COOR_Y = r.COOR_Y, COOR_Z = r.COOR_Z }) on a.EL_TO equals r3.COOR_NODE
                            select new
                            {
                                // t is s = -(D·v)/A multiplied by -(vX1+vY1+vZ1), where D is the
                                // host's to-minus-from coordinate vector. When A is not positive,
                                // s is 0 and so is t. Example: v=(0,0,1), D=(0,0,10), A=100 gives
                                // s=-0.1 and t=0.1.
                                t = (double)((-1f * vX1 * ((double)a.A > 0d ? (double)((-1f * (r3.COOR_X - r2.COOR_X) * vX1 - (r3.COOR_Y - r2.COOR_Y) * vY1 - (r3.COOR_Z - r2.COOR_Z) * vZ1) / (double)(a.A)) : 0) - vY1 * ((float)a.A > 0 ? ((-1 * (r3.COOR_X - r2.COOR_X) * vX1 - (r3.COOR_Y - r2.COOR_Y) * vY1 - (r3.COOR_Z - r2.COOR_Z) * vZ1) / a.A) : 0) - vZ1 * (a.A > 0 ? ((-1d * (r3.COOR_X - r2.COOR_X) * vX1 - (r3.COOR_Y - r2.COOR_Y) * vY1 - (r3.COOR_Z - r2.COOR_Z) * vZ1) / a.A) : 0))),
                                EL_REF_FID = a.EL_REF_FID,
                                EL_MATCODE = a.EL_MATCODE,
                                EL_ID = a.EL_ID,
                                EL_FROM = a.EL_FROM,
                                EL_TO = a.EL_TO,
                                EL_OD = a.EL_OD,
                                EL_REF_COMP_NO = a.EL_REF_COMP_NO,
                                EL_THK = a.EL_THK,
                                EL_REF_CLASS = a.EL_REF_CLASS,
                                EL_REF_PIPESPEC = a.EL_REF_PIPESPEC,
                                EL_REF_PSIZE = a.EL_REF_PSIZE,
                                EL_REF_PSCH = a.EL_REF_PSCH,
                                EL_REF_LINENO = a.EL_REF_LINENO,
                                EL_REF_AREA = a.EL_REF_AREA,
                                EL_REF_BRAN = a.EL_REF_BRAN,
                                EL_REF_VX = a.EL_REF_VX,
                                EL_REF_VY = a.EL_REF_VY,
                                EL_REF_VZ = a.EL_REF_VZ,
                                EL_UNIT_L = a.EL_UNIT_L,
                                X2 = r2.COOR_X,
                                Y2 = r2.COOR_Y,
                                Z2 = r2.COOR_Z,
                                X3 = r3.COOR_X,
                                Y3 = r3.COOR_Y,
                                Z3 = r3.COOR_Z
                            })
                             where q.t >= 0d && q.t <= 1d
                             orderby q.t
                             select q;
                // Hosts arrive filtered to 0 ≤ t ≤ 1 and sorted by t, so the lowest-t host that
                // passes the tests is the one used.
                foreach (var r in query1)
                {
                    t = r.t;
                    // The point moves toward the from node as t grows: t=0 gives the host's to
                    // node and t=1 its from node. With t=0.25, X2=0 and X3=8, x is 6.
                    x = t * r.X2 + (1d - t) * r.X3;
                    y = t * r.Y2 + (1d - t) * r.Y3;
                    z = t * r.Z2 + (1d - t) * r.Z3;
                    nODE2 = r.EL_FROM;
                    nODE3 = r.EL_TO;
                    // dX..dZ form the unit direction from the candidate's end point to the contact
                    // point. If the two points coincide, d is 0, the components are NaN and the
                    // test below fails.
                    d = MyFunctions.Dis(x, y, z, x4, y4, z4);
                    dX = (x - x4) / d;
                    dY = (y - y4) / d;
                    dZ = (z - z4) / d;

                    // A host is accepted only if the contact point lies within one host OD of the
                    // candidate's start. The direction must also give |cos| > 0.9 against the
                    // reference vector, about 25.8 degrees, if that vector has unit length.
                    if (MyFunctions.Dis(x1, y1, z1, x, y, z) < r.EL_OD && Math.Abs(vX1 * dX + vY1 * dY + vZ1 * dZ) > 0.9)
                    {
                        // Near the host's from node (under half the candidate's OD) the host is
                        // not split. That node is moved onto the contact point and the candidate
                        // is reattached to it.
                        if (MyFunctions.Dis(r.X2, r.Y2, r.Z2, x, y, z) < 0.5 * olet.EL_OD)
                        {
                            j = 2;
                            nODE0 = nODE2;
                            var coor = CII_COOR_TBLs.Where(c => c.COOR_NODE == nODE0).FirstOrDefault();
                            if (coor != null)
                            {
                                coor.COOR_X = x;
                                coor.COOR_Y = y;
                                coor.COOR_Z = z;
                            }
                            // Only the first element starting at the candidate's old start node is
                            // repointed to the host node.
                            var elem = CII_EL_TBLs.Where(c => c.EL_FROM == nODE1).FirstOrDefault();
                            if (elem != null)
                            {
                                elem.EL_FROM = nODE0;
                            }
                        }
                        else if (MyFunctions.Dis(r.X3, r.Y3, r.Z3, x, y, z) < 0.5 * olet.EL_OD)
                        {
                            // Same as the from-node case, using the host's to node instead.
                            j = 3;
                            nODE0 = nODE3;
                            var coor = CII_COOR_TBLs.Where(c => c.COOR_NODE == nODE0).FirstOrDefault();
                            if (coor != null)
                            {
                                coor.COOR_X = x;
                                coor.COOR_Y = y;
                                coor.COOR_Z = z;
                            }
                            var elem = CII_EL_TBLs.Where(c => c.EL_FROM == nODE1).FirstOrDefault();
                            if (elem != null)
                            {
                                elem.EL_FROM = nODE0;
                            }
                        }
                        else
                        {
                            // Otherwise the candidate's own start node is moved to the contact
                            // point and becomes the point where the host is split.
                            j = 1;
                            nODE0 = nODE1;
                            var coor = CII_COOR_TBLs.Where(c => c.COOR_NODE == nODE0).FirstOrDefault();
                            if (coor != null)
                            {
                                coor.COOR_X = x;
                                coor.COOR_Y = y;
                                coor.COOR_Z = z;
                            }
                        }
                        // After a host node is reused, the deltas of every element that starts at
                        // it are recomputed from the updated coordinates. Elements ending there
                        // keep their stored deltas.
                        if (j == 2 || j == 3)
                        {
                            var segs = from a in (from r1 in CII_EL_TBLs where r1.EL_FROM == nODE0 select r1)
                                       join r2 in CII_COOR_TBLs on a.EL_FROM equals r2.COOR_NODE
                                       join r3 in CII_COOR_TBLs on a.EL_TO equals r3.COOR_NODE
                                       select new { A = a.EL_ID, FX = r2.COOR_X, FY = r2.COOR_Y, FZ = r2.COOR_Z, TX = r3.COOR_X, TY = r3.COOR_Y, TZ = r3.COOR_Z };
                            foreach (var r1 in segs)
                            {
                                var ele = CII_EL_TBLs.Where(c => c.EL_ID == r1.A);
                                foreach (var el in ele)
                                {
                                    el.EL_DX = r1.TX - r1.FX;
                                    el.EL_DY = r1.TY - r1.FY;
                                    el.EL_DZ = r1.TZ - r1.FZ;
                                }
                            }
                        }
                        else
                        {
                            // The host is shortened to end at the split node, with deltas running
                            // from its from node to the contact point.
                            var eles = CII_EL_TBLs.Where(r1 => r1.EL_ID == r.EL_ID);
                            foreach (var r1 in eles)
                            {
                                r1.EL_TO = nODE0;
                                r1.EL_DX = x - r.X2;
                                r1.EL_DY = y - r.Y2;
                                r1.EL_DZ = z - r.Z2;
                            }

                            // The second half gets the next ID and runs from the split node to the
                            // host's old to node. It copies the host's attributes below.
                            mAXELID++;
                            e++;
                            // Set only when a host is split, not when a host node is reused.
                            FLAG_PIPE_SPLITTED_BY_SUPPORT_OR_OLET = true;
                            CII_EL_TBLs.Add(new CII_EL_TBL());
                            CII_EL_TBLs.Last().EL_ID = mAXELID;
                            CII_EL_TBLs.Last().EL_FROM = nODE0;
                            CII_EL_TBLs.Last().EL_TO = nODE3;
                            // Each new element takes the next lower negative component number.
                            nf = nf - 1;
                            CII_EL_TBLs.Last().EL_REF_COMP_NO = nf;
                            CII_EL_TBLs.Last().EL_DX = r.X3 - x;
                            CII_EL_TBLs.Last().EL_DY = r.Y3 - y;
                            CII_EL_TBLs.Last().EL_DZ = r.Z3 - z;

                            CII_EL_TBLs.Last().EL_REF_FID = r.EL_REF_FID;
                            CII_EL_TBLs.Last().EL_MATCODE = r.EL_MATCODE;
                            CII_EL_TBLs.Last().EL_OD = r.EL_OD;
                            CII_EL_TBLs.Last().EL_THK = r.EL_THK;
                            CII_EL_TBLs.Last().EL_REF_CLASS = r.EL_REF_CLASS;
                            CII_EL_TBLs.Last().EL_REF_PIPESPEC = r.EL_REF_PIPESPEC;
                            CII_EL_TBLs.Last().EL_REF_PSIZE = r.EL_REF_PSIZE;
                            CII_EL_TBLs.Last().EL_REF_PSCH = r.EL_REF_PSCH;
                            CII_EL_TBLs.Last().EL_REF_LINENO = r.EL_REF_LINENO;
                            CII_EL_TBLs.Last().EL_REF_AREA = r.EL_REF_AREA;
                            CII_EL_TBLs.Last().EL_REF_BRAN = r.EL_REF_BRAN;
                            CII_EL_TBLs.Last().EL_REF_VX = r.EL_REF_VX;
                            CII_EL_TBLs.Last().EL_REF_VY = r.EL_REF_VY;
                            CII_EL_TBLs.Last().EL_REF_VZ = r.EL_REF_VZ;
                            CII_EL_TBLs.Last().EL_UNIT_L = r.EL_UNIT_L;
                        }
                        // EL_REF_BRAN = 1 marks the candidate as attached, and the break keeps it
                        // to one host.
                        CII_EL_TBLs.Where(c => c.EL_ID == olet.EL_ID).First().EL_REF_BRAN = 1;
                        break;
                    }
                }
                // No host passed the tests, so the candidate is marked 0 and the tables are left
                // unchanged for it.
                if (j == 0)
                {
                    CII_EL_TBLs.Where(r => r.EL_ID == olet.EL_ID).First().EL_REF_BRAN = 0;
                }
            }
        }
    }
}
