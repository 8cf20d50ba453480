/*
 * Fills a total-travel table with 1.5 to 20.0 in 0.5 steps; the PTP variant reuses the ANVIL
 * table.
 */
using RalleTro;

namespace RalleTro.S_Calc
{
	public partial class SCalcSpring
	{
		private void TotalTravelRead_PTP(ref double[] tTravel)
		{
			TotalTravelRead_ANVIL(ref tTravel);
		}

		private void TotalTravelRead_ANVIL(ref double[] tTravel)
		{
			int num = 0;
			// Index 0 stays 0.0, because filling starts at index 1.
			tTravel = new double[39];
			double num2 = 0.0;
			num = 1;
			do
			{
				// For example, num 38 gives 1.5 + 0.5 * 37 = 20.0.
				num2 = 1.5 + 0.5 * (num - 1);
				tTravel[num] = num2;
				num++;
			}
			while (num <= 38);
		}
	}
}
