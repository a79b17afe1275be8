// Stand-in for outside code: UnityEngine.Serialization.FormerlySerializedAsAttribute of the Unity engine
// (the field's former name, for the engine's serializer; it has no effect here).
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
