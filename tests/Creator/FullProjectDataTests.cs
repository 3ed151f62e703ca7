/*
 * Builds a FullProjectData in memory, with no server involved, and checks its lookups by name and
 * its deletion of a custom node's flow and info.
 */
using System;
using Xunit;
using ZenneTra.Logic;
using ZenneTra.Serialization;

namespace Tests
{
    public class FullProjectDataTests
    {
        // A custom node is kept as its flow (named after the node) and its info; a scene's flow has the scene's index.
        [Fact]
        public void CustomNodesAndSceneFlowsAreFoundByName()
        {
            var project = new FullProjectData(string.Empty, Guid.NewGuid(), "0.001");
            project.scenes.Add(new SceneData { sceneName = "First" });
            project.scenes.Add(new SceneData { sceneName = "Second" });
            project.flows.Add(new FlowData());
            project.flows.Add(new FlowData());
            project.customNodes.Add(new FlowData { fileName = "Jump" });
            project.customNodeInfo.Add(new NodeInfo { nodeName = "Jump" });

            // "Second" is the scene at index 1, so its flow is flows[1]. A name that matches no
            // scene gives null.
            Assert.Same(project.flows[1], project.FindSceneFlow("Second"));
            Assert.Null(project.FindSceneFlow("Third"));
            Assert.Same(project.customNodes[0], project.FindCustomNode("Jump"));

            // The custom node's flow and its info are removed by separate calls, and each lookup
            // then gives null.
            project.DeleteCustomNodeFlowData("Jump");
            project.DeleteCustomNode_NodeInfo("Jump");

            Assert.Null(project.FindCustomNode("Jump"));
            Assert.Null(project.FindCustomNodeInfo("Jump"));
        }
    }
}
