/*
 * Supplies a fixed table that maps each listed REST_TYPE code to a PRIORITY rank. Read fills the
 * list it is given only when that list is empty, so repeated calls add no duplicates. The static
 * CONS_REST_TBLs list is a shared holder for such a table.
 */
using System.Collections.Generic;

namespace RalleTro.Tools
{
    public static class LIB_CONS_REST
    {
        public static List<CONS_REST_TBL> CONS_REST_TBLs = new List<CONS_REST_TBL>(); 

        public static void Read(List<CONS_REST_TBL> cONS_REST_TBLs)
        {
            if (cONS_REST_TBLs.Count > 0) return;

            // Rows are not in priority order: 14 ranks 0 and 15 ranks 11, while types 3, 9, 8, 2,
            // 4, 1 and 10 to 13 take ranks 1 to 10 in that order, and 16 to 18 and 27 to 35 take
            // 12 to 23. Each of the 24 types and each rank from 0 to 23 appears once, so sorting
            // by PRIORITY gives one strict order; types not listed get no row.
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 14, PRIORITY = 0 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 15, PRIORITY = 11 });
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 3, PRIORITY = 1 });
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 9, PRIORITY = 2 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 8, PRIORITY = 3 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 2, PRIORITY = 4 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 4, PRIORITY = 5 });
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 1, PRIORITY = 6 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 10, PRIORITY = 7 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 11, PRIORITY = 8 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 12, PRIORITY = 9 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 13, PRIORITY = 10 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 16, PRIORITY = 12 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 17, PRIORITY = 13 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 18, PRIORITY = 14 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 27, PRIORITY = 15 });
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 28, PRIORITY = 16 });
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 29, PRIORITY = 17 });
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 30, PRIORITY = 18 });
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 31, PRIORITY = 19 });
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 32, PRIORITY = 20 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 33, PRIORITY = 21 });
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 34, PRIORITY = 22 }); 
            cONS_REST_TBLs.Add(new CONS_REST_TBL() { REST_TYPE = 35, PRIORITY = 23 }); 
        }
    }
}
