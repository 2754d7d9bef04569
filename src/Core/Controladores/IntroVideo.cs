/*
 * Plays an intro video while the cover scene loads additively in the background, keeping that
 * scene's root objects hidden until the video ends or is skipped. Whichever of the two happens
 * second triggers the switch: the intro scene's own roots are deactivated and the scene is
 * unloaded asynchronously.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

[RequireComponent( typeof( VideoPlayer ) )]
public class IntroVideo : MonoBehaviour
{
	VideoPlayer video;
	AsyncOperation asyncOperation;
	bool listo = false;
	Scene escenaPortada;

	void Awake()
	{
		video = GetComponent<VideoPlayer>();
		if (Camera.main)
		{
			video.targetCamera = Camera.main;
		}
		video.loopPointReached += LoopPointReached;
	}

	// Start is called before the first frame update
	void Start()
	{
		SceneManager.sceneLoaded += EscenaCargada;

		asyncOperation = SceneManager.LoadSceneAsync( Navegacion.ListaDeEscenas.portada, LoadSceneMode.Additive );
	}

	void EscenaCargada( Scene escena, LoadSceneMode modo )
	{
		SceneManager.sceneLoaded -= EscenaCargada;
		escenaPortada = escena;

		// listo means the skip already happened, so the cover scene is left active and only the
		// intro scene is dropped.
		if (listo)
		{
			DescargarActual();
		}
		else
		{
			foreach (GameObject obj in escenaPortada.GetRootGameObjects())
			{
				obj.SetActive( false );
			}
		}
	}

	void DescargarActual()
	{
		Scene actual = gameObject.scene;
		foreach (GameObject obj in actual.GetRootGameObjects())
		{
			obj.SetActive( false );
		}
		SceneManager.UnloadSceneAsync( actual );
	}

	void OnDisable()
	{
		video.loopPointReached -= LoopPointReached;
		SceneManager.sceneLoaded -= EscenaCargada;
	}

	public void SaltarIntro()
	{
		listo = true;

		// Before the load callback runs, escenaPortada is invalid, so an early skip only sets
		// listo and EscenaCargada finishes the switch later.
		if (escenaPortada.IsValid())
		{
			foreach (GameObject obj in escenaPortada.GetRootGameObjects())
			{
				obj.SetActive( true );
			}
			DescargarActual();
		}
	}

	public void LoopPointReached( VideoPlayer source )
	{
		SaltarIntro();
	}
}
