using System.Collections.Generic;
using UnityEngine;

/// <summary>Similar to <see cref="Partida"/><br/>
/// gestiona la selección de colores en el menú multijugador.<br/>
/// <br/>
/// Solo debe existir en el menú multijugador.
/// </summary>
public class DisponibilidadColorManager
{
    List<int> coloresPreseleccionados = new List<int>();
    List<int> coloresOcupados = new List<int>();
    int colorEquipoA = -1;
    int colorEquipoB = -1;
    bool equiposDefinidos;

    public DescriptorModoJuego.ModoEquipos Equipos
    {
        get
        {
            if (!Partida.ModoDeJuego)
                return DescriptorModoJuego.ModoEquipos.EquiposLibres;

            return Partida.ModoDeJuego.Equipos;
        }
    }

    /// <returns>-1 en caso de no encontrar ninguno</returns>
    public int PrimerColorLibre()
    {
        if (Equipos == DescriptorModoJuego.ModoEquipos.SinEquipos || Equipos == DescriptorModoJuego.ModoEquipos.EquiposLibres || !equiposDefinidos)
        {
            for (int i = 0; i < PaletasDeColores.JugadorCount; i++)
            {
                if (!coloresPreseleccionados.Contains(i))
                {
                    return i;
                }
            }
            Debug.LogError("Cantidad de colores menor que PJS??");
        }
        else if (Equipos == DescriptorModoJuego.ModoEquipos.DosEquipos)
        {
            int equA = 0;
            int equB = 0;
            /// Se está siguiendo la lógica de que los equipos se organizan en orden   <br/>
            /// Entre ellos, quedando [A, A, B, B] para 4 jugadores y cosas así.       <br/>
            for (int i = 0; i < coloresPreseleccionados.Count; i++)
            {
                if (coloresPreseleccionados[i] == colorEquipoA) equA++;
                else equB++;
            }
            // Se busca que abajo siempre quede el que tiene menos integrantes. Al igual que en el Start
            return equA <= equB ? colorEquipoA : colorEquipoB;
        }
        return -1;
    }

    /// <returns>Si y solo si no hay ninguna necesidad o caso de <b>no poder</b> ocupar el color</returns>
    public bool ColorOcupable(int col)
    {
        var modoEquipos = Equipos;
        if (modoEquipos == DescriptorModoJuego.ModoEquipos.SinEquipos)
        {
            return !coloresOcupados.Contains(col);
        }
        else if (modoEquipos == DescriptorModoJuego.ModoEquipos.EquiposLibres)
        {
            if (coloresOcupados.Count < 3) // 2, ninguno puede estar lleno
                return true;

            for (int i = 0; i < coloresOcupados.Count; i++)
            {
                if (col != coloresOcupados[i])
                    return true; // si al menos hay uno que NO SEA EL LLENO, magnificaso
            }
            return false; // solo hay colores llenos, fijo
        }
        else if (modoEquipos == DescriptorModoJuego.ModoEquipos.DosEquipos)
        {
            if (!equiposDefinidos)
                return true; // No hay necesidad de verificar

            for (int i = 0; i < coloresOcupados.Count; i++)
            {
                if (col == coloresOcupados[i])
                    return true;
            }
            return false;
        }
        return true;
    }

    /// <returns>Si y solo si alguien ya tomó el color</returns>
    public bool ColorOcupado(int c) => coloresOcupados.Contains(c);
    /// <returns>Si y solo si hay un compañero en ese color</returns>
    public bool ColorTeam(int c)
    {
        if (Equipos == DescriptorModoJuego.ModoEquipos.SinEquipos) return false;

        // A menos de que el jugador se haya pre-seleccionado el color, al final no hay equipos.
        if (ColorOcupado(c) && ColorPreseleccionado(c))
            return true;

        // Como son 2 equipos
        // El numero tiene que estar definido DOS VECES
        bool hasta1 = false;

        for (int i = 0; i < coloresOcupados.Count; i++)
        {
            if (coloresOcupados[i] == c)
            {
                if (!hasta1) hasta1 = true;
                else return true;
            }
        } // Es que el equipo ya tenía al menos 1 jugador, el en intento

        for (int i = 0; i < coloresPreseleccionados.Count; i++)
        {
            if (coloresPreseleccionados[i] == c)
            {
                if (!hasta1) hasta1 = true;
                else return true;
            }
        }
        return false; // El for es a seguro en caso de que haya 3 de un color for some reason
    }

    /// <returns>Si y solo si la <b>intención</b> del jugador es ese color</returns>
    public bool ColorPreseleccionado(int c) => coloresPreseleccionados.Contains(c);

    public int ColorSiguiente(int colorIni, int mod)
    {
        if (equiposDefinidos)
        {
            // No necesito usar el mod, solo probar un poco cuál de los dos es.
            if (colorIni != colorEquipoA) return colorEquipoA;
            else return colorEquipoB;
        }
        colorIni = ((colorIni + mod) % PaletasDeColores.JugadorCount + PaletasDeColores.JugadorCount) % PaletasDeColores.JugadorCount;
        return colorIni;
    }

    public void Preseleccionar(int i) => coloresPreseleccionados.Add(i);
    public void Deseleccionar(int i) => coloresPreseleccionados.Remove(i);

    public void Ocupar(int col)
    {
        coloresOcupados.Add(col);

        if (!equiposDefinidos && Equipos == DescriptorModoJuego.ModoEquipos.DosEquipos)
        {
            if (coloresOcupados.Count >= 2) // Estaba ocupado por al menos uno
            {
                colorEquipoA = coloresOcupados[0];
                colorEquipoB = -1;

                for (int i = 0; i < coloresOcupados.Count; i++)
                {
                    if (coloresOcupados[i] != colorEquipoA)
                    { // Si uno es opuesto, queda
                        colorEquipoB = coloresOcupados[i];
                        equiposDefinidos = true;
                        return;
                        // Si no se encuentra en el for el colorEquipoB es -1 otra vez.
                    }
                }
            }
        }
    }

    public void Desocupar(int col)
    {
        coloresOcupados.Remove(col);

        // Equipos definidos se pone en falso la primera vez que alguien se... Bueh, no importa. 3 de lo mismo es incorrecto.
        if (Equipos == DescriptorModoJuego.ModoEquipos.DosEquipos && equiposDefinidos)
        {
            if (coloresOcupados.Count < 2)
            {
                colorEquipoA = colorEquipoB = -1;
                equiposDefinidos = false;
            }
            else
            {
                equiposDefinidos = false;
                for (int i = 1; i < coloresOcupados.Count; i++)
                {
                    if (coloresOcupados[i] != coloresOcupados[0])
                    { // Si uno es opuesto, queda
                        equiposDefinidos = true;
                        break;
                    }
                }
                if (!equiposDefinidos) { colorEquipoA = colorEquipoB = -1; }
            }
        }
    }
}
