using UnityEngine;

public class InputTodos : ControlGenerico
{
    /// <summary>
    /// When true and a dominant control exists, every getter reads only that control; when no
    /// dominant control exists, the getters fall back to combining the whole list.
    /// </summary>
    public bool SoloDominante;

    /// <summary>
    /// Reads the dominant control directly, whatever SoloDominante is set to.
    /// </summary>
    public override Traductor.String Nombre { get { return Controles.Dominante.Nombre; } }

    /// <summary>
    /// Empty: the combined input has no settings of its own to load or save.
    /// </summary>
    public override void CargarConfiguracion()
    {
    }

    public override void GuardarConfiguracion()
    {
    }

    public override float X
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.X;

            // List order sets priority. With X values 0, -1 and 1 in entries 0, 1 and 2, the
            // result is -1, because entry 0 is zero and entry 1 is the first nonzero. Two sticks
            // pushed in opposite directions therefore do not cancel out.
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && Controles.Todos[i].X != 0)
                    return Controles.Todos[i].X;
            }
            // Reached when the list is empty or every live control is centred.
            return 0;
        }
    }

    public override float Y
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.Y;
            // Uses the same first-nonzero rule as X but applies it separately, so X and Y may come
            // from different controls.
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && Controles.Todos[i].Y != 0)
                    return Controles.Todos[i].Y;
            }
            return 0;
        }
    }

    public override bool Saltar
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.Saltar;
            // Pressed if any live control reports the press; the loop stops at the first one that
            // does.
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && Controles.Todos[i].Saltar)
                    return true;
            }
            return false;
        }
    }

    public override bool Atacar
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.Atacar;
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && Controles.Todos[i].Atacar)
                    return true;
            }
            return false;
        }
    }

    public override bool Camuflar
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.Camuflar;
            // The button getters from here on repeat the Saltar pattern: the dominant shortcut
            // first, then an OR over the list.
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && Controles.Todos[i].Camuflar)
                    return true;
            }
            return false;
        }
    }

    public override bool Dashear
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.Dashear;
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && Controles.Todos[i].Dashear)
                    return true;
            }
            return false;
        }
    }

    public override bool Escudar
    {
        get
        {

            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.Escudar;
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && Controles.Todos[i].Escudar)
                    return true;
            }
            return false;
        }
    }

    public override bool Start
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.Start;
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && Controles.Todos[i].Start)
                    return true;
            }
            return false;
        }
    }

    public override bool Aceptar
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.Aceptar;
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && Controles.Todos[i].Aceptar)
                    return true;
            }
            return false;
        }
    }

    public override bool Pausa
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.Pausa;
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && Controles.Todos[i].Pausa)
                    return true;
            }
            return false;
        }
    }

    public override bool Bailar
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.Bailar;
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && Controles.Todos[i].Bailar)
                    return true;
            }
            return false;
        }
    }

    public override bool Volver
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.Volver;
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && Controles.Todos[i].Volver)
                    return true;
            }
            return false;
        }
    }

    public override bool Config
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.Config;
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && Controles.Todos[i].Config)
                    return true;
            }
            return false;
        }
    }

    public override bool SaltarReleased
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.SaltarReleased;
            // The logic is inverted from the press getters. The combined button counts as released
            // only if no live control still reports it held, so one control holding jump keeps the
            // combined jump held. An empty list counts as released.
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && !Controles.Todos[i].SaltarReleased)
                    return false;
            }
            return true;
        }
    }

    public override bool AtacarReleased
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.AtacarReleased;
            // Same all-must-agree rule as SaltarReleased.
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i] && !Controles.Todos[i].AtacarReleased)
                    return false;
            }
            return true;
        }
    }

    public override bool DashearReleased
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.DashearReleased;
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                // Same all-must-agree rule as SaltarReleased.
                if (Controles.Todos[i] && !Controles.Todos[i].DashearReleased)
                    return false;
            }
            return true;
        }
    }

    public override bool CamuflarReleased
    {
        get
        {
            if (SoloDominante && Controles.Dominante)
                return Controles.Dominante.CamuflarReleased;
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                // Same all-must-agree rule as SaltarReleased.
                if (Controles.Todos[i] && !Controles.Todos[i].CamuflarReleased)
                    return false;
            }
            return true;
        }
    }
}
