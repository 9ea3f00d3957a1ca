// Stand-in for UnityEngine's rendering, physics, effects and Android bridge types that the game
// touches. Nothing is drawn, simulated or called on a device: they hold the values the code sets.
using System.Collections;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub; Unity's Shader.Find gives null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = new Color(1f, 1f, 1f);
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class BoxCollider : Component
    {
        public bool enabled = true;
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class CapsuleCollider : Component
    {
        public bool enabled = true;
        public Vector3 center;
        public float height = 2f;
        public float radius = 0.5f;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first active camera tagged MainCamera, else the first active camera.</summary>
        public static Camera main
        {
            get
            {
                var all = Engine.AllComponents<Camera>().Where(c => c.enabled).ToList();
                return all.FirstOrDefault(c => c.tag == "MainCamera") ?? all.FirstOrDefault();
            }
        }
        /// <summary>
        /// Returns the world position unchanged, where Unity projects it to screen pixels through
        /// the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(position, new Vector3(0f, 0f, 1f)); }
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }
        public void Play(bool withChildren = true) { isPlaying = true; }
        public void Stop(bool withChildren = true) { isPlaying = false; }
        /// <summary>
        /// Clear does nothing in this stub; Unity's removes the particles already emitted.
        /// </summary>
        public void Clear(bool withChildren = true) { }
    }

    public class AndroidJavaClass
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }
        /// <summary>
        /// Only logs here; Unity calls the Java static method.
        /// </summary>
        public void CallStatic(string methodName, params object[] args) { Debug.Log("AndroidJavaClass " + className + "." + methodName + ": no Java runtime here"); }
    }
}

/// <summary>Stand-in for the iTween plugin's fade: after delay and time the renderer's alpha is set
/// and oncomplete is sent to oncompletetarget.</summary>
public class iTween : MonoBehaviour
{
    Hashtable args;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void FadeTo(GameObject target, float alpha, float time) { FadeTo(target, Hash("alpha", alpha, "time", time)); }

    public static void FadeTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.StartCoroutine(tween.Run());
    }

    IEnumerator Run()
    {
        yield return new WaitForSeconds(System.Convert.ToSingle(args["delay"] ?? 0f) + System.Convert.ToSingle(args["time"] ?? 1f));
        var renderer = GetComponent<MeshRenderer>();
        if (renderer != null)
        {
            var c = renderer.material.color;
            renderer.material.color = new Color(c.r, c.g, c.b, System.Convert.ToSingle(args["alpha"]));
        }
        if (args["oncomplete"] != null) ((args["oncompletetarget"] as GameObject) ?? gameObject).SendMessage((string)args["oncomplete"]);
        Destroy(this);
    }
}
