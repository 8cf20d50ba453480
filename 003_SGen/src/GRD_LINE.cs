/*
 * Holds one grid row as text properties: an area, a line number, a pipe spec, HP and nine numbered
 * T/P pairs, plus an integer ID. Callers can use the properties directly or go through
 * GetValuebyName and SetValuebyName, which find a property by its name through reflection, so a
 * column name can drive reads and writes. Reads by name go through the same getters, so LINENO's
 * swap of '^' for '-' shows up there too.
 */
using System.Reflection;

namespace S_Gen
{
    public class GRD_LINE
    {
        public int ID { get; set; }
        /// <summary>
        /// AREA starts as "_" rather than empty, so a row whose area was never set reads back "_",
        /// also through GetValuebyName.
        /// </summary>
        private string aREA = "_";
        public string AREA
        {
            get
            {
                return aREA;
            }
            set
            {
                aREA = value;
            }
        }
        /// <summary>
        /// No default here, unlike the other text fields, so reading LINENO before it is set returns
        /// null.
        /// </summary>
        private string lINENO;
        public string LINENO
        {
            get
            {
                // The swap happens only on read and the stored text keeps '^', so setting "A^12"
                // reads back "A-12"; a null value stays null instead of throwing.
                return lINENO?.Replace('^', '-');
            }
            set
            {
                lINENO = value;
            }

        }
        /// <summary>
        /// With no initializer, PIPESPEC is null until set, and GetValuebyName returns "" for it in
        /// that state.
        /// </summary>
        public string PIPESPEC { get; set; }
        /// <summary>
        /// HP and each numbered T and P field start as empty text, so reading one before it is set
        /// gives "" rather than null.
        /// </summary>
        private string hP = "";
        public string HP
        {
            get
            {
                return hP;
            }
            set
            {
                hP = value;
            }
        }
        /// <summary>
        /// T1 to T9 and P1 to P9 come in numbered pairs, each a plain pass-through over its own
        /// field with no checks, so any text, null included, is stored as given.
        /// </summary>
        private string t1 = "";
        public string T1
        {
            get
            {
                return t1;
            }
            set
            {
                t1 = value;
            }
        }

        private string p1 = "";
        public string P1
        {
            get
            {
                return p1;
            }
            set
            {
                p1 = value;
            }
        }
        private string t2 = "";
        public string T2
        {
            get
            {
                return t2;
            }
            set
            {
                t2 = value;
            }
        }

        private string p2 = "";
        public string P2
        {
            get
            {
                return p2;
            }
            set
            {
                p2 = value;
            }
        }
        private string t3 = "";
        public string T3
        {
            get
            {
                return t3;
            }
            set
            {
                t3 = value;
            }
        }

        private string p3 = "";
        public string P3
        {
            get
            {
                return p3;
            }
            set
            {
                p3 = value;
            }
        }
        private string t4 = "";
        public string T4
        {
            get
            {
                return t4;
            }
            set
            {
                t4 = value;
            }
        }

        private string p4 = "";
        public string P4
        {
            get
            {
                return p4;
            }
            set
            {
                p4 = value;
            }
        }
        private string t5 = "";
        public string T5
        {
            get
            {
                return t5;
            }
            set
            {
                t5 = value;
            }
        }
        private string p5 = "";
        public string P5
        {
            get
            {
                return p5;
            }
            set
            {
                p5 = value;
            }
        }
        private string t6 = "";
        public string T6
        {
            get
            {
                return t6;
            }
            set
            {
                t6 = value;
            }
        }

        private string p6 = "";
        public string P6
        {
            get
            {
                return p6;
            }
            set
            {
                p6 = value;
            }
        }
        private string t7 = "";
        public string T7
        {
            get
            {
                return t7;
            }
            set
            {
                t7 = value;
            }
        }
        private string p7 = "";
        public string P7
        {
            get
            {
                return p7;
            }
            set
            {
                p7 = value;
            }
        }
        private string t8 = "";
        public string T8
        {
            get
            {
                return t8;
            }
            set
            {
                t8 = value;
            }
        }
        private string p8 = "";
        public string P8
        {
            get
            {
                return p8;
            }
            set
            {
                p8 = value;
            }
        }
        private string t9 = "";
        public string T9
        {
            get
            {
                return t9;
            }
            set
            {
                t9 = value;
            }
        }
        private string p9 = "";
        public string P9
        {
            get
            {
                return p9;
            }
            set
            {
                p9 = value;
            }
        }

        /// <summary>
        /// Finds a property by its exact, case-sensitive public name and returns its value as text;
        /// for ID the int is converted, so an ID of 7 gives "7".
        /// </summary>
        public string GetValuebyName(string fldName)
        {
            string xRetVal = "";

            // The lookup uses typeof(GRD_LINE) rather than the object's runtime type, so
            // properties that a derived class adds are not found.
            System.Type t11 = typeof(GRD_LINE);

            // An unknown name gives a null property and the next line throws; a null value, as in
            // an unset PIPESPEC, comes back as empty text.
            PropertyInfo objProperty = t11.GetProperty(fldName);
            xRetVal = objProperty.GetValue(this)?.ToString() ?? "";

            return xRetVal;
        }
        /// <summary>
        /// Writes through the named property's setter, so LINENO is stored with any '^' kept. The
        /// value is text, so fldName must name a string property: for "ID" the assignment to int
        /// throws, and an unknown name leaves objProperty null so the next line throws.
        /// </summary>
        public void SetValuebyName(string fldName, string val)
        {
            System.Type t11 = typeof(GRD_LINE);

            PropertyInfo objProperty = t11.GetProperty(fldName);
            objProperty.SetValue(this, val);
        }       
    }
}
