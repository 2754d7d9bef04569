/*
 * Merges several ControlGenerico sources into one. Axes take the first entry, in array order, with
 * a non-zero value. Button presses are true if any entry reports them, and the Released flags are
 * true only when every entry reports released. Load and save go to each entry, while rumble and
 * OlvidarConfiguracion keep the base class defaults.
 */
using UnityEngine;

public class InputMultiple : ControlGenerico
{
	/// <summary>
	/// Order matters for the axes, because earlier entries win. With no entries, the axes read 0,
	/// presses read false and Released reads true.
	/// </summary>
	public ControlGenerico[] entradas = new ControlGenerico[0];

	public override Traductor.String Nombre
	{
		get
		{
			return "controles/multiplexor";
		}
	}

	public override void CargarConfiguracion()
	{
		foreach (ControlGenerico entrada in entradas)
		{
			entrada.CargarConfiguracion();
		}
	}

	public override void GuardarConfiguracion()
	{
		foreach (ControlGenerico entrada in entradas)
		{
			entrada.GuardarConfiguracion();
		}
	}

	public override float X
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				// Null or destroyed entries fail Unity's bool check and are skipped. With X values
				// 0, -1 and 0.5 the result is -1. With 0.3 and -1 it is 0.3, because values are
				// never summed.
				if (entradas[i] && entradas[i].X != 0)
				{
					return entradas[i].X;
				}
			}
			return 0;
		}
	}

	public override float Y
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && entradas[i].Y != 0)
				{
					return entradas[i].Y;
				}
			}
			return 0;
		}
	}

	public override bool Saltar
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				// A press on any single source counts, so two devices pressing at once still give
				// one true.
				if (entradas[i] && entradas[i].Saltar)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override bool Aceptar
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && entradas[i].Aceptar)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override bool Pausa
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && entradas[i].Pausa)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override bool Atacar
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && entradas[i].Atacar)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override bool Camuflar
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && entradas[i].Camuflar)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override bool Dashear
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && entradas[i].Dashear)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override bool Escudar
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && entradas[i].Escudar)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override bool Start
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && entradas[i].Start)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override bool Bailar
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && entradas[i].Bailar)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override bool Volver
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && entradas[i].Volver)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override bool Config
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && entradas[i].Config)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override bool SaltarReleased
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				// The check is inverted here: any entry still holding the button makes the
				// combined released flag false.
				if (entradas[i] && !entradas[i].SaltarReleased)
				{
					return false;
				}
			}
			return true;
		}
	}

	public override bool AtacarReleased
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && !entradas[i].AtacarReleased)
				{
					return false;
				}
			}
			return true;
		}
	}

	public override bool CamuflarReleased
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && !entradas[i].CamuflarReleased)
				{
					return false;
				}
			}
			return true;
		}
	}

	public override bool DashearReleased
	{
		get
		{
			for (int i = 0; i < entradas.Length; i++)
			{
				if (entradas[i] && !entradas[i].DashearReleased)
				{
					return false;
				}
			}
			return true;
		}
	}
}
