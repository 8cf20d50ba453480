/*
 * Holds one support's editable values. MU, GAP, DSIZE, DLEN and DPCLASS raise PropertyChanged on
 * every set, so anything bound to them refreshes, while ID, TAG and TYPE do not. GetValuebyName
 * and SetValuebyName reach a public property by its name through reflection, so callers can loop
 * over column names. ResetDummyLengthUnits rewrites DLEN values that carry a unit suffix in three
 * lists at once.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace RalleTro.Tools
{
    public class GRD_SUPP : INotifyPropertyChanged
    {
        public int ID { get; set; }
        public string TAG { get; set; }
        public string TYPE { get; set; }

        private string mU = "";
        public string MU { get { return mU; } set { mU = value; NotifyPropertyChanged("MU"); } }

        private string gAP = "";
        public string GAP { get { return gAP; } set { gAP = value; NotifyPropertyChanged("GAP"); } }

        private string dSIZE = "";
        public string DSIZE { get { return dSIZE; } set { dSIZE = value; NotifyPropertyChanged("DSIZE"); } }

        private string dLEN = "";
        public string DLEN { get { return dLEN; } set { dLEN = value; NotifyPropertyChanged("DLEN"); } }

        private string dPCLASS = "";
        public string DPCLASS { get { return dPCLASS; } set { dPCLASS = value; NotifyPropertyChanged("DPCLASS"); } }

        public string GetValuebyName(string fldName)
        {
            string val = "";
            Type myObjType = typeof(GRD_SUPP);
            var prop = myObjType.GetProperty(fldName);
            // TAG and TYPE start as null, so reading either by name before it is set throws at
            // ToString; ID comes back as its number in text.
            val = prop.GetValue(this).ToString();
            return val;
        }

        public void SetValuebyName(string fldName, string val)
        {
            Type myObjType = typeof(GRD_SUPP);
            var prop = myObjType.GetProperty(fldName);
            // val is always a string, so only the string properties accept it and setting ID this
            // way throws; the five notifying properties go through their setters and raise
            // PropertyChanged.
            prop.SetValue(this, val);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propName)
        {
            // With no subscriber the event is null, and the call is skipped.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        // 25.12.05 Replace dummy lenght data "15MM" to "15"; just for precaution, skip warning like "numeric conversion problem"
        public static void ResetDummyLengthUnits
            (List<GRD_SUPP> gRD_SUPP_NOW, List<GRD_SUPP> gRD_SUPP_USER, List<GRD_SUPP> gRD_SUPP_BACKUP)
        {
            // Each list is filtered the same way: empty DLEN values and those without a "MM" or
            // "INCH" ending stay as they are. ToList takes the matches before any DLEN changes,
            // and each rewrite raises PropertyChanged.
            foreach (var item in gRD_SUPP_NOW.Where(r => r.DLEN != "" && (r.DLEN.EndsWith("MM")|| r.DLEN.EndsWith("INCH"))).ToList())
            { item.DLEN = item.DLEN.Val().ToString(); }

            foreach (var item in gRD_SUPP_USER.Where(r => r.DLEN != "" && (r.DLEN.EndsWith("MM") || r.DLEN.EndsWith("INCH"))).ToList())
            { item.DLEN = item.DLEN.Val().ToString(); }

            foreach (var item in gRD_SUPP_BACKUP.Where(r => r.DLEN != "" && (r.DLEN.EndsWith("MM") || r.DLEN.EndsWith("INCH"))).ToList())
            { item.DLEN = item.DLEN.Val().ToString(); }
        }
    }
}
