/*
 * Holds an x offset that the Inspector limits to ±0.25, and a Rigidbody2D that is looked up the
 * first time it is needed.
 */
using UnityEngine;

public class TestSalidaHaciaArriba : MonoBehaviour
{
    [Range(-0.25f, 0.25f)]
    public float offX;
    Rigidbody2D rigid;
    Rigidbody2D Rigid {get{if(!rigid) rigid = GetComponent<Rigidbody2D>(); return rigid;}}
}
