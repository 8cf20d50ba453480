/*
 * Rebuilds the 3D text labels of a piping report in the viewer: restraint notes, element notes and
 * rigid tag labels. Each pass first takes the visuals it placed earlier out of both viewports and
 * empties its tracking list. It then queries the report tables, joins the notes to node
 * coordinates, and adds new visuals to SortViewPort. Positions and pipe diameters are scaled by
 * EL_PRITERO.GPS, and the diameter is converted to inches in inch mode. The parameterless
 * overloads pass every coordinate node to the filtered overload.
 */
using Dsafa.WpfColorPicker;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using HelixToolkit.Wpf;
using Color = System.Windows.Media.Color;
using System.Drawing;
using System.Windows.Media.Media3D;

using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;


namespace SPDFViewer
{
  /// <summary>
  /// FrmSPDFViewer.xaml에 대한 상호 작용 논리
  /// </summary>
  public partial class FrmSPDFViewer : Window
  {
    //#########################################################################################
    private void Show_Rest_Notes_Plot(List<int> nODEs)
    {
      if ( sReport == null ) return;
      int xx = sReport.REST_NOTE_TBLs.Count;
			double driginal_Unit = RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1000.0 : 39.370078740157483;

			// Visuals are removed from both viewports, so old labels are cleared whichever one
			// holds them; without this, each redraw would stack duplicate labels.
			foreach ( RESTNOTE_3D restNote_3D in rESTNOTE_3Ds )
      {
				MainViewPort.Children.Remove( restNote_3D.T_V3D );
				SortViewPort.Children.Remove( restNote_3D.T_V3D );
				if ( restNote_3D.T_V3D.LeaderLine != null )
				{
					MainViewPort.Children.Remove( restNote_3D.T_V3D.LeaderLine );
					SortViewPort.Children.Remove( restNote_3D.T_V3D.LeaderLine );
				}
			}
      rESTNOTE_3Ds.Clear();

			// Nozzle data is refreshed against the model only when sGenM is loaded; otherwise the
			// report's nozzle table is used as it is.
			if ( sGenM != null )
			{
				L_NOZZLES_TBL.UpdateEquipNozzlePerSGenM( sReport.L_NOZZLES_TBLs, sReport.CII_COOR_TBLs, sGenM.REF_NODENAME_TBLs, sGenM.CII_COOR_TBLs );
			}

      // Nozzle의 REST Note에 Equipment Name을 표시해줌.
			foreach ( var r1 in sReport.L_NOZZLES_TBLs.Where( r => r.EQUIPNO != "" ) )
			{
				var newT = "NOZ: " + r1.EQUIPNO;
        // A "NOZ: " label is added only for a node that has no restraint note yet, so an existing
        // note wins and repeated calls add nothing more; the added row stays in
        // sReport.REST_NOTE_TBLs.
        var f1 = sReport.REST_NOTE_TBLs.FirstOrDefault( r => r.REST_NODE == r1.NODE );
				if ( f1 == null )
				{
					sReport.REST_NOTE_TBLs.Add( new REST_NOTE_TBL { REST_NODE = r1.NODE, REST_NOTE_INPUT = newT } );

				}
			}

			// Only notes marked as input whose node has a coordinate row take part; a node with
			// several coordinate rows yields one visual per row.
			var r_v = from r1 in sReport.REST_NOTE_TBLs.Where( r => r.IsInputNote )
								from r2 in sReport.CII_COOR_TBLs
								where r1.REST_NODE == r2.COOR_NODE
								select new { r1.REST_NODE, r1.REST_MERGED_INPUTNOTE, r2.COOR_REF_PSIZEN, r2.COOR_X9, r2.COOR_Y9, r2.COOR_Z9, r2.COOR_VH };

      foreach (var r in r_v)
      {
        double x = 0;
        // ODfromNPS turns the nominal size into an outside diameter string, read as millimetres;
        // in inch mode it is divided by 25.4, so 60.3 becomes about 2.374.
        string str = r.COOR_REF_PSIZEN.ToString().ODfromNPS();
        if ( RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.inch ) x = str.ToDouble() / 25.4;
				else x = str.ToDouble(); 

				// Merged notes are comma separated, and each part is shown on its own line, so
				// "A,B" appears as two lines.
				string str_inputnote = r.REST_MERGED_INPUTNOTE.Replace(",", "\r\n");
        if (str_inputnote != "" )
        {
          // Coordinates and diameter are multiplied by GPS to match the scene scale, and the
          // constructor is told whether the node is listed in sReport.BendNodes.
          var restNote_3D = new RESTNOTE_3D(str_inputnote, r.COOR_X9 * EL_PRITERO.GPS, r.COOR_Y9 * EL_PRITERO.GPS, r.COOR_Z9 * EL_PRITERO.GPS, x * EL_PRITERO.GPS, r.COOR_VH, 
            sReport.BendNodes.Contains( r.REST_NODE ), 1, r.REST_NODE, sReport );

					rESTNOTE_3Ds.Add( restNote_3D );
          // A leader line is added only when the constructor built one.
          SortViewPort.Children.Add( restNote_3D.T_V3D );
          if ( restNote_3D.T_V3D.LeaderLine != null ) SortViewPort.Children.Add( restNote_3D.T_V3D.LeaderLine );
				}
      }
    }

    //#########################################################################################
    private void Show_EL_Notes()
    {
      // Passing every coordinate node means the node filter drops no element.
      List<int> ndnos_r7 = sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).ToList();
      Show_EL_Notes(ndnos_r7);
    }

