// Stand-in for Unity's Resources: loads the prefabs the host registered by path.
namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            GameObject prefab;
            return Engine.resources.TryGetValue(path, out prefab) ? prefab : null;
        }
    }
}
