using System;
using UnityEngine;

/// <summary>
/// Un color por su indice en la paleta. Como int es el indice de jugador (0..JugadorCount-1, -1 = ningun jugador);
/// como Color es el gris que el shader de paleta traduce al color de la paleta actual.
/// </summary>
[Serializable]
public struct ColorIndexado
{
    // Con deJugador, indice de jugador; si no, indice de la paleta entera (escenario, oficialista, jugadores)
    [SerializeField] private int indice;
    [SerializeField] private bool deJugador;

    public ColorIndexado(int indiceJugador) : this(indiceJugador, true)
    {
    }

    public ColorIndexado(int indice, bool deJugador)
    {
        this.indice = indice;
        this.deJugador = deJugador;
    }

    // Color de un jugador que todavia no eligio: el ultimo tono (el claro) del escenario
    public static ColorIndexado Blanco => new ColorIndexado(-1, false);

    // Personaje sin Jugador: el que va justo antes del primer jugador en la paleta
    public static ColorIndexado Oficialista => new ColorIndexado(-1, true);

    public void Set(ColorIndexado otro)
    {
        this = otro;
    }

    public static implicit operator Color(ColorIndexado c)
    {
        if (PaletasDeColores.Actual == null)
        {
            // Sin paleta cargada todavia: sin tinte
            return Color.white;
        }
        int entero = c.deJugador ? PaletasDeColores.EscenarioCount + 1 + c.indice : c.indice;
        return PaletasDeColores.DePaletaEntera(entero);
    }

    public static implicit operator int(ColorIndexado c)
    {
        return c.deJugador ? c.indice : -1;
    }

    public static implicit operator ColorIndexado(int indiceJugador)
    {
        return new ColorIndexado(indiceJugador);
    }

    public static bool operator ==(ColorIndexado a, ColorIndexado b)
    {
        return a.indice == b.indice && a.deJugador == b.deJugador;
    }

    public static bool operator !=(ColorIndexado a, ColorIndexado b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj) => obj is ColorIndexado c && this == c;

    public override int GetHashCode() => deJugador ? indice : ~indice;
}
