using System;

namespace Assets.Scripts.TileEngine
{
    /// <summary>
    /// A template listed by name; a null asset means it has not been decompiled.
    /// </summary>
    [Serializable]
    public class TemplateResource
    {
        public string name;
        public TemplateAsset asset;
    }
}
