/*
 * Keeps one segment file and its stress-sketch PDF on disk, with the sketch named after the file's
 * ORDER as a three-digit prefix on its original name. Setting ORDER renames the sketch that is
 * already attached. UpdateStressSketch pairs a list of files with sketches in a folder and renames
 * them in one pass, and RecoverStressSketch moves them back to their original names. Both static
 * methods pick their mode from the extension of the first file's name. In .SPDF mode the attached
 * SPDF object and the shared REF_FILES_TBLs rows are updated; otherwise the *.pdf files in the
 * folder are matched by name. SORT reads, and IsSelected writes, items of the owning SGen that
 * carry the same FILE_ID, so sGen must be set before they are used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using RalleTro.Extensions;
using RalleTro.Tools;
using System.IO;
using RalleTro;

namespace S_Gen
{
    public class SegFile
    {
        public static bool IsSmartSSUpdate = true;  // When ISO File renaming, StressSketch files will be renamed too.
        public bool IsValid = true;  // No Deleted
        /// <summary>
        /// Starts at -2 and is the key matched against the FILE_ID of EL_3D and SUPP_3D items in
        /// SORT and IsSelected.
        /// </summary>
        public int FILE_ID = -2;
        private string fILE_NAME;
        private int oRDER = 0;
        private bool isSelected = false;
        public SGen sGen;
        public SPDF sPDF;

        public SegFile(SGen _sgen)
        {
            sGen = _sgen;
        }
        
        /// <summary>
        /// The setter upper-cases every value, so comparisons against FILE_NAME work on upper case;
        /// assigning null throws, because ToUpper is called on the value.
        /// </summary>
        public string FILE_NAME
        {
            get
            {
                return fILE_NAME;
            }
            set
            {
                fILE_NAME = value.ToUpper();
            }
        }
        /// <summary>
        /// Name without its extension, or an empty string while FILE_NAME is unset; for example
        /// 'A-01.PDF' gives 'A-01'.
        /// </summary>
        public string FILE_NAME2
        {
            get
            {
                if (FILE_NAME != null) return Path.GetFileNameWithoutExtension(FILE_NAME);
                else return "";
            }
        }
        public string SKETCH_CURRENT_PATH { get; set; } = "";
        /// <summary>
        /// Upper-cased file name of SKETCH_CURRENT_PATH with '.SPDF' written back as '.sPDF', so
        /// 'x\007_a.spdf' gives '007_A.sPDF'; 'n/a' marks that no sketch is attached and is the
        /// value the two original-name properties test.
        /// </summary>
        public string SKETCH_CURRENT_NAME
        {
            get
            {
                if (!string.IsNullOrEmpty(SKETCH_CURRENT_PATH))
                {
                    return Path.GetFileName(SKETCH_CURRENT_PATH).ToUpper().Replace(".SPDF", ".sPDF");
                }
                else
                {
                    return "n/a";
                }
            }
        }
        /// <summary>
        /// Derived from the current name through GetOriginalISOName; empty when no sketch is
        /// attached.
        /// </summary>
        public string SKETCH_ORIGINAL_NAME
        {
            get
            {
                if (SKETCH_CURRENT_NAME != "n/a")
                {
                    return SKETCH_CURRENT_NAME.GetOriginalISOName();
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Original name placed in the current sketch's folder; the ORDER setter uses it as a
        /// fallback source, and RecoverStressSketch uses it as the restore target.
        /// </summary>
        public string SKETCH_ORIGINAL_PATH
        {
            get
            {
                if (SKETCH_CURRENT_NAME != "n/a")
                {
                    return Path.Combine(Path.GetDirectoryName(SKETCH_CURRENT_PATH), SKETCH_ORIGINAL_NAME);
                }
                else
                {
                    return "";
                }
            }
        }
        public DateTime FILE_MODIFIED { get; set; }
        public int SORT
        {
            get
            {
                // Count is checked first because Min throws on an empty sequence; with valid items
                // sorted 12 and 5 the result is 5, and with none it is 0.
                if (sGen.EL_3Ds.Where(r => r.FILE_ID == this.FILE_ID && r.IsValid).Count() > 0)
                {
                    return sGen.EL_3Ds.Where(r => r.FILE_ID == this.FILE_ID && r.IsValid).Min(r => r.SORT);
                }
                else
                {
                    return 0;
                }
            }
        }
        public int ORDER
        {
            get
            {
                return oRDER;
            }
            // The value is stored before any renaming, so ORDER changes even when the file move
            // below fails.
            set
            {
                oRDER = value; // Change Order then rename the sketch file name: ex. 007_XXX-XXX-XXX.pdf
                if (IsSmartSSUpdate == true && !string.IsNullOrEmpty(SKETCH_CURRENT_PATH))
                {
                    string txtSketchSrc = "";
                    // The current path is preferred and the original path is tried next; when
                    // neither file exists, the source stays empty and nothing is renamed.
                    if (File.Exists(SKETCH_CURRENT_PATH)) { txtSketchSrc = SKETCH_CURRENT_PATH; }
                    else if (File.Exists(SKETCH_ORIGINAL_PATH)) { txtSketchSrc = SKETCH_ORIGINAL_PATH; }
                    // Target is ORDER as three digits, then '_', then the original name, in the
                    // original folder; ORDER 7 with original 'A.PDF' gives '007_A.PDF'.
                    string txtSketchDes = System.IO.Path.GetDirectoryName(SKETCH_ORIGINAL_PATH) + "\\" + oRDER.ToString("000") + "_" + SKETCH_ORIGINAL_NAME;
                    // The case-insensitive comparison skips the move when the sketch already has
                    // the target name.
                    if (txtSketchSrc != "" && txtSketchSrc.ToUpper() != txtSketchDes.ToUpper())
                    {
                        try
                        {
                            // An existing file at the target is deleted first, because File.Move
                            // does not overwrite.
                            if (File.Exists(txtSketchDes)) { File.Delete(txtSketchDes); }
                            File.Move(txtSketchSrc, txtSketchDes);
                            // Update sPDF here
                            if (sPDF != null)
                            {
                                sPDF.ReNameTo(txtSketchDes);
                                // The reference row still carries the old name, so it is looked
                                // up before FILE_NAME is refreshed.
                                var currentSPDF = sGen.REF_FILES_TBLs.Where(r => r.FILE_NAME.ToUpper() == FILE_NAME.ToUpper()).FirstOrDefault();
                                if (currentSPDF != null)
                                {
                                    currentSPDF.FILE_PATH = txtSketchDes;
                                }
                                this.FILE_NAME = sPDF.Name_sPDF;
                            }
                            // Updated only after a successful move, so on failure the path still
                            // points at the old file.
                            SKETCH_CURRENT_PATH = txtSketchDes;
                        }
                        catch
                        {
                            // A failure in the delete, the move or the sPDF update lands here and
                            // only shows a warning.
                            MessageBox.Show("[" + Path.GetFileName(txtSketchSrc) + "] could not be renamed to " + Path.GetFileName(txtSketchDes) + ".\rThe File may be used by other program.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
            }
        }
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                // The flag is pushed to every EL_3D and SUPP_3D with this FILE_ID, whatever their
                // IsValid.
                foreach (EL_3D el3d in sGen.EL_3Ds.Where(r => r.FILE_ID == this.FILE_ID))
                {
                    el3d.IsSelected = isSelected;
                }
                foreach (SUPP_3D supp3d in sGen.SUPP_3Ds.Where(r => r.FILE_ID == this.FILE_ID))
                {
                    supp3d.IsSelected = isSelected;
                }
            }
        }
        public bool IsEquipment
        {
            get
            {
                // The code treats an InStr result of 0 as no '.EQ' in the name.
                if (FILE_NAME.InStr(".EQ") != 0)
                {
                    return true;
                }
                else return false;
            }
        }

        /// <summary>
        /// The mode is read from the first file only, so segFiles must not be empty and is expected
        /// to hold one kind of file.
        /// </summary>
        public static void UpdateStressSketch(List<SegFile> segFiles, string folderName, SGen _sGen)
        {
            // Find PDF Files
            if (Path.GetExtension(segFiles[0].FILE_NAME).ToUpper() == ".SPDF")  // sPDF logic
            {
                foreach (var item in segFiles)
                {
                    // txtOrigin is used only for the in-use check and the warning; the move itself
                    // starts from the current FILE_NAME in folderName.
                    string txtOrigin = Path.Combine(folderName, item.FILE_NAME.GetOriginalISOName());
                    if (SegFile.IsSmartSSUpdate == true)
                    {
                        // ORDER 3 gives '003_' plus the original name, with the extension restored
                        // to '.sPDF'.
                        string txtSketchRenamed = Path.Combine(folderName, item.ORDER.ToString("000") + "_" + item.FILE_NAME.GetOriginalISOName()).Replace(".SPDF", ".sPDF");
                        // When the target already exists, the move is skipped and the target is
                        // adopted below as if it had just been renamed.
                        if (!File.Exists(txtSketchRenamed))
                        {
                            if (MyFunctions.IsFileExistsAndInUsebyOther(txtOrigin) == false)
                            {
                                string txtSketchCurrent = Path.Combine(folderName, item.FILE_NAME);
                                // A failed move is silently ignored, and the File.Exists check
                                // below then leaves the item unchanged.
                                try
                                {
                                    File.Move(txtSketchCurrent, txtSketchRenamed);
                                    var currentSPDF = _sGen.REF_FILES_TBLs.Where(r => r.FILE_NAME.ToUpper() == item.FILE_NAME.ToUpper()).FirstOrDefault();
                                    if (currentSPDF != null)
                                    {
                                        currentSPDF.FILE_PATH = txtSketchRenamed;
                                    }
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                MessageBox.Show("[" + Path.GetFileName(txtOrigin) + "] could not be renamed to " + Path.GetFileName(txtSketchRenamed) + ".\rThe File may be used by other program.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                        // The item name, its sPDF and the current path all follow whichever file
                        // now holds the target name.
                        if (File.Exists(txtSketchRenamed))
                        {
                            item.FILE_NAME = Path.GetFileName(txtSketchRenamed);
                            item.sPDF.ReNameTo(txtSketchRenamed);
                            item.SKETCH_CURRENT_PATH = txtSketchRenamed;
                        }
                    }
                }
            }
            //////////////////////////////////////////////////
            else  // Stress Sketch Logic -  Find & Rename StressSketch Files
            {
                // Only top-level PDFs are candidates; when there are none, the method returns and
                // every item keeps its current sketch path.
                string[] gFiles = Directory.GetFiles(folderName, "*.pdf", SearchOption.TopDirectoryOnly);   // Original Sketch List
                List<StressSketch> ssAll = new List<StressSketch>();
                if (gFiles.Count() == 0)
                {
                    return;
                }
                // Paths are stored upper-cased, so SKETCH_CURRENT_PATH values set from them are
                // upper case too.
                foreach (var item in gFiles) { ssAll.Add(new StressSketch() { Sketch_Path = item.ToUpper() }); }
                string txtFileName;
                bool isSketchWithPrefix = false; // check whether all sketches are all with prefix
                // Prefix mode applies only when, for every non-equipment file, Right(4) of the
                // name part before the first '_' equals '-PCF'; for example 'AB-12-PCF_0003'.
                if (segFiles.Where(r => r.IsEquipment == false && r.FILE_NAME2.ToUpper().Split('_').First().Right(4) == "-PCF").Count()
                    == segFiles.Where(r => r.IsEquipment == false).Count())
                {
                    isSketchWithPrefix = true;
                }

                // Longer names go first, and each matched sketch is removed from ssAll, so a
                // sketch is claimed by at most one file, with longer names choosing first.
                foreach (var item in segFiles.Where(r => r.IsEquipment == false).OrderByDescending(r => r.FILE_NAME.Length))
                {
                    // We will recognize the following only
                    // GK-13767DN-E004_0014_P28.PDF
                    // or T-GK-13767DN-E004.PDF like

                    if (isSketchWithPrefix) txtFileName = item.FILE_NAME2.Split('_')[0].Split(new string[] { "-PCF" }, StringSplitOptions.None)[0];
                    else txtFileName = item.FILE_NAME2;
                    // The key is either the text before '_' and '-PCF' ('AB-12-PCF_0003' gives
                    // 'AB-12') or the whole name. Matching first tries exact equality with
                    // SketchNameWithoutPrefix.
                    StressSketch sameSketch = ssAll.Where(r => r.SketchNameWithoutPrefix == txtFileName).FirstOrDefault();
                    // From here on, the key is cut at its first '_'.
                    if (sameSketch == null) txtFileName = txtFileName.Split('_')[0];
                    if (sameSketch == null)
                    {
                        var mySameSketch = ssAll.Where(r => r.SketchNameWithoutPrefix.Split('_')[0] == txtFileName);
                        // The looser steps accept a sketch only when exactly one fits, so
                        // ambiguous names are left without one.
                        if (mySameSketch.Count() == 1) sameSketch = mySameSketch.First();
                    }
                    if (sameSketch == null)
                    {
                        // Last try removes hyphens on the sketch side only, so sketch 'AB-12'
                        // matches key 'AB12'.
                        var mySameSketch = ssAll.Where(r => r.SketchNameWithoutPrefix.Split('_')[0].Replace("-", "") == txtFileName);
                        if (mySameSketch.Count() == 1) sameSketch = mySameSketch.First();
                    }
                    if (sameSketch != null)
                    {
                        item.SKETCH_CURRENT_PATH = sameSketch.Sketch_Path;
                        // ORDER 12 with sketch 'AB-12' gives '012_AB-12.PDF'.
                        string txtSketchRenamed = folderName + "\\" + item.ORDER.ToString("000") + "_" + sameSketch.SketchNameWithoutPrefix + ".PDF";
                        // If renaming is off or the target exists, the item keeps the path of the
                        // sketch found in the folder.
                        if (SegFile.IsSmartSSUpdate == true && !File.Exists(txtSketchRenamed))
                        {
                            try
                            {
                                File.Move(sameSketch.Sketch_Path, txtSketchRenamed);
                                item.SKETCH_CURRENT_PATH = txtSketchRenamed;
                            }
                            catch
                            {
                                item.SKETCH_CURRENT_PATH = sameSketch.Sketch_Path;
                            }
                        }
                        ssAll.Remove(sameSketch);
                    }
                    else
                    {
                        // Unmatched files lose any earlier sketch, which makes SKETCH_CURRENT_NAME
                        // 'n/a'.
                        item.SKETCH_CURRENT_PATH = "";
                    }
                }
            }
        }
        /// <summary>
        /// Undoes the ORDER-prefix renaming; the mode again comes from the first file, so the list
        /// must not be empty.
        /// </summary>
        public static void RecoverStressSketch(List<SegFile> segFiles)
        {
            // Recover Segment Files
            if (Path.GetExtension(segFiles.First().FILE_NAME).ToUpper() == ".SPDF")
            {
                MessageBox.Show("sPDF files will be renamed to the original names.", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                foreach (var item in segFiles.Where(r => r.IsEquipment == false))
                {
                    // Source is the sPDF's current path, and the original name is placed in the
                    // same folder.
                    string txtSketchRenamed = item.sPDF.Path_sPDF;
                    string txtOrigin = Path.Combine(Path.GetDirectoryName(txtSketchRenamed), item.FILE_NAME.GetOriginalISOName());
                    // The move is skipped when the original already exists or the names match, yet
                    // lines below always point the item, its sPDF and its path at the original.
                    if (!File.Exists(txtOrigin) && txtSketchRenamed.ToUpper() != txtOrigin.ToUpper()) { File.Move(txtSketchRenamed, txtOrigin); }
                    item.FILE_NAME = Path.GetFileName(txtOrigin);
                    item.sPDF.ReNameTo(txtOrigin);
                    item.SKETCH_CURRENT_PATH = txtOrigin;
                }
            }
            //////////////////////////////////////////////////

            // Recover StressSketch Files
            else
            {
                // Only non-equipment files with an attached sketch are handled, and the notice
                // appears only when at least one exists.
                if (segFiles.Where(r => r.IsEquipment == false && !string.IsNullOrEmpty(r.SKETCH_CURRENT_PATH)).Count() > 0)
                {
                    MessageBox.Show("Stress Sketches will be renamed to the original names.", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    foreach (var item in segFiles.Where(r => r.IsEquipment == false && !string.IsNullOrEmpty(r.SKETCH_CURRENT_PATH)))
                    {
                        // This path comparison is case-sensitive, unlike the one in the ORDER
                        // setter.
                        if (File.Exists(item.SKETCH_CURRENT_PATH) && item.SKETCH_CURRENT_PATH != item.SKETCH_ORIGINAL_PATH)
                        {
                            try
                            {
                                File.Move(item.SKETCH_CURRENT_PATH, item.SKETCH_ORIGINAL_PATH);
                                item.SKETCH_CURRENT_PATH = item.SKETCH_ORIGINAL_PATH;
                            }
                            catch
                            {
                                // On failure the item keeps its renamed path, so a later call can
                                // retry.
                                MessageBox.Show("[" + Path.GetFileName(item.SKETCH_CURRENT_NAME) + "] could not be renamed to " + Path.GetFileName(item.SKETCH_ORIGINAL_NAME) + ".\rThe File may be used by other program.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                }
            }
        }
    }
}
