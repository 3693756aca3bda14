/*
 * Fits a weighted least-squares polynomial with n coefficients, c0 + c1·x + … + c(n-1)·x^(n-1), to
 * paired x and y values, then evaluates or inverts it. Every constructor copies the inputs into
 * double arrays with one weight per point and runs compute, which builds the normal equations and
 * solves them through calcLinearEquation. fit evaluates the polynomial, and solve finds an x for a
 * given y by Newton's method using calcDerivative. When no fit could be made, coefficient stays
 * null, fit returns 0 and solve returns -1.
 */
using System;

namespace BelreRo
{
    /// <summary>
    /// 最小二乘法计算曲线拟合
    /// </summary>
    public class LeastSquareMethod
    {
        /// <summary>
        /// Copies of the inputs; weight scales each point's share of the sums built in compute.
        /// </summary>
        private double[] x;
        private double[] y;
        private double[] weight;
        /// <summary>
        /// Number of coefficients, so the polynomial degree is n - 1; n = 3 gives a quadratic.
        /// </summary>
        private int n;
        /// <summary>
        /// Fitted coefficients, where index i multiplies x^i; null when compute returned early or
        /// the system could not be solved.
        /// </summary>
        private double[] coefficient;


        public LeastSquareMethod(double[] x, double[] y, int n)
            : this(x, y, n, false)
        { }
        public LeastSquareMethod(float[] x, float[] y, int n)
            : this(x, y, n, false)
        { }
        public LeastSquareMethod(double[] x, double[] y, double[] weight, int n)
        {
            if ((x == null) || (y == null) || (weight == null) || (x.Length < 2) ||
                    (x.Length != y.Length) || (x.Length != weight.Length) || (n < 2))
            {
                throw new ArgumentNullException("IllegalArgumentException occurred.");
            }

            this.n = n;
            this.x = new double[x.Length];
            this.y = new double[x.Length];
            this.weight = new double[x.Length];
            for (int i = 0; i < x.Length; i++)
            {
                this.x[i] = x[i];
                this.y[i] = y[i];
                this.weight[i] = weight[i];
            }

            compute();
        }
        public LeastSquareMethod(double[] x, double[] y, int n, bool isCrossFirstPoint)
        {
            if ((x == null) || (y == null) || (x.Length < 2) || (x.Length != y.Length) || (n < 2))
            {
                throw new ArgumentNullException("IllegalArgumentException occurred.");
            }

            this.n = n;
            this.x = new double[x.Length];
            this.y = new double[x.Length];
            weight = new double[x.Length];
            for (int i = 0; i < x.Length; i++)
            {
                this.x[i] = x[i];
                this.y[i] = y[i];
                weight[i] = 1.0;
            }
            // A weight of one million makes the first point dominate the error sum, so the curve
            // passes very close to it.
            if (isCrossFirstPoint) weight[0] = 1000000;

            compute();
        }
        public LeastSquareMethod(float[] x, float[] y, int n, bool isCrossFirstPoint)
        {
            if ((x == null) || (y == null) || (x.Length < 2) || (x.Length != y.Length) || (n < 2))
            {
                throw new ArgumentNullException("IllegalArgumentException occurred.");
            }

            this.n = n;
            this.x = new double[x.Length];
            this.y = new double[x.Length];
            weight = new double[x.Length];
            for (int i = 0; i < x.Length; i++)
            {
                this.x[i] = x[i];
                this.y[i] = y[i];
                weight[i] = 1.0;
            }
            // Same first-point weighting as the double overload.
            if (isCrossFirstPoint) weight[0] = 1000000;

            compute();
        }

        /// <summary>
        /// 获得曲线拟合系数矩阵
        /// </summary>
        /// <returns>曲线拟合系数矩阵</returns>
        public double[] getCoefficient()
        {
            return coefficient;
        }

        /// <summary>
        /// 用给定的x值计算y值
        /// </summary>
        /// <param name="x">给定的x值</param>
        /// <returns></returns>
        public double fit(double x)
        {
            if (coefficient == null) return 0;

            double y = 0;
            // Sums coefficient[i] * x^i; e.g. coefficients {1, 2, 3} at x = 2 give 1 + 4 + 12 =
            // 17.
            for (int i = 0; i < coefficient.Length; i++)
                y += Math.Pow(x, i) * coefficient[i];

            return y;
        }

        /// <summary>
        /// 用给定的y值求解x值
        /// </summary>
        /// <param name="y">给定的y值</param>
        /// <returns></returns>
        public double solve(double y)
        {
            // Starts the Newton search at x = 1.
            return solve(y, 1.0);
        }

        /// <summary>
        /// 用给定的y值求解x值，附带初始搜索值。求解时通过牛顿迭代法搜索
        /// </summary>
        /// <param name="y">给定的y值</param>
        /// <param name="startX">搜索开始时的初始搜索x值</param>
        /// <returns></returns>
        public double solve(double y, double startX)
        {
            if (coefficient == null)
                return -1;

            // Stops once successive estimates differ by at most 1e-7; reaching 20 steps counts as
            // failure.
            double eps = 1.0E-7;
            double x;
            double x1 = startX;
            int i = 0;

            do
            {
                x = x1;
                // A zero derivative makes this step infinite or NaN. A NaN also ends the loop,
                // because the comparison is then false, and the check below returns -1.
                x1 = x - (fit(x) - y) / calcDerivative(x);
                ++i;
            } while ((Math.Abs(x - x1) > eps) && (i < 20));

            if (i >= 20)
                return -1;

            if (double.IsNaN(x1) || double.IsInfinity(x1))
                return -1;

            return x1;

        }

