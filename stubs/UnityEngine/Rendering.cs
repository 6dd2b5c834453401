// Stand-in for Unity's assets and render components: they hold what the game gives them and draw nothing.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        // The project's Assets folder, which the build copies beside the program.
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");
    }

    public static class Resources
    {
        // An image under Assets/Resources, named without its extension; null where there is none.
        public static T Load<T>(string path) where T : class
        {
            string folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            if (typeof(T) != typeof(Sprite) || !Directory.Exists(folder)) return null;
            string file = Directory.GetFiles(folder, name + ".png").FirstOrDefault();
            return file == null ? null : new Sprite { texture = new Texture { name = path } } as T;
        }
    }

    public class Texture
    {
        public string name;
    }

    public class Sprite
    {
        public Texture texture;
    }

    public class Material
    {
        public Texture mainTexture;
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    public class Mesh
    {
        public Vector3[] vertices;
        public int[] triangles;

        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class LineRenderer : Component
    {
        public bool useWorldSpace = true;
        public Material material;
        private Vector3[] positions = new Vector3[0];

        public int positionCount => positions.Length;

        public void SetVertexCount(int count) => Array.Resize(ref positions, count);

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public Vector3 GetPosition(int index) => positions[index];

        public void SetWidth(float start, float end) { }
    }
}
