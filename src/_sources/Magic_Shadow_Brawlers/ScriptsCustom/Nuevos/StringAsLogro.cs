/*
 * Marker attribute with no members; it carries no data itself.
 */
using UnityEngine;

public class StringAsLogro : PropertyAttribute
{
}
