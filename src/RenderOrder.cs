/*
 * Empty component with no members and no behavior of its own.
 */
using UnityEngine;

public class RenderOrder : MonoBehaviour
{
}
