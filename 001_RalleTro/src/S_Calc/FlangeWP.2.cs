using System.Collections.Generic;

namespace RalleTro.S_Calc {
    public partial class FlangeWP {
        /// <summary>
        /// Refills the caller's list with the ASME B16.5 pressure-temperature ratings (°C, bar) that
        /// SCalcFlange.GetWorkingPressure interpolates. The first temperature (38) stands for
        /// "-29 to 38". Only group 1.1 is held (B16.5 Table 2-1.1, classes 150 to 2500 without 400);
        /// every other group, and class 400, has no rows here and gives "ERR" there.
        /// </summary>
        public static void Read_WP_Table(List<FlangeWP> flangeWPs) {
            flangeWPs.Clear();
            double[] temps = { 38, 50, 100, 150, 200, 250, 300, 325, 350, 375, 400, 425, 450, 475, 500, 538 };
            // Group 1.1 (A105, A216 WCB, A350 LF2, A515/A516 Gr. 70, ...)
            AddRating(flangeWPs, "1.1", 150, temps, 19.6, 19.2, 17.7, 15.8, 13.8, 12.1, 10.2, 9.3, 8.4, 7.4, 6.5, 5.5, 4.6, 3.7, 2.8, 1.4);
            AddRating(flangeWPs, "1.1", 300, temps, 51.1, 50.1, 46.6, 45.1, 43.8, 41.9, 39.8, 38.7, 37.6, 36.4, 34.7, 28.8, 23.0, 17.4, 11.8, 5.9);
            AddRating(flangeWPs, "1.1", 600, temps, 102.1, 100.2, 93.2, 90.2, 87.6, 83.9, 79.6, 77.4, 75.1, 72.7, 69.4, 57.5, 46.0, 34.9, 23.5, 11.8);
            AddRating(flangeWPs, "1.1", 900, temps, 153.2, 150.4, 139.8, 135.2, 131.4, 125.8, 119.5, 116.1, 112.7, 109.1, 104.2, 86.3, 69.0, 52.3, 35.3, 17.7);
            AddRating(flangeWPs, "1.1", 1500, temps, 255.3, 250.6, 233.0, 225.4, 219.0, 209.7, 199.1, 193.6, 187.8, 181.8, 173.6, 143.8, 115.0, 87.2, 58.8, 29.5);
            AddRating(flangeWPs, "1.1", 2500, temps, 425.5, 417.7, 388.3, 375.6, 365.0, 349.5, 331.8, 322.6, 313.0, 303.1, 289.3, 239.7, 191.7, 145.3, 97.9, 49.2);
        }

        private static void AddRating(List<FlangeWP> flangeWPs, string grNo, int rating, double[] temps, params double[] presses) {
            for (int i = 0; i < temps.Length && i < presses.Length; i++)
                flangeWPs.Add(new FlangeWP { GrNO = grNo, Rating = rating, Temp = temps[i], Press = presses[i] });
        }
    }
}
