/*
 * Predicates that test SPDF records and change-point rows against the sPDF_IFC and sPDF_NEW
 * fields, reading those fields each time they run.
 */
using RalleTro;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SPDFViewer
{
	public partial class FrmSPDFViewer : Window
	{
		private bool IsStressIsoOfIfc(SPDF r) => sPDF_IFC.StressISOIDs.Contains(r.FILE_ID);

		/// <summary>
		/// A null row yields false instead of throwing.
		/// </summary>
		private bool IsIfcChangePoint(CNG_POINT_TBL r) => r != null && r.CNG_SPDF2 == sPDF_IFC.Name_PDF2;

		/// <summary>
		/// This and the next predicate differ only in IsLatest, so a stressed, ISO-sourced record
		/// of the new sPDF meets exactly one.
		/// </summary>
		private bool IsLatestStressedIsoOfNew(SPDF r) => r.IsLatest && r.IsStressed && r.IsWithISOSource && r.Name_sPDFID == sPDF_NEW.Name_sPDFID;

		private bool IsOlderStressedIsoOfNew(SPDF r) => !r.IsLatest && r.IsStressed && r.IsWithISOSource && r.Name_sPDFID == sPDF_NEW.Name_sPDFID;

		private bool IsNewChangePoint1(CNG_POINT_TBL r) => r != null && r.CNG_SPDF2 == sPDF_NEW.Name_sPDF2;

		private bool IsNewChangePoint2(CNG_POINT_TBL r) => r != null && r.CNG_SPDF2 == sPDF_NEW.Name_sPDF2;

		private bool IsNewChangePoint3(CNG_POINT_TBL r) => r != null && r.CNG_SPDF2 == sPDF_NEW.Name_sPDF2;

		private bool IsNewChangePoint4(CNG_POINT_TBL r) => r != null && r.CNG_SPDF2 == sPDF_NEW.Name_sPDF2;
	}
}
