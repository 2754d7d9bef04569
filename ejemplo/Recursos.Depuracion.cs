// The developer tools: DebugerMaster among the boot objects with its collider overlay (ShowMeColliderQA, a prefab
// it puts under the main camera), and the prototype level's own tools: DebugerPlatformer (the target frame rate),
// PrenderApagarAlgo (F7 turns the collision test box off and on) and PrenderApagarGlow (Q: the post-processing
// profile's bloom and vignette; F1 the title; Escape held a second quits).
using UnityEngine;
using UnityEngine.PostProcessing;

public static partial class Recursos
{
	public static ShowMeColliderQA VistaColliders;
	public static PostProcessingProfile PerfilPostprocesado;

	static void ConstruirDepuracion()
	{
		VistaColliders = EngineHost.NuevoPrefab("ShowMeColliderQA").AddComponent<ShowMeColliderQA>();
		PerfilPostprocesado = ScriptableObject.CreateInstance<PostProcessingProfile>();
		PerfilPostprocesado.name = "Efectos";
		PerfilPostprocesado.bloom.enabled = PerfilPostprocesado.vignette.enabled = true;
	}

	// On the boot objects: it keeps itself across loads (F2 overlay, F3 full replay, F5 single-player help).
	public static void Depurador()
	{
		new GameObject("DebugerMaster").AddComponent<DebugerMaster>().camVisionMagic = VistaColliders;
	}

	public static void HerramientasDelPrototipo(GameObject cajaDePrueba)
	{
		var go = new GameObject("Depuracion");
		go.AddComponent<DebugerPlatformer>().frameRate = 60;
		go.AddComponent<PrenderApagarAlgo>().quien = cajaDePrueba;
		go.AddComponent<PrenderApagarGlow>().Efectos = PerfilPostprocesado;
	}
}
