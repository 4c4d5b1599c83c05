// A stand-in for Unity's cameras, meshes, materials, textures, lights, colliders and effects,
// written for this project; it is not Unity. Nothing is drawn or simulated: each part keeps the
// values it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>
        /// Returns the first camera of any kind, whereas Unity's Camera.main gives the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();

        float aspect => (float)Screen.width / Screen.height;
        float halfHeight => Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(0.5f + v.x / (v.z * halfHeight * aspect) / 2, 0.5f + v.y / (v.z * halfHeight) / 2, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            Vector3 direction = new Vector3((v.x * 2 - 1) * halfHeight * aspect, (v.y * 2 - 1) * halfHeight, 1);
            return new Ray(transform.position, transform.rotation * direction);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public class Collider : Component
    {
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public static class Physics
    {
        /// <summary>The nearest sphere collider of an active object that the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            foreach (SphereCollider c in Object.FindObjectsOfType<SphereCollider>())
            {
                Vector3 s = c.transform.lossyScale;
                float r = c.radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                Vector3 oc = ray.origin - c.transform.position;
                float b = Vector3.Dot(oc, ray.direction), disc = b * b - Vector3.Dot(oc, oc) + r * r;
                if (disc < 0)
                    continue;
                float t = -b - Mathf.Sqrt(disc);
                // A ray starting inside a sphere still hits it here at the far crossing, while
                // Unity's raycasts do not detect colliders that contain the ray's origin.
                if (t < 0)
                    t = -b + Mathf.Sqrt(disc);
                if (t >= 0 && t < hit.distance)
                    hit = new RaycastHit { collider = c, distance = t };
            }
            return hit.collider != null;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
        public int vertexCount => vertices.Length;

        /// <summary>
        /// The submesh index is ignored and the array replaces the whole triangle list, unlike
        /// Unity, which keeps triangles per submesh.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) => this.triangles = triangles;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class MeshRenderer : Component
    {
        Material ownMaterial;

        /// <summary>Each renderer gets its own copy of its material, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (ownMaterial == null || ownMaterial.owner != this)
                {
                    ownMaterial = ownMaterial == null ? new Material() : Instantiate(ownMaterial);
                    ownMaterial.owner = this;
                }
                return ownMaterial;
            }
            set => ownMaterial = value;
        }
    }

    public class Material : Object
    {
        internal MeshRenderer owner;
        Dictionary<string, object> properties = new Dictionary<string, object>();

        public Color color { get; set; } = Color.white;

        public void SetTexture(string name, Texture value) => properties[name] = value;
        public void SetFloat(string name, float value) => properties[name] = value;
        public void SetColorArray(string name, Color[] values) => properties[name] = values;
        public Texture GetTexture(string name) => properties.GetValueOrDefault(name) as Texture;
        public float GetFloat(string name) => properties.GetValueOrDefault(name) is float f ? f : 0;
        public Color[] GetColorArray(string name) => properties.GetValueOrDefault(name) as Color[];
        /// <summary>
        /// Always reports success and sets nothing, while Unity activates the shader pass for
        /// drawing.
        /// </summary>
        public bool SetPass(int pass) => true;

        internal override Object Clone(Transform parent)
        {
            Material copy = (Material)base.Clone(parent);
            copy.properties = new Dictionary<string, object>(properties);
            return copy;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat
    {
        RFloat
    }

    public class Texture2D : Texture
    {
        Array data;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The pixels, one element each, written straight into the texture.</summary>
        public NativeArray<T> GetRawTextureData<T>() where T : struct
        {
            if (!(data is T[]))
                data = new T[width * height];
            return new NativeArray<T>((T[])data);
        }

        public void Apply()
        {
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public void Release()
        {
        }
    }

    public static class GL
    {
        public const int QUADS = 7;

        /// <summary>
        /// Every GL call here does nothing, whereas Unity draws with these immediate-mode calls.
        /// </summary>
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void TexCoord2(float x, float y) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public enum ForceMode
    {
        Force,
        Impulse
    }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity { get; set; }

        /// <summary>With a unit inertia: an impulse changes the angular velocity by the torque, a force by the torque over a frame.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode) =>
            angularVelocity += mode == ForceMode.Impulse ? torque : torque * Time.deltaTime;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Vector2 size { get; set; }
        public Sprite sprite { get; set; }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}

namespace Unity.Collections
{
    public struct NativeArray<T> where T : struct
    {
        readonly T[] array;

        internal NativeArray(T[] array)
        {
            this.array = array;
        }

        public int Length => array.Length;

        public T this[int index]
        {
            get => array[index];
            set => array[index] = value;
        }
    }
}
