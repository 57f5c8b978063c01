using Xunit;

namespace TaskFlow.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewInstallOpensShopSetUp()
        {
            using var h = new Harness();
            Assert.StartsWith("page: PreferencesPage", h.Screen);
            Assert.Contains("entry EntryWebShopUrl", h.Screen);
        }
    }
}
