using System.Collections.Generic;
using GalvoVo;

// Brings project data saved by an older Creator up to the current format: the lists that older files leave out are created empty.
public static class SerializationUpgrader
{
    /// <summary>
    /// Fills the missing lists in place and returns the same object.
    /// </summary>
    public static FullProjectData UpgradeFullProjectData(FullProjectData data)
    {
        if (data.scenes == null)
        {
            data.scenes = new List<SceneData>();
        }

        if (data.flows == null)
        {
            data.flows = new List<FlowData>();
        }

        return data;
    }

    /// <summary>
    /// The same for the newer format, which also carries custom node flows and their node infos.
    /// </summary>
    public static ZenneTra.Serialization.FullProjectData UpgradeFullProjectData(ZenneTra.Serialization.FullProjectData data)
    {
        if (data.scenes == null)
        {
            data.scenes = new List<ZenneTra.Serialization.SceneData>();
        }

        if (data.flows == null)
        {
            data.flows = new List<ZenneTra.Logic.FlowData>();
        }

        if (data.customNodes == null)
        {
            data.customNodes = new List<ZenneTra.Logic.FlowData>();
        }

        if (data.customNodeInfo == null)
        {
            data.customNodeInfo = new List<ZenneTra.Logic.NodeInfo>();
        }

        return data;
    }
}
