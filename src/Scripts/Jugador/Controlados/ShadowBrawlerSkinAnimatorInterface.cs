/*
 * Sets the sprite's material and colour for one of four visibility states. LateUpdate applies a
 * change only when estado differs from the last applied value. Blanco, Negro and Coloreado share
 * the mono material with different colours, while Invertido swaps to the invert material and
 * leaves the colour as it was.
 */
using InstantReplay;
using UnityEngine;

public class ShadowBrawlerSkinAnimatorInterface : MonoBehaviour, IInstantReplayKeep {
	public Jugador jugador;

	public enum EstadoVisible{
		Blanco,
		Negro,
		Invertido,
		Coloreado
	}
	public EstadoVisible estado;
	private EstadoVisible estadoAnterior;
	private SpriteRenderer spriteRenderer;
	private SpriteRenderer SpriteRenderer {
		get {
			return !spriteRenderer?
				spriteRenderer = GetComponent<SpriteRenderer>()
			:	spriteRenderer;
		}
	}

	void LateUpdate() {
		if (estado != estadoAnterior) {
			switch (estado) {
				case EstadoVisible.Blanco:
					SpriteRenderer.sharedMaterial =
						ConfiguracionShadowBrawlers.MaterialMono;
					SpriteRenderer.color =
						PaletasDeColores.Luz;
					break;
				case EstadoVisible.Negro:
					SpriteRenderer.sharedMaterial =
						ConfiguracionShadowBrawlers.MaterialMono;
					SpriteRenderer.color =
						PaletasDeColores.Oscuridad;
					break;
				case EstadoVisible.Coloreado:
					SpriteRenderer.sharedMaterial =
						ConfiguracionShadowBrawlers.MaterialMono;
					// With no jugador assigned, a random player colour is used.
					SpriteRenderer.color =
						jugador? jugador.Color : (ColorIndexado)PaletasDeColores.AleatorioJugador;
					break;
				case EstadoVisible.Invertido:
					SpriteRenderer.sharedMaterial =
						ConfiguracionShadowBrawlers.MaterialInvert;
					break;
			}
			estadoAnterior = estado;
		}
	}
}
