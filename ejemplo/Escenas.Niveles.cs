// The versus levels of the worlds: each a room of its own width with one-way platforms, spawn points, item points
// (Pateame), a centre point, a lamp that reveals what it lights (cut by solids and platforms) and the traps; the
// first level of a world has one platform in the middle, the second two at the sides.
using UnityEngine;

public static partial class Escenas
{
	static void RegistrarNiveles()
	{
		for (int m = 0; m < Recursos.Mundos.Count; m++)
			for (int n = 0; n < Recursos.Mundos[m].niveles.Count; n++)
			{
				float ancho = 14f + 2f * m;
				bool lados = n == 1;
				EngineHost.RegistrarEscena(Recursos.Mundos[m].niveles[n], () => NivelVersus(ancho, lados));
			}
	}

	static void NivelVersus(float ancho, bool plataformasALosLados)
	{
		Camara();
		float borde = ancho / 2f;
		Bloque("Piso", new Vector2(0f, -3f), new Vector2(ancho + 2f, 1f), Recursos.CapaSolidos);
		Bloque("ParedIzquierda", new Vector2(-borde - 0.5f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		Bloque("ParedDerecha", new Vector2(borde + 0.5f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		if (plataformasALosLados)
		{
			Bloque("PlataformaIzquierda", new Vector2(-3f, -1f), new Vector2(3f, 0.2f), Recursos.CapaPasables);
			Bloque("PlataformaDerecha", new Vector2(3f, -1f), new Vector2(3f, 0.2f), Recursos.CapaPasables);
		}
		else Bloque("Plataforma", new Vector2(0f, -1f), new Vector2(4f, 0.2f), Recursos.CapaPasables);

		foreach (var x in new[] { -borde + 1.5f, borde - 1.5f, -1.5f, 1.5f })
			Punto<PosicionInicial>(new Vector2(x, -2f));
		foreach (var x in new[] { -borde + 3f, borde - 3f, 0f })
			Punto<Pateame>(new Vector2(x, -2.2f));
		Punto<PosicionCentral>(new Vector2(0f, 0f));

		var lampara = new GameObject("Lampara");
		lampara.transform.position = new Vector3(0f, 3.5f, 0f);
		lampara.transform.rotation = Quaternion.Euler(0f, 0f, -90f);
		var luz = lampara.AddComponent<Luz2D>();
		luz.Layer = (1 << Recursos.CapaSolidos) | (1 << Recursos.CapaPasables);
		luz.Radio = 8f;
		luz.Angulo = 40f;
		lampara.AddComponent<FuenteDeVisibilidad>();

		Trampas(borde, plataformasALosLados ? -4.5f : -2f);
	}

	static T Punto<T>(Vector2 posicion) where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.transform.position = posicion;
		return go.AddComponent<T>();
	}
}
