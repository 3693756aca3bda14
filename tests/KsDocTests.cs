/*
 * Checks that KsDoc refuses short or unknown input, fits a line when settlement stays small, gives
 * no RealKdj from two grades of a curve, and lets a stored KdjReal override the fitted RealKdj.
 */
using System;
using System.Data;
using Xunit;

namespace BelreRo.Tests
{
    public class KsDocTests
    {
        [Fact]
        public void ShortTablesAndUnknownTypesAreRefused()
        {
            DataTable one = Tables.KsGrades();
            while (one.Rows.Count > 1) one.Rows.RemoveAt(1);

            // A single grade row, a null table, a second argument of 3 and a null basic row each
            // throw ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new KsDoc(one, 2));
            Assert.Throws<ArgumentNullException>(() => new KsDoc((DataTable)null));
            Assert.Throws<ArgumentNullException>(() => new KsDoc(Tables.KsGrades(), 3));
            Assert.Throws<ArgumentNullException>(() => new KsDoc(Tables.KsRecords(), (DataRow)null));
        }

        [Fact]
        public void SettlementUpTo1_25FitsALine()
        {
            DataTable table = Tables.KsGrades();
            // Settlement grows linearly with RealPress, at 0.25 per unit.
            foreach (DataRow r in table.Rows) r["SAverage"] = 0.25f * (float)r["RealPress"];

            KsDoc doc = new KsDoc(table, 2);

            Assert.Equal(2, doc.N);
            Assert.Equal(0.25, doc.A, 4);
            // 0.25 s = 1.25 at s = 5.
            Assert.Equal(4000, doc.RealKdj, 0);
        }

        [Fact]
        public void TwoGradesOfACurveGiveNoKdj()
        {
            DataTable two = Tables.KsGrades();
            // Grades 0 and 4: settlement 2.4 asks for a curve, and two points can't fix one.
            while (two.Rows.Count > 2) two.Rows.RemoveAt(1);

            // The result is RealKdj 0 rather than an exception.
            Assert.Equal(0f, new KsDoc(two, 2).RealKdj);
        }

        [Theory]
        [InlineData(400000, 400f, 0.5)]
        [InlineData(500, 0.5f, 2.6742)]
        public void StoredKdjRealOverridesTheFit(int kdjReal, float realKdj, double sigma)
        {
            // The stored value is divided by 1000, so 400000 gives 400 and 500 gives 0.5; at 400,
            // Sigma is 400 × 0.00125 = 0.5.
            KsDoc doc = new KsDoc(Tables.KsRecords(), Tables.KsBasic(kdjReal));

            Assert.Equal(realKdj, doc.RealKdj);
            // Below 1 the stored value is kept, but sigma stays the fitted one.
            Assert.Equal(sigma, doc.Sigma, 4);
        }
    }
}
