/*
 * An empty PropertyAttribute that carries no data and serves as a marker.
 */
using UnityEngine;

public class DrawerListaLogrosPiola : PropertyAttribute
{
}
