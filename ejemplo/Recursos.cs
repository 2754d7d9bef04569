// The assets that Unity's project would hold, built once in code: the scene list, a palette, the music library,
// the mixers, the intro clip and the Transicion prefab. Only what the boot and the title menu read.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Video;

public static partial class Recursos
{
	public const string Boot = "Assets/Scenes/Boot.unity";
	public const string Intro = "Assets/Scenes/Intro.unity";
	public const string Portada = "Assets/Scenes/Portada.unity";
	public const string MenuVersus = "Assets/Scenes/MenuVersus.unity";
	public const string MenuSolo = "Assets/Scenes/MenuSolo.unity";
	public const string Opciones = "Assets/Scenes/Opciones.unity";
	public const string Creditos = "Assets/Scenes/Creditos.unity";

	public static ListaDeEscenas Lista;
	public static DefinicionPaleta Paleta;
	public static LibreriaDeMusica Musica;
	public static AudioMixerGroup MixerMusica, MixerSonido, MixerAmbiente;
	public static VideoClip ClipIntro;
	public static Transicion PrefabTransicion;

	public static void Construir()
	{
		EngineHost.Construir(() =>
		{
			Lista = ScriptableObject.CreateInstance<ListaDeEscenas>();
			Lista.intro = Intro;
			Lista.portada = Portada;
			Lista.menuversus = MenuVersus;
			Lista.menusolo = MenuSolo;

			Paleta = ScriptableObject.CreateInstance<DefinicionPaleta>();
			Paleta.name = "Base";

			Musica = ScriptableObject.CreateInstance<LibreriaDeMusica>();
			Musica.musicas = new MusicaEscena[0];

			MixerMusica = Mixer("Musica");
			MixerSonido = Mixer("Sonido");
			MixerAmbiente = Mixer("Ambiente");

			ClipIntro = new VideoClip { name = "Intro", length = 1.5 };

			PrefabTransicion = ConstruirTransicion();
			ConstruirVersus();
			ConstruirPersonajes();
			ConstruirOpciones();
			ConstruirArmas();
			ConstruirPartida();
			ConstruirPuntaje();
			ConstruirDesbloqueos();
			ConstruirReplay();
			ConstruirSonido();
			ConstruirDepuracion();
			ConstruirModos();
			ConstruirSolo();
			ConstruirObjetos();
		});
	}

	static AudioMixerGroup Mixer(string nombre)
	{
		return new AudioMixerGroup { name = nombre, audioMixer = new AudioMixer { name = nombre } };
	}

	// The wipe: a general and an aimed sweep (Animators without clips: a state ends one frame after it starts; in
	// unscaled time, as the wipe also runs from the pause) and the image that covers everything while the scene
	// changes.
	static Transicion ConstruirTransicion()
	{
		var go = EngineHost.NuevoPrefab("Transicion");
		var t = go.AddComponent<Transicion>();
		t.barridaGeneral = Hijo(go, "BarridaGeneral").AddComponent<Animator>();
		t.barridaApuntada = Hijo(go, "BarridaApuntada").AddComponent<Animator>();
		t.barridaGeneral.updateMode = t.barridaApuntada.updateMode = AnimatorUpdateMode.UnscaledTime;
		t.barridaApuntadaTransform = t.barridaApuntada.transform;
		t.luzTapaTodo = Hijo(go, "LuzTapaTodo").AddComponent<Image>();
		t.inState = "BarridaIn";
		t.outState = "BarridaOut";
		t.inStateApuntada = "ApuntadaIn";
		t.outStateApuntada = "ApuntadaOut";
		return t;
	}

	// A child with a RectTransform, as UI parts and containers have.
	public static RectTransform Rect(GameObject padre, string nombre)
	{
		var rect = (RectTransform)new GameObject(nombre, typeof(RectTransform)).transform;
		rect.SetParent(padre.transform, false);
		return rect;
	}

	public static GameObject Hijo(GameObject padre, string nombre)
	{
		var go = new GameObject(nombre);
		go.transform.SetParent(padre.transform, false);
		return go;
	}

	// Sets a private [SerializeField] field, as Unity's loading of a scene or prefab does.
	public static void Campo(object objeto, string nombre, object valor)
	{
		for (var tipo = objeto.GetType(); tipo != null; tipo = tipo.BaseType)
		{
			var campo = tipo.GetField(nombre, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (campo == null) continue;
			campo.SetValue(objeto, valor);
			return;
		}
		throw new MissingFieldException(objeto.GetType().Name, nombre);
	}
}
