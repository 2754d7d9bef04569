// The options scene: its camera (with the post-processing the graphics menu turns on and off) and the options
// menu, whose closing goes back to the title.
using UnityEngine;
using UnityEngine.PostProcessing;

public static partial class Escenas
{
	public static void Opciones()
	{
		var camara = new GameObject("Main Camera");
		camara.tag = "MainCamera";
		camara.AddComponent<Camera>();
		camara.AddComponent<PostProcessingBehaviour>();
		Object.Instantiate(Recursos.PrefabOpciones).AlCerrar.AddListener(Navegacion.DoNavegarAPortada);
	}
}
