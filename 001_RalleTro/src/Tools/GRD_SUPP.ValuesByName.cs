/*
 * Row of a support grid that notifies bound views whenever one of its string fields changes.
 * Fields can also be read and written by property name through reflection. A static helper
 * rewrites DLEN values carrying an MM or INCH suffix across three lists, and each rewrite raises a
 * change notification through the DLEN setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public class GRD_SUPP : INotifyPropertyChanged
    {
        #region Lists
        public int ID { get; set; }
        public string TAG { get; set; }
        public string TYPE { get; set; }

        private string mU = ""; public string MU { get => mU; set { mU = value; NotifyPropertyChanged("MU"); } }
        private string gAP = ""; public string GAP { get => gAP; set { gAP = value; NotifyPropertyChanged("GAP"); } }
        private string dSIZE = ""; public string DSIZE { get => dSIZE; set { dSIZE = value; NotifyPropertyChanged("DSIZE"); } }
        private string dLEN = ""; public string DLEN { get => dLEN; set { dLEN = value; NotifyPropertyChanged("DLEN"); } }
        private string dPCLASS = ""; public string DPCLASS { get => dPCLASS; set { dPCLASS = value; NotifyPropertyChanged("DPCLASS"); } }
        #endregion


         /// <summary>
         /// fldName must match a public property of GRD_SUPP exactly, and its value must be
         /// non-null; an unknown name, or an unset TAG or TYPE, makes the lookup or ToString throw.
         /// </summary>
         public string GetValuebyName(string fldName)
        {
            string val = "";
            Type V3DType = typeof(GRD_SUPP);
            PropertyInfo oP = V3DType.GetProperty(fldName);
            val = oP.GetValue(this).ToString();
            return val;
        }
        /// <summary>
        /// Only the string properties take val; naming ID, which is int, makes SetValue throw.
        /// </summary>
        public void SetValuebyName(string fldName, string val)
        {
            Type V3DType = typeof(GRD_SUPP);
            PropertyInfo oP = V3DType.GetProperty(fldName);
            oP.SetValue(this, val);
        }

        /// <summary>
        /// Each list is filtered into a snapshot first. Then every non-empty DLEN ending in MM or
        /// INCH is replaced by its Val() result as a string, and other values stay untouched.
        /// </summary>
        public static void ResetDummyLengthUnits(List<GRD_SUPP> gRD_SUPP_NOW, List<GRD_SUPP> gRD_SUPP_USER, List<GRD_SUPP> gRD_SUPP_BACKUP)
        {
            // Length Units Reset
            foreach (var gRD_SUPP in gRD_SUPP_NOW.Where(r => !r.DLEN.Equals("") && (r.DLEN.EndsWith("MM") || r.DLEN.EndsWith("INCH"))).ToList())
            {
                gRD_SUPP.DLEN = gRD_SUPP.DLEN.Val().ToString();
            }
            foreach (var gRD_SUPP in gRD_SUPP_USER.Where(r => !r.DLEN.Equals("") && (r.DLEN.EndsWith("MM") || r.DLEN.EndsWith("INCH"))).ToList())
            {
                gRD_SUPP.DLEN = gRD_SUPP.DLEN.Val().ToString();
            }
            foreach (var gRD_SUPP in gRD_SUPP_BACKUP.Where(r => !r.DLEN.Equals("") && (r.DLEN.EndsWith("MM") || r.DLEN.EndsWith("INCH"))).ToList())
            {
                gRD_SUPP.DLEN = gRD_SUPP.DLEN.Val().ToString();
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(String propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        #endregion
    }
}
