namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// A sprite named as "atlasPath/spriteName"; the atlas is set once its path is loaded.
    /// </summary>
    public class SpriteInfo
    {
        public string atlasPath;
        public string spriteName;

        public SpriteInfo(string spriteNameOrPath)
        {
            int slash = spriteNameOrPath.LastIndexOf('/');
            atlasPath = slash < 0 ? "" : spriteNameOrPath.Substring(0, slash);
            spriteName = spriteNameOrPath.Substring(slash + 1);
        }

        public UIAtlas atlas { get; set; }
    }
}
