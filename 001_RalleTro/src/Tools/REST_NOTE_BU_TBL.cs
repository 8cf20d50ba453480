/*
 * Keeps the user notes of one restraint, found by REST_FID and REST_NODE, and builds these records
 * from REST_NOTE_TBL rows that carry at least one note.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public class REST_NOTE_BU_TBL
    {
        public int      REST_FID        { get; set; } = -1;
        public int      REST_NODE       { get; set; } = 0;
        private string  rEST_RIGID_USERNOTE = "";
        private string  rEST_SPRING_USERNOTE = "";

        public string REST_RIGID_USERNOTE
        {
            get { return rEST_RIGID_USERNOTE; }
            // Every semicolon in the assigned text becomes a comma, so a stored note never holds
            // ';'; the spring note setter below does the same.
            set { rEST_RIGID_USERNOTE = value.Replace(";", ","); }
        }
        public string REST_SPRING_USERNOTE
        {
            get { return rEST_SPRING_USERNOTE; }
            set { rEST_SPRING_USERNOTE = value.Replace(";", ","); }
        }
        public static void AppendfromEachSReport(List<REST_NOTE_BU_TBL> rEST_NOTE_BU_TBLs, List<REST_NOTE_TBL> rEST_NOTE_TBLs)
        {
            // Rows whose rigid and spring notes are both empty are skipped. The target list is
            // appended to and not cleared, so two calls with the same input add each row twice.
            foreach (var restNoteTBL in rEST_NOTE_TBLs.Where(r => r.REST_RIGID_USERNOTE != "" || r.REST_SPRING_USERNOTE != ""))
            {
                rEST_NOTE_BU_TBLs.Add(new REST_NOTE_BU_TBL
                {
                    REST_FID = restNoteTBL.REST_FID,
                    REST_NODE = restNoteTBL.REST_NODE,
                    REST_RIGID_USERNOTE = restNoteTBL.REST_RIGID_USERNOTE,
                    REST_SPRING_USERNOTE = restNoteTBL.REST_SPRING_USERNOTE,
                });
            }

        }
    }
}
