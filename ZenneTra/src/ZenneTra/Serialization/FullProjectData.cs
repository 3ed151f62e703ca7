using System;
using System.Collections.Generic;
using ZenneTra.Logic;

namespace ZenneTra.Serialization
{
    // A whole project as the Creator saves it: its scenes, the logic flow of each scene (same index), its custom nodes and settings.
    [Serializable]
    public class FullProjectData
    {
        public string projectName;
        public Guid guid;
        public string creatorVersion;
        public ProjectType ProjectType;
        public List<SceneData> scenes = new List<SceneData>();
        public List<FlowData> flows = new List<FlowData>();
        public SettingsData projectSettings;
        public List<FlowData> customNodes = new List<FlowData>();
        public List<NodeInfo> customNodeInfo = new List<NodeInfo>();

        public FullProjectData(string projectName, Guid guid, string creatorVersion)
        {
            this.projectName = projectName;
            this.guid = guid;
            this.creatorVersion = creatorVersion;
        }

        // The flow of a custom node is saved under the node's name.
        public FlowData FindCustomNode(string nodeName)
        {
            return customNodes.Find(flow => flow.fileName == nodeName);
        }

        public NodeInfo FindCustomNodeInfo(string nodeName)
        {
            return customNodeInfo.Find(info => info.nodeName == nodeName);
        }

        public FlowData FindSceneFlow(string sceneName)
        {
            int index = scenes.FindIndex(scene => scene.sceneName == sceneName);
            return index >= 0 && index < flows.Count ? flows[index] : null;
        }

        public void DeleteCustomNodeFlowData(string nodeName)
        {
            customNodes.RemoveAll(flow => flow.fileName == nodeName);
        }

        public void DeleteCustomNode_NodeInfo(string nodeName)
        {
            customNodeInfo.RemoveAll(info => info.nodeName == nodeName);
        }
    }

    // One scene of a project: its settings and the widgets placed on its stage.
    [Serializable]
    public class SceneData
    {
        public Guid guid;
        public string sceneName;
        public string ambientColor;
        public List<WidgetData> widgetsOnStage = new List<WidgetData>();
    }

    // One widget on a scene's stage, with its properties by category.
    [Serializable]
    public class WidgetData
    {
        public Guid guid;
        public string widgetName;
        public string widgetType;
        public bool isInteractable;
        public List<WidgetPropertyCategoryData> properties = new List<WidgetPropertyCategoryData>();
    }

    // The project-wide settings: ambient colour as text "r;g;b;a" and whether the scenes' assets are loaded ahead.
    [Serializable]
    public class SettingsData
    {
        public string ambientColor;
        public bool preloadSceneAssets;

        public SettingsData(string ambientColor, bool preloadSceneAssets)
        {
            this.ambientColor = ambientColor;
            this.preloadSceneAssets = preloadSceneAssets;
        }
    }
}
