using System;
using System.Collections.Generic;

namespace ZenneTra.Serialization
{
    // The settings of a model asset: its animations as frame ranges.
    [Serializable]
    public class AssetModelData
    {
        public List<ModelAnimationData> animations;

        public AssetModelData(List<ModelAnimationData> animations)
        {
            this.animations = animations;
        }
    }

    [Serializable]
    public class ModelAnimationData
    {
        public string name;
        public string startFrame;
        public string endFrame;
        public bool loop;

        public ModelAnimationData(string name, string startFrame, string endFrame, bool loop)
        {
            this.name = name;
            this.startFrame = startFrame;
            this.endFrame = endFrame;
            this.loop = loop;
        }
    }
}
