/*
 * Shows or hides the 3D models of supports and piping elements in the window's viewport. Both
 * methods first remove their current models from MainViewPort and optionally clear the cached
 * list. When showing, they rebuild the list only if it is empty, then add each model back, so a
 * cached list is reused across toggles.
 */
using RalleTro;
using RalleTro.S_GenM;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSGenPlot.xaml
    /// </summary>
    public partial class FrmSGenPlot : Window
    {
        public void Show_Supports_SGenM(List<SPDF> sPDFs, SGenM sGenM, bool isToReCreate, bool isShow)
        {

            // With no model nothing is removed, so any support visuals already shown stay.
            if (sGenM == null) return;


            foreach (var item in sGenM.SUPP_3DMs)
            {
                foreach (var item1 in item.L3Ds)
                {

                    
                    MainViewPort.Children.Remove(item1);

                }



            }



            if (isToReCreate)
            {
                // Clearing comes after removal, so the old visuals leave the viewport before the
                // list loses its references to them.
                sGenM.SUPP_3DMs.Clear();

            }

            if (isShow)
            {
                if ((sGenM.SUPP_3DMs.Count()) == 0)
                {
                    foreach (SPDF sPDF in sPDFs)
                    {

                        bool isReflective = true;
                        bool IsSoft = true;
                        int siteID = 1;
                        bool isDrawCaseLabel = false;
                        Level level = null;
                        VSection VSection = null;
                        List<int> CASES_SEQs = null;
                        double _trueScale = 1;
                        VBOX VBOX = null;

                        // Each SPDF builds supports into its own sGenM, with scale 1 and null
                        // level, section, case and box arguments; the results are gathered into
                        // this sGenM.
                        PlotTools.Create_Supports3D_sGenM(sPDF.sGenM, sPDF, isReflective, IsSoft, siteID, isDrawCaseLabel, level, VSection, CASES_SEQs, _trueScale, VBOX);

                        sGenM.SUPP_3DMs.AddRange(sPDF.sGenM.SUPP_3DMs);

                    }
                }

                foreach (var item in sGenM.SUPP_3DMs)
                {
                    foreach (var item1 in item.L3Ds)
                    {


                        MainViewPort.Children.Add(item1);

                    }



                }
            }

        }
        public void Show_Elements_SGen3D(SGenRunModes sGenRunMode, bool isToReCreate, bool isShow)
        {


            if (sGen_3D.EL_3Ds.Count() > 0)
            {
                // Elements with FILE_ID -10, -100 or -101 are filtered out of both removal and
                // adding, so this method leaves their viewport state unchanged.
                foreach (var item in sGen_3D.EL_3Ds.Where(r => !new int[] { -10, -100, -101 }.Contains(r.FILE_ID)))
                {
                    MainViewPort.Children.Remove(item.V3D);
                }
            }


            if (isToReCreate)
            {
                sGen_3D.EL_3Ds.Clear();

            }

            if (isShow)
            {
                if ((sGen_3D.EL_3Ds.Count()) == 0)
                {

                    // Runs when isToReCreate cleared the list or when it was never filled.
                    sGen_3D.Create_Elements3D_For_Piping(sGenRunMode);
                }

                foreach (var item in sGen_3D.EL_3Ds.Where(r => !new int[] { -10, -100, -101 }.Contains(r.FILE_ID)))
                {
                    MainViewPort.Children.Add(item.V3D);
                }

            }
        }
    }
}
