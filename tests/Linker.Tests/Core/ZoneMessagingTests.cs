/*
 * Checks message passing between two nested zones, a window zone whose parent is the application
 * zone, each with its own mediator. Each handler registered for a message type returns whether it
 * dealt with the message. The fact shows how a bubbled send, a single send and a send to all
 * differ in which handlers run.
 */
using System.Collections.Generic;
using WelmeLio.Core.Architecture.ZoneManager;
using Xunit;

namespace Linker.Tests.Core
{
    public class ZoneMessagingTests
    {
        [Fact]
        public void AWindowsMessageGoesUpToTheApplicationUntilOneHandlerDealsWithIt()
        {
            ZoneArea zoneApp = new ZoneArea(null);
            ZoneArea zoneWindow = new ZoneArea(zoneApp);
            List<string> lstSeen = new List<string>();
            object ownerPanel = new object();
            // Returns false, so the message is not taken as handled here and moves on to the
            // parent zone.
            zoneWindow.Mediator.Register<string>(ownerPanel, (sender, message) => { lstSeen.Add("panel " + message); return false; });
            zoneApp.Mediator.Register<string>(this, (sender, message) => { lstSeen.Add("app " + message); return true; });
            zoneApp.Mediator.Register<string>(this, (sender, message) => { lstSeen.Add("second " + message); return true; });

            // Trace: the panel handler runs and returns false, the first app handler returns true,
            // and the second app handler never sees 'open'.
            Assert.True(zoneWindow.SendOneBubble(this, "open"));
            Assert.Equal(new[] { "panel open", "app open" }, lstSeen);

            zoneWindow.Mediator.Unregister(ownerPanel);
            // With the panel unregistered, the window mediator has no string handler left, and
            // SendOne does not reach the parent: no handler records 'close'.
            Assert.False(zoneWindow.Mediator.SendOne(this, "close"));
            // SendAll calls both app handlers even though the first one returns true.
            Assert.True(zoneApp.Mediator.SendAll(this, "all"));
            Assert.Equal(new[] { "panel open", "app open", "app all", "second all" }, lstSeen);
        }
    }
}
