using System.Collections.Generic;

namespace RalleTro.Tools
{
    /// <summary>
    /// Built-in table of restraint type codes and their priorities. Each REST_TYPE appears once,
    /// and priorities 0 to 23 are each used once.
    /// </summary>
    public static class LIB_CONS_REST
    {
        /// <summary>
        /// Starts empty and holds rows only after it is filled, for example by being passed to
        /// Read.
        /// </summary>
        public static List<CONS_REST_TBL> CONS_REST_TBLs = new List<CONS_REST_TBL>();
        /// <summary>
        /// Fills the list passed in. A list that already has rows is left untouched, with nothing
        /// merged. A null list throws.
        /// </summary>
        public static void Read(List<CONS_REST_TBL> cONS_REST_TBLs)
        {
            //for a new project, no data should have been read yet
            if (cONS_REST_TBLs.Count > 0) return;

            //cNG
            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 14,   // pipe sliding support
                PRIORITY = 0,
            });

            // This is the second row in the list but ranks 11, between guides (10) and car
            // push-pull (12). List order is not priority order.
            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 15,   // CNG   
                PRIORITY = 11,
            });
            //cNG

            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 3,   // double acting restraint
                PRIORITY = 1,
            });

            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 9,   // rigid strut
                PRIORITY = 2,
            });

            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 8,   // limit stop
                PRIORITY = 3,
            });

            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 2,   // single acting restraint
                PRIORITY = 4,
            });

            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 4,   // shoe (facility) load
                PRIORITY = 5,
            });

            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 1,   // rigid support
                PRIORITY = 6,
            });

            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 10,   //y stops
                PRIORITY = 7,
            });

            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 11,   //z stops
                PRIORITY = 8,
            });

            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 12,   //line stops
                PRIORITY = 9,
            });

            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 13,   //guides
                PRIORITY = 10,
            });

            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 16,   //car push-pull xx direction
                PRIORITY = 12,
            });

            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 17,   //car push-pull yy direction
                PRIORITY = 13,
            });

            // Codes 19 to 26 have no row. The member rows that follow use codes 27 to 35 and
            // priorities 15 to 23.
            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 18,   // car push-pull zz direction
                PRIORITY = 14,
            });

            // re-define (plant3d)member type to be compliant with old stress (us& eu)
            // member: xx direction (plant3d only)
            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 27,
                PRIORITY = 15,
            });

            // member: yy direction (plant3d only)
            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 28,
                PRIORITY = 16,
            });

            // member: zz direction (plant3d only)
            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 29,
                PRIORITY = 17,
            });

            // member: car push-pull xx direction (plant3d only)
            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 30,
                PRIORITY = 18,
            });

            // member: car push-pull yy direction (plant3d only)
            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 31,
                PRIORITY = 19,
            });

            // member: car push-pull zz direction (plant3d only)
            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 32,
                PRIORITY = 20,
            });

            // member: line stops (plant3d only)
            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 33,
                PRIORITY = 21,
            });

            // member: guides (plant3d only)
            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 34,
                PRIORITY = 22,
            });

            // member: Y stops (plant3d only)
            cONS_REST_TBLs.Add(new CONS_REST_TBL()
            {
                REST_TYPE = 35,
                PRIORITY = 23,
            });
        }
    }
}
