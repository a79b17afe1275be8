// Stand-in for outside code: UnityEngine.Collider2D and BoxCollider2D of the Unity engine. No 2D physics:
// an enabled BoxCollider2D on an active object only catches the pointer (see Physics.MouseEvents).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        /// <summary>Distance along the ray to the plane z = the collider's world z, when it meets that plane
        /// inside the box of the collider's world scale times its size.</summary>
        internal bool Intersect(Ray ray, out float distance)
        {
            Vector3 c = transform.position, s = transform.lossyScale;
            distance = 0f;
            if (System.Math.Abs(ray.direction.z) < 1e-9f) return false;
            distance = (c.z - ray.origin.z) / ray.direction.z;
            if (distance < 0f) return false;
            Vector3 p = ray.origin + ray.direction * distance;
            return System.Math.Abs(p.x - c.x) <= System.Math.Abs(s.x * size.x) * 0.5f
                && System.Math.Abs(p.y - c.y) <= System.Math.Abs(s.y * size.y) * 0.5f;
        }
    }
}
