/*
 * Builds piping 3D elements for every segment whose header type is not an equipment part, passing
 * their ids and the run mode to the list-taking overload.
 */
using RalleTro.Tools;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SqlTypes;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Media.Media3D;


namespace S_Gen
{
    public partial class SGen
    {
        public void Create_Elements3D_For_Piping(SGenRunModes sGenRunMode)
        {
            // Ids keep the order of REF_SEGM_TBLs, and an empty table yields an empty list.
            List<int> SEGM_IDs = (from r in REF_SEGM_TBLs where r.SEGM_HEADERTYPE != SEGM_HTYPES.EQUIPMENT_PART select r.SEGM_ID).ToList();

            Create_Elements3D_For_Piping(SEGM_IDs, sGenRunMode);
        }
    }
}
