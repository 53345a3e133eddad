// Stands in for Unity's 2D physics queries: Ray, RaycastHit2D, Physics2D (raycasts against BoxCollider2D world rectangles), Collider2D, BoxCollider2D, LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public struct LayerMask
    {
        // Layers of the project: Unity's built-in ones and those src names.
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "GroundScrollLayer", "CaptureDesign" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        // "Everything" is the mask editor's name for all layers, not a layer: -1, as in Unity (which makes it the all-layers mask).
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name) || name == "Everything" || name == "Nothing") return -1;
            int i = names.IndexOf(name);
            if (i >= 0) return i;
            i = names.IndexOf("", 8); // an unknown name takes the next free user layer, as if the project defined it
            if (i < 0) { i = names.Count; names.Add(name); } else names[i] = name;
            return i < 32 ? i : -1;
        }
        public static int GetMask(params string[] layerNames) { int m = 0; foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public bool OverlapPoint(Vector2 point) { var b = bounds; return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y; }
        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        // Axis-aligned world rectangle of the box under the transform's position and scale (rotation ignored).
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var c = transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0);
                return new Bounds(c, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5; // all but Ignore Raycast
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default;
        }

        // A zero direction tests the origin point; otherwise the segment origin..origin+direction*distance, nearest hit first.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var list = new List<RaycastHit2D>();
            bool point = direction.sqrMagnitude < 1e-12f;
            var d = point ? Vector2.zero : direction.normalized;
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var b = c.bounds;
                float t0 = 0, t1 = point ? 0 : distance;
                if (!Slab(origin.x, d.x, b.min.x, b.max.x, ref t0, ref t1) || !Slab(origin.y, d.y, b.min.y, b.max.y, ref t0, ref t1)) continue;
                list.Add(new RaycastHit2D { collider = c, point = origin + d * t0, distance = t0 });
            }
            list.Sort((a, b) => a.distance.CompareTo(b.distance));
            return list.ToArray();
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) (a, b) = (b, a);
            t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
            return t0 <= t1;
        }
    }
}
