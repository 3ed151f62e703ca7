/*
 * Serializable map from string keys to MaterialData, created empty so callers can add entries
 * directly.
 */
using System;
using System.Collections.Generic;
using GalvoVo.MaterialSystem;

namespace GalvoVo.MaterialSystem
{
    [Serializable]
    public class ModelMaterials
    {
        public Dictionary<string, MaterialData> materials = new Dictionary<string, MaterialData>();
    }
}
