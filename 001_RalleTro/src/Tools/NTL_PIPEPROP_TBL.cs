/*
 * Holds one row of pipe property data keyed by NTL_ID; the size, class and wall-thickness fields
 * are text with defaults, so a row that is never filled still carries values.
 */
namespace RalleTro.Tools
{
    public class NTL_PIPEPROP_TBL
    {
        public int NTL_ID;
        public string NTL_PIPEID;
        public string NTL_PIPEID2;
        public string NTL_FLUID;
        public string NTL_SERI;
        public string NTL_REF_PSIZE = "000";                    // Nominal Pipe Size
        public string NTL_REF_PIPESPEC = "0";                   // Material Class
        /// <summary>
        /// NTL_MATCODE and NTL_MATCODE_AP default to separate placeholders, numeric 1 and text NS,
        /// and nothing here keeps the two in step.
        /// </summary>
        public int NTL_MATCODE = 1;                             // Material Code in AP
        public string NTL_MATCODE_AP = "NS";                    // Material Code in AP
        public string NTL_REF_PSCH = "0.001";                   // Wall Thickness in Inch mm -> Inch Conversion is needed
        public double NTL_CA = 0;                               // Corrosion allowance
        public double NTL_SG = 0;                               // Specific Gravity
        public double NTL_INSULD = 0;                           // Insulation Density
        public double NTL_INSULTHK = 0;                         // Insulation Thickness

        public NTL_PIPEPROP_TBL() { }

    }
}
