/*
 * Builds a multi-page A3-landscape PDF of check prints. For each IFC drawing, ordered by Name_PDF,
 * it finds the matching latest stress drawings and adds one page per match. Each page shows the
 * IFC page scaled in at the top left and the stress page below it. To the right it places an
 * optional comparison PNG, a status icon and a list of differences taken from the change-point
 * rows for that IFC drawing. A second helper remaps restraint type codes by comparing an element's
 * horizontal direction with a header direction, and it collects the restraint tags with their part
 * suffixes removed.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using SPDFViewer.Models;
using PdfSharp.Drawing;
using Et = RalleTro.Extensions;
using System.Windows.Markup;
using System.Runtime.InteropServices;

namespace SPDFViewer
{
	public static class ModelComparison
	{
		//သက်ဆိုင်ရာ ဖိုင်တွဲပေါ်မှာ Check Print ဖိုင်တင်ခြင်း
		public static void CreateCheckPrints(Unit_Ls uNITL, List<SPDF> sPDFs_IFC, List<SPDF> sPDFs, List<CNG_POINT_TBL> cNG_POINT_TBLs, string outFilePath, List<string> paths_ImgFile, out bool isCPCreated)
		{
			// The comparison PNGs are looked up in the folder of the first image path, so all of
			// them must sit in that one folder.
			string path_imgDir = System.IO.Path.GetDirectoryName(paths_ImgFile.FirstOrDefault());
			// Only file names are kept, so the check further down matches by name and not by full
			// path.
			List<string> filesCP = paths_ImgFile.Select(r => System.IO.Path.GetFileName(r)).ToList();
			// This becomes true only after the document has been saved at the end.
			isCPCreated = false;


			PdfSharp.Pdf.PdfDocument pDoc = new PdfSharp.Pdf.PdfDocument();

			PdfSharp.Drawing.XFont font = new XFont("Verdana", 12, XFontStyleEx.Bold);
			PdfSharp.Drawing.XFont font_small = new XFont("Verdana", 10, XFontStyleEx.Regular);
			double _width = 0;
			double _height = 0;
			double width_IFC = 0;
			double height_IFC = 0;

			// Both drawings are scaled into 222 x 130 mm boxes. The IFC box starts at y 15 mm, the
			// stress label at 25 + 130 = 155 mm and the stress box at 160 mm, so it ends at 290
			// mm, inside the 297 mm page height.
			_width = 222; _height = 130;
			width_IFC = 222; height_IFC = 130;

			string dirImage = "";
			// When InStr reports bin\Debug in the working directory, the icons are read from
			// ../../images; otherwise they come from the working directory with its backslashes
			// turned into slashes.
			if (Et.StringExtensions.InStr(Environment.CurrentDirectory, "bin\\Debug") > 0)
				dirImage = "../../images";
			else
				dirImage = Environment.CurrentDirectory.Replace('\\', '/');

			// The icons are loaded once before the loops so that every page reuses them.
			XImage imgIconCircle1Green = XImage.FromFile(dirImage + "/GreenCircle.jpg");
			XImage imgIconCircle2Red = XImage.FromFile(dirImage + "/RedCircle.jpg");
			XImage imgIconCircle3Yellow = XImage.FromFile(dirImage + "/YellowCircle.jpg");
			XImage imgIconCircle1GreenF = XImage.FromFile(dirImage + "/EGreenCircle.jpg");
			XImage imgIconCircle2RedF = XImage.FromFile(dirImage + "/ERedCircle.jpg");
			XImage imgIconCircle3YellowF = XImage.FromFile(dirImage + "/EYellowCircle.jpg");

			foreach (SPDF sPDF_IFC in sPDFs_IFC.OrderBy(r => r.Name_PDF))
			{
				int ss = 0; string step_str = "";
				// The candidates are only the IsLatest entries of sPDFs, matched against this IFC
				// drawing by GetOverwrappedsPDFs; ss numbers the pages made for this IFC drawing.
				List<SPDF> sPDFCPs = SPDF.GetOverwrappedsPDFs(sPDFs.Where(r => r.IsLatest).ToList(), sPDF_IFC, true);
				foreach (SPDF sPDFCP in sPDFCPs)
				{
					ss++;
					// The rows are filtered by the IFC drawing id, so every stress page of the
					// same IFC drawing lists the same differences.
					List<CNG_POINT_TBL> checklists_Stress = cNG_POINT_TBLs.Where(r => r.CNG_SPDFID == sPDF_IFC.Name_PDFID).ToList();

					PdfSharp.Pdf.PdfPage page = pDoc.AddPage();
					page.Width = PdfSharp.Drawing.XUnit.FromMillimeter(420);
					page.Height = PdfSharp.Drawing.XUnit.FromMillimeter(297);


					XGraphics gfxPDF = XGraphics.FromPdfPage(page);


					// With three matches the labels read "Stress ISO (1 of 3)" through "(3 of 3)";
					// a single match gets the plain label.
					if (sPDFCPs.Count == 1)
						step_str = "Stress ISO";
					else
						step_str = string.Format("Stress ISO ({0} of {1})", ss, sPDFCPs.Count);

					gfxPDF.DrawString(step_str, font, XBrushes.Navy, XUnit.FromMillimeter(10), XUnit.FromMillimeter(25 + _height), XStringFormat.TopLeft);


					// Each drawing is rendered into its own form of the box size and then placed
					// on the page, so the source page is stretched to 222 x 130 mm whatever its
					// own size.
					XForm xform = new XForm(pDoc, XUnit.FromMillimeter(_width), XUnit.FromMillimeter(_height));
					XForm xform_IFC = new XForm(pDoc, XUnit.FromMillimeter(width_IFC), XUnit.FromMillimeter(height_IFC));

					XGraphics gfx = XGraphics.FromForm(xform);
					XGraphics gfx_IFC = XGraphics.FromForm(xform_IFC);

					XGraphicsState state = gfx.Save();

					XPdfForm pdf = XPdfForm.FromFile(sPDFCP.Path_sPDF);
					// PageIndex is zero-based, so a stress file with more than one page shows its
					// second page, while the IFC file always shows its first.
					if (pdf.PageCount > 1)
						pdf.PageIndex = 1;
					gfx.DrawImage(pdf, new XRect(0, 0, XUnit.FromMillimeter(_width), XUnit.FromMillimeter(_height)));
					gfx.Restore(state);

					gfx.Dispose();
					gfxPDF.DrawImage(xform, XUnit.FromMillimeter(10), XUnit.FromMillimeter(25 + _height + 5));

					gfxPDF.DrawString("IFC ISO", font, XBrushes.Navy, XUnit.FromMillimeter(10), XUnit.FromMillimeter(10), XStringFormat.TopLeft);


					XGraphicsState state_IFC = gfx_IFC.Save();
					XPdfForm pdf_IFC = XPdfForm.FromFile(sPDF_IFC.Path_PDF);
					pdf_IFC.PageIndex = 0;
					gfx_IFC.DrawImage(pdf_IFC, new XRect(0, 0, XUnit.FromMillimeter(width_IFC), XUnit.FromMillimeter(height_IFC)));
					gfx_IFC.Restore(state_IFC);
					gfx_IFC.Dispose();

					gfxPDF.DrawImage(xform_IFC, XUnit.FromMillimeter(10), XUnit.FromMillimeter(15));

					//show image
					
					int x_iImg = 10 + Et.DoubleExtensions.ToInt32(width_IFC) + 10;
					// The right column starts at x = 10 + 222 + 10 = 242 mm, with its top aligned
					// to the IFC drawing at 15 mm.
					int y_iImg = 15;

					// The comparison image is named from both file ids; for example, ids 12 and 34
					// give "_12_34.png". It is drawn only if that name is in the list.
					if (filesCP.Contains(string.Format("_{0}_{1}.png", sPDF_IFC.FILE_ID, sPDFCP.FILE_ID)))
					{
						string fileImgTopName = System.IO.Path.Combine(path_imgDir, string.Format("_{0}_{1}.png", sPDF_IFC.FILE_ID, sPDFCP.FILE_ID));
						double width_Img = 0;
						double height_Img = 0;
						using (XImage imgTop = XImage.FromFile(fileImgTopName))
						{
							// width_Img equals PixelWidth, so height_Img is PixelHeight truncated
							// to an integer. The image is drawn at half its pixel size in points,
							// so a 1000 x 800 px image becomes 500 x 400 pt.
							width_Img = imgTop.PixelWidth; height_Img = (int)(width_Img / imgTop.PixelWidth * imgTop.PixelHeight);
							gfxPDF.DrawImage(imgTop, XUnit.FromMillimeter(x_iImg), XUnit.FromMillimeter(y_iImg), width_Img * 0.5, height_Img * 0.5);
						}

						XPen currPen = XPens.Blue.Clone();
						currPen.Width = 2.5;
						// The blue frame is a fixed 170 x 170 mm square that starts 2 mm above and
						// left of the image, whatever the image size. It ends at 183 mm, above the
						// status block.
						XRect[] rects = new XRect[] { new XRect(XUnit.FromMillimeter(x_iImg - 2), XUnit.FromMillimeter(y_iImg - 2), XUnit.FromMillimeter(170), XUnit.FromMillimeter(170)) };
						gfxPDF.DrawRectangles(currPen, rects);
					}

					y_iImg = 198;

					// A layout change outranks a support change. Red means any row has a layout
					// change, yellow means any row has a support change, and green covers
					// everything else, including the case of no rows.
					if (checklists_Stress.Where(r => r.IsLayoutChanged).Count() > 0)
					{
						gfxPDF.DrawImage(imgIconCircle2Red, XUnit.FromMillimeter(x_iImg), XUnit.FromMillimeter(y_iImg), XUnit.FromMillimeter(6), XUnit.FromMillimeter(6));
					}
					else if (checklists_Stress.Where(r => r.IsSupportChanged).Count() > 0)
					{
						gfxPDF.DrawImage(imgIconCircle3Yellow, XUnit.FromMillimeter(x_iImg), XUnit.FromMillimeter(y_iImg), XUnit.FromMillimeter(6), XUnit.FromMillimeter(6));
					}
					else
					{
						gfxPDF.DrawImage(imgIconCircle1Green, XUnit.FromMillimeter(x_iImg), XUnit.FromMillimeter(y_iImg), XUnit.FromMillimeter(6), XUnit.FromMillimeter(6));
					}

					step_str = string.Format("Check Print [{0}]", sPDF_IFC.Name_PDF2);
					gfxPDF.DrawString(step_str, font, XBrushes.Navy, XUnit.FromMillimeter(x_iImg + 10), XUnit.FromMillimeter(y_iImg), XStringFormat.TopLeft);
					y_iImg += 10;

					gfxPDF.DrawString("List of Differences", font, XBrushes.Red, XUnit.FromMillimeter(x_iImg), XUnit.FromMillimeter(y_iImg), XStringFormat.TopLeft);
					y_iImg += 4;


					if (checklists_Stress.Count() > 0)
					{
						foreach (var row in checklists_Stress)
						{
							if (row.IsLayoutChanged == true)
							{

								y_iImg += 6;
								step_str = string.Format("Node: {0}; {1}", row.CNG_NODE_SHOW, row.CNG_NOTES_LAYOUT);
								gfxPDF.DrawString(step_str, font_small, XBrushes.Black, XUnit.FromMillimeter(x_iImg), XUnit.FromMillimeter(y_iImg), XStringFormat.TopLeft);
							}
							else
							{
								y_iImg += 6;
								step_str = string.Format("Node: {0}; {1}", row.CNG_NODE_SHOW, row.CNG_NOTES_SUPPORT);
								gfxPDF.DrawString(step_str, font_small, XBrushes.Black, XUnit.FromMillimeter(x_iImg), XUnit.FromMillimeter(y_iImg), XStringFormat.TopLeft);
								if (row.CNG_NEW_TAGs != "")
								{
									y_iImg += 6;
									step_str = string.Format("3D CAD Tags: {0}", row.CNG_NEW_TAGs);
									gfxPDF.DrawString(step_str, font_small, XBrushes.Black, XUnit.FromMillimeter(x_iImg + 5), XUnit.FromMillimeter(y_iImg), XStringFormat.TopLeft);
								}
							}
						}

					}
					else
					{
						y_iImg += 6;

						step_str = string.Format("IFC ISO matches with Stress ISO");
						gfxPDF.DrawString(step_str, font_small, XBrushes.Black, XUnit.FromMillimeter(x_iImg), XUnit.FromMillimeter(y_iImg), XStringFormat.TopLeft);
					}


					XPen cPen = XPens.LightBlue.Clone();
					cPen.Width = 2.5;
					// The frame grows with the text. For example, two support rows without tags
					// move y from 198 to 224, so the height is 224 - 198 + 10 = 36 mm, drawn from
					// 196 mm down to 232 mm.
					XRect[] rectss = new XRect[] { new XRect(XUnit.FromMillimeter(x_iImg - 2), XUnit.FromMillimeter(196), XUnit.FromMillimeter(170), XUnit.FromMillimeter(y_iImg - 198 + 10)) };
					gfxPDF.DrawRectangles(cPen, rectss);
				}
			}

			pDoc.Save(outFilePath);
			isCPCreated = true;
		}

		/// <summary>
		/// Returns the restraint codes of oRI_REST_TBL adjusted to the direction of the matching
		/// element, and outputs its tags. If no element matches, both results stay empty.
		/// </summary>
		public static List<int> GetSupportsifNOTDummy(Vector3D vHeaderH, REF_SEGM_TBL sEGM_TBL, List<CII_EL_TBL> cII_EL_TBLs, ORI_REST_TBL oRI_REST_TBL,out string tags)
		{
			List<int> retVal = new List<int>();
			tags = "";
			// SEGM_MEMO holds dash-separated node numbers, such as "10-20-30". The element used is
			// the first whose reference file and segment match and whose two end nodes are both in
			// that list.
			List<int> nodes = sEGM_TBL.SEGM_MEMO.Split2("-").Select(r => r.ToInt32()).ToList();
			var cII_EL_TBL = cII_EL_TBLs.Where(r => r.EL_REF_FID == sEGM_TBL.SEGM_FID && r.EL_REF_SEGNO == sEGM_TBL.SEGM_ID && nodes.Contains(r.EL_FROM) && nodes.Contains(r.EL_TO)).FirstOrDefault();
			Vector3D vDirH = new Vector3D();
			if(cII_EL_TBL != null)
			{
				// Dropping Y keeps only the horizontal direction, so a vertical element gives a
				// zero-length vector and takes the vertical branch. Normalize is skipped for zero
				// length because dividing by zero would give NaN.
				vDirH = new Vector3D(cII_EL_TBL.EL_REF_VX, 0, cII_EL_TBL.EL_REF_VZ);
				if (vDirH.Length > 0)
					vDirH.Normalize();

				// tags is still empty at this point, so the first branch is the one taken.
				if (tags == "")
					tags = string.Join(";", oRI_REST_TBL.REST_TAGs);
				else
					tags += (";" + string.Join(";", oRI_REST_TBL.REST_TAGs));

				// For a vertical element, 8 stays 8 when the header direction has zero length, and
				// otherwise adds both 8 and 9. Code 2 becomes 9 when the header runs along X and 8
				// when it runs along Z, and code 4 does the reverse; a header along neither axis
				// adds nothing for 2 or 4. Other codes pass through unchanged.
				foreach (int item in oRI_REST_TBL.REST_TYPEs)
				{

					if (vDirH.Length == 0)//Vertical
					{
						if (item == 8)
						{
							if (vHeaderH.Length == 0)
							{
								retVal.Add(8);
							}
							else
							{
								retVal.Add(8);
								retVal.Add(9);
							}
						}
						else if (item == 2)
						{
							if (vHeaderH.X.Abs() > 0.99)
								retVal.Add(9);
							else if (vHeaderH.Z.Abs() > 0.99)
								retVal.Add(8);
						}
						else if (item == 4)
						{
							if (vHeaderH.Z.Abs() > 0.99)
								retVal.Add(9);
							else if (vHeaderH.X.Abs() > 0.99)
								retVal.Add(8);
						}
						else
						{
							retVal.Add(item);
						}
					}
					else
					{
						// For a horizontal element with no header, 8 becomes 4 along X and 2 along
						// Z, and 9 becomes 2 and 4 in the same cases. With a header, a code is
						// kept when the two directions are parallel and swapped when they are
						// perpendicular. For example, an element along (1,0,0) and a header along
						// (0,0,1) give a dot product of 0, so 8 becomes 9.
						if (item == 8)
						{
							if (vHeaderH.Length == 0)
							{
								if (vDirH.X.Abs() > 0.99)
									retVal.Add(4);
								else if (vDirH.Z.Abs() > 0.99)
									retVal.Add(2);
								else
									retVal.Add(item);
							}
							else
							{
								if (Vector3D.DotProduct(vHeaderH, vDirH).Abs() > 0.99)
									retVal.Add(8);
								else if (Vector3D.DotProduct(vHeaderH, vDirH).Abs() < 0.01)
									retVal.Add(9);
								else
									retVal.Add(item);
							}
						}
						else if (item == 9)
						{
							if (vHeaderH.Length == 0)
							{
								if (vDirH.X.Abs() > 0.99)
									retVal.Add(2);
								else if (vDirH.Z.Abs() > 0.99)
									retVal.Add(4);
								else
									retVal.Add(item);
							}
							else
							{
								if (Vector3D.DotProduct(vHeaderH, vDirH).Abs() > 0.99)
									retVal.Add(9);
								else if (Vector3D.DotProduct(vHeaderH, vDirH).Abs() < 0.01)
									retVal.Add(8);
								else
									retVal.Add(item);
							}
						}
						else
						{
							retVal.Add(item);
						}
					}

				}
			}
			if (tags != "")
			{
				List<string> tagss = tags.Split2(";").ToList();
				// Part suffixes are removed and duplicates dropped, so "P1:PART-1;P1:PART-2"
				// becomes "P1".
				tags = string.Join(";", tagss.Select(r => r.Replace(":PART-1", "").Replace(":PART-2", "").Replace(":PART-3", "").Replace(":PART-4", "")).Distinct());
			}
			return retVal;
		}

	}

}
