using System;
using System.Data;
using Xunit;

namespace BelreRo.Tests
{
    public class JyDocTests
    {
        [Fact]
        public void JycRoundTripKeepsEachReadingAtItsMinute()
        {
            JyDoc doc = new JyDoc(Tables.JyTest());
            string load = JobTests.Flatten(doc.MakeLoadTable());
            Assert.Contains("5|0.2|2.2|4.2|6.2|17.2", load);

            JyDoc back = new JyDoc(doc.MakeJycFile("proj", "P1"));

            Assert.Equal(load, JobTests.Flatten(back.MakeLoadTable()));
        }
    }
}
