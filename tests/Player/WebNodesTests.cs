/*
 * Builds a small project whose start node chains two Web Requests, device and project id getters,
 * an internet check, Open URL and an analytics event, then plays it against the shared server
 * fixture. It waits for the analytics log to show the event and then checks each node's output
 * socket data.
 */
using System.IO;
using GalvoVo;
using UnityEngine;
using Xunit;
using static Tests.ProjectBuilder;

namespace Tests
{
    // The web and device nodes (Web Request success/error against the server stand-in, internet check, Open URL, device and project ids,
    // Set Entiti Event analytics) played from the player's start.
    [Collection("server")]
    public class WebNodesTests
    {
        readonly ServerFixture server;
        public WebNodesTests(ServerFixture server) { this.server = server; }

        /// <summary>
        /// Looks up the runtime node by the builder's guid, so the socket values are the ones
        /// written during play.
        /// </summary>
        static string Data(NodeData node, string socket) { return PlatformManager.nodes[node.nodeGuid].FindSocketByName(socket).data; }

        [Fact]
        public void WebAndDeviceNodes()
        {
            var project = new ProjectBuilder();
            var found = project.Node("Web Request", ("URL", server.Url + "/api/project/getsearchitem?projectId=" + project.Id));
            // The path is unknown, so this request's error branch is expected.
            var missing = project.Node("Web Request", ("URL", server.Url + "/api/project/none"));
            var deviceId = project.Node("Get Device Id");
            var projectId = project.Node("Get Project Id");
            var internet = project.Node("Check Internet Availability");
            var open = project.Node("Open URL", ("URL", "http://example.invalid/page"));
            var analytics = project.Node("Set Entiti Event", ("EventName", "level one"));
            Chain(project.Node("On Start"), found);
            // The later nodes run only if the first request succeeds and the second fails.
            Then(found, missing, "success");
            Then(missing, deviceId, "error");
            Chain(deviceId, projectId, internet, open, analytics);
            var console = new StringWriter();
            var stdout = System.Console.Out;
            // Saves the reachability and console writer so they can be restored, then forces
            // carrier data and captures console output.
            var reachability = Application.hostInternetReachability;
            Application.hostInternetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            System.Console.SetOut(console);
            try
            {
                Player.Play(server, project);
                string log = Path.Combine(server.DataFolder, "log", "analytics.jsonl");
                // Analytics is last in the chain, so its entry in the log implies the earlier
                // nodes have run.
                Assert.True(Engine.RunUntil(() => File.Exists(log) && File.ReadAllText(log).Contains(project.Id), 10f), "no analytics event");
                Assert.Contains("\"eventName\":\"level one\"", File.ReadAllText(log));
            }
            finally
            {
                System.Console.SetOut(stdout);
                Application.hostInternetReachability = reachability;
            }

            Assert.Contains("\"projectId\":\"" + project.Id + "\"", Data(found, "Response"));
            Assert.StartsWith("404", Data(missing, "Response"));
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, Data(deviceId, "DeviceId"));
            Assert.Equal(project.Id, Data(projectId, "ProjectId"));
            // The forced carrier reachability should show up as no Wifi and mobile available.
            Assert.Equal(("False", "True"), (Data(internet, "Wifi"), Data(internet, "mobile")));
            Assert.Contains("OpenURL: http://example.invalid/page", console.ToString());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
