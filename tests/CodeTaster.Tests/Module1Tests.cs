/*
 * Checks that evaluate works out a plain or arithmetic bound and gives 0 for a parameter name.
 */
using Xunit;

namespace CodeTaster.Tests
{
    public class Module1Tests
    {
        [Theory]
        [InlineData("7", 7)]
        [InlineData("8-1", 7)]
        [InlineData("WIDTH-1", 0)]
        public void Evaluate_WorksOutABoundOrGivesZero(string bound, int value)
        {
            Assert.Equal(value, Module1.evaluate(bound));
        }
    }
}
