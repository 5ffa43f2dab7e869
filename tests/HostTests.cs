using Xunit;

namespace Tests
{
    public class HostTests
    {
        [Fact]
        public void SignedInUserOpensACanvas()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            Assert.Contains("Signed in as Ann Admin", browser.Text);

            browser.Get("/pages/demo");
            Assert.Contains("Demo records", browser.Text);
        }
    }
}
