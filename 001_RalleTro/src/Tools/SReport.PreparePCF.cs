using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Prepares the PCF tables of the chosen sPDFs (all elements when wsPDFIDs is empty) for SavePCF:
        /// the PCF copies of the element tables and their segments, one SOURCE_TBL record block per
        /// component, the tee nodes, the ISO break nodes (where two chosen sPDFs meet) and the ISO end
        /// nodes (where the run continues in an sPDF not chosen). The components: an ISO number message
        /// per sPDF and a line number message per line; welded tees and stub-ins/olets at the junctions;
        /// an ELBOW (SKEY ELBW) at each bend, between its tangent points, R·tan(θ/2) either side of the
        /// bend node (the tangent intersection);
        /// a REDUCER-CONCENTRIC (RCBW) for each reducer element, with the element's size and the second
        /// diameter's; a FLANGE for a rigid tagged FLG (weld end, then face) and a VALVE for a rigid with
        /// a valve tag, with the rigid's class as SKEY (FLWN, VVFL when it has none); a PIPE for every
        /// other element (blinds, spectacle blinds and untagged rigids too); pipes are cut back to the
        /// ends of the tees and elbows they meet. Then nozzles, anchors, supports and hangers, those at a
        /// bend node at its far tangent point and those at a bend's angle nodes too. Rows of a fitting
        /// and the cut pipe ends carry the node the fitting sits at; bores are PCF bore text.
        /// message is set when nothing can be prepared.
        /// </summary>
        public void PreparePCF(string jobName2, string calPGM, List<int> wsPDFIDs, ref List<int> teeNodes,
            ref List<C2PCF_NODE_B> nODEs_ISO_Break, ref List<C2PCF_NODE_E> nODEs_ISO_End, object sender, ref string message)
        {
            message = "";
            teeNodes = teeNodes ?? new List<int>();
            nODEs_ISO_Break = nODEs_ISO_Break ?? new List<C2PCF_NODE_B>();
            nODEs_ISO_End = nODEs_ISO_End ?? new List<C2PCF_NODE_E>();
            teeNodes.Clear();
            nODEs_ISO_Break.Clear();
            nODEs_ISO_End.Clear();
            SOURCE_TBLs.Clear();

            // CreatePCFTables with the chosen sPDFs' elements kept between the copy and the segment fill.
            CopyPCFTables(true);
            List<CII_EL_TBL> allEls = PCF_EL_TBLs.ToList();
            if (wsPDFIDs != null && wsPDFIDs.Count > 0)
                PCF_EL_TBLs.RemoveAll(r => !wsPDFIDs.Contains(r.EL_REF_FID));
            if (PCF_EL_TBLs.Count == 0)
            {
                message = string.Format("{0}: the selected sPDFs hold no piping element for the PCF.", jobName2);
                return;
            }
            foreach (CII_EL_TBL r in PCF_EL_TBLs)
                r.EL_REF_SEGNO = 0;
            TableFill_ELEMENTS_NEWSEGMENTS_C2PCF(JunctionNodes_PCF, sender);
            if (sender is BackgroundWorker bw && bw.CancellationPending)
                return;
            foreach (REF_SEGM_TBL r in PCF_SEGM_TBLs)
                r.Update_ELIDs(PCF_EL_TBLs);

            Dictionary<int, Point3D> pts = PCF_COOR_TBLs.GroupBy(r => r.COOR_NODE)
                .ToDictionary(gr => gr.Key, gr => new Point3D(gr.First().COOR_X, gr.First().COOR_Y, gr.First().COOR_Z));
            List<CII_EL_TBL> els = PCF_EL_TBLs.Where(r => pts.ContainsKey(r.EL_FROM) && pts.ContainsKey(r.EL_TO))
                .OrderBy(r => r.EL_REF_FID).ThenBy(r => r.EL_REF_SORT).ToList();
            if (els.Count == 0)
            {
                message = string.Format("{0}: the elements of the selected sPDFs have no coordinates.", jobName2);
                return;
            }
            Func<CII_EL_TBL, int, int> other = (el, node) => el.EL_FROM == node ? el.EL_TO : el.EL_FROM;
            Func<CII_EL_TBL, int, Vector3D> dirFrom = (el, node) =>
            {
                Vector3D v = pts[other(el, node)] - pts[node];
                if (v.Length > 0) v.Normalize();
                return v;
            };
            Func<CII_EL_TBL, string> bore = el => pCF_NPS_SHOW(el.EL_REF_PSIZE, el.EL_OD);
            ILookup<int, CII_EL_TBL> atNode = els.Select(r => new { N = r.EL_FROM, E = r }).Concat(els.Select(r => new { N = r.EL_TO, E = r }))
                .ToLookup(a => a.N, a => a.E);

            int ii = 0;
            int comp = 0;

            // Tees: the header is the straightest pair of elements at the junction, the branch the third.
            // A welding tee (SIF type 3) takes its three ends at min(OD, half length) along each element,
            // a stub-in/olet (other SIF types) its branch end only; the pipes are cut back to those ends.
            // Every row of the tee carries the tee node, as the cut pipe ends do.
            Dictionary<(int, int), Point3D> cutAt = new Dictionary<(int, int), Point3D>();
            foreach (int node in JunctionNodes_PCF.Where(n => pts.ContainsKey(n) && atNode[n].Count() == 3).OrderBy(n => n))
            {
                teeNodes.Add(node);
                List<CII_EL_TBL> three = atNode[node].ToList();
                int bi = Enumerable.Range(0, 3).OrderBy(k =>
                    Vector3D.DotProduct(dirFrom(three[(k + 1) % 3], node), dirFrom(three[(k + 2) % 3], node))).First();
                CII_EL_TBL br = three[bi], ha = three[(bi + 1) % 3], hb = three[(bi + 2) % 3];
                Func<CII_EL_TBL, Point3D> end = el =>
                {
                    double len = (pts[other(el, node)] - pts[node]).Length;
                    return pts[node] + dirFrom(el, node) * Math.Min(el.EL_OD > 0 ? el.EL_OD : len / 2, len / 2);
                };
                CII_SIFS_TBL sif = CII_SIFS_TBLs.FirstOrDefault(r => r.SIFS_REF_NODE == node);
                comp++;
                if (sif == null || sif.SIFS_REF_TYPECODE == 3)
                {
                    Point3D pa = end(ha), pb = end(hb), pc = end(br);
                    TableFill_SOURCE_TBL_for_C2PCF_WTEE(comp, ref ii, ha.EL_REF_AREA, ha.EL_REF_LINENO, ha.EL_REF_PIPESPEC, ha.EL_INSULSPEC,
                        ha.EL_REF_FID, node, node, node, node, bore(ha), bore(hb), bore(br), pts[node], pa, pb, pc, false);
                    cutAt[(ha.EL_ID, node)] = pa;
                    cutAt[(hb.EL_ID, node)] = pb;
                    cutAt[(br.EL_ID, node)] = pc;
                }
                else
                {
                    Point3D pc = end(br);
                    TableFill_SOURCE_TBL_for_C2PCF_NOT_WTEE(ref comp, ref ii, ha.EL_REF_AREA, ha.EL_REF_LINENO, ha.EL_REF_PIPESPEC, ha.EL_INSULSPEC,
                        ha.EL_REF_FID, node, node, bore(ha), bore(br), pts[node], pc, false, sif.SIFS_REF_TYPECODE);
                    cutAt[(br.EL_ID, node)] = pc;
                }
            }

            // Bends: CAESAR II puts a bend on the element whose TO node, the bend's reference node, is the
            // tangent intersection (its coordinates); the elbow runs from the near tangent point on that
            // element to the far one on the next element (in a chosen sPDF or not), each R·tan(θ/2) from
            // the intersection, θ being the angle the run turns by there. A support at the bend node stands
            // at the far tangent point, on the next element; one at an angle node of the bend on the bend's
            // element.
            Dictionary<int, (CII_EL_TBL E, Point3D P)> onBend = new Dictionary<int, (CII_EL_TBL E, Point3D P)>();
            foreach (CII_EL_TBL el in els.Where(r => r.EL_BENDAUX > 0))
            {
                CII_BEND_TBL bd = PCF_BEND_TBLs.FirstOrDefault(r => r.BEND_ID == el.EL_BENDAUX);
                int node = bd != null && bd.BEND_REF_NODE == el.EL_FROM ? el.EL_FROM : el.EL_TO;
                List<CII_EL_TBL> next = atNode[node].Where(r => r != el).ToList();
                if (next.Count == 0)
                    next = allEls.Where(r => r != el && (r.EL_FROM == node || r.EL_TO == node) && pts.ContainsKey(other(r, node))).ToList();
                if (bd == null || bd.BEND_R <= 0 || next.Count != 1) continue;
                Vector3D vIn = -dirFrom(el, node), vOut = dirFrom(next[0], node);
                double deg = Vector3D.AngleBetween(vIn, vOut);
                if (!(deg >= 1 && deg <= 179)) continue;
                double t = bd.BEND_R * Math.Tan(deg * Math.PI / 360);
                Point3D p1 = pts[node] - vIn * t, p2 = pts[node] + vOut * t;
                comp++;
                TableFill_SOURCE_TBL_for_C2PCF_FITTING(comp, ref ii, "ELBOW", "ELBW", el.EL_REF_AREA, el.EL_REF_LINENO, el.EL_REF_PIPESPEC, el.EL_INSULSPEC,
                    el.EL_REF_FID, node, node, bore(el), bore(el), "", "", p1, p2, node, pts[node]);
                cutAt[(el.EL_ID, node)] = p1;
                cutAt[(next[0].EL_ID, node)] = p2;
                onBend[node] = (atNode[node].Contains(next[0]) ? next[0] : el, p2);
                foreach (int n in new[] { bd.BEND_NODE1, bd.BEND_NODE2, bd.BEND_NODE3 }.Where(n => n > 0 && n != node && pts.ContainsKey(n)))
                    onBend[n] = (el, pts[n]);
            }

            // Reducers, flanges, valves and pipes between their (cut) ends; nothing where the cuts leave
            // less than 1% of the OD.
            string[] valveTags = { "GAT", "GLB", "CHK", "VLV", "CNT", "PLU", "BAL", "BFY", "PSV", "AVL", "VL3", "VL4" };
            Func<string, string> endType = conn => conn == "F" ? "FL" : conn == "W" ? "BW" : conn == "S" ? "SW" : conn == "T" ? "SC" : "";
            foreach (CII_EL_TBL el in els)
            {
                Point3D p1 = cutAt.TryGetValue((el.EL_ID, el.EL_FROM), out Point3D c1) ? c1 : pts[el.EL_FROM];
                Point3D p2 = cutAt.TryGetValue((el.EL_ID, el.EL_TO), out Point3D c2) ? c2 : pts[el.EL_TO];
                Vector3D d = pts[el.EL_TO] - pts[el.EL_FROM];
                if (d.Length <= 0 || Vector3D.DotProduct(p2 - p1, d) / d.Length <= 0.01 * el.EL_OD) continue;
                comp++;
                CII_REDU_TBL rd = el.EL_REDAUX > 0 ? CII_REDU_TBLs.FirstOrDefault(r => r.REDU_ID == el.EL_REDAUX) : null;
                CII_RIGID_TBL rb = el.EL_RBAUX > 0 ? PCF_RIGID_TBLs.FirstOrDefault(r => r.RIGI_ID == el.EL_RBAUX) : null;
                string skey = rb != null && rb.RIGI_REF_CLASS != null && rb.RIGI_REF_CLASS.Length == 4 ? rb.RIGI_REF_CLASS : null;
                if (rd != null)
                {
                    // The element's size stands at the reducer's first node, the second diameter's at the other.
                    string b2 = pCF_NPS_SHOW(rd.REDU_DIA2.NPSFROMOD(EL_PRITERO.UNIT_L).PSize(), rd.REDU_DIA2);
                    bool rev = el.EL_FROM == rd.REDU_REF_TO;
                    TableFill_SOURCE_TBL_for_C2PCF_FITTING(comp, ref ii, "REDUCER-CONCENTRIC", "RCBW", el.EL_REF_AREA, el.EL_REF_LINENO, el.EL_REF_PIPESPEC,
                        el.EL_INSULSPEC, el.EL_REF_FID, el.EL_FROM, el.EL_TO, rev ? b2 : bore(el), rev ? bore(el) : b2, "", "", p1, p2);
                }
                else if (rb != null && rb.RIGI_REF_TAG == "FLG")
                {
                    // The face is the rigid's reference node (FindRBTypes_CAESARII); the weld end is written first.
                    bool rev = rb.RIGI_REF_NODE == el.EL_FROM;
                    TableFill_SOURCE_TBL_for_C2PCF_FITTING(comp, ref ii, "FLANGE", skey ?? "FLWN", el.EL_REF_AREA, el.EL_REF_LINENO, el.EL_REF_PIPESPEC,
                        el.EL_INSULSPEC, el.EL_REF_FID, rev ? el.EL_TO : el.EL_FROM, rev ? el.EL_FROM : el.EL_TO, bore(el), bore(el),
                        endType(rb.RIGI_REF_CONN), "FL", rev ? p2 : p1, rev ? p1 : p2);
                }
                else if (rb != null && valveTags.Contains(rb.RIGI_REF_TAG))
                    TableFill_SOURCE_TBL_for_C2PCF_FITTING(comp, ref ii, "VALVE", skey ?? "VVFL", el.EL_REF_AREA, el.EL_REF_LINENO, el.EL_REF_PIPESPEC,
                        el.EL_INSULSPEC, el.EL_REF_FID, el.EL_FROM, el.EL_TO, bore(el), bore(el), endType(rb.RIGI_REF_CONN), endType(rb.RIGI_REF_CONN), p1, p2);
                else
                    TableFill_SOURCE_TBL_for_C2PCF_PIPE(comp, ref ii, el.EL_REF_AREA, el.EL_REF_LINENO, el.EL_REF_PIPESPEC, el.EL_INSULSPEC,
                        el.EL_REF_FID, el.EL_FROM, el.EL_TO, bore(el), p1, p2, false);
            }

            // ISO number message, one per sPDF, named as the sPDF (Name_sPDF2, which the C2 ISO worker
            // matches), and a line number message per line of the sPDF. They are indented (embedded)
            // messages, so they follow the sPDF's elements: SavePCF writes the rows by sPDF, then row,
            // and they stand in the sPDF's last element component, on its drawing.
            foreach (int fid in els.Select(r => r.EL_REF_FID).Distinct())
            {
                CII_EL_TBL e0 = els.First(r => r.EL_REF_FID == fid);
                REF_FILES_TBL file = REF_FILES_TBLs.FirstOrDefault(r => r.FILE_ID == fid);
                TableFill_SOURCE_TBL_for_C2PCF_ISO_NO(ref ii, e0.EL_REF_AREA, e0.EL_REF_LINENO, e0.EL_REF_PIPESPEC, fid,
                    file != null ? file.FILE_NAME2 : fid.ToString());
                foreach (var ln in els.Where(r => r.EL_REF_FID == fid).Select(r => new { r.EL_REF_AREA, LINENO = r.EL_REF_LINENO ?? "" }).Distinct())
                    TableFill_SOURCE_TBL_for_C2PCF_LINE_NO(ref ii, ln.EL_REF_AREA, ln.LINENO, e0.EL_REF_PIPESPEC, fid);
            }

            // Nozzles, anchors, supports and hangers at the nodes of the chosen elements and their bends.
            Func<int, CII_EL_TBL> elAt = n => onBend.TryGetValue(n, out var b) ? b.E : atNode.Contains(n) ? atNode[n].First() : null;
            Func<int, Point3D> ptAt = n => onBend.TryGetValue(n, out var b) ? b.P : pts[n];
            List<int> nozNodes = new List<int>();
            foreach (L_NOZZLES_TBL noz in L_NOZZLES_TBLs.Where(r => elAt(r.NODE) != null))
            {
                CII_EL_TBL el = elAt(noz.NODE);
                Point3D p = ptAt(noz.NODE);
                comp++;
                PreparePCF_Subpart_for_Nozzle(comp, ref ii, noz.NODE, bore(el), el.EL_REF_AREA, el.EL_REF_LINENO, el.EL_REF_PIPESPEC,
                    el.EL_REF_FID, p.X, p.Y, p.Z, string.IsNullOrEmpty(noz.NOZNO) ? noz.EQUIPNO : noz.NOZNO);
                nozNodes.Add(noz.NODE);
            }
            foreach (CII_REST_TBL rs in CII_REST_TBLs.Where(r => elAt(r.REST_NODE) != null).OrderBy(r => r.REST_NODE))
            {
                int n = rs.REST_NODE;
                CII_EL_TBL el = elAt(n);
                Vector3D v = dirFrom(el, n);
                Vector3D vH = new Vector3D(rs.REST_DIR_X, rs.REST_DIR_Y, rs.REST_DIR_Z);
                Point3D p = ptAt(n);
                string nps = bore(el), area = el.EL_REF_AREA, line = el.EL_REF_LINENO, cls = el.EL_REF_PIPESPEC;
                int fid = el.EL_REF_FID;
                comp++;
                switch (rs.REST_TYPE)
                {
                    case 1: if (!nozNodes.Contains(n)) PreparePCF_Subpart_for_Supports_01_Anchor(comp, ref ii, n, nps, area, line, cls, fid, p.X, p.Y, p.Z); break;
                    case 2: PreparePCF_Subpart_for_Supports_02_X(ref comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z); break;
                    case 3: PreparePCF_Subpart_for_Supports_03_Y(ref comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z, vH); break;
                    case 4: PreparePCF_Subpart_for_Supports_04_Z(ref comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z); break;
                    case 8: PreparePCF_Subpart_for_Supports_08_Guide(ref comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z); break;
                    case 9:
                        bool skewed = Math.Max(Math.Abs(v.X), Math.Max(Math.Abs(v.Y), Math.Abs(v.Z))) < 0.99;
                        PreparePCF_Subpart_for_Supports_09_Line_Stop(ref comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z, skewed); break;
                    case 10: PreparePCF_Subpart_for_Supports_10_XSNB(ref comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z); break;
                    case 11: PreparePCF_Subpart_for_Supports_11_YSNB(ref comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z); break;
                    case 12: PreparePCF_Subpart_for_Supports_12_ZSNB(ref comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z); break;
                    case 13: PreparePCF_Subpart_for_Supports_13_Plus_X(comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z); break;
                    case 14: PreparePCF_Subpart_for_Supports_14_Plus_Y(comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z, vH); break;
                    case 15: PreparePCF_Subpart_for_Supports_15_Plus_Z(comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z); break;
                    case 16: PreparePCF_Subpart_for_Supports_16_Minus_X(comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z); break;
                    case 17: PreparePCF_Subpart_for_Supports_17_Minus_Y(comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z); break;
                    case 18: PreparePCF_Subpart_for_Supports_18_Minus_Z(comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z); break;
                    default: PreparePCF_Subpart_for_Supports_Basic(comp, ref ii, n, nps, area, line, cls, fid, v.X, v.Y, v.Z, p.X, p.Y, p.Z, vH); break;
                }
            }
            foreach (int n in CII_HGRD_TBLs.Select(r => r.HGRD_NODE).Distinct().Where(n => elAt(n) != null).OrderBy(n => n))
            {
                CII_EL_TBL el = elAt(n);
                Vector3D v = dirFrom(el, n);
                Point3D p = ptAt(n);
                comp++;
                PreparePCF_Subpart_for_Supports_31_Hanger(comp, ref ii, n, bore(el), el.EL_REF_AREA, el.EL_REF_LINENO, el.EL_REF_PIPESPEC,
                    el.EL_REF_FID, v.X, v.Y, v.Z, p.X, p.Y, p.Z, new Vector3D(0, 0, 0));
            }

            // ISO breaks where two chosen sPDFs meet; ISO ends where the run goes on in an sPDF not chosen.
            foreach (IGrouping<int, CII_EL_TBL> gr in atNode.Where(g => g.Select(r => r.EL_REF_FID).Distinct().Count() > 1).OrderBy(g => g.Key))
            {
                List<int> fids = gr.Select(r => r.EL_REF_FID).Distinct().OrderBy(f => f).ToList();
                nODEs_ISO_Break.Add(new C2PCF_NODE_B(gr.Key, gr.First().EL_REF_SEGNO, fids.First(), fids.Last()));
            }
            List<int> chosenELIDs = els.Select(r => r.EL_ID).ToList();
            foreach (IGrouping<int, CII_EL_TBL> gr in atNode.Where(g => g.Count() == 1).OrderBy(g => g.Key))
            {
                CII_EL_TBL next = CII_EL_TBLs.FirstOrDefault(r => (r.EL_FROM == gr.Key || r.EL_TO == gr.Key) && !chosenELIDs.Contains(r.EL_ID));
                if (next == null) continue;
                REF_FILES_TBL file = REF_FILES_TBLs.FirstOrDefault(r => r.FILE_ID == next.EL_REF_FID);
                nODEs_ISO_End.Add(new C2PCF_NODE_E
                {
                    NODE = gr.Key,
                    CONTINUATION = file != null && !string.IsNullOrEmpty(file.FILE_ISO) ? file.FILE_ISO : (file != null ? file.FILE_NAME2 : next.EL_REF_LINENO ?? "")
                });
            }
        }
    }
}
