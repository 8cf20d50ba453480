/*
 * For a stressed sPDF, refills the support loads grid from its input load tables once they have
 * been updated with its support load tables; with option 2 the group is sized and shown only when
 * the grid has rows, and for an unstressed sPDF the group is hidden.
 */
using RalleTro;
using System.Windows;

namespace SPDFViewer
{
    public partial class FrmSPDFViewer
    {
        private void updateGARNEMEXSupportLoads(SPDF sPDF, int option) // 0: Move, 2: Show
        {
            if (sPDF == null) return;

            if (sPDF.IsStressed)
            {
                this.grdLoads.Items.Clear();
                // The grid is cleared first, so an sPDF with no support load rows leaves it empty.
                if (sPDF.INPUT_SLOAD_TBLs.Count > 0)
                {
                    // Both tables are passed by reference, so the call may replace the sPDF's own
                    // lists.
                    SPDF.Update_LOADS_TBLs_with_SLOADS_TBLs(ref sPDF.INPUT_LOADS_TBLs, ref sPDF.INPUT_SLOAD_TBLs);
                    foreach (var item in sPDF.INPUT_LOADS_TBLs)
                    {
                        this.grdLoads.Items.Add(item);
                    }
                }
                // Any other option refills the grid but leaves the group's width and visibility as
                // they were.
                if (option == 2)
                {
                    this.GARNEMEXSupportLoadsWidth();
                    if (this.grdLoads.Items.Count > 0)
                    {
                        this.grpGARNEMEXSupportLoads.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.grpGARNEMEXSupportLoads.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                this.grpGARNEMEXSupportLoads.Visibility = Visibility.Collapsed;
            }
        }
    }
}
