using RalleTro.S_Calc;
using Xunit;

namespace RalleTro.Tests
{
    // The S_Calc pipe-wall and flange calculations, in the units a user picks.
    public class SCalcTests
    {
        [Fact]
        public void PipeWallForA106InImperialUnitsGivesMinimumThicknessAndLightestSchedule()
        {
            var calc = new SCalcPipeT { UnitS = "Imperial", UnitS_Pre = "Imperial", PMatl_MDESC = "A106 Gr.B", DPress = 1000, DTemp = 200, NPS = "10", CA = 0 };

            calc.Calc();

            // t = P D / (2 (S E W + P Y)) / 0.875 = 1000 * 10.75 / (2 * 20400) / 0.875
            Assert.Equal("20000", calc.BAStress);
            Assert.Equal("0.301", calc.PMatl_MinT);
            Assert.Equal("30 / 0.307", calc.RecomSch);
        }

        [Fact]
        public void PipeWallAboveTheStressTableIsAnError()
        {
            var calc = new SCalcPipeT { UnitS = "Imperial", UnitS_Pre = "Imperial", PMatl_MDESC = "A106 Gr.B", DPress = 1000, DTemp = 1200, NPS = "10", CA = 0 };

            calc.Calc();

            Assert.Equal("ERR", calc.PMatl_MinT);
            Assert.Equal("", calc.RecomSch);
        }

        [Fact]
        public void PipeWallInputsAreRescaledWhenTheUnitSystemChanges()
        {
            var calc = new SCalcPipeT { UnitS = "Imperial", UnitS_Pre = "Imperial", DPress = 1000, DTemp = 212, CA = 0.1 };
            calc.UnitS = "SI";

            calc.Calc();

            Assert.Equal(6895, calc.DPress);
            Assert.Equal(100, calc.DTemp);
            Assert.Equal(2.54, calc.CA);
            Assert.Equal("SI", calc.UnitS_Pre);
        }

        [Fact]
        public void FlangeWorkingPressureComesFromTheRatingOfTheMaterialsGroup()
        {
            var calc = new SCalcFlange { IsASME = false, FMatl = "A105", Rating = 300, DTemp = 200 };

            calc.Calc();

            // Group 1.1, class 300 at 200 C: 43.8 bar, shown in kPa.
            Assert.Equal("1.1", calc.GroupNo);
            Assert.Equal("4380.00", calc.WorkingP);
        }

        [Fact]
        public void FlangeWorkingPressureInterpolatesAndFailsPastTheTable()
        {
            var calc = new SCalcFlange { UnitS = "Imperial", UnitS_Pre = "Imperial", GroupNo = "1.1", Rating = 300 };

            calc.DTemp = 44 * 9.0 / 5.0 + 32.0;
            Assert.Equal("733.8733", calc.GetWorkingPressure());

            calc.DTemp = 1100;
            Assert.Equal("ERR", calc.GetWorkingPressure());

            calc.GroupNo = "9.9";
            calc.DTemp = 100;
            Assert.Equal("ERR", calc.GetWorkingPressure());
        }
    }
}
