/*
 * Bundles one support's identifiers with the meshes that draw it, and keeps those meshes'
 * visibility and fill in step with the IsValid and IsSelected flags. A static helper turns a box
 * so that its local Z axis points along a given direction.
 */
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using System.Windows;

namespace S_Gen
{
	public class SUPP_3D
	{
		public Brush DColor;

		public int REST_ID;

		public int EL_ID;

		public double OD;

		public string LINE_NO_FULL;

		public string PIPESPEC;

		public int SEGM_ID;

		public int FILE_ID;

		public int GROUP;

		public List<MeshSupport3D> V3Ds;

		public bool IsValid
		{
			get
			{
				return isValid;
			}
			set
			{
				// V3Ds must be set before this setter runs, since every mesh in it is shown or
				// hidden. Fill is not touched here.
				isValid = value;
				foreach (MeshElement3D item in V3Ds)
				{
					item.Visible = isValid;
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
				// Selection paints every mesh with the shared SColor. Deselection restores DColor
				// only on a valid support; an invalid one stays hidden.
				if (isSelected)
				{
					foreach (MeshElement3D item in V3Ds)
					{
						item.Fill = SColor;
					}
				}
				else
				{
					foreach (MeshElement3D item2 in V3Ds)
					{
						if (isValid)
						{
							item2.Fill = DColor;
						}
						else
						{
							item2.Visible = false;
						}
					}
				}
			}
		}

		public Point3D PT0 { get; set; }

		private bool isValid = true;

		private bool isSelected = false;

		public static double SCALE = 1.0;

		public int NODE = 0;

		public string NODE_NEW = "";

		public static Brush SColor = Brushes.Yellow;

		public SUPP_3D(Point3D pT0)
		{
			PT0 = pT0;
		}

		/// <summary>
		/// Turns about X by the pitch, then about Y by the heading, both centred on PT1. For V1 =
		/// (1,0,0), angleX = 0 and angleY = atan2(1,0) = 90°, which carries Z onto X.
		/// </summary>
		public static void RotateAnchorFromZAxis(BoxVisual3D anchor, Point3D PT1, Vector3D V1)
		{
			RotateTransform3D rotateX = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1.0, 0.0, 0.0), 0.0));
			rotateX.CenterX = PT1.X;
			rotateX.CenterY = PT1.Y;
			rotateX.CenterZ = PT1.Z;
			RotateTransform3D rotateY = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 1.0, 0.0), 0.0));
			rotateY.CenterX = PT1.X;
			rotateY.CenterY = PT1.Y;
			rotateY.CenterZ = PT1.Z;
			double angleX = 0.0;
			double angleY = 0.0;
			// A nearly vertical direction skips the heading maths, where the flattened vector
			// would be close to zero length, and uses a plain 90° turn about X.
			if (Math.Abs(V1.Y) > 0.99)
			{
				angleX = 90.0;
			}
			else
			{
				Vector3D zAxis = new Vector3D(0.0, 0.0, 1.0);
				double x = V1.X;
				double y = V1.Y;
				double z = V1.Z;
				angleX = -Math.Atan2(y, Math.Pow(Math.Pow(x, 2.0) + Math.Pow(z, 2.0), 0.5)) * 180.0 / Math.PI;
				Vector3D horizontal = new Vector3D(V1.X, 0.0, V1.Z);
				horizontal.Normalize();
				angleY = Math.Atan2(horizontal.X, horizontal.Z) * 180.0 / Math.PI;
			}
			// When both angles are zero the anchor's existing Transform is left as it is and is
			// not reset.
			if (angleX != 0.0 || !(angleY == 0.0))
			{
				(rotateX.Rotation as AxisAngleRotation3D).Angle = angleX;
				(rotateY.Rotation as AxisAngleRotation3D).Angle = angleY;
				Transform3DGroup group = new Transform3DGroup();
				group.Children.Add(rotateX);
				group.Children.Add(rotateY);
				anchor.Transform = group;
			}
		}
	}
}
