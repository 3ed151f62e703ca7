using System;
using System.Collections.Generic;
using GalvoVo.Serialization;

namespace GalvoVo
{
    // One widget on a scene's stage, with its properties by category.
    [Serializable]
    public class WidgetData
    {
        public string guid;
        public string widgetName;
        public string widgetType;
        public bool isInteractable;
        /// <summary>
        /// Starts empty rather than null, so a widget with no properties still has a list.
        /// </summary>
        public List<WidgetPropertyCategoryData> properties = new List<WidgetPropertyCategoryData>();
    }
}
