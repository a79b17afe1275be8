/*
 * Bare PropertyAttribute carrying no data; any inspector effect comes from a drawer keyed to this
 * attribute type.
 */
using UnityEngine;

/// <summary>
/// As of Unity 4.6.3f1 Enum Flags are not showing up in the inspector.
/// <see cref="http://forum.unity3d.com/threads/how-to-make-enum-flags-show-up-in-inspector-in-4-6.269607/"/>
/// Use this custom attribute as a replacement for [EnumFlags]
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
    public EnumFlagsAttribute() { }
}
