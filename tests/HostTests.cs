/*
 * Signs in through the Browser helper and checks that the demo surface and grid pages list seeded
 * records. The last test saves the open form as a draft from the canvas toolbar, finds the stored
 * value with xData, follows it to its item and expects that item to be inactive.
 */
using System;
using System.Collections.Generic;
using framework_business;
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

        [Fact]
        public void TheCanvasToolbarSavesTheOpenFormAsADraft()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/demo");
            browser.Post("btnNew");
            // A GUID fragment makes the name unique, so the lookup on surface 1, field 3 and this
            // value finds this run's row first.
            string name = "Draft " + Guid.NewGuid().ToString("N").Substring(0, 8);
            browser.Post("btnDraftControl", new Dictionary<string, string> { { browser.Name("FullName"), name } });

            oSurfaceFieldData stored = (oSurfaceFieldData)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceFieldValueChar", "1,3," + name)[0];
            oSurfaceItem item = (oSurfaceItem)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", stored.surfaceItemId.ToString())[0];
            // A draft is stored as an ordinary item with isActive off.
            Assert.False(item.isActive);
        }
    }
}
