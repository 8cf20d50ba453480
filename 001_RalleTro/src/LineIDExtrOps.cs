/*
 * Holds global line-ID extraction settings as strings, split by IDF or PCF source. IsAreaUsed and
 * IsPipeSpecUsed pick the flag that matches SOURCE_TYPE and parse it with ToBool. LINE_ID_CATE_IDF
 * maps the IDF option code to an attribute name. SOURCE_TYPE must be set before these properties
 * are read, because it decides which flag set applies.
 */
using RalleTro.Extensions;

namespace RalleTro
{
    public static class LineIDExtrOps
    {
        // Source type: "" / IDF / PCF
        public static string SOURCE_TYPE { get; set; } = "";  
                
        // Options: in IDF
        // "0" = None
        // "1" = "System Nb (LNSTKY_102) + "-" + Line Nb (LNNO_6) + "-" + Area (AREADESC_65)
        // "2" = "System Nb (LNSTKY_102) + "-" + Line Nb (LNNO_7)
        // "3" = "System Nb (LNSTKY_102) + "-" + Line Nb (LNNO_FN)
        public static string OPT_IDF_LINEID { get; set; } = "2";  

        // Options: in PCF
        // "0" = None
        // "1" = "PIPE-ATTR1 (APBOM_Service) + "-" + PIPE-ATTR2 (APBOM_Line_No) + "-" + PIPE-ATTR3 (APBOM_Area)
        // "2" = "PIPE-ATTR14
        public static string OPT_PCF_LINEID { get; set; } = "1";  
        // "string.Empty, ATTRIBUTE1, ATTRIBUTE2 ~ ATTRIBUTE44, ATTRIBUTE51 ~ ATTRIBUTE59"
        public static string ATT_PCF_LINEID { get; set; } = "ATTRIBUTE44";

        // IDF AREADESC Use
        public static string CHK_IDF_AREA { get; set; } = "false";
        /// <summary>
        /// The PCF counterpart of CHK_IDF_AREA, consulted only when SOURCE_TYPE is "PCF".
        /// </summary>
        public static string CHK_PCF_AREA { get; set; } = "false";
                
        public static bool IsAreaUsed
        {
            get
            {
                // Any other SOURCE_TYPE, including the default empty string, yields false whatever
                // both flags hold.
                if (SOURCE_TYPE == "IDF" && CHK_IDF_AREA.ToBool()) return true;
                else if (SOURCE_TYPE == "PCF" && CHK_PCF_AREA.ToBool()) return true;
                else return false;
            }
        }

        // IDF Pipe Spec Use
        public static string CHK_IDF_PIPESPEC { get; set; } = "false";
        public static string CHK_PCF_PIPESPEC { get; set; } = "false";
                
        public static bool IsPipeSpecUsed
        {
            get
            {
                // This uses the same selection as IsAreaUsed. With SOURCE_TYPE "PCF", only
                // CHK_PCF_PIPESPEC is consulted and the IDF flag is ignored.
                if (SOURCE_TYPE == "IDF" && CHK_IDF_PIPESPEC.ToBool()) return true;
                else if (SOURCE_TYPE == "PCF" && CHK_PCF_PIPESPEC.ToBool()) return true;
                else return false;
            }
        }
                
        public static string LINE_ID_DELIMITER { get; set; } = "-";

        public static string LINE_ID_FLUID_IDF { get; set; } = "1";
        public static string LINE_ID_SERIAL_IDF { get; set; } = "1";
        public static string LINE_ID_AREA_IDF { get; set; } = "0";

        public static string LINE_ID_FLUID_PCF { get; set; } = "1";
        public static string LINE_ID_SERIAL_PCF { get; set; } = "1";
        public static string LINE_ID_AREA_PCF { get; set; } = "0";

        /// <summary>
        /// Flags and numbers are stored as text like every setting here, so readers must parse
        /// them.
        /// </summary>
        public static string LINE_ID_SPLIT { get; set; } = "true";
        public static string CMBLINE_ID_ORDER { get; set; } = "0";
        public static string LINE_ID_START { get; set; } = "1";
        public static string LINE_ID_LENGTH { get; set; } = "3";
        public static string LINE_ID_LENGTH2 { get; set; } = "3";
        
        public static string LINE_ID_CATE_IDF
        {
            get
            {
                // "0" also falls to the default branch, so None and any unknown code both return
                // "LNNO_6". For example, OPT_IDF_LINEID "0" gives "LNNO_6".
                switch (OPT_IDF_LINEID)
                {
                    case "2":
                        return "LNNO_7";
                    case "3":
                        return "LNNO_FN";
                    default: // 1
                        return "LNNO_6";
                }
            }
        }

        /// <summary>
        /// These are the PCF component attribute keys for area, fluid and line, in the same
        /// numbering as the PIPE-ATTR3, ATTR1 and ATTR2 option above.
        /// </summary>
        public static string COMP_PCF_AREA { get; set; } = "COMPONENT-ATTRIBUTE3";
        public static string COMP_PCF_FLUID { get; set; } = "COMPONENT-ATTRIBUTE1";
        public static string COMP_PCF_LINE { get; set; } = "COMPONENT-ATTRIBUTE2";
    }
}
