using System.Linq;
using Devices;
using GalvoVo;
using UnityEngine;
using Xunit;
using static Tests.ProjectBuilder;

namespace Tests
{
    // Location, barcode, image target, NFC and Gem nodes, played from the player's start with the devices' stand-ins as input.
    [Collection("server")]
    public class DeviceNodesTests
    {
        readonly ServerFixture server;
        public DeviceNodesTests(ServerFixture server) { this.server = server; }

        // What a node wrote into one of its sockets.
        public static string Out(NodeData node, string socket) { return PlatformManager.sockets[node.FindSocketByName(socket).guid].data; }

        /// <summary>
        /// A visible, centred 200 by 50 text label at (x, 0) whose text starts as "-". Tests
        /// compare against "-" to see that nothing was written.
        /// </summary>
        public static WidgetData Label(ProjectBuilder project, string name, int x = 0)
        {
            return project.Widget("Widget2DText", name, ("object", "visible", "true"), ("position", "Anchor", "MiddleCenter"), ("position", "x", x.ToString()), ("position", "y", "0"),
                ("rotation", "rotation", "0"), ("scale", "scale x", "200"), ("scale", "scale y", "50"), ("text", "text", "-"));
        }

        public static string Text(WidgetData label) { return Player.Object<Text2DObject>(label).GetComponent<UnityEngine.UI.Text>().text; }

        // A condition whose output goes into a label's text.
        public static NodeData ShowOn(ProjectBuilder project, NodeData condition, string output, WidgetData label)
        {
            // Then passes control from the condition to Set Text, and Wire carries the output
            // value into its Text input. The Set Text node is returned so more nodes can follow
            // it.
            var setText = project.Node("Set Text", ("Object", label.guid));
            Then(condition, setText);
            Wire(condition, output, setText, "Text");
            return setText;
        }

        [Fact]
        public void LocationNodesStartReadAndStopTheDevicesLocation()
        {
            Input.location.hostEnabledByUser = true;
            Input.location.SetLastData(51.5f, -0.125f, 30f, 5f, 8f);
            var project = new ProjectBuilder();
            var start = project.Node("On Start");
            var startLocation = project.Node("Start Location Services");
            var statusWhileStarting = project.Node("Get Location Services Status");
            var wait = project.Node("Wait For Seconds", ("Seconds", "0.1"));
            var location = project.Node("Get Location");
            var statusRunning = project.Node("Get Location Services Status");
            var stop = project.Node("Stop Location Services");
            var statusStopped = project.Node("Get Location Services Status");
            Chain(start, startLocation, statusWhileStarting, wait);
            // The location is read only after Wait For Seconds fires its "done" selector, 0.1 s
            // later.
            Then(wait, location, "done");
            Chain(location, statusRunning, stop, statusStopped);

            Player.Play(server, project);
            Engine.RunFrames(15);

            // The status is read before the wait, so it has not reached Running yet.
            Assert.Equal("Initializing", Out(statusWhileStarting, "Status"));
            // Each reading comes out with four decimals, e.g. 51.5 as "51.5000".
            Assert.Equal(new[] { "51.5000", "-0.1250", "30.0000", "5.0000", "8.0000" },
                new[] { "Latitude", "Longitude", "Altitude", "HAccuracy", "VAccuracy" }.Select(s => Out(location, s)));
            Assert.Equal("Running", Out(statusRunning, "Status"));
            Assert.Equal("Stopped", Out(statusStopped, "Status"));
            Assert.Equal(LocationServiceStatus.Stopped, Input.location.status);
            // The flag is put back so later tests start without location access.
            Input.location.hostEnabledByUser = false;
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BarcodeScannerReportsCodesBetweenStartAndStop()
        {
            var project = new ProjectBuilder();
            var label = Label(project, "Code");
            Chain(project.Node("On Start"), project.Node("Start Barcode Scanning"));
            // The scanned code goes into the label, and then the flow stops scanning.
            Then(ShowOn(project, project.Node("Barcode Scanned"), "Barcode", label), project.Node("Stop Barcode Scanning"));

            Player.Play(server, project);
            Engine.RunFrames(2);
            var scanner = (BarcodeScanner)PlatformManager.barcodeScannerHandler;
            Assert.True(scanner.scanning);
            scanner.Scan("4006381333931");
            Engine.RunFrames(1);
            Assert.Equal("4006381333931", Text(label));
            Assert.False(scanner.scanning);
            scanner.Scan("9780201379624");
            // Scanning stopped after the first code, so the second Scan leaves the label as it
            // was.
            Assert.Equal("4006381333931", Text(label));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ImageTargetAndNfcEventsRunTheirConditions()
        {
            var project = new ProjectBuilder();
            var found = Label(project, "Found");
            var lost = Label(project, "Lost");
            var nfc = Label(project, "Nfc");
            ShowOn(project, project.Node("Image Target Found"), "Name", found);
            ShowOn(project, project.Node("Image Target Lost"), "Name", lost);
            Chain(project.Node("On Nfc Triggered"), project.Node("Set Text", ("Object", nfc.guid), ("Text", "tag read")));

            Player.Play(server, project);
            Engine.RunFrames(2);
            // Each event is fired straight from the test, and each assert follows without running
            // a frame.
            ImageTracker.TargetFound("poster");
            Assert.Equal(("poster", "-"), (Text(found), Text(lost)));
            ImageTracker.TargetLost("poster");
            Assert.Equal("poster", Text(lost));
            // The NFC label still shows "-" until a tag is read, so the image events did not write
            // to it.
            Assert.Equal("-", Text(nfc));
            NfcReader.TagRead();
            Assert.Equal("tag read", Text(nfc));
            Assert.Empty(Engine.Exceptions);
        }

        // The Gem nodes are empty in the player (the Gem controller is no longer supported): they only hand the flow on.
        [Fact]
        public void GemNodesHandTheFlowOn()
        {
            var project = new ProjectBuilder();
            var label = Label(project, "After");
            Chain(project.Node("On Start"), project.Node("Connect Gem"), project.Node("Calibrate Gem"), project.Node("Get Gem State"), project.Node("Get Gem Angles"),
                project.Node("Get Gem Acceleration"), project.Node("Disconnect Gem"), project.Node("Set Text", ("Object", label.guid), ("Text", "done")));

            Player.Play(server, project);
            Engine.RunFrames(2);

            Assert.Equal("done", Text(label));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
