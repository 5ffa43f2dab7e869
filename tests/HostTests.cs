using Xunit;

namespace Tests
{
    public class HostTests
    {
        [Fact]
        public void SignedInUserSeesTheRecordsOnTheSurfaceCanvas()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            Assert.Contains("Signed in as Ann Admin", browser.Text);

            browser.Get("/pages/demo");
            Assert.Contains("Demo records", browser.Text);
            Assert.Contains("Alice Adams", browser.Text);
        }

        [Fact]
        public void SignedInUserSeesTheRecordsOnTheGridCanvas()
        {
            Browser browser = new Browser().SignIn("Gary General");

            browser.Get("/pages/demogrid");
            Assert.Contains("Bongani Bhengu", browser.Text);
        }
    }
}
