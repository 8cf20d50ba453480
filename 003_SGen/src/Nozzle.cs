/*
 * Presents one nozzle of a piece of equipment by reading two table records: eQ_TBL for the parent
 * equipment and NOZ_TBL for the nozzle itself. Most members turn NOZ_TBL values into display
 * strings whose decimals depend on the global length unit EL_PRITERO.UNIT_L, and blank them for
 * equipment types 20–22. The Point3D properties and Update_NOZ_L_BY_USER write back into NOZ_TBL,
 * so any other holder of that record sees the change. Reading NOZ_L can set the error code that
 * NOZ_ERR_CODE reports, and NOZ_DIM_H should be set before NOZ_DY is read.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    public class Nozzle
    {

		public string NOZ_DIM_H = "";
		RalleTro.Tools.REF_EQ_TBL eQ_TBL;
		public RalleTro.Tools.REF_EQ_TBL NOZ_TBL;
		/// <summary>
		/// Used only by Update_NOZ_L_BY_USER, which asks it which axis (X or Z) applies to types
		/// 10–13.
		/// </summary>
		SGen sGen;
		/// <summary>
		/// Components of the nozzle direction, read straight from NOZ_TBL; the 0.99 checks below
		/// treat them as near-unit values.
		/// </summary>
		private double NOZ_VX => NOZ_TBL.EQ_NOZ_VX;
		private double NOZ_VY => NOZ_TBL.EQ_NOZ_VY;
		private double NOZ_VZ => NOZ_TBL.EQ_NOZ_VZ;

		/// <summary>
		/// Set to 1 by the NOZ_L getter; nothing in this class sets it back to 0, so one bad read
		/// stays flagged.
		/// </summary>
		int nOZ_ERR_CODE = 0;


		public Nozzle(SGen _sgen, RalleTro.Tools.REF_EQ_TBL eQ_TBL_, RalleTro.Tools.REF_EQ_TBL nOZ_TBL_)
		{
			sGen = _sgen;
			eQ_TBL = eQ_TBL_;
			NOZ_TBL = nOZ_TBL_;
		}

		public string NOZ_EQ_NAME => NOZ_TBL.EQ_NAME;
		public int NOZ_EQ_TYPE_NO => eQ_TBL.EQ_TYPE_NO;
		public int NOZ_NO => NOZ_TBL.EQ_NOZ_NO;
		public string NOZ_DESC => NOZ_TBL.EQ_NOZ_DESC;
		/// <summary>
		/// Appends a double-quote character to the pipe-size text.
		/// </summary>
		public string NOZ_NPS => NOZ_TBL.EQ_NOZ_PSIZE.PSize_NPS() + "\"";


		/// <summary>
		/// A positive length is formatted; a negative length gives "Err" and zero gives "Not
		/// Known", and both of these set the error code. The same rules apply in both unit
		/// branches, which differ only in decimals (two in m mode, one otherwise).
		/// </summary>
		public string NOZ_L
		{
			get
			{
				if (EL_PRITERO.UNIT_L == Unit_Ls.m)
				{
					switch (eQ_TBL.EQ_TYPE_NO)
					{
						case 20:
						case 21:
						case 22:
							return "";
					}


					if (NOZ_TBL.EQ_NOZ_L > 0)
						return NOZ_TBL.EQ_NOZ_L.ToString("0.00");
					else if (NOZ_TBL.EQ_NOZ_L < 0)
					{
						nOZ_ERR_CODE = 1;
						return "Err";
					}
					else
					{
						nOZ_ERR_CODE = 1;
						return "Not Known";
					}


				}
				else
				{
					switch (eQ_TBL.EQ_TYPE_NO)
					{
						case 20:
						case 21:
						case 22:
							return "";
					}


					if (NOZ_TBL.EQ_NOZ_L > 0)
						return NOZ_TBL.EQ_NOZ_L.ToString("0.0");
					else if (NOZ_TBL.EQ_NOZ_L < 0)
					{
						nOZ_ERR_CODE = 1;
						return "Err";
					}
					else
					{
						nOZ_ERR_CODE = 1;
						return "Not Known";
					}

				}

			}
		}


		public string NOZ_OD
        {
            get
            {
				if (EL_PRITERO.UNIT_L == Unit_Ls.m)
                {
					return NOZ_TBL.EQ_NOZ_OD.ToString("0.00");
				}
                else
                {
					return NOZ_TBL.EQ_NOZ_OD.ToString("0.0");
				}
			}
        }

		public string NOZ_THK
		{
			get
			{
				if (EL_PRITERO.UNIT_L == Unit_Ls.m)
				{
					return NOZ_TBL.EQ_NOZ_THK.ToString("0.000");
				} else
                {
					return NOZ_TBL.EQ_NOZ_THK.ToString("0.00");
				}
			}
		}

		public string NOZ_LINENO => NOZ_TBL.EQ_NOZ_LINENO;
		
		/// <summary>
		/// Equipment OD: two decimals in m mode, three otherwise, blank for types 20–22.
		/// </summary>
		public string NOZ_EQ_OD
		{
			get
			{
				if (EL_PRITERO.UNIT_L == Unit_Ls.m)
				{
					switch(eQ_TBL.EQ_TYPE_NO)
                    {
						case 20:
						case 21:
						case 22:
							return "";
					}
					
					return NOZ_TBL.EQ_OD.ToString("0.00");
				} else
                {
					switch (eQ_TBL.EQ_TYPE_NO)
					{
						case 20:
						case 21:
						case 22:
							return "";
					}
					
					return NOZ_TBL.EQ_OD.ToString("0.000");
				}
			}
		}

		public string NOZ_EQ_THK
		{
			get
			{
				if (EL_PRITERO.UNIT_L == Unit_Ls.m)
				{
					switch (eQ_TBL.EQ_TYPE_NO)
					{
						case 20:
						case 21:
						case 22:
							return "";
					}
					
					return NOZ_TBL.EQ_THK.ToString("0.000");
				}
				else
				{
					switch (eQ_TBL.EQ_TYPE_NO)
					{
						case 20:
						case 21:
						case 22:
							return "";
					}
					
					return NOZ_TBL.EQ_THK.ToString("0.00");
				}
			}
		}

		public int NOZ_NODE => NOZ_TBL.EQ_NOZ_NODE;
		/// <summary>
		/// Offset from the nozzle base point to the equipment reference point, equipment X0 minus
		/// nozzle X0: for 5000 and 3200 the result is "1800" outside m mode, and m mode passes the
		/// value to ShowFtInch with 2. Both return paths compute the same result.
		/// </summary>
		public string NOZ_DX
        {
            get
            {
				switch (eQ_TBL.EQ_TYPE_NO)
				{
					case 0:
					case 20:
					case 21:
					case 22:
						return RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.m ? MyFunctions.ShowFtInch(eQ_TBL.EQ_NOZ_X0 - NOZ_TBL.EQ_NOZ_X0, 2) : (eQ_TBL.EQ_NOZ_X0 - NOZ_TBL.EQ_NOZ_X0).ToString("0");
				}
				return RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.m ? MyFunctions.ShowFtInch(eQ_TBL.EQ_NOZ_X0 - NOZ_TBL.EQ_NOZ_X0, 2) : (eQ_TBL.EQ_NOZ_X0 - NOZ_TBL.EQ_NOZ_X0).ToString("0");
			}
        }

		public string NOZ_DY
		{
			get
			{
				switch (eQ_TBL.EQ_TYPE_NO)
				{
					case 0:
					case 20:
					case 21:
					case 22:
						return RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.m ? MyFunctions.ShowFtInch(eQ_TBL.EQ_NOZ_Y0 - NOZ_TBL.EQ_NOZ_Y0, 2) : (eQ_TBL.EQ_NOZ_Y0 - NOZ_TBL.EQ_NOZ_Y0).ToString("0");
				}
				// Only here is NOZ_DIM_H taken off, for types outside 0 and 20–22: equipment Y0
				// 1000, nozzle Y0 400 and NOZ_DIM_H "250" give "350".
				return RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.m ? MyFunctions.ShowFtInch(eQ_TBL.EQ_NOZ_Y0 - NOZ_TBL.EQ_NOZ_Y0 - NOZ_DIM_H.ToFt2(), 2) : (eQ_TBL.EQ_NOZ_Y0 - NOZ_TBL.EQ_NOZ_Y0 - NOZ_DIM_H.ToDouble()).ToString("0");
			}
		}

		public string NOZ_DZ
		{
			get
			{
				switch (eQ_TBL.EQ_TYPE_NO)
				{
					case 0:
					case 20:
					case 21:
					case 22:
						return RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.m ? MyFunctions.ShowFtInch(eQ_TBL.EQ_NOZ_Z0 - NOZ_TBL.EQ_NOZ_Z0, 2) : (eQ_TBL.EQ_NOZ_Z0 - NOZ_TBL.EQ_NOZ_Z0).ToString("0");
				}
				return RalleTro.Tools.EL_PRITERO.UNIT_L == Unit_Ls.m ? MyFunctions.ShowFtInch(eQ_TBL.EQ_NOZ_Z0 - NOZ_TBL.EQ_NOZ_Z0, 2) : (eQ_TBL.EQ_NOZ_Z0 - NOZ_TBL.EQ_NOZ_Z0).ToString("0");
			}
		}

        public bool NOZ_ELBOW => NOZ_TBL.EQ_NOZ_ELBOW;

		public Vector3D NOZ_Vector=> new Vector3D(NOZ_VX, NOZ_VY, NOZ_VZ);

		/// <summary>
		/// Each get builds a new Point3D, so changing the returned value does nothing; assign the
		/// property to store into NOZ_TBL.
		/// </summary>
		public Point3D NOZ_Point0
		{
			get
			{
				return new Point3D(NOZ_TBL.EQ_NOZ_X0, NOZ_TBL.EQ_NOZ_Y0, NOZ_TBL.EQ_NOZ_Z0);
			}
			set
			{
				NOZ_TBL.EQ_NOZ_X0 = value.X;
				NOZ_TBL.EQ_NOZ_Y0=value.Y;
				NOZ_TBL.EQ_NOZ_Z0=value.Z;
			}
		}

		public Point3D NOZ_Point1
		{
			get
			{
				return new Point3D(NOZ_TBL.EQ_NOZ_X1, NOZ_TBL.EQ_NOZ_Y1, NOZ_TBL.EQ_NOZ_Z1);
			}
			set
			{
				NOZ_TBL.EQ_NOZ_X1 = value.X;
				NOZ_TBL.EQ_NOZ_Y1 = value.Y;
				NOZ_TBL.EQ_NOZ_Z1 = value.Z;
			}
		}
		public Point3D NOZ_Point2
		{
			get
			{
				return new Point3D(NOZ_TBL.EQ_NOZ_X2, NOZ_TBL.EQ_NOZ_Y2, NOZ_TBL.EQ_NOZ_Z2);
			}
			set
			{
				NOZ_TBL.EQ_NOZ_X2 = value.X;
				NOZ_TBL.EQ_NOZ_Y2 = value.Y;
				NOZ_TBL.EQ_NOZ_Z2 = value.Z;
			}
		}

		public Point3D NOZ_Point3
		{
			get
			{
				return new Point3D(NOZ_TBL.EQ_NOZ_X3, NOZ_TBL.EQ_NOZ_Y3, NOZ_TBL.EQ_NOZ_Z3);
			}
			set
			{
				NOZ_TBL.EQ_NOZ_X3 = value.X;
				NOZ_TBL.EQ_NOZ_Y3 = value.Y;
				NOZ_TBL.EQ_NOZ_Z3 = value.Z;
			}
		}


		public Point3D NOZ_Point5
		{
			get
			{
				return new Point3D(NOZ_TBL.EQ_NOZ_X5, NOZ_TBL.EQ_NOZ_Y5, NOZ_TBL.EQ_NOZ_Z5);
			}
			set
			{
				NOZ_TBL.EQ_NOZ_X5 = value.X;
				NOZ_TBL.EQ_NOZ_Y5 = value.Y;
				NOZ_TBL.EQ_NOZ_Z5 = value.Z;
			}
		}

		public int NOZ_ERR_CODE => nOZ_ERR_CODE;

		/// <summary>
		/// inputOK is only ever set to true, never cleared, so a caller that passes true skips the
		/// direction checks, even for types 20–22.
		/// </summary>
		public void Update_NOZ_L_BY_USER(double nOZ_L, ref bool inputOK)
		{
            switch (eQ_TBL.EQ_TYPE_NO)
            {
				case 0:
					// Type 0 accepts a length only for a nearly vertical nozzle or an elbow
					// nozzle.
					if (Math.Abs(NOZ_VY) > 0.99 || NOZ_ELBOW == true)
						inputOK = true;
					break;
                case 10:
				case 11:
				case 12:
				case 13:

					// The last character of the axis code from sGen picks the direction component
					// that must be near ±1; any other character leaves inputOK as it was.
					switch (sGen.EQ_XYZ(sGen.NorthDir, eQ_TBL.EQ_TYPE_NO).Right(1))
					{
						case "X":
							if (Math.Abs(NOZ_VX) > 0.99)
								inputOK = true;
							break;
						case "Z":
							if (Math.Abs(NOZ_VZ)> 0.99)
								inputOK = true;
							break;
					}

					break;
				case 20:
				case 21:
				case 22:
						break;
            }

			

			if (inputOK)
			{

				if (!NOZ_ELBOW)
				{
					NOZ_TBL.EQ_NOZ_L = nOZ_L;
					// Point 2 lies nOZ_L along the direction from point 0: P0 (0,100,0), V (0,1,0)
					// and length 300 give P2 (0,400,0).
					NOZ_TBL.EQ_NOZ_X2 = NOZ_TBL.EQ_NOZ_X0 + nOZ_L * NOZ_TBL.EQ_NOZ_VX;
					NOZ_TBL.EQ_NOZ_Y2 = NOZ_TBL.EQ_NOZ_Y0 + nOZ_L * NOZ_TBL.EQ_NOZ_VY;
					NOZ_TBL.EQ_NOZ_Z2 = NOZ_TBL.EQ_NOZ_Z0 + nOZ_L * NOZ_TBL.EQ_NOZ_VZ;
					
					// Point 3 takes only the coordinate that matches the checked axis from point
					// 2; its other coordinates are kept.
					switch (eQ_TBL.EQ_TYPE_NO)
					{
						case 0:
							NOZ_TBL.EQ_NOZ_Y3 = NOZ_TBL.EQ_NOZ_Y2;
							break;
						case 10:
						case 11:
						case 12:
						case 13:
							switch (sGen.EQ_XYZ(sGen.NorthDir, eQ_TBL.EQ_TYPE_NO).Right(1))
							{
								case "X":
									NOZ_TBL.EQ_NOZ_X3 = NOZ_TBL.EQ_NOZ_X2;
									break;
								case "Z":
									NOZ_TBL.EQ_NOZ_Z3 = NOZ_TBL.EQ_NOZ_Z2;
									break;
							}
							break;
					}
				}
				else
                {
					// An elbow nozzle above the equipment reference point runs down by nOZ_L,
					// otherwise up: nozzle Y0 2000, equipment Y0 500 and length 800 give Y2 1200.
					// X and Z come from the equipment point.
					if (NOZ_TBL.EQ_NOZ_Y0 > eQ_TBL.EQ_NOZ_Y0)
					{
						NOZ_TBL.EQ_NOZ_L = nOZ_L;
						NOZ_TBL.EQ_NOZ_X2 = eQ_TBL.EQ_NOZ_X0;
						NOZ_TBL.EQ_NOZ_Y2 = NOZ_TBL.EQ_NOZ_Y0-nOZ_L;
						NOZ_TBL.EQ_NOZ_Z2 = eQ_TBL.EQ_NOZ_Z0;
						NOZ_TBL.EQ_NOZ_X3 = NOZ_TBL.EQ_NOZ_X2;
						NOZ_TBL.EQ_NOZ_Y3 = NOZ_TBL.EQ_NOZ_Y2;
						NOZ_TBL.EQ_NOZ_Z3 = NOZ_TBL.EQ_NOZ_Z2;
						// Point 5 sits above point 2 at the nozzle's own Y0, so it marks the
						// corner between the nozzle and the vertical run.
						NOZ_TBL.EQ_NOZ_X5 = NOZ_TBL.EQ_NOZ_X2;
						NOZ_TBL.EQ_NOZ_Y5 = NOZ_TBL.EQ_NOZ_Y0;
						NOZ_TBL.EQ_NOZ_Z5 = NOZ_TBL.EQ_NOZ_Z2;
					}
					else
					{
						NOZ_TBL.EQ_NOZ_L = nOZ_L;
						NOZ_TBL.EQ_NOZ_X2 = eQ_TBL.EQ_NOZ_X0;
						NOZ_TBL.EQ_NOZ_Y2 = NOZ_TBL.EQ_NOZ_Y0 + nOZ_L;
						NOZ_TBL.EQ_NOZ_Z2 = eQ_TBL.EQ_NOZ_Z0;
						NOZ_TBL.EQ_NOZ_X3 = NOZ_TBL.EQ_NOZ_X2;
						NOZ_TBL.EQ_NOZ_Y3 = NOZ_TBL.EQ_NOZ_Y2;
						NOZ_TBL.EQ_NOZ_Z3 = NOZ_TBL.EQ_NOZ_Z2;
						NOZ_TBL.EQ_NOZ_X5 = NOZ_TBL.EQ_NOZ_X2;
						NOZ_TBL.EQ_NOZ_Y5 = NOZ_TBL.EQ_NOZ_Y0;
						NOZ_TBL.EQ_NOZ_Z5 = NOZ_TBL.EQ_NOZ_Z2;
					}
				}
			}
		}

	}
}