		//#########################################################################################
		private void Show_EL_Notes(List<int> nODEs)
    {
      // Returns before touching the old labels when sPDF or its report is missing, so the existing
      // labels stay on screen.
      if ( sPDF == null || sPDF.sReport == null ) return;

			// remove all element notes...
			foreach ( var eLNOTE_3d in eLNOTE_3Ds )
			{
				MainViewPort.Children.Remove( eLNOTE_3d.T_V3D );
				SortViewPort.Children.Remove( eLNOTE_3d.T_V3D );
				if ( eLNOTE_3d.T_V3D.LeaderLine != null )
				{
					MainViewPort.Children.Remove( eLNOTE_3d.T_V3D.LeaderLine );
					SortViewPort.Children.Remove( eLNOTE_3d.T_V3D.LeaderLine );
				}
			}
			eLNOTE_3Ds.Clear();

			// An element qualifies only when both of its end nodes are in nODEs and its note is
			// not empty; an element with one end outside the list is skipped.
			List<int> elids = (from r in sReport.CII_EL_TBLs
                         where nODEs.Contains(r.EL_FROM) && nODEs.Contains(r.EL_TO) && r.EL_NOTE != ""
                         select r.EL_ID).ToList();

			// The inner joins drop elements whose end nodes have no coordinate row; the diameter
			// is taken from the from-node.
			var attr1_v = from r1 in sReport.CII_EL_TBLs.Where(r => elids.Contains(r.EL_ID))
										join r2 in sReport.CII_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
										join r3 in sReport.CII_COOR_TBLs on r1.EL_TO equals r3.COOR_NODE
										select new { r1.EL_FROM, r1.EL_NOTE, vDir = new Vector3D( r1.EL_REF_VX, r1.EL_REF_VY, r1.EL_REF_VZ ), r2.COOR_REF_PSIZEN,
                      X91 = r2.COOR_X9, Y91 = r2.COOR_Y9, Z91 = r2.COOR_Z9, X92 = r3.COOR_X9, Y92 = r3.COOR_Y9, Z92 = r3.COOR_Z9 };


			foreach ( var r in attr1_v )
			{
				double od = 0;
				// A diameter string that is not numeric leaves od at zero instead of failing.
				string odstr = r.COOR_REF_PSIZEN.ToString().ODfromNPS();
				if ( odstr.IsNumeric() )
				{
					if ( RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.inch ) od = odstr.ToDouble() / 25.4 * EL_PRITERO.GPS;
					else od = odstr.ToDouble() * EL_PRITERO.GPS;
				}

				// The label sits at the element's midpoint: ends at X 0 and 2000 give x = 1000 ×
				// GPS.
				var x = 0.5 * (r.X91 + r.X92) * EL_PRITERO.GPS;
				var y = 0.5 * (r.Y91 + r.Y92) * EL_PRITERO.GPS;
				var z = 0.5 * (r.Z91 + r.Z92) * EL_PRITERO.GPS;

				var eLNOTE_3D = new ELNOTE_3D(r.EL_NOTE, x, y, z, od, r.vDir, 1, r.EL_FROM, sReport );
				eLNOTE_3Ds.Add( eLNOTE_3D );
				SortViewPort.Children.Add( eLNOTE_3D.T_V3D );
			}


      // Rigid elements with an engineering tag use the tag as their label, matched through each
      // element's EL_RBAUX to the rigid ID, and are placed and sized like the element notes above.
      var attr2_v = from r1 in sReport.CII_RIGID_TBLs.Where( r => r.RIGI_ENG_TAGNO != "" )
                    join r2 in sReport.CII_EL_TBLs on r1.RIGI_ID equals r2.EL_RBAUX
                    join r3 in sReport.CII_COOR_TBLs on r2.EL_FROM equals r3.COOR_NODE
                    join r4 in sReport.CII_COOR_TBLs on r2.EL_TO equals r4.COOR_NODE
                    select new { r2.EL_FROM, EL_NOTE = r1.RIGI_ENG_TAGNO, vDir = new Vector3D( r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ ), r3.COOR_REF_PSIZEN,
                      X91 = r3.COOR_X9, Y91 = r3.COOR_Y9, Z91 = r3.COOR_Z9, X92 = r4.COOR_X9, Y92 = r4.COOR_Y9, Z92 = r4.COOR_Z9 };

			foreach ( var r in attr2_v )
			{
				double od = 0;
				string odstr = r.COOR_REF_PSIZEN.ToString().ODfromNPS();
				if ( odstr.IsNumeric() )
				{
					if ( RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.inch ) od = odstr.ToDouble() / 25.4 * EL_PRITERO.GPS;
					else od = odstr.ToDouble() * EL_PRITERO.GPS;
				}

				var x = 0.5 * (r.X91 + r.X92) * EL_PRITERO.GPS;
				var y = 0.5 * (r.Y91 + r.Y92) * EL_PRITERO.GPS;
				var z = 0.5 * (r.Z91 + r.Z92) * EL_PRITERO.GPS;

				var eLNOTE_3D = new ELNOTE_3D(r.EL_NOTE, x, y, z, od, r.vDir, 1, r.EL_FROM, sReport );
				eLNOTE_3Ds.Add( eLNOTE_3D );
				SortViewPort.Children.Add( eLNOTE_3D.T_V3D );
				if ( eLNOTE_3D.T_V3D.LeaderLine != null ) SortViewPort.Children.Add( eLNOTE_3D.T_V3D.LeaderLine );
			}
		}


		//#########################################################################################
		private void Show_Columns()
		{
      // Columns are drawn only when a report is loaded, and all coordinate nodes are passed to the
      // filtered overload.
      if ( sReport != null )
      {
        List<int> ndnos_r7 = sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).ToList();
        Show_Columns(ndnos_r7);
      }
    }
  }
}
