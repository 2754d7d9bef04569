/*
 * An attack type that adds only a radius setting, 1 by default.
 */
using UnityEngine;
using InstantReplay;

public class Bombita : Ataque
{
    public float radio = 1f;
}
