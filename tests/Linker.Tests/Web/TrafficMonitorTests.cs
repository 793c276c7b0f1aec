/*
 * The traffic monitor should mark the connection down after a run of transport failures and up
 * again at any server answer.
 */
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEB.Service;
using WelmeLio.Core.WEBEngine.Helper;
using Xunit;

namespace Linker.Tests.Web
{
    public class TrafficMonitorTests
    {
        [Fact]
        public void RunOfTransportFailuresMarksTheConnectionDownAndAnAnswerBringsItBack()
        {
            TrafficMonitorService monitor = new TrafficMonitorService();
            int iChanges = 0;
            monitor.StatusChanged += (s, e) => iChanges++;

            Assert.True(TrafficMonitorHelper.HaveConnection(monitor));
            // The first two failures return false and leave the status connected. The third
            // returns true and switches it to Disconnected. In this run the return value is true
            // exactly when the status changes.
            Assert.False(TrafficMonitorHelper.LogStatus(monitor, ResponseStatus.NameOrAddressFailure));
            Assert.False(TrafficMonitorHelper.LogStatus(monitor, ResponseStatus.NoResponse));
            Assert.True(TrafficMonitorHelper.LogStatus(monitor, ResponseStatus.TimedOut));
            Assert.Equal(InternetStatus.Disconnected, monitor.Status);
            Assert.False(TrafficMonitorHelper.HaveConnection(monitor));

            // A server that answers, even with 404, shows the connection is up
            Assert.True(TrafficMonitorHelper.LogStatus(monitor, ResponseStatus.NotFound));
            Assert.Equal(InternetStatus.Connected, monitor.Status);
            // Two changes fire, down and then up; the failures that changed nothing raise no
            // event.
            Assert.Equal(2, iChanges);
        }
    }
}
