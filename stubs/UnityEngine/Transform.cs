// A stand-in for the Unity engine, not the engine itself: the transform hierarchy, without scale.
using System;
using System.Collections;
using System.Collections.Generic;
using Num = System.Numerics;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue;
        internal Num.Quaternion localRotation = Num.Quaternion.Identity;

        internal Num.Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Num.Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        /// <summary>
        /// Setting the parent keeps the world pose.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                Num.Quaternion worldRotation = rotation;
                SetParentKeepingLocal(value);
                rotation = worldRotation;
                position = worldPosition;
                Engine.Refresh(gameObject);
            }
        }

        internal void SetParentKeepingLocal(Transform newParent)
        {
            if(parentTransform == null) Engine.roots.Remove(this);
            else parentTransform.children.Remove(this);
            parentTransform = newParent;
            if(newParent == null) Engine.roots.Add(this);
            else newParent.children.Add(this);
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
            set { localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Vector3 eulerAngles
        {
            get { return ToEuler(rotation); }
            set { rotation = FromEuler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return ToEuler(localRotation); }
            set { localRotation = FromEuler(value); }
        }

        /// <summary>
        /// Setting up turns the object the shortest way from world up to the given direction.
        /// </summary>
        public Vector3 up
        {
            get { return TransformDirection(new Vector3(0, 1, 0)); }
            set { rotation = FromTo(Num.Vector3.UnitY, Num.Vector3.Normalize(ToNum(value))); }
        }

        public Vector3 right
        {
            get { return TransformDirection(new Vector3(1, 0, 0)); }
        }

        internal Vector3 forward
        {
            get { return TransformDirection(new Vector3(0, 0, 1)); }
        }

        /// <summary>
        /// Unity's TransformPoint also applies the transform's scale; this stub has no scale, so a
        /// point is only rotated and offset by the world position, and InverseTransformPoint and
        /// position ignore scale in the same way.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            return position + TransformDirection(point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            return InverseTransformDirection(point - position);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return FromNum(Num.Vector3.Transform(ToNum(direction), rotation));
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return FromNum(Num.Vector3.Transform(ToNum(direction), Num.Quaternion.Inverse(rotation)));
        }

        /// <summary>
        /// Unity's Find also takes a slash-separated path to reach deeper descendants; this stub
        /// compares the whole string with the names of direct children only, so a path gives null.
        /// </summary>
        public Transform Find(string childName)
        {
            foreach(Transform child in children)
            {
                if(child.name == childName) return child;
            }
            return null;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public int GetSiblingIndex()
        {
            return parentTransform == null ? Engine.roots.IndexOf(this) : parentTransform.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = parentTransform == null ? Engine.roots : parentTransform.children;
            siblings.Remove(this);
            siblings.Insert(Math.Min(Math.Max(index, 0), siblings.Count), this);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }

        static Num.Vector3 ToNum(Vector3 v)
        {
            return new Num.Vector3(v.x, v.y, v.z);
        }

        static Vector3 FromNum(Num.Vector3 v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }

        static Num.Quaternion FromTo(Num.Vector3 from, Num.Vector3 to)
        {
            Num.Vector3 axis = Num.Vector3.Cross(from, to);
            float angle = MathF.Acos(Math.Clamp(Num.Vector3.Dot(from, to), -1f, 1f));
            if(axis.LengthSquared() < 1e-12f)
            {
                if(angle < 1f) return Num.Quaternion.Identity;
                // Opposite directions: any axis at right angles serves.
                axis = Num.Vector3.Cross(from, Num.Vector3.UnitX);
                if(axis.LengthSquared() < 1e-12f) axis = Num.Vector3.Cross(from, Num.Vector3.UnitZ);
            }
            return Num.Quaternion.CreateFromAxisAngle(Num.Vector3.Normalize(axis), angle);
        }

        // The engine's order: z first, then x, then y.
        static Num.Quaternion FromEuler(Vector3 euler)
        {
            const float toRadians = MathF.PI / 180f;
            return Num.Quaternion.CreateFromAxisAngle(Num.Vector3.UnitY, euler.y * toRadians)
                * Num.Quaternion.CreateFromAxisAngle(Num.Vector3.UnitX, euler.x * toRadians)
                * Num.Quaternion.CreateFromAxisAngle(Num.Vector3.UnitZ, euler.z * toRadians);
        }

        static Vector3 ToEuler(Num.Quaternion rotation)
        {
            Num.Vector3 right = Num.Vector3.Transform(Num.Vector3.UnitX, rotation);
            Num.Vector3 up = Num.Vector3.Transform(Num.Vector3.UnitY, rotation);
            Num.Vector3 forward = Num.Vector3.Transform(Num.Vector3.UnitZ, rotation);
            float x = MathF.Asin(Math.Clamp(-forward.Y, -1f, 1f));
            float y, z;
            if(MathF.Cos(x) > 1e-4f)
            {
                y = MathF.Atan2(forward.X, forward.Z);
                z = MathF.Atan2(right.Y, up.Y);
            }
            else
            {
                y = MathF.Atan2(-right.Z, right.X);
                z = 0f;
            }
            return new Vector3(Degrees(x), Degrees(y), Degrees(z));
        }

        static float Degrees(float radians)
        {
            float degrees = (radians * 180f / MathF.PI % 360f + 360f) % 360f;
            return degrees > 359.9995f ? 0f : degrees;
        }
    }
}
