/*
 * Rebuilds the window's per-stress-file summary rows: one SFILE_TBL for each distinct StressFileID
 * among the new PDFs, each filled with counts taken from the new and stressed PDF lists. A
 * deferred LINQ query gathers the counts, and a background task then runs it and adds a per-file
 * duplicate count. Progress goes out through the given IProgress. When the counts are done,
 * chkSFile_Click is called with null arguments and a final 100 percent is reported.
 */
using RalleTro;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeNewsPDFs.xaml
    /// </summary>
    public partial class FrmMangeNewsPDFs : Window
    {
		/// <summary>
		/// Report is called on progress with no null check, so callers must pass a reporter.
		/// </summary>
		private async Task UpdatelstSystemsAsync(IProgress<ProgressReportModel> progress) {
			int ii = 0;
			ProgressReportModel report = new ProgressReportModel();
			report.PercentageComplete = 0;
			progress.Report(report);

			// Clearing first drops rows from any earlier run, and ordering sets the list order;
			// for example, IDs B, A, B give the rows A, B.
			sFILE_TBLs.Clear();
			foreach (string r1_1 in sPDFs_NEW.Select(r => r.StressFileID).Distinct().OrderBy(r => r)) {
				sFILE_TBLs.Add(new RalleTro.Tools.SFILE_TBL(r1_1));
			}
			int num_SFiles = sFILE_TBLs.Count();

			// Every left join keeps each row of sFILE_TBLs, and a file with no matching group gets
			// 0 through the null checks below. A PDF whose layout and support both changed counts
			// only in CNT_LAYOUTCHANGED. CNT_NOTFOUND checks only IsStressISOFound, so a PDF can
			// also appear in a changed count.
			var q01_1_SumCnt = from r1 in sFILE_TBLs
												join r2 in (from gr in sPDFs_STRESSED group gr by gr.StressFileID into gr select new { gr.Key, CNT_STRESSED = gr.Count() }) on r1.SFILE_NAMEID equals r2.Key into r2D
												from r2 in r2D.DefaultIfEmpty()
												join r3 in (from gr in sPDFs_NEW group gr by gr.StressFileID into gr select new { gr.Key, CNT_NEW = gr.Count() }) on r1.SFILE_NAMEID equals r3.Key into r3D
												from r3 in r3D.DefaultIfEmpty()
												join r4 in (from gr in (from r in sPDFs_NEW
																									where (r.IsLayoutChanged == true)
																									select r).GroupBy(gr => gr.StressFileID)
																		select new { gr.Key, CNT_LAYOUTCHANGED = gr.Count() }) on r1.SFILE_NAMEID equals r4.Key into r4D
												from r4 in r4D.DefaultIfEmpty()
												join r5 in (from gr in (from r in sPDFs_NEW
																								where (r.IsLayoutChanged == false && r.IsSupportChanged == true)
																								select r).GroupBy(gr => gr.StressFileID)
																		select new { gr.Key, CNT_SUPPORTCHANGED = gr.Count() }) on r1.SFILE_NAMEID equals r5.Key into r5D
												from r5 in r5D.DefaultIfEmpty()
												join r6 in (from gr in (from r in sPDFs_NEW
																								where (r.IsStressISOFound && (r.IsLayoutChanged == false && r.IsSupportChanged == false))
																								select r).GroupBy(gr => gr.StressFileID)
																		select new { gr.Key, CNT_NOTCHANGED = gr.Count() }) on r1.SFILE_NAMEID equals r6.Key into r6D
												from r6 in r6D.DefaultIfEmpty()
												join r7 in (from gr in (from r in sPDFs_NEW
																								where (r.IsStressISOFound == false)
																								select r).GroupBy(gr => gr.StressFileID)
																		select new { gr.Key, CNT_NOTFOUND = gr.Count() }) on r1.SFILE_NAMEID equals r7.Key into r7D
												from r7 in r7D.DefaultIfEmpty()
										select new {
											r1,
											cNT_STRESSED = ((r2 == null) ? 0 : r2.CNT_STRESSED),
											cNT_NEW = ((r3 == null) ? 0 : r3.CNT_NEW),
											cNT_LAYOUTCHANGED = ((r4 == null) ? 0 : r4.CNT_LAYOUTCHANGED),
											cNT_SUPPORTCHANGED = ((r5 == null) ? 0 : r5.CNT_SUPPORTCHANGED),
											cNT_NOTCHANGED = ((r6 == null) ? 0 : r6.CNT_NOTCHANGED),
											cNT_NOTFOUND = ((r7 == null) ? 0 : r7.CNT_NOTFOUND)
										};

			// The query is deferred, so it first runs at ToList inside this background task.
			await Task.Run(() => {
				ii = 0;

				foreach (var r1_1 in q01_1_SumCnt.ToList()) {
					ii++;

					r1_1.r1.CNT_STRESSED = r1_1.cNT_STRESSED;
					r1_1.r1.CNT_NEW = r1_1.cNT_NEW;
					r1_1.r1.CNT_LAYOUTCHANGED = r1_1.cNT_LAYOUTCHANGED;
					r1_1.r1.CNT_SUPPORTCHANGED = r1_1.cNT_SUPPORTCHANGED;
					r1_1.r1.CNT_NOTCHANGED = r1_1.cNT_NOTCHANGED;
					r1_1.r1.CNT_NOTFOUND = r1_1.cNT_NOTFOUND;

					// Grouping by ISOSourceRep yields each key once, so a new PDF of this file is
					// counted at most once when its ISOSourceRep matches a latest, stressed PDF
					// with an ISO source.
					var q01_2_Dup_NEW_STRESSED_NONISOSourceRep = from r in sPDFs_NEW
																											 where r.StressFileID == r1_1.r1.SFILE_NAMEID
																											 join r12Char in (from r1 in (from r in sPDFs_STRESSED
																																										where (r.IsLatest == true && r.IsStressed == true && r.IsWithISOSource == true)
																																										select r)
																																							 group r1 by r1.ISOSourceRep into gr
																																							 select gr.Key) on r.ISOSourceRep equals r12Char
																											 select r;

					r1_1.r1.CNT_DUPLICATE = q01_2_Dup_NEW_STRESSED_NONISOSourceRep.Count();

					// The percentage changes only when ii is 1, 6, 11 and so on; with 20 files, ii
					// = 6 gives 100*6/20 = 30. Multiplying before dividing keeps integer
					// precision.
					if (num_SFiles > 0 && ii % 5 == 1) {
						report.PercentageComplete = 100*ii/num_SFiles;
					}
					// A report goes out on every row, repeating the last percentage between
					// refreshes.
					progress.Report(report);
				}
			});
			// This runs only after every row has received its counts.
			chkSFile_Click(null, null);

			report.PercentageComplete = 100;
			progress.Report(report);
		}
	}
}
