using BoardSharedStructures;
using Procedures.Action;
using Xunit;

namespace Procedures.Tests
{
    public class ServerStepTests : TestBase
    {
        [Fact]
        public void ExtractCubeNamesTheFileAfterTheCubeAndVersion()
        {
            var step = new ExtractCubeAction(Db, Dictionary.GetCube("amount")) { Version = 2 };
            Run(step);
            Assert.Equal(new object[] { Db, "Test", "tester", "amount", (short)2, "Amount v2.txt", true, false }, Last("ExtractCube").Arguments);
        }
    }
}
