/*
 * Derives a module's plan and elevation bounds from the model's node coordinates and fills a
 * ModuleDefineTable with them. It then appends one StrSteel per member to a list the caller owns.
 * The northDir string picks which of X and Z, and which signs, feed the east and north bounds;
 * elevation always comes from Y.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.OpenSTAAD {

    public partial class STAADModel {
        /// <summary>
        /// Returns false, with moduleDefineTable left null, when Nodes is empty. strSteels must be
        /// non-null and is only appended to, never cleared, so repeated calls accumulate entries.
        /// </summary>
        public bool Create_ModuleDefineTable_StrSteels_BU(string name, string northDir, List<RalleTro.Steel.StrSteel> strSteels, out ModuleDefineTable moduleDefineTable) {
            bool result = false;

            moduleDefineTable = null;

            // Example with X in 0..10 and Z in 2..5: for "-X", East1 = -10, North1 = 0, East2 =
            // -5, North2 = -2; for any other value, East1 = -5, North1 = -2, East2 = 0, North2 =
            // 10.
            if (Nodes.Count() != 0) {
                // mddl
                double start_Elev = northDir == "-X"
                        ? -Nodes.Max(r => r.CoordPoint.X)
                        : -Nodes.Max(r => r.CoordPoint.Z),
                        start_North = northDir == "-X"
                        ? -Nodes.Min(r => r.CoordPoint.X)
                        : -Nodes.Min(r => r.CoordPoint.Z),
                        end_Elev = northDir == "-X"
                        ? -Nodes.Max(r => r.CoordPoint.Z)
                        : Nodes.Min(r => r.CoordPoint.X),
                        end_North = northDir == "-X"
                        ? -Nodes.Min(r => r.CoordPoint.Z)
                        : Nodes.Max(r => r.CoordPoint.X),
                        start_EL = Nodes.Min(r => r.CoordPoint.Y),
                        end_EL = Nodes.Max(r => r.CoordPoint.Y);
                // ELs holds exactly two values: the lowest node Y, then the highest.
                List<double> EL_PRITERO = new List<double> { start_EL, end_EL };
                // The end values are the maximum-side east and north bounds (East2, North2), the
                // start values the minimum side.
                moduleDefineTable = new ModuleDefineTable(RalleTro.Tools.EL_PRITERO.NorthDir)
                {
                    Name = name, ModuleOrgin = ModuleOrigins.PerSTAAD, IsPerModuleNo = false,
                    East2 = end_Elev, East1 = start_Elev, North2 = end_North, North1 = start_North,
                    ELs = EL_PRITERO
                };

                // str_steel
                foreach(var m in Members) {                                       
                    // Add appends, so Last() returns the new entry; its fields are then copied
                    // from the member, and Name is the ID's string form.
                    strSteels.Add(new());
                    var strSteel = strSteels.Last();
                    strSteel.Module = name;
                    strSteel.North1 = m.North1;
                    strSteel.North2 = m.North2;
                    strSteel.East1 = m.East1;
                    strSteel.East2 = m.East2;
                    strSteel.Elev1 = m.Elev1;
                    strSteel.Elev2 = m.Elev2;
                    strSteel.Size = m.SecName;
                    strSteel.BetaDeg = m.BetaDeg;
                    strSteel.ID = m.ID;
                    strSteel.Name = m.ID.ToString();
                }
                result = true;
            }
            return result;
        }
    }
}