        /// <summary>
        /// 计算曲线拟合后的方程一阶导数值
        /// </summary>
        /// <param name="x">给定的x值</param>
        /// <returns></returns>
        private double calcDerivative(double x)
        {
            if (coefficient == null)
            {
                return 0;
            }
            double r = 0;
            // Derivative of the fit: the sum of i * coefficient[i] * x^(i-1); e.g. {1, 2, 3} at x
            // = 2 gives 2 + 12 = 14.
            for (int i = 1; i < coefficient.Length; i++)
            {
                r += i * Math.Pow(x, i - 1) * coefficient[i];
            }
            return r;
        }

        /// <summary>
        /// 拟合曲线
        /// p[i] = weight[0]*x[0]^i + weight[1]*x[1]^i + …… + weight[n-1]*x[n-1]^i，i从0开始计算
        /// </summary>
        private void compute()
        {
            // Fewer points than coefficients cannot fix the polynomial, so coefficient is left
            // null.
            if ((x == null) || (y == null) || (x.Length <= 1) || (x.Length != y.Length) ||
                    (x.Length < n) || (n < 2))
            {
                return;
            }

            // Power sums up to degree 2n - 2 are needed, because the normal matrix pairs every
            // power with every other.
            double[] p = new double[(n - 1) * 2 + 1];
            for (int i = 0; i < p.Length; i++)
            {
                for (int j = 0; j < x.Length; j++)
                {
                    p[i] += Math.Pow(x[j], i) * weight[j];
                }
            }

            // q[i] is the weighted sum of y·x^i, the right-hand side of the normal equations.
            double[] q = new double[n];
            for (int i = 0; i < q.Length; i++)
            {
                for (int j = 0; j < x.Length; j++)
                {
                    q[i] += Math.Pow(x[j], i) * y[j] * weight[j];
                }
            }

            // Row i takes p[i] through p[i+n-1], so matrix[i][j] = p[i+j]; for n = 2 this is {{Σw,
            // Σwx}, {Σwx, Σwx²}}.
            double[][] matrix = new double[n][];
            for (int i = 0; i < n; i++)
            {
                matrix[i] = new double[n];
                Array.Copy(p, i, matrix[i], 0, n);
            }

            coefficient = calcLinearEquation(matrix, q);
        }

        /// <summary>
        /// Solves a*r = b by eliminating one unknown per recursion level. It returns null on
        /// malformed input or an all-zero matrix, at any level.
        /// </summary>
        private double[] calcLinearEquation(double[][] a, double[] b)
        {
            if ((a == null) || (b == null) || (a.Length == 0) || (a.Length != b.Length))
            {
                return null;
            }

            foreach (double[] arr in a)
            {
                if (arr == null || arr.Length != a.Length)
                    return null;
            }

            int n = a.Length - 1;
            double[] r = new double[a.Length];

            // A single unknown is found by direct division, which gives infinity or NaN rather
            // than null when the entry is zero.
            if (n == 0)
            {
                r[0] = b[0] / a[0][0];
                return r;
            }

            double[][] alpha = new double[n][];
            double[] beta = new double[n];
            int k = -1;
            int h = -1;
            // Finds the first row k that holds a non-zero entry and uses its first non-zero column
            // h as the pivot.
            for (int i = 0; i <= n; i++)
            {
                for (int j = 0; j <= n; j++)
                    if (a[i][j] != 0)
                    {
                        h = j;
                        break;
                    }

                if (h != -1)
                {
                    k = i;
                    break;
                }
            }

            if (k == -1)
            {
                return null;
            }

            int m = 0;
            // Each other row is combined crosswise with row k so that column h cancels, leaving an
            // n-by-n system in the remaining unknowns. Example: {{2,1},{1,3}} with b {3,4} has
            // pivot 2 and reduces to 5·s = 5, so s = {1}.
            for (int i = 0; i <= n; i++)
            {
                if (i == k)
                    continue;
                beta[m] = b[i] * a[k][h] - b[k] * a[i][h];
                alpha[m] = new double[n];

                int p = 0;
                for (int j = 0; j <= n; j++)
                {
                    if (j == h)
                        continue;

                    alpha[m][p] = a[i][j] * a[k][h] - a[k][j] * a[i][h];
                    p++;
                }

                m++;
            }

            double[] s = calcLinearEquation(alpha, beta);
            if (s == null)
            {
                return null;
            }

            // Back substitution: the solved unknowns fill every column except h, and row k then
            // gives r[h]; in the example, r[0] = (3 - 1·1) / 2 = 1.
            double t = b[k];
            m = 0;
            for (int i = 0; i <= n; i++)
            {
                if (i == h)
                    continue;

                t -= a[k][i] * s[m];
                r[i] = s[m];
                m++;
            }

            r[h] = t / a[k][h];

            return r;
        }
    }
}
