using UnityEngine;
using AnimadorEsqueleto;
using InstantReplay;

public class Bombita : Ataque
{
    public float radio = 1f;
}
