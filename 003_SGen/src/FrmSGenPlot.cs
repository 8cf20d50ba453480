/*
 * Fits the orthographic camera of the 3D plot to a chosen set of pipe elements, builds a tube path
 * for a bend, and handles keyboard shortcuts. ZoomSelected, ZoomSEGMs and ZoomELs each build an
 * axis-aligned box from the element end points and take its centre as the target. They then scale
 * the box about that centre by zoomFactor and place the camera back along the current look
 * direction, at a distance derived from the box size. ZoomAll only chooses segment IDs according
 * to SGenRunMode and hands them to ZoomSEGMs. Window_KeyDown pauses the shared timer while it
 * changes the view, so a running timer tick never interleaves with a shortcut.
 */
using System;
using System.Windows;

namespace S_Gen;

public partial class FrmSGenPlot:Window {

	/// <summary>
	/// Merges the selected elements of sGen_3D.EL_3Ds and sGen_CII.EL_3DMs into one bounding box.
	/// Each set flag requires at least one selected element in its collection, because Min and Max
	/// need a non-empty sequence.
	/// </summary>
	public void ZoomSelected() {
		if(!IsSGen_3D_EL_Selected && !IsSGen_CII_EL_Selected) {
			return;
		}
		// The ±1e12 sentinels let the PRITERO pass below merge with Math.Min and Math.Max even
		// when the 3D pass did not run.
		double xMin=Math.Pow(10,12),yMin=Math.Pow(10,12),zMin=Math.Pow(10,12);
		double xMax=-Math.Pow(10,12),yMax=-Math.Pow(10,12),zMax=-Math.Pow(10,12);
		if(IsSGen_3D_EL_Selected) {
			// eLs is a deferred query, so each of the twelve Min/Max calls below filters EL_3Ds
			// again.
			System.Collections.Generic.IEnumerable<EL_3D> eLs=System.Linq.Enumerable.Where(sGen_3D.EL_3Ds,(EL_3D r) => r.IsSelected);
			// Each axis is bounded over both end points; for example, FROM.X values 5 and 2 with
			// TO.X values 1 and 8 give xMin 1 (and xMax 8 below).
			xMin=Math.Min(System.Linq.Enumerable.Min(eLs,(EL_3D r) => r.PT_FROM.X),System.Linq.Enumerable.Min(eLs,(EL_3D r) => r.PT_TO.X));
			yMin=Math.Min(System.Linq.Enumerable.Min(eLs,(EL_3D r) => r.PT_FROM.Y),System.Linq.Enumerable.Min(eLs,(EL_3D r) => r.PT_TO.Y));
			zMin=Math.Min(System.Linq.Enumerable.Min(eLs,(EL_3D r) => r.PT_FROM.Z),System.Linq.Enumerable.Min(eLs,(EL_3D r) => r.PT_TO.Z));
			xMax=Math.Max(System.Linq.Enumerable.Max(eLs,(EL_3D r) => r.PT_FROM.X),System.Linq.Enumerable.Max(eLs,(EL_3D r) => r.PT_TO.X));
			yMax=Math.Max(System.Linq.Enumerable.Max(eLs,(EL_3D r) => r.PT_FROM.Y),System.Linq.Enumerable.Max(eLs,(EL_3D r) => r.PT_TO.Y));
			zMax=Math.Max(System.Linq.Enumerable.Max(eLs,(EL_3D r) => r.PT_FROM.Z),System.Linq.Enumerable.Max(eLs,(EL_3D r) => r.PT_TO.Z));
		}
		// The PRITERO bounds are merged into whatever the 3D pass produced, so when both flags are set
		// the box covers both selections.
		if(IsSGen_CII_EL_Selected) {
			System.Collections.Generic.IEnumerable<RalleTro.Tools.EL_PRITERO> eLMs=System.Linq.Enumerable.Where(sGen_CII.EL_3DMs,(RalleTro.Tools.EL_PRITERO r) => r.IsSelected);
			xMin=Math.Min(xMin,Math.Min(System.Linq.Enumerable.Min(eLMs,(RalleTro.Tools.EL_PRITERO r) => r.PT_FROM.X),System.Linq.Enumerable.Min(eLMs,(RalleTro.Tools.EL_PRITERO r) => r.PT_TO.X)));
			yMin=Math.Min(yMin,Math.Min(System.Linq.Enumerable.Min(eLMs,(RalleTro.Tools.EL_PRITERO r) => r.PT_FROM.Y),System.Linq.Enumerable.Min(eLMs,(RalleTro.Tools.EL_PRITERO r) => r.PT_TO.Y)));
			zMin=Math.Min(zMin,Math.Min(System.Linq.Enumerable.Min(eLMs,(RalleTro.Tools.EL_PRITERO r) => r.PT_FROM.Z),System.Linq.Enumerable.Min(eLMs,(RalleTro.Tools.EL_PRITERO r) => r.PT_TO.Z)));
			xMax=Math.Max(xMax,Math.Max(System.Linq.Enumerable.Max(eLMs,(RalleTro.Tools.EL_PRITERO r) => r.PT_FROM.X),System.Linq.Enumerable.Max(eLMs,(RalleTro.Tools.EL_PRITERO r) => r.PT_TO.X)));
			yMax=Math.Max(yMax,Math.Max(System.Linq.Enumerable.Max(eLMs,(RalleTro.Tools.EL_PRITERO r) => r.PT_FROM.Y),System.Linq.Enumerable.Max(eLMs,(RalleTro.Tools.EL_PRITERO r) => r.PT_TO.Y)));
			zMax=Math.Max(zMax,Math.Max(System.Linq.Enumerable.Max(eLMs,(RalleTro.Tools.EL_PRITERO r) => r.PT_FROM.Z),System.Linq.Enumerable.Max(eLMs,(RalleTro.Tools.EL_PRITERO r) => r.PT_TO.Z)));
		}
		// With zoomFactor fixed at 1.0, the scaling steps below leave the box unchanged, since
		// xt+(xMin-xt)*1 equals xMin.
		double zoomFactor=1.0;
		// The box centre becomes the camera target; for example, xMin 0 and xMax 10 give xt 5.
		double xt=0.5*(xMin+xMax);
		double yt=0.5*(yMin+yMax);
		double zt=0.5*(zMin+zMax);
		xMin=xt+(xMin-xt)*zoomFactor;
		yMin=yt+(yMin-yt)*zoomFactor;
		zMin=zt+(zMin-zt)*zoomFactor;
		xMax=xt+(xMax-xt)*zoomFactor;
		yMax=yt+(yMax-yt)*zoomFactor;
		zMax=zt+(zMax-zt)*zoomFactor;
		System.Windows.Media.Media3D.Point3D target=new System.Windows.Media.Media3D.Point3D(xt,yt,zt);
		// The current look direction is kept, so only the position and width change; normalising
		// it makes distance count in model units.
		System.Windows.Media.Media3D.Vector3D cameraLookDirection=MainViewPort.CameraController.CameraLookDirection;
		cameraLookDirection.Normalize();
		System.Windows.Media.Media3D.Point3D newCameraPosition=default(System.Windows.Media.Media3D.Point3D);
		// The vertical coordinate of both corners is doubled before Dis: Z when IsZUp is set,
		// otherwise Y.
		double dis=(RalleTro.Tools.EL_PRITERO.IsZUp) ? RalleTro.Tools.MyFunctions.Dis(xMin,yMin,2.0*zMin,xMax,yMax,2.0*zMax) : RalleTro.Tools.MyFunctions.Dis(xMin,2.0*yMin,zMin,xMax,2.0*yMax,zMax);
		// The distance is floored at 20000×GPS, divided by 25.4 when UNIT_L is not the enum's
		// default member. With GPS 1 the floor is 20000 or about 787.4.
		double distance=Math.Max(dis,20000.0*(RalleTro.Tools.EL_PRITERO.UNIT_L==default(RalleTro.Tools.Unit_Ls) ? 1.0 : 1.0/25.4)*RalleTro.Tools.EL_PRITERO.GPS);
		// The camera sits distance units behind the target, opposite the look direction.
		newCameraPosition.X=target.X-cameraLookDirection.X*distance;
		newCameraPosition.Y=target.Y-cameraLookDirection.Y*distance;
		newCameraPosition.Z=target.Z-cameraLookDirection.Z*distance;
		// Orthographic is switched on before the cast on the next line, which relies on Camera
		// then being an OrthographicCamera. Its width is distance×1.1, a 10% margin.
		MainViewPort.Orthographic = true;
		((this.MainViewPort.Camera) as System.Windows.Media.Media3D.OrthographicCamera).Width=distance*1.1;
		// The look vector is scaled by distance so that position plus look lands on the target.
		// The up axis follows IsZUp, and 500 is the animation time.
		this.MainViewPort.SetView(newCameraPosition,new System.Windows.Media.Media3D.Vector3D(cameraLookDirection.X*distance,cameraLookDirection.Y*distance,cameraLookDirection.Z*distance),RalleTro.Tools.EL_PRITERO.IsZUp ? new System.Windows.Media.Media3D.Vector3D(0.0,0.0,1.0) : new System.Windows.Media.Media3D.Vector3D(0.0,1.0,0.0),500.0);
	}
	/// <summary>
	/// In CII_3D_M mode the IDs are the distinct EL_REF_SEGNO values of CII_EL_TBLs; otherwise they
	/// are the SEGM_IDs of REF_SEGM_TBLs rows with SEGM_REF_AVAIL set. The same mode test in
	/// ZoomSEGMs decides which element list those IDs are matched against.
	/// </summary>
	public void ZoomAll(double zoomFactor) {
		System.Collections.Generic.List<int> sEGM_IDs;
		if(frmSGen.SGenRunMode==RalleTro.Tools.SGenRunModes.CII_3D_M) {
			sEGM_IDs=System.Linq.Enumerable.ToList(System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(frmSGen.sGen_CII.CII_EL_TBLs,(RalleTro.Tools.CII_EL_TBL r) => r.EL_REF_SEGNO)));
		} else {
			sEGM_IDs=System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(sGen_3D.REF_SEGM_TBLs,(RalleTro.Tools.REF_SEGM_TBL r) => r.SEGM_REF_AVAIL),(RalleTro.Tools.REF_SEGM_TBL r) => r.SEGM_ID));
		}
		ZoomSEGMs(sEGM_IDs,zoomFactor);
	}
	/// <summary>
	/// Convenience overload that fits the segments with no scaling.
	/// </summary>
	public void ZoomSEGMs(System.Collections.Generic.List<int> sEGM_IDs) {
		ZoomSEGMs(sEGM_IDs,1.0);
	}
	/// <summary>
	/// Frames every element whose SEGM_ID is in sEGM_IDs, searching frmSGen.sGen_CII.EL_3DMs in
	/// CII_3D_M mode and sGen_3D.EL_3Ds otherwise. A zoomFactor above 1 widens the framed box.
	/// </summary>
	public void ZoomSEGMs(System.Collections.Generic.List<int> sEGM_IDs,double zoomFactor) {
		double xMin,yMin,zMin;
		double xMax,yMax,zMax;
		if(frmSGen.SGenRunMode==RalleTro.Tools.SGenRunModes.CII_3D_M) {
			// Union of FROM and TO tuples drops repeated points, such as a node shared by two
			// adjacent elements; that does not change the min and max. The query is deferred, so
			// Count and each Min/Max run the filter again.
			System.Collections.Generic.IEnumerable<(double x, double y, double z)> enumerable=System.Linq.Enumerable.Union(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(frmSGen.sGen_CII.EL_3DMs,(RalleTro.Tools.EL_PRITERO r) => sEGM_IDs.Contains(r.SEGM_ID)),(RalleTro.Tools.EL_PRITERO r) => (r.PT_FROM.X,r.PT_FROM.Y,r.PT_FROM.Z)),System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(frmSGen.sGen_CII.EL_3DMs,(RalleTro.Tools.EL_PRITERO r) => sEGM_IDs.Contains(r.SEGM_ID)),(RalleTro.Tools.EL_PRITERO r) => (r.PT_TO.X,r.PT_TO.Y,r.PT_TO.Z)));
			// When no element matches, for example with an empty ID list, the method returns and
			// the camera stays where it was.
			if(System.Linq.Enumerable.Count(enumerable)==0) {
				return;
			}
			xMin=System.Linq.Enumerable.Min(enumerable,((double x, double y, double z) r) => r.x);
			yMin=System.Linq.Enumerable.Min(enumerable,((double x, double y, double z) r) => r.y);
			zMin=System.Linq.Enumerable.Min(enumerable,((double x, double y, double z) r) => r.z);
			xMax=System.Linq.Enumerable.Max(enumerable,((double x, double y, double z) r) => r.x);
			yMax=System.Linq.Enumerable.Max(enumerable,((double x, double y, double z) r) => r.y);
			zMax=System.Linq.Enumerable.Max(enumerable,((double x, double y, double z) r) => r.z);
		} else {
			System.Collections.Generic.IEnumerable<(double x, double y, double z)> enumerable2=System.Linq.Enumerable.Union(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(sGen_3D.EL_3Ds,(EL_3D r) => sEGM_IDs.Contains(r.SEGM_ID)),(EL_3D r) => (r.PT_FROM.X,r.PT_FROM.Y,r.PT_FROM.Z)),System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(sGen_3D.EL_3Ds,(EL_3D r) => sEGM_IDs.Contains(r.SEGM_ID)),(EL_3D r) => (r.PT_TO.X,r.PT_TO.Y,r.PT_TO.Z)));
			if(System.Linq.Enumerable.Count(enumerable2)==0) {
				return;
			}
			xMin=System.Linq.Enumerable.Min(enumerable2,((double x, double y, double z) r) => r.x);
			yMin=System.Linq.Enumerable.Min(enumerable2,((double x, double y, double z) r) => r.y);
			zMin=System.Linq.Enumerable.Min(enumerable2,((double x, double y, double z) r) => r.z);
			xMax=System.Linq.Enumerable.Max(enumerable2,((double x, double y, double z) r) => r.x);
			yMax=System.Linq.Enumerable.Max(enumerable2,((double x, double y, double z) r) => r.y);
			zMax=System.Linq.Enumerable.Max(enumerable2,((double x, double y, double z) r) => r.z);
		}
		// Example: x from 0 to 10 with zoomFactor 2 gives xt 5 and scaled bounds -5 to 15.
		double xt=0.5*(xMin+xMax);
		double yt=0.5*(yMin+yMax);
		double zt=0.5*(zMin+zMax);
		xMin=xt+(xMin-xt)*zoomFactor;
		yMin=yt+(yMin-yt)*zoomFactor;
		zMin=zt+(zMin-zt)*zoomFactor;
		xMax=xt+(xMax-xt)*zoomFactor;
		yMax=yt+(yMax-yt)*zoomFactor;
		zMax=zt+(zMax-zt)*zoomFactor;
		System.Windows.Media.Media3D.Point3D target=new System.Windows.Media.Media3D.Point3D(xt,yt,zt);
		System.Windows.Media.Media3D.Vector3D cameraLookDirection=MainViewPort.CameraController.CameraLookDirection;
		cameraLookDirection.Normalize();
		System.Windows.Media.Media3D.Point3D newCameraPosition=default(System.Windows.Media.Media3D.Point3D);
		// Same distance rule as ZoomSelected: doubled vertical axis, then the GPS-based floor.
		double dis=(RalleTro.Tools.EL_PRITERO.IsZUp) ? RalleTro.Tools.MyFunctions.Dis(xMin,yMin,2.0*zMin,xMax,yMax,2.0*zMax) : RalleTro.Tools.MyFunctions.Dis(xMin,2.0*yMin,zMin,xMax,2.0*yMax,zMax);
		double distance=Math.Max(dis,20000.0*(RalleTro.Tools.EL_PRITERO.UNIT_L==default(RalleTro.Tools.Unit_Ls) ? 1.0 : 1.0/25.4)*RalleTro.Tools.EL_PRITERO.GPS);
		newCameraPosition.X=target.X-cameraLookDirection.X*distance;
		newCameraPosition.Y=target.Y-cameraLookDirection.Y*distance;
		newCameraPosition.Z=target.Z-cameraLookDirection.Z*distance;
		MainViewPort.Orthographic = true;
		((this.MainViewPort.Camera) as System.Windows.Media.Media3D.OrthographicCamera).Width=distance*1.1;
		this.MainViewPort.SetView(newCameraPosition,new System.Windows.Media.Media3D.Vector3D(cameraLookDirection.X*distance,cameraLookDirection.Y*distance,cameraLookDirection.Z*distance),RalleTro.Tools.EL_PRITERO.IsZUp ? new System.Windows.Media.Media3D.Vector3D(0.0,0.0,1.0) : new System.Windows.Media.Media3D.Vector3D(0.0,1.0,0.0),500.0);
	}
	public void ZoomELs(System.Collections.Generic.List<int> eL_IDs) {
		ZoomELs(eL_IDs,1.0);
	}
	/// <summary>
	/// Matches only sGen_3D.EL_3Ds by EL_ID, whatever the run mode. It lets ZoomExtents pick the
	/// target, then repositions the camera itself.
	/// </summary>
	public void ZoomELs(System.Collections.Generic.List<int> eL_IDs,double zoomFactor) {
		double xMin,yMin,zMin;
		double xMax,yMax,zMax;
		System.Collections.Generic.IEnumerable<(double x, double y, double z)> enumerable=System.Linq.Enumerable.Union(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(sGen_3D.EL_3Ds,(EL_3D r) => eL_IDs.Contains(r.EL_ID)),(EL_3D r) => (r.PT_FROM.X,r.PT_FROM.Y,r.PT_FROM.Z)),System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(sGen_3D.EL_3Ds,(EL_3D r) => eL_IDs.Contains(r.EL_ID)),(EL_3D r) => (r.PT_TO.X,r.PT_TO.Y,r.PT_TO.Z)));
		if(System.Linq.Enumerable.Count(enumerable)==0) {
			return;
		}
		xMin=System.Linq.Enumerable.Min(enumerable,((double x, double y, double z) r) => r.x);
		yMin=System.Linq.Enumerable.Min(enumerable,((double x, double y, double z) r) => r.y);
		zMin=System.Linq.Enumerable.Min(enumerable,((double x, double y, double z) r) => r.z);
		xMax=System.Linq.Enumerable.Max(enumerable,((double x, double y, double z) r) => r.x);
		yMax=System.Linq.Enumerable.Max(enumerable,((double x, double y, double z) r) => r.y);
		zMax=System.Linq.Enumerable.Max(enumerable,((double x, double y, double z) r) => r.z);
		double xt=0.5*(xMin+xMax);
		double yt=0.5*(yMin+yMax);
		double zt=0.5*(zMin+zMax);
		xMin=xt+(xMin-xt)*zoomFactor;
		yMin=yt+(yMin-yt)*zoomFactor;
		zMin=zt+(zMin-zt)*zoomFactor;
		xMax=xt+(xMax-xt)*zoomFactor;
		yMax=yt+(yMax-yt)*zoomFactor;
		zMax=zt+(zMax-zt)*zoomFactor;
		// A straight element lying along one axis gives zero size on the other two axes of this
		// Rect3D.
		System.Windows.Media.Media3D.Rect3D bounds=new System.Windows.Media.Media3D.Rect3D(xMin,yMin,zMin,xMax-xMin,yMax-yMin,zMax-zMin);
		// Zero animation time makes the new CameraTarget readable right away on the next line.
		MainViewPort.ZoomExtents(bounds,0.0);
		System.Windows.Media.Media3D.Point3D target=MainViewPort.CameraController.CameraTarget;
		System.Windows.Media.Media3D.Vector3D cameraLookDirection=MainViewPort.CameraController.CameraLookDirection;
		cameraLookDirection.Normalize();
		System.Windows.Media.Media3D.Point3D newCameraPosition;
		newCameraPosition=default(System.Windows.Media.Media3D.Point3D);
		// Unlike the two other zoom methods, radius uses no doubled axis and no minimum distance.
		double radius=RalleTro.Tools.MyFunctions.Dis(xMin,yMin,zMin,xMax,yMax,zMax);
		newCameraPosition.X=target.X-cameraLookDirection.X*radius;
		newCameraPosition.Y=target.Y-cameraLookDirection.Y*radius;
		newCameraPosition.Z=target.Z-cameraLookDirection.Z*radius;
		// Position and target are assigned directly instead of through SetView, so the change is
		// not animated; the width gets the same 10% margin on radius.
		MainViewPort.Camera.Position=newCameraPosition;
		MainViewPort.CameraController.CameraTarget=target;
		((this.MainViewPort.Camera) as System.Windows.Media.Media3D.OrthographicCamera).Width=radius*1.1;
	}
	/// <summary>
	/// Returns the MeshElement3D under the point, or null when nothing is hit or the hit visual is
	/// of another type.
	/// </summary>
	private HelixToolkit.Wpf.MeshElement3D GetHitResult(System.Windows.Point location) {
		System.Windows.Media.HitTestResult hitTestResult=System.Windows.Media.VisualTreeHelper.HitTest(MainViewPort,location);
		if(hitTestResult != null) {
			if(hitTestResult.VisualHit is HelixToolkit.Wpf.MeshElement3D) {
				return (HelixToolkit.Wpf.MeshElement3D)hitTestResult.VisualHit;
			}
		}
		return null;
	}
	/// <summary>
	/// Builds an open tube path: a short straight stub before the arc, eleven arc points, and a
	/// stub after it. Each stub is 0.05×R long, so R 100 gives stubs of 5. The end stub's direction
	/// is divided by Bl, the start leg's length, so it is unit length when PT2 and PTa lie equally
	/// far from PTb.
	/// </summary>
	private static HelixToolkit.Wpf.TubeVisual3D Elbow(RalleTro.Tools.PLOT_EL elbow,System.Windows.Media.Media3D.Point3D Translate) {
		int k=0;
		int n=10;
		double Radius=elbow.R;
		double x2=0.0,y2=0.0,z2=0.0;
		double Tx=0.0,Ty=0.0,Tz=0.0;
		double minBendTangent=0.05*Radius;
		System.Windows.Media.Media3D.Point3DCollection positions=new System.Windows.Media.Media3D.Point3DCollection();
		// a and b are the vectors from the centre PTc to PTa and PT2, divided by R, so they have
		// unit length when both points lie on the bend radius.
		double a1=(elbow.PTa.X-elbow.PTc.X)/Radius;
		double a2=(elbow.PTa.Y-elbow.PTc.Y)/Radius;
		double a3=(elbow.PTa.Z-elbow.PTc.Z)/Radius;
		double b1=(elbow.PT2.X-elbow.PTc.X)/Radius;
		double b2=(elbow.PT2.Y-elbow.PTc.Y)/Radius;
		double b3=(elbow.PT2.Z-elbow.PTc.Z)/Radius;
		double Bl=Math.Pow(Math.Pow(elbow.PTa.X-elbow.PTb.X,2.0)+Math.Pow(elbow.PTa.Y-elbow.PTb.Y,2.0)+Math.Pow(elbow.PTa.Z-elbow.PTb.Z,2.0),0.5);
		double tdx=(elbow.PTa.X-elbow.PTb.X)/Bl;
		double tdy=(elbow.PTa.Y-elbow.PTb.Y)/Bl;
		double tdz=(elbow.PTa.Z-elbow.PTb.Z)/Bl;
		// The start stub point lies beyond PTa on the line from PTb through PTa.
		double tx=elbow.PTa.X+minBendTangent*tdx;
		double ty=elbow.PTa.Y+minBendTangent*tdy;
		double tz=elbow.PTa.Z+minBendTangent*tdz;
		double t=double.NaN;
		positions.Add(new System.Windows.Media.Media3D.Point3D(tx,ty,tz));
		// k runs from 0 to n inclusive, so t steps 0, 0.1, … 1.0 and gives n+1 = 11 arc points.
		for(k=0; k<=n; k++) {
			t=k/(double)n;
			x2=(1 - t) * a1 + t * b1;
			y2=(1 - t) * a2 + t * b2;
			z2=(1 - t) * a3 + t * b3;
			// Dividing by tt projects the interpolated vector back onto the radius around PTc. For
			// example, a=(1,0,0), b=(0,1,0) and t=0.5 give (0.5,0.5,0), tt≈0.7071 and the point
			// PTc+R·(0.7071,0.7071,0). Steps are even in chord, not in angle.
			double tt=Math.Sqrt(Math.Pow(x2,2.0)+Math.Pow(y2,2.0)+Math.Pow(z2,2.0));
			Tx=Radius/tt*x2+elbow.PTc.X;
			Ty=Radius/tt*y2+elbow.PTc.Y;
			Tz=Radius/tt*z2+elbow.PTc.Z;
			positions.Add(new System.Windows.Media.Media3D.Point3D(Tx,Ty,Tz));
		}
		double L=Bl;
		double tax=(elbow.PT2.X-elbow.PTb.X)/L;
		double tay=(elbow.PT2.Y-elbow.PTb.Y)/L;
		double taz=(elbow.PT2.Z-elbow.PTb.Z)/L;
		// The end stub point lies beyond PT2, away from PTb.
		double eax=elbow.PT2.X+minBendTangent*tax;
		double eay=elbow.PT2.Y+minBendTangent*tay;
		double eaz=elbow.PT2.Z+minBendTangent*taz;
		positions.Add(new System.Windows.Media.Media3D.Point3D(eax,eay,eaz));
		// Dia1 sets the tube diameter, and the path is left open.
		return new HelixToolkit.Wpf.TubeVisual3D{Diameter=elbow.Dia1,Path=new System.Windows.Media.Media3D.Point3DCollection(positions),IsPathClosed=false};
	}
	private void Window_KeyDown(object sender,System.Windows.Input.KeyEventArgs e) {
		// Escape during a bend-matching shift asks for confirmation. On OK, every element
		// currently filled with its SColor gets its DColor back in both lists; then the shift is
		// reset and dropped.
		if(shiftCoordsbyBends != null && e.Key==System.Windows.Input.Key.Escape) {
			System.Windows.MessageBoxResult messageBoxResult=System.Windows.MessageBox.Show("Do you want to cancel shifting coordinates by matching two bends?" ,"Confirmation",System.Windows.MessageBoxButton.OKCancel,System.Windows.MessageBoxImage.Question);
			if(messageBoxResult==System.Windows.MessageBoxResult.OK) {
				// Only the CII element list is null-checked here; sGen_3D.EL_3Ds is enumerated
				// directly below.
				if(frmSGen.sGen_CII.EL_3Ds != null) {
					foreach(EL_3D eL_3D in System.Linq.Enumerable.Where(frmSGen.sGen_CII.EL_3Ds,(EL_3D r) => r.V3D.Fill==r.SColor)) {
						eL_3D.V3D.Fill=eL_3D.DColor;
					}
				}
				foreach(EL_3D eL_3D2 in System.Linq.Enumerable.Where(sGen_3D.EL_3Ds,(EL_3D r) => r.V3D.Fill==r.SColor)) {
					eL_3D2.V3D.Fill=eL_3D2.DColor;
				}
				shiftCoordsbyBends.Reset();
				shiftCoordsbyBends=null;
			}
		}
		// The shortcuts act only when at least one CII_EL_TBLs row, in either sGen_3D or sGen_CII,
		// has EL_REF_AVAIL set.
		if(System.Linq.Enumerable.Count(System.Linq.Enumerable.Where(sGen_3D.CII_EL_TBLs,(RalleTro.Tools.CII_EL_TBL r) => r.EL_REF_AVAIL))!=0 || System.Linq.Enumerable.Count(System.Linq.Enumerable.Where(sGen_CII.CII_EL_TBLs,(RalleTro.Tools.CII_EL_TBL r) => r.EL_REF_AVAIL))!=0) {
			bool flag_= false;
			// flag_ records whether the timer was running, so it is restarted at the end only in
			// that case.
			if(timer.IsEnabled) {
				timer.Stop();
				flag_=true;
			}
			// WPF reports F10 as a system key, so it is read from SystemKey. The view returns to
			// cameraDefaultPosition with a diagonal look direction chosen by IsZUp, then ZoomAll
			// refits it.
			if(e.SystemKey==System.Windows.Input.Key.F10) {
				MainViewPort.SetView(cameraDefaultPosition,RalleTro.Tools.EL_PRITERO.IsZUp ? new System.Windows.Media.Media3D.Vector3D(1.0,1.0,-1.0) : new System.Windows.Media.Media3D.Vector3D(-1.0,-1.0,-1.0),RalleTro.Tools.EL_PRITERO.IsZUp ? new System.Windows.Media.Media3D.Vector3D(0.0,0.0,1.0) : new System.Windows.Media.Media3D.Vector3D(0.0,1.0,0.0),0.0);
				ZoomAll(1.0);
			}else if(e.Key==System.Windows.Input.Key.X) {
				// X, Y and Z look down the negative axis with Y up, whatever IsZUp is. The 0.001
				// in the Y view keeps the look direction from being parallel to that up vector.
				MainViewPort.SetView(MainViewPort.Camera.Position,new System.Windows.Media.Media3D.Vector3D(-1.0,0.0,0.0),new System.Windows.Media.Media3D.Vector3D(0.0,1.0,0.0),0.0);
				ZoomAll(1.0);
			} else if(e.Key==System.Windows.Input.Key.Y) {
				MainViewPort.SetView(MainViewPort.Camera.Position,new System.Windows.Media.Media3D.Vector3D(0.001,-1.0,0.0),new System.Windows.Media.Media3D.Vector3D(0.0,1.0,0.0),0.0);
				ZoomAll(1.0);
			} else if(e.Key==System.Windows.Input.Key.Z) {
				MainViewPort.SetView(MainViewPort.Camera.Position,new System.Windows.Media.Media3D.Vector3D(0.0,0.0,-1.0),new System.Windows.Media.Media3D.Vector3D(0.0,1.0,0.0),0.0);
				ZoomAll(1.0);
			} else if(e.Key==System.Windows.Input.Key.C) {
				// C, N, S and R reuse the matching checkbox handlers, passing a command object as
				// sender; R acts only while chkShowReference is enabled.
				ChkViewCoord_Click(RalleTro.Tools.MyCommands.ShowCoordinates,e);
			} else if(e.Key==System.Windows.Input.Key.N) {
				ChkViewNode_Click(RalleTro.Tools.MyCommands.ShowNodes,e);
			} else if(e.Key==System.Windows.Input.Key.S) {
				chkViewSupportTag_Click(RalleTro.Tools.MyCommands.ShowSupportTags,e);
			} else if(e.Key==System.Windows.Input.Key.R) {
				if(chkShowReference.IsEnabled) chkShowReference_Click(RalleTro.Tools.MyCommands.ShowReference,e);
			} else if(e.Key==System.Windows.Input.Key.Add) {
				// The keypad plus and minus keys call the text size handlers with null arguments.
				IncreaseTextSizeCommand_Executed(null,null);
			} else if(e.Key==System.Windows.Input.Key.Subtract) {
				DecreaseTextSizeCommand_Executed(null,null);
			}
			if(flag_) timer.Start();
		}
	}
	private void Window_MouseDown(object sender,System.Windows.Input.MouseButtonEventArgs e) {}
}
