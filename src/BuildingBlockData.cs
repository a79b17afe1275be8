/*
 * Empty component with no fields or behaviour; it only marks the objects it is attached to.
 */
using UnityEngine;

public class BuildingBlockData : MonoBehaviour
{
}
