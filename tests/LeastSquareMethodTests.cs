/*
 * Tests the fitting class through its public calls only: the constructor checks, what fit, solve
 * and getCoefficient return when no fit is possible, and how the weighting and fixed-first-point
 * options pull the fitted line toward the first point. Each fact builds its own instances, so no
 * state is shared between tests.
 */
using System;
using Xunit;

namespace BelreRo.Tests
{
    public class LeastSquareMethodTests
    {
        [Fact]
        public void BadArgumentsAreRefused()
        {
            double[] two = { 0, 1 };
            // Each case expects ArgumentNullException, even where nothing is null: null x, a
            // single point, x and y of different lengths, one coefficient, weights of a different
            // length, and the float overload with unequal lengths.
            Assert.Throws<ArgumentNullException>(() => new LeastSquareMethod(null, two, 2));
            Assert.Throws<ArgumentNullException>(() => new LeastSquareMethod(new double[] { 0 }, new double[] { 1 }, 2));
            Assert.Throws<ArgumentNullException>(() => new LeastSquareMethod(two, new double[] { 0, 1, 2 }, 2));
            Assert.Throws<ArgumentNullException>(() => new LeastSquareMethod(two, two, 1));
            Assert.Throws<ArgumentNullException>(() => new LeastSquareMethod(two, two, new double[] { 1 }, 2));
            Assert.Throws<ArgumentNullException>(() => new LeastSquareMethod(new float[] { 0, 1 }, new float[] { 0 }, 2, true));
        }

        [Fact]
        public void FewerPointsThanCoefficientsOrOneXGiveNoFit()
        {
            // Three coefficients (a quadratic) from two points cannot be determined, so the test
            // expects no coefficients, 0 from fit and -1 from solve.
            LeastSquareMethod method = new LeastSquareMethod(new double[] { 0, 1 }, new double[] { 1, 2 }, 3);

            Assert.Null(method.getCoefficient());
            Assert.Equal(0, method.fit(1));
            Assert.Equal(-1, method.solve(1));
            // Three points with the same x also leave the quadratic undetermined, so again no
            // coefficients are expected.
            Assert.Null(new LeastSquareMethod(new double[] { 1, 1, 1 }, new double[] { 1, 2, 3 }, 3).getCoefficient());
        }

        [Fact]
        public void FirstPointIsCrossedWhenAsked()
        {
            double[] x = { 0, 1, 2, 3 };
            double[] y = { 1, 0, 2, 1 };

            // The plain least-squares line is 0.7 + 0.2x.
            Assert.Equal(0.7, new LeastSquareMethod(x, y, 2).fit(0), 6);
            // With the fourth argument true, the fit is expected to pass through (0, 1), not the
            // plain value 0.7, to 4 places.
            Assert.Equal(1, new LeastSquareMethod(x, y, 2, true).fit(0), 4);
            // A weight of 1e6 on the first point and 1 on the others should pull the fit at x = 0
            // to the same 1, to 4 places.
            Assert.Equal(1, new LeastSquareMethod(x, y, new double[] { 1e6, 1, 1, 1 }, 2).fit(0), 4);
        }

        [Fact]
        public void SolveGivesMinusOneWhereNoRootIsFound()
        {
            // y = x² + 1 never reaches 0.
            LeastSquareMethod method = new LeastSquareMethod(new double[] { -1, 0, 1 }, new double[] { 2, 1, 2 }, 3);

            Assert.Equal(-1, method.solve(0));
            // The two-argument solve overload is expected to report no root with the same -1.
            Assert.Equal(-1, method.solve(0, 0));
        }
    }
}
