/*
 * Extra state and settings for a WPF window, kept in one piece of a partial class. Assigning
 * SGenRunMode drives the window's controls. SGen29 enables a set of options, and also the plot
 * window's coordinate checkbox when a plot window exists. SGen3D calls ResetforSGen3D first and
 * then disables those same options. Any other mode leaves the controls unchanged, and every
 * assignment refreshes the title. IsMixedISOSource reports a mixed source whenever the second SGen
 * field is set.
 */
using System.Collections.Generic;
using System.Windows;
using RalleTro;
using RalleTro.S_GenM;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {
        #region Additional Feature
        public List<SPDF> sPDFs_Ref { get; set; }

        public bool isbyUser { get; set; } = false;
        private S_Gen.SGen sGen_3D;
        private S_Gen.SGen sGen_3D2;
        public SGenM sGenM;
        public S_Gen.SGen sGen_CII;
        public FrmSGenPlot frmSGenPlot;
        public bool IsTestMode
        {
            get
            {
                return isTestMode;
            }
            set
            {
                isTestMode = value;

            }
        }
        private const string toolTip = "Press [Enter] to accept the value.";
        #endregion
        #region Additional Configurations
        public string NorthDir
        {
            // Read from Config_SGen on each access rather than cached.
            get { return this.Config_SGen.NORTH_DIR; }
        }

        public SGenRunModes SGenRunMode
        {
            get { return sGenRunMode; }

            set
            {
                sGenRunMode = value;


                if (sGenRunMode == SGenRunModes.SGen29)
                {
                    // frmSGenPlot is null when no plot window is open, so its checkbox is touched
                    // only if present.
                    if (frmSGenPlot != null) frmSGenPlot.chkViewCoord.IsEnabled = true;

                    chkSmartSSUpdate.IsEnabled = true;
                    chkSortperNode.IsEnabled = true;
                    grpCutOffOptions.IsEnabled = true;
                    cmdAppendReference.IsEnabled = true;
                    tbEquipment.IsEnabled = true;
                }
                else if (sGenRunMode == SGenRunModes.SGen3D)
                {
                    ResetforSGen3D();

                    chkSmartSSUpdate.IsEnabled = false;
                    chkSortperNode.IsEnabled = false;
                    grpCutOffOptions.IsEnabled = false;
                    cmdAppendReference.IsEnabled = false;
                    tbEquipment.IsEnabled = false;

                }

                // Runs for every mode, including modes neither branch handles.
                UpdateTitle();
            }
        }


        public List<CNG_POINT_TBL> CNG_POINT_TBLs { get; set; } = new List<CNG_POINT_TBL>();
        public string OutorCIIPath { get; set; } = "";

        public bool IsMixedISOSource
        {
            get
            {
                // Depends only on sGen_3D2; a set sGen_3D alone gives false.
                if (sGen_3D2 != null) return true; else return false;
            }
        }
        #endregion
    }
}
