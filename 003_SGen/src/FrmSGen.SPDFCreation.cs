/*
 * Three window handlers share the form's sGen_3D model and Config_SGen settings. The sPDF menu
 * writes one sPDF per reference-file row into the default folder, sizing each file's view box from
 * its element coordinates. The standard combo switches the element standard and rereads the
 * library tables. The reference-open menu clears any earlier reference model from the 3D plot and
 * hands the chosen files to the C2 report, CII or multi-file loader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Microsoft.Win32;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.S_GenM;
using RalleTro.Tools;
using System.IO;
using HelixToolkit.Wpf;
using System.Windows.Documents;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {
		#region MenuClick - mnuCreatesPDFsforOpendISOSources_Click
		private void mnuCreatesPDFsforOpendISOSources_Click(object sender, RoutedEventArgs e)
        {
            string folder_sPDF = Config_SGen.DFOLDER;
            // The sPDF is named after the current sketch when there is one, else after FILE_NAME2.
            string SPDFName(REF_FILES_TBL r) => (r.SKETCH_CURRENT_PATH != "" ? Path.GetFileNameWithoutExtension(r.SKETCH_CURRENT_NAME) : r.FILE_NAME2) + ".sPDF";
            // The query is deferred, so the file-in-use test runs once for Count() and again when
            // String.Join lists the names.
            var cfps  = from r in sGen_3D.REF_FILES_TBLs
                        let nm = SPDFName(r)
                        where MyFunctions.IsFileExistsAndInUsebyOther(Path.Combine(folder_sPDF, nm))
                        select nm;
			// If any target sPDF is held open elsewhere, the handler stops before anything is
			// written, so no file is left half-updated.
			if (cfps.Count() > 0)
            {
                string msg = "Please close following files from other progam.\r\n" +
                             "Then, try again.\r\n";
                msg += String.Join("\r\n", cfps);
                MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Rows with an empty SKETCH_CURRENT_PATH have no sketch to draw from, so their sPDFs
            // are created blank; cancelling the prompt aborts the whole run.
            var fills = (from r in sGen_3D.REF_FILES_TBLs
                           where r.SKETCH_CURRENT_PATH == ""
                           orderby r.FILE_NAME2
                           select r.FILE_NAME).ToList();

            if (fills.Count() > 0)
            {
                string msg = "Do you want to create blank sPDFs for following ISO Sources for future use?\r\n";
                msg += String.Join("\r\n", fills);
                MessageBoxResult result = MessageBox.Show(msg, "Warning", 
                    MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result != MessageBoxResult.OK) return;
            }

            List<string> jobnos = sGen_3D.GetJobNos();
			List<VBOX> vBOXs = new List<VBOX>();
            // Inner joins pair each element with its start and end coordinate rows; an element
            // whose EL_FROM or EL_TO node has no coordinate row is dropped.
            var elsts = from r1 in sGen_3D.CII_EL_TBLs
                        join r2 in sGen_3D.CII_COOR_TBLs
                        on r1.EL_FROM equals r2.COOR_NODE
                        join r3 in sGen_3D.CII_COOR_TBLs
                        on r1.EL_TO equals r3.COOR_NODE
                        select new { 
							RIDn = r1.EL_REF_FID, 
							ELIDn = r1.EL_ID, 
							ODn = r1.EL_OD,
							TOn = r1.EL_TO,
                            PSIZEn = r1.EL_REF_PSIZE,
                            X1 = r2.COOR_X,
                            Y1 = r2.COOR_Y,
                            Z1 = r2.COOR_Z,
                            X2 = r3.COOR_X,
                            Y2 = r3.COOR_Y,
                            Z2 = r3.COOR_Z,
							VX = r1.EL_REF_VX,
                            VY = r1.EL_REF_VY,
                            VZ = r1.EL_REF_VZ,
                        };
            foreach (var gr in elsts)
            {
                // One box per element, tagged with its reference-file id; these serve as the
                // fallback when a file's overall box has zero volume.
                VBOX vBOX = new VBOX(NorthDir, gr.RIDn, gr.ELIDn, gr.PSIZEn.PSize_NPS_INCH(),
							 new Point3D(gr.X1, gr.Y1, gr.Z1),
                             new Point3D(gr.X2, gr.Y2, gr.Z2), gr.ODn, gr.TOn);
                vBOXs.Add(vBOX); // 모두넣고
			}
			// Each reference row is handled on its own: build an SPDF, give it a view box, write
			// it, then point the row at the new file.
			foreach (REF_FILES_TBL rEF_FILES_TBL in sGen_3D.REF_FILES_TBLs)
            {
                string src = Path.Combine(folder_sPDF, rEF_FILES_TBL.FILE_NAME);
                string ftnm = SPDFName(rEF_FILES_TBL);
                string trg = Path.Combine(folder_sPDF, ftnm);
                SPDF spdf = new SPDF(rEF_FILES_TBL.SKETCH_CURRENT_PATH);
                spdf.FILE_ID = rEF_FILES_TBL.FILE_ID;
                spdf.Company = MyLicense.Company.ToString();
                spdf.NorthDir = NorthDir;
                spdf.UpdateLineNo5(sGen_3D.CII_EL_TBLs.Where(r => r.EL_REF_FID
                             == rEF_FILES_TBL.FILE_ID) .ToList(), true);
                // 수직체적 구하기
                int els_cnt = sGen_3D.CII_EL_TBLs.Where(r => r.EL_REF_FID == rEF_FILES_TBL.FILE_ID).Count();
				if (els_cnt != 0)
                {
                    // el로 부터 nodes
                    List<int> nODEs = sGen_3D.CII_EL_TBLs.Where(r => r.EL_REF_FID == rEF_FILES_TBL.FILE_ID)
                                    .Select(r => r.EL_FROM).Union(sGen_3D.CII_EL_TBLs
                                    .Where(r => r.EL_REF_FID == rEF_FILES_TBL.FILE_ID)
                                     .Select(r => r.EL_TO)).Distinct().ToList();
                    double xmin = 0; double xmax = 0; double zmin = 0; double zmax = 0;
                    // The horizontal axes depend on NorthDir. For a node at X=10, Z=3, "-Z" gives
                    // x=10 and z=-3, while any other value gives x=-3 and z=-10. Y stays vertical
                    // in both cases.
                    if (NorthDir == "-Z")
                    {
                        xmin = sGen_3D.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Min(r => r.COOR_X);
                        xmax = sGen_3D.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Max(r => r.COOR_X);
                        zmin = sGen_3D.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Min(r => -r.COOR_Z);
                        zmax = sGen_3D.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Max(r => -r.COOR_Z);
                    }
                    else
                    {
                        xmin = sGen_3D.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Min(r => -r.COOR_Z);
                        xmax = sGen_3D.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Max(r => -r.COOR_Z);
                        zmin = sGen_3D.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Min(r => -r.COOR_X);
                        zmax = sGen_3D.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Max(r => -r.COOR_X);
                    }
                    // The Y bounds pass through ToInt32 before being stored as doubles, unlike the
                    // X and Z bounds.
                    double ymin = sGen_3D.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Min(r => r.COOR_Y).ToInt32();
                    double ymax = sGen_3D.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Max(r => r.COOR_Y).ToInt32();

                    spdf.VBox = new VBOX(NorthDir, xmin, xmax, zmin, zmax, ymin, ymax);
					// A zero volume, such as when every node lies in one plane, makes the box fall
					// back to the per-element boxes that belong to this file.
					if (spdf.VBox.Volumn == 0)
					{
						spdf.VBox.Update (vBOXs.Where(r=>r.F_ID == rEF_FILES_TBL.FILE_ID).ToList());
					}
				}
                // Spec tables and key flags are passed only when line specs were loaded; otherwise
                // every table is null and every flag false.
                if (sGen_3D.S_LINE_SPEC_TBLs != null && sGen_3D.S_LINE_SPEC_TBLs.Count > 0)
                {
                    spdf.PRJ_NAME = lblPRJNO.Content.ToString();
                    spdf.Creat(src, folder_sPDF, ftnm, 
                                   sGen_3D.S_LINE_SPEC_TBLs,
                                   sGen_3D.S_PIPE_SPEC_TBLs, 
                                   sGen_3D.S_INSUL_SPEC_TBLs,
                                   LIB_MATL_TBL.DB_MATL_TBLs,
                                   sGen_3D.IsAreaUsedAsKey, sGen_3D.IsPipeSpecUsedAsKey, false);
                }
                else 
                {
                    spdf.Creat(src, folder_sPDF, ftnm, 
                                   null,
                                   null, 
                                   null,
                                   null,
                                   false, false, false);
                }
                // Both path fields now name the new sPDF, so on a later run SPDFName takes the
                // sketch-name branch for this row.
                rEF_FILES_TBL.sPDF = spdf;
                rEF_FILES_TBL.FILE_PATH = trg;
                rEF_FILES_TBL.SKETCH_CURRENT_PATH = trg;
			}
            // 동일한 파일이 있으면 이것이 ISO이다라고 표
            SPDF.UpdateIsISOforMultiple(sGen_3D.REF_FILES_TBLs.Select(r => (SPDF)r.sPDF).ToList());

            // Config_SGen.FILE_TYPE is set only once every row has been written, so a run that
            // stops at either warning leaves it unchanged.
            Config_SGen.FILE_TYPE = "SPDF";
            // The count is the number of reference rows, because every row gets a file, the blank
            // ones included.
            MessageBox.Show(sGen_3D.REF_FILES_TBLs.Count.ToString() +
                            " sPDF files have been created at [" + folder_sPDF + "].",
                            "Confirmation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            
            lstFILE.Items.Refresh();
            AdjustColumnWidthforlistFILE();
        }
		#endregion

		#region StandardDropDownList_Change
		/// <summary>
		/// The guard stops the handler from touching the libraries before a model exists.
		/// </summary>
		private void cmbStandard_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			if (sGen_3D == null) return;
			// Only an item text ending in ": JIS" selects JIS; any other selection falls back to
			// ANSI.
			if (cmbStandard.SelectedItem.ToString().EndsWith(": JIS"))
            {
                EL_PRITERO.GSTD = GSTDs.JIS;
            }
            else 
            {
                EL_PRITERO.GSTD = GSTDs.ANSI;
            }
            // The chosen standard is saved to the configuration as the enum name, "JIS" or "ANSI".
            Config_SGen.STANDARD = EL_PRITERO.GSTD.ToString();
            // The rb and material tables are reread for the licensed company after GSTD has been
            // set, and the C2 version display is refreshed last.
            LIB_RB_TBL.Read(LIB_RB_TBL.DB_RB_TBLs, MyLicense.Company);
            // rb로 구성
            LIB_MATL_TBL.Read(LIB_MATL_TBL.DB_MATL_TBLs, MyLicense.Company);

            // C2 Version 표시
            AdjustC2Versions(MyLicense.Company);
		}
		#endregion

		#region MenuClick - mnuOpenCIIforRev_Click
		/// <summary>
		/// Two menu items share this handler, and the sender's name picks the run mode.
		/// </summary>
		private void mnuAppendRef_Click(object sender, RoutedEventArgs e)
        {
            // A null sender, or a sender that is not a MenuItem, counts as a normal open.
            if (sender != null && sender.GetType() == typeof(MenuItem) && 
                (sender as MenuItem).Name == "mnuOpenCIIforRev")
            {
                SGenRunMode = SGenRunModes.Revise_CII;
            }
			else
			{
				SGenRunMode = SGenRunModes.Normal;
			}
			// progressbar 리셋
			pbProgress.Value = 0d;
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Multiselect = true;
			// The dialog opens in the last reference folder; ReturnDefaultFolderifNotExists
			// handles a folder that is no longer there.
			dialog.InitialDirectory = Config_SGen.DFOLDER_REF.ReturnDefaultFolderifNotExists();
			if (SGenRunMode == SGenRunModes.Revise_CII)
			{
				dialog.Filter = "CII (*.cii)|*.cii";
				dialog.Title = "Open a cii File for Revision";
			}
            else
            {
                dialog.Filter = "C2 Report (*.out)|*.out|CII (*.cii)|*.cii|ISO Sources (*.pcf, *.idf)|*.pcf;*.idf|sPDF Files(*.spdf)|*.spdf";
                dialog.Title = "Open Files for Reference Model";
            }
            // The saved filter index is applied only while it is below the pair count plus one.
            // With the four-pair normal filter, eight pieces give a limit of 5, so indexes 1 to 4
            // pass; the single-pair CII filter allows only 1.
            if (Config_SGen.FILE_TYPE_REF_NUM.ToInt32() < dialog.Filter.Split2("|").Count() / 2 + 1)
            {
				dialog.FilterIndex = Config_SGen.FILE_TYPE_REF_NUM.ToInt32();
			}
			bool? diares = dialog.ShowDialog();
            if (diares == true)
            {
                // Before a new reference model loads, the visuals of the previous one are taken
                // off the viewport so the old and new models are not drawn together.
                if (frmSGenPlot != null && (sGenM != null || sGen_CII != null))
                {
                    // An sGenM model is drawn with line visuals: L3D for elements and L3Ds for
                    // supports.
                    if (sGenM != null)
                    {
                        foreach (EL_PRITERO eL_PRITERO in sGenM.EL_3DMs)
                        {
							frmSGenPlot.MainViewPort.Children.Remove(eL_PRITERO.L3D);

						}
                        // load case 수행후 SUPP_PRITERO
                        foreach (SUPP_PRITERO sUPP_PRITERO in sGenM.SUPP_3DMs)
                        {
                            foreach (LinesVisual3D lv in sUPP_PRITERO.L3Ds)
                            {
                                frmSGenPlot.MainViewPort.Children.Remove(lv);
                            }
                        }
						sGenM = null;
                    }
                    // An sGen_CII model is drawn with meshes (V3D and V3Ds), and its reference
                    // nodes carry text visuals that must be removed as well.
                    if (sGen_CII != null)
                    {
                        foreach (EL_PRITERO eL_PRITERO in sGen_CII.EL_3DMs)
                        {
                            frmSGenPlot.MainViewPort.Children.Remove(eL_PRITERO.V3D);
                        }
                        // load case 수행후 SUPP_PRITERO
                        foreach (SUPP_PRITERO sUPP_PRITERO in sGen_CII.SUPP_3DMs)
                        {
                            foreach (MeshSupport3D mv in sUPP_PRITERO.V3Ds)
                            {
                                frmSGenPlot.MainViewPort.Children.Remove(mv);
                            }
                        }
                        foreach (NODE_3D nD in frmSGenPlot.nODE_3Ds.Where(r=>r.IsRef)) 
                        {
                            frmSGenPlot.MainViewPort.Children.Remove(nD.T_V3D);
                        }
						sGen_CII = null;
					}
				}
                
				// The filter index and folder are stored so the next dialog opens where this one
				// left off.
				Config_SGen.FILE_TYPE_REF_NUM = dialog.FilterIndex.ToString();
                Config_SGen.DFOLDER_REF = Path.GetDirectoryName(dialog.FileNames[0]);
				sPDFs_Ref = null;
				// The loader is chosen from sGen_3D.ReferenceFileType, not from the dialog filter.
				// OUT and CII read only dialog.FileName, which is the first file selected; every
				// other type passes the whole selection.
				switch (sGen_3D.ReferenceFileType)
                {
                    case FileTypes.OUT:
                        sGen_CII = new SGen(Config_SGen);
                        sGen_CII.SourceFileType = FileTypes.OUT;
                        proceedC2Report(dialog.FileName, null, false);
                        break;
                    case FileTypes.CII:
                        string sgwr = "";
                        // Revising through a CII file only shows an informational notice, and
                        // loading then carries on as normal.
                        if (SGenRunMode == SGenRunModes.Revise_CII) sgwr = "Revising cii has not been fully developed yet.\r\nPlease share the cii file if it doesn't work.\r\nEmail to support@mail.example";
                        if (sgwr != "") MessageBox.Show(sgwr, "Warning", MessageBoxButton.OK, MessageBoxImage.Information);
						sGen_CII = new SGen(Config_SGen);
                        sGen_CII.SourceFileType = FileTypes.CII;
                        proceedCII(dialog.FileName);
                        break;

                    default:
                        proceedsPDFsAsync(dialog.FileNames.ToList());
                        break;
                }
            }
        }
		#endregion
	}
}
