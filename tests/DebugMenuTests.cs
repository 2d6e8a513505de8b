/*
 * Checks that choosing entries of the HTTP server debug submenu writes each entry's address into
 * the static HTTPServer.Utils.ServerUrl.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    using Assert = Xunit.Assert;

    /// <summary>
    /// Shares the collection with CrashReportTests, so xUnit never runs both while ServerUrl
    /// changes.
    /// </summary>
    [Collection("HTTPServer.Utils.ServerUrl")]
    public class DebugMenuTests
    {
        [Fact]
        public void ChoosingAnItemOfTheHttpServerSubmenuSetsTheServerAddress()
        {
            string previous = HTTPServer.Utils.ServerUrl;
            try
            {
                SelectHttpServerSubMenu menu = new SelectHttpServerSubMenu(null, "Select Http server", new GUIStyle());

                menu.Items[2].Choose();
                Assert.Equal("http://203.0.113.11/ig/", HTTPServer.Utils.ServerUrl);

                menu.Items[0].Choose();
                Assert.Equal("http://203.0.113.10/ig/", HTTPServer.Utils.ServerUrl);
            }
            finally
            {
                HTTPServer.Utils.ServerUrl = previous;
            }
        }
    }
}
