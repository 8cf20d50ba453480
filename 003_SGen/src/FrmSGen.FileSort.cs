using System.Linq;
using System.Windows;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {
        /// <summary>
        /// 1. isSortperNode => Items are sorted based on nodes
        /// 2. True → use ascending streamline order (by minimum EL_SORT in the branch)
        /// 3. False → use file name order
        /// </summary>
        /// <param name="isSortperNode">Sort streamline order</param>
        public void UpdateFileSort(bool isSortperNode)
        {
            // The counter runs across both passes, so the flow-ordered files get 1..n and the
            // name-ordered leftovers continue from n+1. Example: three joined files get 1, 2, 3,
            // and two unjoined ones get 4 and 5.
            int ii = 0;

            // Reset NODEORDER_INT for all files
            foreach (var nn in this.sGen_3D.REF_FILES_TBLs)
                nn.NODEORDER_INT = 0;

            // ini asc sort
            var sortedFiles = from r1 in this.sGen_3D.REF_FILES_TBLs
                              where !r1.IsEquipment
                              join r2 in
                                  (from gr in this.sGen_3D.CII_EL_TBLs
                                   where gr.EL_REF_AVAIL == true
                                   group gr by gr.EL_REF_FID
                                      into gr
                                      select new { gr.Key, el_sort = gr.Min(r => r.EL_REF_SORT) })
                               on r1.FILE_ID equals r2.Key
                              orderby r2.el_sort ascending
                              select r1;

            // Assign sequence order
            foreach (var nn in sortedFiles.ToList())
            {
                // The join is an inner join, so only non-equipment files with at least one element
                // where EL_REF_AVAIL is true get a number here. Ties on the minimum EL_REF_SORT
                // keep no defined order.
                ii++;
                nn.NODEORDER_INT = ii;
            }

            // Assign remaining streamline files (not already sorted)
            foreach (var ff in
                from rr in this.sGen_3D.REF_FILES_TBLs
                where rr.NODEORDER_INT == 0 && !rr.IsEquipment
                orderby rr.FILE_NAME
                select rr)
            {
                // These are non-equipment files that are still zero after the reset, because no
                // available element referenced them. They are ordered by name after every
                // flow-ordered file.
                ii++;
                ff.NODEORDER_INT = ii;
            }

            // Assign SORT index
            ii = 0;

            // NODEORDER_INT is always recomputed, whichever sort mode is chosen. Equipment files
            // never get a NODEORDER_INT and keep the zero from the reset.
            if (isSortperNode)
            {
                // Sort using streamline order
                foreach (var ff in this.sGen_3D.REF_FILES_TBLs.Where(r => !r.IsEquipment))
                {
                    // SORT copies NODEORDER_INT for pipe files. ii tracks the highest value copied,
                    // so equipment numbers follow every pipe number.
                    ff.SORT = ff.NODEORDER_INT;
                    ii = System.Math.Max(ii, ff.SORT);
                }

                // Sort equipment files last
                foreach (var rr in this.sGen_3D.REF_FILES_TBLs.Where(r => r.IsEquipment).OrderBy(r => r.FILE_NAME))
                {
                    // In both modes, equipment files are numbered after the pipe files and ordered
                    // by name.
                    ii++;
                    rr.SORT = ii;
                }
            }
            else
            {
                // Sort streamline first
                ii = 0;
                // Name order here ignores NODEORDER_INT, so SORT runs 1..n by FILE_NAME.
                foreach (var ff in this.sGen_3D.REF_FILES_TBLs.Where(r => !r.IsEquipment).OrderBy(r => r.FILE_NAME))
                {
                    ii++;
                    ff.SORT = ii;
                }

                // Sort equipment last
                foreach (var rr in this.sGen_3D.REF_FILES_TBLs.Where(r => r.IsEquipment).OrderBy(r => r.FILE_NAME))
                {
                    ii++;
                    rr.SORT = ii;
                }
            }
        }
    }
}
