/*
 * Marker attribute carrying no data, for tagging fields.
 */
using UnityEngine;

public class IntAsPaleta : PropertyAttribute
{
}
