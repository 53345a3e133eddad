// Stands in for Unity's rendering components: Camera (orthographic screen<->world mapping; Render only clears its target), Renderer, SpriteRenderer, Canvas, Animator, AnimationEvent, ParticleSystem, Rendering.BlendMode.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    // Every camera maps as orthographic: the view is 2*orthographicSize world units high, centred on the camera.
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera")) { var c = go.GetComponent<Camera>(); if (c != null && c.enabled) return c; } return null; }
        }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;
        public float nearClipPlane { get; set; } = 0.3f;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        float? aspectSet;
        public float aspect { get => aspectSet ?? (float)pixelWidth / pixelHeight; set => aspectSet = value; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public void Render() { if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox)) targetTexture.Clear(backgroundColor); }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var local = new Vector3((p.x / pixelWidth - 0.5f) * 2 * orthographicSize * aspect, (p.y / pixelHeight - 0.5f) * 2 * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / (2 * orthographicSize * aspect) + 0.5f) * pixelWidth, (l.y / (2 * orthographicSize) + 0.5f) * pixelHeight, l.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.rotation * new Vector3(0, 0, 1));
    }

    public class Renderer : Component
    {
        Material shared; bool instanced;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material
        {
            get { if (!instanced) { shared = new Material(shared != null ? shared : new Material(Shader.Find("Sprites/Default"))); instanced = true; } return shared; }
            set { shared = value; instanced = true; }
        }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        Vector2? sz; // draw size in world units; the sprite's own size until set
        public Vector2 size { get => sz ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero); set => sz = value; }
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var b = sprite.bounds; var s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(b.center, s), new Vector3(Math.Abs(b.size.x * s.x), Math.Abs(b.size.y * s.y), Math.Abs(b.size.z * s.z)));
            }
        }
    }

    public class Canvas : Behaviour
    {
        public float planeDistance { get; set; } = 100;
        public int sortingOrder { get; set; }
    }

    public class Animator : Behaviour
    {
        public string playingState { get; private set; } // stand-in: the state last asked for by Play
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => playingState = stateName;
    }

    public class AnimationEvent
    {
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
    }

    // No particles are simulated: playing is a state.
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play(bool withChildren = true)
        {
            if (!withChildren) isPlaying = true;
            else foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = true;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}
