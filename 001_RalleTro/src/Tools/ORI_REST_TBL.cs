/*
 * Holds one restraint record for a node: REST_FID, node number, tags, type codes, X, Y and Z
 * values, REST_PSIZEN, and three REST_EL_V components.
 */
using System.Collections.Generic;

namespace RalleTro.Tools
{
    public class ORI_REST_TBL
    {
        public int REST_FID { get; set; } = 0;
        public int REST_NODE { get; set; } = 0;

        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them without creating
        /// them first.
        /// </summary>
        public List<string> REST_TAGs { get; set; } = new List<string>();

        public List<int> REST_TYPEs { get; set; } = new List<int>();
       
        public double REST_X { get; set; } = 0.0;

        public double REST_Y { get; set; } = 0.0;

        public double REST_Z { get; set; } = 0.0;

        public double REST_PSIZEN { get; set; } = 0.0;

        public double REST_EL_VX { get; set; } = 0.0;

        public double REST_EL_VY { get; set; } = 0.0;

        public double REST_EL_VZ { get; set; } = 0.0;
    }
}
