/*
 * Builds an audio settings menu with up to three bar-style volume options for music, sound and
 * ambience, each bound to a stored 0..1 setting through a whole number of bars. Each assigned
 * template whose scene has no root objects is first instantiated under contenedorOpciones. It is
 * then wired with getter and setter lambdas and added to the inherited option list before the menu
 * is ordered.
 */
using UnityEngine;
using System;

public class MenuAudio : MenuGenerico
{
	public RectTransform contenedorOpciones;
	public TemplateOpcion musica;
	public TemplateOpcion sonido;
	public TemplateOpcion ambiente;

	[Header( "Misc" )]
	public int cantidadBarritasMusica = 17;
	public int cantidadBarritasSonido = 17;
	public int cantidadBarritasAmbiente = 17;

	[Range( 0, 1 )]
	public float downscaleMusic;

	int VolumenMusica
	{
		// Floors the stored fraction to whole bars: 0.5 with 17 bars gives 8.5, shown as 8.
		get => Mathf.FloorToInt( ConfiguracionShadowBrawlers.ValoresConfigurables.VolumenMusica * cantidadBarritasMusica );
		// Setting 8 bars stores 8/17 ≈ 0.47, so reading a value and writing it straight back can
		// lower it slightly.
		set => ConfiguracionShadowBrawlers.ValoresConfigurables.VolumenMusica = (float)value / cantidadBarritasMusica;
	}

	int VolumenSonido
	{
		get => Mathf.FloorToInt( ConfiguracionShadowBrawlers.ValoresConfigurables.VolumenSonido * cantidadBarritasSonido );
		set => ConfiguracionShadowBrawlers.ValoresConfigurables.VolumenSonido = (float)value / cantidadBarritasSonido;
	}

	int VolumenAmbiente
	{
		get => Mathf.FloorToInt( ConfiguracionShadowBrawlers.ValoresConfigurables.VolumenAmbiente * cantidadBarritasAmbiente);
		set => ConfiguracionShadowBrawlers.ValoresConfigurables.VolumenAmbiente = (float)value / cantidadBarritasAmbiente;
	}

	private void Awake()
	{
		if (musica)
		{
			// A rootCount of zero means the reference is not a live scene object, so a copy is
			// placed in the container and that copy is used from then on.
			if (musica.gameObject.scene.rootCount == 0)
			{
				musica = Instantiate( musica, contenedorOpciones );
			}

			musica.Iniciar( () => VolumenMusica, (valor) => VolumenMusica = valor, cantidadBarritasMusica, false );
			opciones.Add( musica );
		}

		if (sonido)
		{
			if (sonido.gameObject.scene.rootCount == 0)
			{
				sonido = Instantiate( sonido, contenedorOpciones );
			}

			sonido.Iniciar( () => VolumenSonido, (valor) => VolumenSonido = valor, cantidadBarritasSonido, false );
			opciones.Add( sonido );
		}

		if (ambiente)
		{
			if (ambiente.gameObject.scene.rootCount == 0)
			{
				ambiente = Instantiate( ambiente, contenedorOpciones );
			}

			ambiente.Iniciar( () => VolumenAmbiente, (valor) => VolumenAmbiente = valor, cantidadBarritasAmbiente, false );
			opciones.Add( ambiente );
		}

		OrdenarMenu( true );
		// The slider value is passed on to TimeManager each time this menu wakes.
		TimeManager.slowDownMusic = downscaleMusic;
	}
}
