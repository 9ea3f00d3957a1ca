namespace Quaterex.ProjectM.Core
{
    public static class ResourcePathHelper
    {
        /// <summary>
        /// The resource path of a named prefab or icon.
        /// </summary>
        public static string GetResPath(string key)
        {
            return "UI/" + key;
        }
    }
}
