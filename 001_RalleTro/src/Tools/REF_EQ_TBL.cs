/*
 * Holds one equipment record with one nozzle's data as plain private fields behind get/set
 * properties, and lets callers read or write any property by its name string through reflection.
 * SetValuebyName picks a parse for the incoming text from the property's runtime type.
 * GetValuebyName returns the boxed value, or null for an unknown name. EQ_TYPE is the only
 * computed member: it turns EQ_TYPE_NO into a display label. No method depends on another, so
 * properties can be set in any order.
 */
using System;
using HelixToolkit;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public class REF_EQ_TBL
    {
        /// <summary>
        /// Default name prefix; it is only replaced through the setter or SetValuebyName.
        /// </summary>
        private string eQ_NAME = "EQUP-";
        private int eQ_TYPE_NO = 0;
        private double eQ_OD = 0;
        private double eQ_THK = 0;
        private double eQ_H = 0;
        private double eQ_L = 0;
        /// <summary>
        /// Material code and nozzle number start at 1 and -1 rather than 0, so a fresh record
        /// differs from one explicitly zeroed.
        /// </summary>
        private int eQ_MATCODE = 1;
        private int eQ_NOZ_NO = -1;
        /// <summary>
        /// Node numbers run from NODE through NODE5, including 4. Coordinate triples below exist
        /// only for suffixes 0, 1, 2, 3 and 5, so a by-name call for a 4 coordinate finds no
        /// property.
        /// </summary>
        private int eQ_NOZ_NODE = 0;
        private int eQ_NOZ_NODE1 = 0;
        private int eQ_NOZ_NODE2 = 0;
        private int eQ_NOZ_NODE3 = 0;
        private int eQ_NOZ_NODE4 = 0;
        private int eQ_NOZ_NODE5 = 0;
        private bool eQ_NOZ_ELBOW = false;
        private bool eQ_NOZ_FLANGE = false;
        private bool eQ_NOZ_SHELL_JUNCTION = false;
        private double eQ_NOZ_L = 0;
        private double eQ_NOZ_X0 = 0;
        private double eQ_NOZ_Y0 = 0;
        private double eQ_NOZ_Z0 = 0;
        private double eQ_NOZ_X1 = 0;
        private double eQ_NOZ_Y1 = 0;
        private double eQ_NOZ_Z1 = 0;
        private double eQ_NOZ_X2 = 0;
        private double eQ_NOZ_Y2 = 0;
        private double eQ_NOZ_Z2 = 0;
        private double eQ_NOZ_X3 = 0;
        private double eQ_NOZ_Y3 = 0;
        private double eQ_NOZ_Z3 = 0;
        private double eQ_NOZ_X5 = 0;
        private double eQ_NOZ_Y5 = 0;
        private double eQ_NOZ_Z5 = 0;
        private double eQ_NOZ_VX = 0;
        private double eQ_NOZ_VY = 0;
        private double eQ_NOZ_VZ = 0;
        private double eQ_NOZ_OD = 0;
        private double eQ_NOZ_THK = 0;
        public string EQ_NAME { get => eQ_NAME; set => eQ_NAME = value; } //Vessel Name
        /// <summary>
        /// Read-only label derived from EQ_TYPE_NO: 0 gives "Ver. Vessel", 10 to 13 give "Hor.
        /// Vessel", 20 to 22 give "Pump", and any other number gives an empty string. For example,
        /// 12 yields "Hor. Vessel" and 14 yields "". With no setter, SetValuebyName("EQ_TYPE", ...)
        /// fails when it reaches SetValue.
        /// </summary>
        public string EQ_TYPE { get => eQ_TYPE_NO switch { 0 => "Ver. Vessel", 10 or 11 or 12 or 13 => "Hor. Vessel", 20 or 21 or 22 => "Pump", _ => "" }; }
        public int EQ_TYPE_NO { get => eQ_TYPE_NO; set => eQ_TYPE_NO = value; }
        /// <summary>
        /// Direction defaults to the text "East-West"; nothing here checks the value a caller
        /// assigns.
        /// </summary>
        private string eQ_DIR = "East-West";
        public string EQ_DIR { get => eQ_DIR; set => eQ_DIR = value; }
        public double EQ_OD { get => eQ_OD; set => eQ_OD = value; }
        public double EQ_THK { get => eQ_THK; set => eQ_THK = value; }
        public double EQ_H { get => eQ_H; set => eQ_H = value; }
        public double EQ_L { get => eQ_L; set => eQ_L = value; }
        public int EQ_MATCODE { get => eQ_MATCODE; set => eQ_MATCODE = value; }
        public int EQ_NOZ_NO { get => eQ_NOZ_NO; set => eQ_NOZ_NO = value; }
        private string eQ_NOZ_DESC;
        public string EQ_NOZ_DESC { get => eQ_NOZ_DESC; set => eQ_NOZ_DESC = value; }
        public int EQ_NOZ_NODE { get => eQ_NOZ_NODE; set => eQ_NOZ_NODE = value; }
        public int EQ_NOZ_NODE1 { get => eQ_NOZ_NODE1; set => eQ_NOZ_NODE1 = value; }
        public int EQ_NOZ_NODE2 { get => eQ_NOZ_NODE2; set => eQ_NOZ_NODE2 = value; }
        public int EQ_NOZ_NODE3 { get => eQ_NOZ_NODE3; set => eQ_NOZ_NODE3 = value; }
        public int EQ_NOZ_NODE4 { get => eQ_NOZ_NODE4; set => eQ_NOZ_NODE4 = value; }
        public int EQ_NOZ_NODE5 { get => eQ_NOZ_NODE5; set => eQ_NOZ_NODE5 = value; }
        public bool EQ_NOZ_ELBOW { get => eQ_NOZ_ELBOW; set => eQ_NOZ_ELBOW = value; }
        public bool EQ_NOZ_FLANGE { get => eQ_NOZ_FLANGE; set => eQ_NOZ_FLANGE = value; }
        public bool EQ_NOZ_SHELL_JUNCTION
        {
            get => eQ_NOZ_SHELL_JUNCTION; set
            {
                eQ_NOZ_SHELL_JUNCTION = value;
            }
        }
        public double EQ_NOZ_L { get => eQ_NOZ_L; set => eQ_NOZ_L = value; }
        public double EQ_NOZ_X0 { get => eQ_NOZ_X0; set => eQ_NOZ_X0 = value; }
        public double EQ_NOZ_Y0 { get => eQ_NOZ_Y0; set => eQ_NOZ_Y0 = value; }
        public double EQ_NOZ_Z0 { get => eQ_NOZ_Z0; set => eQ_NOZ_Z0 = value; }
        public double EQ_NOZ_X1
        {
            get => eQ_NOZ_X1;
            set
            {
                eQ_NOZ_X1 = value;
            }
        }
        public double EQ_NOZ_Y1 { get => eQ_NOZ_Y1; set => eQ_NOZ_Y1 = value; }
        public double EQ_NOZ_Z1 { get => eQ_NOZ_Z1; set => eQ_NOZ_Z1 = value; }
        public double EQ_NOZ_X2 { get => eQ_NOZ_X2; set => eQ_NOZ_X2 = value; }
        public double EQ_NOZ_Y2 { get => eQ_NOZ_Y2; set => eQ_NOZ_Y2 = value; }
        public double EQ_NOZ_Z2 { get => eQ_NOZ_Z2; set => eQ_NOZ_Z2 = value; }
        public double EQ_NOZ_X3 { get => eQ_NOZ_X3; set => eQ_NOZ_X3 = value; }
        public double EQ_NOZ_Y3 { get => eQ_NOZ_Y3; set => eQ_NOZ_Y3 = value; }
        public double EQ_NOZ_Z3 { get => eQ_NOZ_Z3; set => eQ_NOZ_Z3 = value; }
        public double EQ_NOZ_X5 { get => eQ_NOZ_X5; set => eQ_NOZ_X5 = value; }
        public double EQ_NOZ_Y5 { get => eQ_NOZ_Y5; set => eQ_NOZ_Y5 = value; }
        public double EQ_NOZ_Z5 { get => eQ_NOZ_Z5; set => eQ_NOZ_Z5 = value; }
        public double EQ_NOZ_VX { get => eQ_NOZ_VX; set => eQ_NOZ_VX = value; }
        public double EQ_NOZ_VY { get => eQ_NOZ_VY; set => eQ_NOZ_VY = value; }
        public double EQ_NOZ_VZ { get => eQ_NOZ_VZ; set => eQ_NOZ_VZ = value; }
        public double EQ_NOZ_OD { get => eQ_NOZ_OD; set => eQ_NOZ_OD = value; }
        public double EQ_NOZ_THK { get => eQ_NOZ_THK; set => eQ_NOZ_THK = value; }
        private string eQ_NOZ_LINENO;
        public string EQ_NOZ_LINENO { get => eQ_NOZ_LINENO; set => eQ_NOZ_LINENO = value; }
        /// <summary>
        /// The pipe size is kept as text and defaults to "-1", not to null or empty.
        /// </summary>
        private string eQ_NOZ_PSIZE = "-1";
        public string EQ_NOZ_PSIZE { get => eQ_NOZ_PSIZE; set => eQ_NOZ_PSIZE = value; }
        private bool eQ_NOZ_AVAIL = false;
        public bool EQ_NOZ_AVAIL { get => eQ_NOZ_AVAIL; set => eQ_NOZ_AVAIL = value; }
        /// <summary>
        /// Unlike the other flags, this one starts true.
        /// </summary>
        private bool eQ_ANCHOR_ASSUMED = true;
        public bool EQ_ANCHOR_ASSUMED { get => eQ_ANCHOR_ASSUMED; set => eQ_ANCHOR_ASSUMED = value; }
        private string eQ_NOZ_DIR = "";
        public string EQ_NOZ_DIR { get => eQ_NOZ_DIR; set => eQ_NOZ_DIR = value; }
        private string eQ_NOZ_RB_TAG = "";
        public string EQ_NOZ_RB_TAG { get => eQ_NOZ_RB_TAG; set => eQ_NOZ_RB_TAG = value; }
        private string eQ_NOZ_RB_CONN = "";
        public string EQ_NOZ_RB_CONN { get => eQ_NOZ_RB_CONN; set => eQ_NOZ_RB_CONN = value; }
        private double eQ_NOZ_RB_L = 0;
        public double EQ_NOZ_RB_L { get => eQ_NOZ_RB_L; set => eQ_NOZ_RB_L = value; }

        /// <summary>
        /// Auto-property that nothing in this class links to EQ_NOZ_RB_L. It changes only when a
        /// caller assigns it directly or by name.
        /// </summary>
        public double EQ_NOZ_RB_L_BACKUP { get; set; } = 0;
        private int eQ_NOZ_RB_RATI = 0;
        public int EQ_NOZ_RB_RATI { get => eQ_NOZ_RB_RATI; set => eQ_NOZ_RB_RATI = value; }
        private string eQ_NOZ_RB_CLASS = "";
        public string EQ_NOZ_RB_CLASS { get => eQ_NOZ_RB_CLASS; set => eQ_NOZ_RB_CLASS = value; }
        private double eQ_WGT = 0;
        public double EQ_WGT { get => eQ_WGT; set => eQ_WGT = value; }
        public void SetValuebyName(string fldName, string val)
        {
            Type TO = typeof(REF_EQ_TBL);
            System.Reflection.PropertyInfo myProperty = TO.GetProperty(fldName);
            if (myProperty.PropertyType.Name == "Int32")
            {
                myProperty.SetValue(this, val.ToInt32());
            }
            else if (myProperty.PropertyType.Name == "Double")
            {
                myProperty.SetValue(this, val.ToDouble());
            }
            else if (myProperty.PropertyType.Name == "Boolean")
            {
                myProperty.SetValue(this, val.ToBool());
            }
            else
            {
                // Only string-typed properties reach this branch in this class, so the raw text is
                // assigned as is.
                myProperty.SetValue(this, val);
            }
        }
        /// <summary>
        /// Unlike SetValuebyName, this method checks for an unknown name and returns null instead
        /// of throwing. Value-type results come back boxed, so callers must cast or unbox them.
        /// </summary>
        public Object GetValuebyName(string fldName)
        {
            Object o;
            Type TO = typeof(REF_EQ_TBL);
            System.Reflection.PropertyInfo myProperty = TO.GetProperty(fldName);
            if (myProperty != null)
            {
                o = myProperty.GetValue(this);
            }
            else
            {
                o = null;
            }
            return o;
        }
    }
}
