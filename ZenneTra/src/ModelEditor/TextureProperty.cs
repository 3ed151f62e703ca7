/*
 * Edits a texture slot. Initialize wires the image picker on the same object and fills the offset
 * and tiling fields from the starting data. Picking an image or editing the fields updates the
 * stored id, offset and tiling, and CallOnChange sends all three to the callback as
 * TexturePropertyData JSON. The properties panel parses that JSON back on its next build.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ModelEditor
{
    public class TextureProperty : WidgetProperty_Asset
    {
        protected MaterialProperty _materialProperty;
        protected System.Action<MaterialProperty, string> _onChange;
        
        public InputField offsetFieldX;
        public InputField offsetFieldY;
        public InputField tilingFieldX;
        public InputField tilingFieldY;

        public RectTransform tilingAndOffsetObject;

        public Text propertyLabel;

        /// <summary>
        /// The current values. Each change sends all three, so a new image keeps the last valid
        /// offset and tiling.
        /// </summary>
        private string textureID;
        private Vector2 offset;
        private Vector2 tiling;

        public void Initialize(MaterialProperty materialProperty, System.Action<MaterialProperty, string> onChange,
            TexturePropertyData data, bool useTilingAndOffset = true)
        {
            _materialProperty = materialProperty;
            _onChange = onChange;

            var singleTexture = GetComponent<WidgetProperty_Asset>();
            singleTexture.Initialize(_materialProperty.Name, new List<AssetType>(){ AssetType.Image }, _OnAssetSelected, null);

            propertyLabel.text = _materialProperty.Name;

            textureID = data.texture;
            offset = data.offset;
            tiling = data.tiling;
            offsetFieldX.text = data.offset.x.ToString();
            offsetFieldY.text = data.offset.y.ToString();

            tilingFieldX.text = data.tiling.x.ToString();
            tilingFieldY.text = data.tiling.y.ToString();

            if (!useTilingAndOffset)
            {
                tilingAndOffsetObject.gameObject.SetActive(false);
                // With the fields hidden the row shrinks to 40 units, which needs a LayoutElement
                // on this object.
                GetComponent<LayoutElement>().minHeight = 40;
            }
                        
        }

        private void _OnAssetSelected(DataAsset dataAsset)
        {
            // A null asset leaves the stored id unchanged and sends nothing.
            if (dataAsset == null)
            {
                return;
            }

            textureID = dataAsset.id;
            CallOnChange(textureID, offset, tiling);
        }

        public void OnOffsetOrTilingChange()
        {
            float ox = 0 ; float oy = 0 ; float tx = 0 ; float ty = 0;

            var success = float.TryParse(offsetFieldX.text, out ox);
            success &= float.TryParse(offsetFieldY.text, out oy);
            success &= float.TryParse(tilingFieldX.text, out tx);
            success &= float.TryParse(tilingFieldY.text, out ty);

            // All four fields must parse. For example, "1.5" in each succeeds, but one "abc"
            // leaves the stored values unchanged and sends nothing.
            if (success)
            {
                offset = new Vector2(ox, oy);
                tiling = new Vector2(tx, ty);
                CallOnChange(textureID, offset, tiling);
            }
        }

        private void CallOnChange(string id, Vector2 offset, Vector2 tiling)
        {
            var data = new TexturePropertyData();
            data.texture = id;
            data.offset = offset;
            data.tiling = tiling;

            // Once edited, even an "original" slot is stored as JSON, e.g. texture "original" with
            // its offset and tiling.
            _onChange(_materialProperty, JsonConvert.SerializeObject(data));
        }
    }
}
