using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using RalleTro.Steel;

namespace RalleTro.OpenSTAAD
{

    public static partial class OpenStaadReader
    {
        /// <summary>
        /// Builds a STAADModel from the model open in a running STAAD.Pro through late-bound COM:
        /// members first, then plates, then node coordinates for every referenced or listed node
        /// id.
        /// </summary>
        public static STAADModel ReadActiveModel()
        {
            // Expected ProgID for STAAD.Pro OpenSTAAD
            dynamic os = Marshal.GetActiveObject("StaadPro.OpenSTAAD");
            // Marshal.GetActiveObject throws a COMException when no instance is registered, so
            // this check covers only a null return.
            if (os == null)
                throw new InvalidOperationException("OpenSTAAD 연결 실패: STAAD.Pro가 실행 중이며 모델이 열린 상태인지 확인하세요.");

            dynamic geom = null;
            // Any exception reading Geometry is swallowed here so that the failure is reported
            // through the message below.
            try { geom = os.Geometry; } catch { }
            if (geom == null)
                throw new InvalidOperationException("Geometry 인터페이스를 가져오지 못했습니다.");

            var model = new STAADModel(true);

            // ===== Members (Beams): robust enumeration (handles sparse IDs) =====
            // Many STAAD models do not have contiguous member IDs. Iterating 1..N can miss members.
            int memberCount = geom.GetMemberCount();

            // Scan a wider ID range to catch sparse IDs. Continue until we collected all.
            for (int id = 1; id <= memberCount + 200; id++)
            {
                // Incidence ids of 0 mean "not found"; such members are skipped rather than added
                // with empty ends.
                int n1 = 0, n2 = 0;
                if ((bool)OpenStaadReader.TryMemberIncidence(geom, id, ref n1, ref n2))
                {
                    if (n1 != 0 && n2 != 0)
                    {
                        // End nodes are read on demand; a member whose end coordinates cannot be
                        // resolved is skipped.
                        var node1 = (SteelNode)GetOrReadNode(model, geom, os, n1);
                        var node2 = (SteelNode)GetOrReadNode(model, geom, os, n2);
                        if (node1 == null || node2 == null) continue;
                        model.Members.Add(new SteelMember3D(model.NorthDir,
                            id, id.ToString(), "",
                            node1,
                            node2,
                            BeamTypes.TBD, 0.0, false, true, false));
                        // Stops early once the expected count is reached; otherwise the scan runs
                        // to memberCount + 200, e.g. 350 ids for 150 members.
                        if (model.Members.Count == memberCount) break;
                    }
                }
            }
            
            // Runs only when the ID scan found no members at all; its result is not used further.
            if(model.Members.Count == 0) {
                // last-resort: query by input file
                bool okMem = (bool)OpenStaadReader.TryPopulateMembersFromActiveInputFile(os, geom, model);
            }


            // ===== Plates (Slabs/Shells): robust enumeration (handles sparse IDs) =====
            int plateCount;
            {
                object raw = OpenStaadReader.SafeGet(geom, "GetLastPlateNo");
                // A missing or non-numeric GetLastPlateNo gives 0, so no plates are read.
                plateCount = OpenStaadReader.ToInt(raw, 0);
            }

            for (int id = 1; id <= plateCount; id++)
            {
                int p1 = 0, p2 = 0, p3 = 0, p4 = 0;
                if ((bool)OpenStaadReader.TryPlateIncidence(geom, id, ref p1, ref p2, ref p3, ref p4))
                {
                    // Zero ids are dropped so that triangles (three nodes) and quads (four nodes)
                    // both remain; fewer than three nodes is not a usable shell.
                    var nodes = new[] { p1, p2, p3, p4 }.Where(v => v != 0).ToArray();
                    if (nodes.Length >= 3)
                    {
                        model.Shells.Add(new STAADShell { Id = id, Nodes = nodes });
                    }
                }
            }

            // ===== Nodes =====
            // build referenced node set
            var referencedNodeIds = new HashSet<int>();
            foreach (var m in model.Members) { referencedNodeIds.Add(m.N1); referencedNodeIds.Add(m.N2); }
            foreach (var sh in model.Shells) if (sh.Nodes != null) foreach (var nid in sh.Nodes) referencedNodeIds.Add(nid);

            // query coordinates from OpenSTAAD
            foreach (var nid in referencedNodeIds) GetOrReadNode(model, geom, os, nid);

            // Adds nodes that no member or plate references, using the same lookup order.
            foreach (var nid in OpenStaadReader.CollectAllNodeIds(os, geom)) GetOrReadNode(model, geom, os, nid);

            // fallback: enumerate all node ids from OpenSTAAD API
            if (model.Nodes.Count == 0 && (model.Members.Count > 0 || model.Shells.Count > 0))
            {
                // This pass runs only when elements exist but no coordinates were found at all.
                int maxNodeId;
                try
                {
                    object geomRaw = OpenStaadReader.SafeGet(geom, "GetLastNodeNo");
                    maxNodeId = OpenStaadReader.ToInt(geomRaw, 0);
                    if (maxNodeId <= 0)
                    {
                        object rawMax = OpenStaadReader.SafeGet(os, "GetLastNodeNo");
                        maxNodeId = OpenStaadReader.ToInt(rawMax, 0);
                    }

                    // Some OpenSTAAD versions return 0 for GetLastNodeNo() even when nodes exist.
                    // In that case, keep Nodes empty rather than failing.
                    if (maxNodeId > 0)
                    {
                        // The catch below turns any failure in this pass, including ones from the
                        // lookups, into a single message about node coordinates.
                        for (int id = 1; id <= maxNodeId; id++) GetOrReadNode(model, geom, os, id);
                    }
                }
                catch { throw new InvalidOperationException("노드 좌표를 가져오지 못했습니다. STAAD에서 모델을 저장/분석 후 다시 시도하거나 STAAD/Visual Studio를 동일 권한(관리자 권장)으로 실행해 보세요."); }
            }


            return model;
        }

        /// <summary>
        /// The model's node of that number, read from OpenSTAAD and added when it is not there
        /// yet; null when no lookup resolves it.
        /// </summary>
        private static SteelNode GetOrReadNode(STAADModel model, dynamic geom, dynamic os, int nid)
        {
            // Skips ids already present so each node number appears once.
            var node = model.Nodes.FirstOrDefault(r => r.No == nid);
            if (node != null) return node;
            double x, y, z;
            // Tries the Geometry object first, then the separate X/Y/Z form, then the root
            // object; a node none of them resolves is left out.
            if (OpenStaadReader.TryGetNodeXYZ_ObjectRefs(geom, nid, out x, out y, out z) || OpenStaadReader.TryGetNodeXYZ_FallbackXYZ(geom, nid, out x, out y, out z) || OpenStaadReader.TryGetNodeXYZ_ObjectRefs(os, nid, out x, out y, out z))
            {
                node = new SteelNode() { No = nid, CoordPoint = new System.Windows.Media.Media3D.Point3D(x, y, z) };
                model.Nodes.Add(node);
            }
            return node;
        }
    }
}
