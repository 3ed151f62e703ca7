using System;
using Xunit;
using ZenneTra.Serialization;

namespace Tests
{
    public class SerializationUpgraderTests
    {
        // A project saved before scenes and custom nodes were kept: the missing lists are created empty, the rest is kept.
        [Fact]
        public void OlderProjectGetsTheMissingListsEmpty()
        {
            Guid guid = Guid.NewGuid();
            // All four lists are null in the JSON, and ProjectType 0 reads as AugmentedReality.
            string json = "{\"guid\":\"" + guid + "\",\"ProjectType\":0,\"scenes\":null,\"flows\":null,\"customNodes\":null,\"customNodeInfo\":null}";

            FullProjectData project = SerializationUpgrader.UpgradeFullProjectData(ZenneTraSerializer.Deserialize<FullProjectData>(json));

            Assert.Equal(guid, project.guid);
            Assert.Equal(ProjectType.AugmentedReality, project.ProjectType);
            // Assert.Empty fails on null, so each list must be created and not left null.
            Assert.Empty(project.scenes);
            Assert.Empty(project.flows);
            Assert.Empty(project.customNodes);
            Assert.Empty(project.customNodeInfo);
        }
    }
}
