using RalleTro.Extensions;
using RalleTro.S_GenM;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro
{
    public static partial class ModelComparison
    {
        /// <summary>
        /// Compares the model of one drawing (target: its SGenM or SReport) with the models it is
        /// checked against (opponents, SGenM or SReport) by node coordinates, and adds a change
        /// point for each elbow, reducer or reducing flange node of the target that no opponent has
        /// within the tolerance (layout change, noted as "Elbow changed." and so on, the names the
        /// change review lists), and for each node whose restraint types differ from the matched
        /// node's, or that has restraints and no match (support change, noted as "Support type(s),
        /// GUI to be added." or, for all of a node's types, "Support type(s)-all, ..."; the change
        /// review puts the node in place of "Support type(s),"). Refspanbetween, when positive, is
        /// the matching tolerance in the model's length unit; otherwise 10 mm or 0.5 in. With
        /// IsISOSourceforMultiple only nodes of elements whose reference file is the drawing's
        /// (EL_REF_FID of the target's elements) are compared, since the source then holds several
        /// drawings. The points are added at the end, in the order found, under a lock on
        /// cNG_POINT_TBLs and numbered on from its highest CNG_ID (from 1 when it is empty), so
        /// parallel callers may share one list.
        /// </summary>
        public static void TableUpdate_CNG_POINT_TBLs_byCoord(sPDFViewModes sPDFViewMode, string name_sPDF2, string northDir, Unit_Ls unitL,
            IEnumerable<object> opponents, object target, List<CNG_POINT_TBL> cNG_POINT_TBLs,
            out bool isLayoutChanged, out bool isSupportChanged, int Refspanbetween = -1, bool IsISOSourceforMultiple = false)
        {
            isLayoutChanged = false;
            isSupportChanged = false;
            if (target == null || opponents == null || cNG_POINT_TBLs == null) return;
            if (!GetTables(target, out var coors, out var els, out var rests)) return;

            double tol = Refspanbetween > 0 ? Refspanbetween : (unitL == Unit_Ls.inch ? 0.5 : 10.0);
            var others = new List<(List<CII_COOR_TBL> Coors, List<CII_REST_TBL> Rests)>();
            foreach (object opponent in opponents)
                if (GetTables(opponent, out var c2, out var e2, out var r2)) others.Add((c2, r2));
            if (others.Count == 0) return;

            var elsToCompare = els;
            if (IsISOSourceforMultiple && els.Count > 0)
            {
                int fid = els.GroupBy(r => r.EL_REF_FID).OrderByDescending(g => g.Count()).First().Key;
                elsToCompare = els.Where(r => r.EL_REF_FID == fid).ToList();
            }
            var nodes = elsToCompare.SelectMany(r => new[] { r.EL_FROM, r.EL_TO }).Distinct().ToList();
            var found = new List<CNG_POINT_TBL>();

            foreach (int node in nodes)
            {
                CII_COOR_TBL coor = coors.FirstOrDefault(r => r.COOR_NODE == node);
                if (coor == null) continue;
                CII_COOR_TBL match = null;
                List<CII_REST_TBL> matchRests = null;
                double best = double.MaxValue;
                foreach (var other in others)
                {
                    foreach (CII_COOR_TBL c in other.Coors)
                    {
                        double d = MyFunctions.Dis(coor.COOR_X, coor.COOR_Y, coor.COOR_Z, c.COOR_X, c.COOR_Y, c.COOR_Z);
                        if (d <= tol && d < best)
                        {
                            best = d;
                            match = c;
                            matchRests = other.Rests;
                        }
                    }
                }

                string newTypes = RestTypes(rests, node);
                if (match == null)
                {
                    string kind = NodeKind(els, node);
                    string supportNote = newTypes == "" ? "" : SupportNote("", newTypes);
                    if (kind == "" && supportNote == "") continue;
                    if (kind != "") isLayoutChanged = true;
                    if (supportNote != "") isSupportChanged = true;
                    found.Add(NewPoint(0, name_sPDF2, northDir, coor, node, 0, els, kind == "" ? "" : kind + " changed.", supportNote, "", newTypes));
                    continue;
                }
                string oldTypes = RestTypes(matchRests, match.COOR_NODE);
                if (oldTypes != newTypes)
                {
                    isSupportChanged = true;
                    found.Add(NewPoint(0, name_sPDF2, northDir, coor, node, match.COOR_NODE, els, "", SupportNote(oldTypes, newTypes), oldTypes, newTypes));
                }
            }
            lock (cNG_POINT_TBLs)
            {
                int nextID = cNG_POINT_TBLs.Count > 0 ? cNG_POINT_TBLs.Max(r => r.CNG_ID) + 1 : 1;
                foreach (CNG_POINT_TBL point in found) point.CNG_ID = nextID++;
                cNG_POINT_TBLs.AddRange(found);
            }
        }

        private static bool GetTables(object model, out List<CII_COOR_TBL> coors, out List<CII_EL_TBL> els, out List<CII_REST_TBL> rests)
        {
            switch (model)
            {
                case SGenM sGenM:
                    coors = sGenM.CII_COOR_TBLs; els = sGenM.CII_EL_TBLs; rests = sGenM.CII_REST_TBLs;
                    return coors != null && els != null;
                case SReport sReport:
                    coors = sReport.CII_COOR_TBLs; els = sReport.CII_EL_TBLs; rests = sReport.CII_REST_TBLs;
                    return coors != null && els != null;
                default:
                    coors = null; els = null; rests = null;
                    return false;
            }
        }

        /// <summary>
        /// The node's restraint types as their names, sorted and joined by ", "; "" for none.
        /// </summary>
        private static string RestTypes(List<CII_REST_TBL> rests, int node)
        {
            if (rests == null) return "";
            return string.Join(", ", rests.Where(r => r.REST_NODE == node).Select(r => CII_REST_TBL.STR_REST_TYPE(r.REST_TYPE)).Distinct().OrderBy(r => r));
        }

        /// <summary>
        /// "Elbow" where a bend element ends at the node, "Reducer" at a reducer's end, "Reducing
        /// Flange" where a rigid meets pipe of two sizes; "" for any other node.
        /// </summary>
        private static string NodeKind(List<CII_EL_TBL> els, int node)
        {
            var at = els.Where(r => r.EL_FROM == node || r.EL_TO == node).ToList();
            if (at.Any(r => r.EL_TO == node && r.EL_BENDAUX > 0)) return "Elbow";
            if (at.Any(r => r.EL_REDAUX > 0)) return "Reducer";
            if (at.Any(r => r.EL_RBAUX > 0) && at.Select(r => r.EL_OD).Distinct().Count() > 1) return "Reducing Flange";
            return "";
        }

        /// <summary>
        /// The support note from the compared node's types to the node's types (each as RestTypes
        /// gives them): one line for the types to be added and one for those to be removed.
        /// </summary>
        private static string SupportNote(string oldTypes, string newTypes)
        {
            if (oldTypes == "") return $"Support type(s)-all, {newTypes} to be added.";
            if (newTypes == "") return $"Support type(s)-all, {oldTypes} to be removed.";
            var olds = oldTypes.Split(new[] { ", " }, StringSplitOptions.None);
            var news = newTypes.Split(new[] { ", " }, StringSplitOptions.None);
            var lines = new List<string>();
            if (news.Except(olds).Any()) lines.Add($"Support type(s), {string.Join(", ", news.Except(olds))} to be added.");
            if (olds.Except(news).Any()) lines.Add($"Support type(s), {string.Join(", ", olds.Except(news))} to be removed.");
            return string.Join("\r\n", lines);
        }

        private static CNG_POINT_TBL NewPoint(int id, string name_sPDF2, string northDir, CII_COOR_TBL coor, int node, int oldNode,
            List<CII_EL_TBL> els, string notesLayout, string notesSupport, string oldTypes, string newTypes)
        {
            // Plant coordinates as the PCF writer turns them: north -X gives east -Z, north -X;
            // otherwise east X, north -Z. EL is Y.
            double east = northDir == "-X" ? -coor.COOR_Z : coor.COOR_X;
            double north = northDir == "-X" ? -coor.COOR_X : -coor.COOR_Z;
            return new CNG_POINT_TBL
            {
                CNG_ID = id,
                CNG_SPDF2 = name_sPDF2,
                CNG_NODE1 = oldNode,
                CNG_NODE2 = node,
                CNG_NODE_SHOW = node.ToString(),
                CNG_EAST = east,
                CNG_NORTH = north,
                CNG_EL = coor.COOR_Y,
                CNG_NOTES_LAYOUT = notesLayout,
                CNG_NOTES_SUPPORT = notesSupport,
                CNG_OLD_TYPEs = oldTypes,
                CNG_NEW_TYPEs = newTypes,
                CNG_CII_COOR_TBL = coor,
                CNG_CII_EL_TBLs = els.Where(r => r.EL_FROM == node || r.EL_TO == node).ToList(),
            };
        }
    }
}
