using System;
using System.Collections.Generic;

namespace GalvoVo
{
    // One scene of a project: its settings and the widgets placed on its stage.
    [Serializable]
    public class SceneData
    {
        public string guid;
        public string sceneName;
        /// <summary>
        /// Colour text turned into RenderSettings.ambientLight by Expressions.NoUnityStringToColor
        /// when the scene loads.
        /// </summary>
        public string ambientColor;
        public List<WidgetData> widgetsOnStage = new List<WidgetData>();
    }
}
