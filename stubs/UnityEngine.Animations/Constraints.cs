// Stand-in for outside code: the constraint components of UnityEngine.Animations (Unity engine).
// PositionConstraint and ParentConstraint move their object each frame while active: to the weighted
// average of their sources (plus the translation offset for a position constraint), blended from where the
// object is by the constraint's weight. AimConstraint and RotationConstraint only keep their settings.
using System;
using System.Collections.Generic;

namespace UnityEngine.Animations
{
    [Flags]
    public enum Axis
    {
        X = 1,
        Y = 2,
        Z = 4
    }

    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    /// <summary>The weighted average of the live sources' world positions and rotations.</summary>
    static class ConstraintSources
    {
        internal static bool Blend(List<ConstraintSource> sources, out Vector3 position, out Quaternion rotation)
        {
            position = Vector3.zero;
            rotation = Quaternion.identity;
            float total = 0f;
            foreach (ConstraintSource source in sources)
            {
                if (source.sourceTransform == null || source.weight <= 0f) continue;
                total += source.weight;
                float share = source.weight / total;
                position = Vector3.Lerp(position, source.sourceTransform.position, share);
                rotation = Quaternion.Slerp(rotation, source.sourceTransform.rotation, share);
            }
            return total > 0f;
        }
    }

    public class PositionConstraint : Behaviour
    {
        List<ConstraintSource> sources = new List<ConstraintSource>();

        public bool constraintActive { get; set; }
        public float weight { get; set; } = 1f;
        public Vector3 translationOffset { get; set; }

        /// <summary>The world axes the constraint moves; the others are left as they are.</summary>
        public Axis translationAxis { get; set; } = Axis.X | Axis.Y | Axis.Z;

        public int AddSource(ConstraintSource source)
        {
            sources.Add(source);
            return sources.Count - 1;
        }

        public void RemoveSource(int index) { sources.RemoveAt(index); }

        internal override void EngineFrame()
        {
            Vector3 target;
            Quaternion unused;
            if (!constraintActive || !ConstraintSources.Blend(sources, out target, out unused)) return;
            Vector3 from = transform.position;
            Vector3 to = Vector3.Lerp(from, target + translationOffset, weight);
            transform.position = new Vector3(
                (translationAxis & Axis.X) != 0 ? to.x : from.x,
                (translationAxis & Axis.Y) != 0 ? to.y : from.y,
                (translationAxis & Axis.Z) != 0 ? to.z : from.z);
        }
    }

    public class ParentConstraint : Behaviour
    {
        List<ConstraintSource> sources = new List<ConstraintSource>();

        public bool constraintActive { get; set; }

        public int AddSource(ConstraintSource source)
        {
            sources.Add(source);
            return sources.Count - 1;
        }

        public ConstraintSource GetSource(int index) { return sources[index]; }

        public void SetSource(int index, ConstraintSource source) { sources[index] = source; }

        internal override void EngineFrame()
        {
            Vector3 position;
            Quaternion rotation;
            // Unlike Unity's ParentConstraint, which adds each source's translation and rotation
            // offsets and blends by the constraint's weight, this stub puts the object exactly on
            // the blended source pose.
            if (!constraintActive || !ConstraintSources.Blend(sources, out position, out rotation)) return;
            transform.position = position;
            transform.rotation = rotation;
        }
    }

    /// <summary>
    /// Unlike Unity, where an active aim constraint turns the object toward its sources, this stub
    /// never rotates the object; its settings are only stored.
    /// </summary>
    public class AimConstraint : Behaviour
    {
        List<ConstraintSource> sources = new List<ConstraintSource>();

        public bool constraintActive { get; set; }
        public float weight { get; set; } = 1f;
        public bool locked { get; set; }
        public Vector3 rotationAtRest { get; set; }
        public Vector3 rotationOffset { get; set; }
        public Axis rotationAxis { get; set; } = Axis.X | Axis.Y | Axis.Z;

        public int AddSource(ConstraintSource source)
        {
            sources.Add(source);
            return sources.Count - 1;
        }
    }

    /// <summary>
    /// Unlike Unity's rotation constraint, this stub never rotates the object, whatever its sources
    /// and settings.
    /// </summary>
    public class RotationConstraint : Behaviour
    {
        List<ConstraintSource> sources = new List<ConstraintSource>();

        public bool constraintActive { get; set; }
        public float weight { get; set; } = 1f;
        public bool locked { get; set; }
        public Vector3 rotationAtRest { get; set; }
        public Vector3 rotationOffset { get; set; }
        public Axis rotationAxis { get; set; } = Axis.X | Axis.Y | Axis.Z;

        public int AddSource(ConstraintSource source)
        {
            sources.Add(source);
            return sources.Count - 1;
        }
    }
}
