/*
 * Plain serializable structs describe widget properties: a category groups WidgetPropertyData
 * entries, and each entry pairs a property name and PropertySubItemType with a PropertyData
 * payload of a string plus an untyped secondary object. The constructors only copy their
 * arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Serialization
{
    [Serializable]
    public struct WidgetPropertyCategoryData
    {
        public string categoryName;
        /// <summary>
        /// The constructor stores the list reference it is given without copying it, and a
        /// default-constructed struct leaves this field null.
        /// </summary>
        public List<WidgetPropertyData> properties;

        public WidgetPropertyCategoryData(string categoryName, List<WidgetPropertyData> properties)
        {
            this.categoryName = categoryName;
            this.properties = properties;
        }
    }

    [Serializable]
    public struct PropertyData
    {
        public string mainData;
        /// <summary>
        /// Typed as object, so it can hold any value or null.
        /// </summary>
        public System.Object secondaryData;

        public PropertyData(string mainData, System.Object secondaryData)
        {
            this.mainData = mainData;
            this.secondaryData = secondaryData;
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
}
