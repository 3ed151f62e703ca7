using System;
using System.Collections.Generic;

namespace ZenneTra.Serialization
{
    // A widget's properties of one category, as saved in a scene (GalvoVo.Serialization.WidgetPropertyCategoryData in the player).
    [Serializable]
    public struct WidgetPropertyCategoryData
    {
        public string categoryName;
        public List<WidgetPropertyData> properties;

        public WidgetPropertyCategoryData(string categoryName, List<WidgetPropertyData> properties)
        {
            this.categoryName = categoryName;
            this.properties = properties;
        }
    }

    // A property's value: its main text and, for some properties, a second value.
    [Serializable]
    public struct PropertyData
    {
        public string mainData;
        public System.Object secondaryData;

        public PropertyData(string mainData, System.Object secondaryData)
        {
            this.mainData = mainData;
            this.secondaryData = secondaryData;
        }

        public PropertyData(string mainData) : this(mainData, null)
        {
        }
    }

    [Serializable]
    public struct WidgetPropertyData
    {
        public string propertyName;
        public PropertyData data;
        public PropertySubItemType dataType;

        public WidgetPropertyData(string propertyName, PropertyData data, PropertySubItemType dataType)
        {
            this.propertyName = propertyName;
            this.data = data;
            this.dataType = dataType;
        }
    }

    // The editor control that shows a widget property; the first eight have the numbers of GalvoVo.PropertySubItemType.
    public enum PropertySubItemType
    {
        vector3,
        textField,
        listBox,
        slider,
        button,
        label,
        toggle,
        color,
        noUi,
        textureViewer
    }

    // The kind of a project; the numbers are the server's project types and those of GalvoVo.ProjectType.
    public enum ProjectType
    {
        AugmentedReality = 0,
        VirtualReality = 1
    }
}
