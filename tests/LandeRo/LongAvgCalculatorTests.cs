using LandeRo.Structs;
using Xunit;

namespace TorviNex.Tests.LandeRo
{
    public class LongAvgCalculatorTests
    {
        [Fact]
        public void AverageSlidesOverCapacityAndSurvivesOverflow()
        {
            var calc = new LongAvgCalculator(2, 10);
            Assert.Equal(10, calc.Average);
            calc.Add(30);
            Assert.Equal(20, calc.Average);
            calc.Add(50);
            Assert.Equal(40, calc.Average);

            calc.Add(long.MaxValue);
            calc.Add(long.MaxValue);
            Assert.Equal(long.MaxValue, calc.Average);
            calc.Add(2);
            Assert.Equal(long.MaxValue / 2 + 1, calc.Average);
            Assert.Throws<ArgumentException>(() => new LongAvgCalculator(0));
        }
    }
}
