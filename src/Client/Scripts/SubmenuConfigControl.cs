/*
 * Builds the per-player control configuration submenu. Assigning Jugador tears down the previous
 * player's options, then generates rebinding options for that player's controller. It also sets
 * the title and spawns a tinted preview of the player's skin. Each rebinding option, when pressed,
 * detaches menu input and starts a coroutine that polls for a new binding, then restores input.
 * LateUpdate plays the preview animation mapped to the selected option.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine.Serialization;

public class SubmenuConfigControl : MenuGenerico{
	MenuControles padre;

	public override Canvas Canvas{
		get{
			// A root count of zero means the object is not in a loaded scene, such as a prefab
			// asset, so there is no parent canvas to look up.
			if (gameObject.scene.rootCount == 0) return null;
            if (!padre)
                padre = GetComponentInParent<MenuControles>();
			if (!padre)
				return null;
			return padre.Canvas;
		}
	}

	public UnityEvent AlClear = new UnityEvent();

	Jugador jugador;
	public Jugador Jugador{
		get{
			return jugador;
		}
		set{
			// Clear runs only when replacing an existing player, which prevents options from two
			// controllers piling up.
			if(jugador) Clear();
			jugador = value;
			if(jugador){
				gameObject.name = "ConfCont " + jugador.name;
				if(jugador.Control) GenerarOpcionesSegunControl(jugador.Control);
				if(jugador.Skin != null){
					if(titulo){
						titulo.text = (! string.IsNullOrEmpty(jugador.Skin.id)) ? jugador.Skin.NombreVisible.ToString() : jugador.Control.name;
						titulo.color = (! string.IsNullOrEmpty(jugador.Skin.id)) ? jugador.Color : PaletasDeColores.Luz;
					}
					if(contenedorSkin){
						if(skinChar) Destroy(skinChar.gameObject);
						skinChar = Instantiate(jugador.Skin.Animator, contenedorSkin);
						// Unscaled time keeps the preview animating while the game is paused.
						skinChar.updateMode = AnimatorUpdateMode.UnscaledTime;
						ShadowBrawlerAnimator sba = ConfiguracionShadowBrawlers.ShadowBrawlerDefault.GetComponent<ShadowBrawlerAnimator>();
						skinChar.SetBool(sba.bColoreado, true);

						ShadowBrawlerSkinAnimatorInterface ssaip = skinChar.GetComponent<ShadowBrawlerSkinAnimatorInterface>();
						if(ssaip)
							ssaip.jugador = jugador;

						SpriteRenderer sr = skinChar.GetComponent<SpriteRenderer>();
						if(sr){
							sr.sharedMaterial = ConfiguracionShadowBrawlers.MaterialMono;
							// Copying the menu canvas's sorting layer and order makes the sprite
							// draw at the same depth as the menu.
							sr.sortingLayerID = Canvas.sortingLayerID;
							sr.sortingOrder = Canvas.sortingOrder;
							sr.color = jugador.Color;
						}
					}
				}
			}
		}
	}



	public string Notificacion{
		get{
			if(!notifText) return null;
			return notifText.text;
		}
		set{
			if(notifText) notifText.text = value;
			// A non-empty notification hides the option list entirely, and clearing it shows the
			// list again.
			canvasListaOpciones.enabled = string.IsNullOrEmpty(value);
		}
	}

	public Text titulo;
	public Text notifText;
	public Canvas canvasListaOpciones;
	public RectTransform contenedorOpciones;
	public RectTransform contenedorReset;
	public RectTransform contenedorSkin;
	Animator skinChar;

	public TemplateOpcion opcionBase;
	public TemplateOpcion deshacer;
	public TemplateOpcion factoryReset;
	public string cambiandoValor = "---";

	Dictionary<TemplateOpcion, string> animDeOpcion = new Dictionary<TemplateOpcion, string>();
	[Header("Animaciones")]
	public Animator animatorReferencia;
	[AnimatorStateString("animatorReferencia")]
	public string animCorre;
	[AnimatorStateString("animatorReferencia")]
	public string animAtacar;
	[AnimatorStateString("animatorReferencia")]
	public string animSaltar;
	[AnimatorStateString("animatorReferencia")]
	public string animDash;
	[AnimatorStateString("animatorReferencia")]
	public string animEscudo;
	[AnimatorStateString("animatorReferencia")]
	public string animBailar;

	[Header("Textos")]
	public Traductor.String sAlternativo;
	public Traductor.String sSaltar;
	public Traductor.String sAtacar;
	public Traductor.String sEscudo;
	public Traductor.String sDash;
	public Traductor.String sCamuflar;
	public Traductor.String sTaunt;
	public Traductor.String sPausa;
	public Traductor.String sVolver;
	public Traductor.String sAceptar;
	public Traductor.String sCancelar;
	public Traductor.String sConfig;
	public Traductor.String sArriba;
	public Traductor.String sAbajo;
	public Traductor.String sIzq;
	public Traductor.String sDer;
	public Traductor.String sTeclado;
	public Traductor.String sGamepad;
	public Traductor.String sSinAsignar;

	void Awake(){

		if(contenedorOpciones){
			if(OpcionSeleccionada && enabled)
				OpcionSeleccionada.Activa = true;
		}else{
			OrdenarMenu(false);
		}
		StartCoroutine (ActualizarRectSiempre ());
	}

	IEnumerator ActualizarRectSiempre(){
		// Requests a layout rebuild of the scroll area every frame for as long as the
		// RectTransform exists, so options added later get laid out.
		while(RectTransform){
			LayoutRebuilder.MarkLayoutForRebuild(zonaScroll);
			yield return null;
		}
	}

	void OnDestroy(){
		AlClear.Invoke();
	}

    public void AddOpcion(TemplateOpcion op){
		opciones.Add(op);
	}

	void Clear(){
		Notificacion = string.Empty;
		foreach(TemplateOpcion op in opciones){
			// Undo and factory-reset are persistent scene options reused across players, so only
			// the generated ones are destroyed.
			if(op != deshacer && op != factoryReset)
				Destroy(op.gameObject);
		}
		opciones.Clear();
		AlClear.Invoke();
	}

	void GenerarOpcionesSegunControl(ControlGenerico inputEditar){
		// Removing before adding ensures Accion is registered once however many times options are
		// regenerated.
		ControlEventos.AlStart.RemoveListener(Accion);
		ControlEventos.AlStart.AddListener(Accion);
		if(factoryReset){
			// Keeps factory-reset as the last child of its container. Its action forgets the
			// controller's configuration, then refreshes every option so the displays show the
			// restored bindings.
			factoryReset.transform.SetAsLastSibling();
			factoryReset.Iniciar(() => {
				inputEditar.OlvidarConfiguracion();
				foreach(TemplateOpcion op in opciones)
					op.Actualizar ();
			});
			opciones.Add(factoryReset);
		}
		Controles.GenerarOpcionesParaConfiguracion(this, inputEditar);
		OrdenarMenu();

		ActualizarLayout();
	}

	void LateUpdate(){
		if(skinChar && animDeOpcion.ContainsKey(OpcionSeleccionada)){
			string animName = animDeOpcion[OpcionSeleccionada];
			if(!string.IsNullOrEmpty(animName)){
				// Drives the clip from real time instead of letting it play. With a 0.8 s clip at
				// realtimeSinceStartup 10.3, it seeks to 10.3 % 0.8 = 0.7 s, so the loop holds
				// even while the game is paused.
				skinChar.PlayInFixedTime(animName, -1, Time.realtimeSinceStartup % skinChar.GetCurrentAnimatorStateInfo (0).length);
			}
		}
	}


	public void AnimDeOpcion(TemplateOpcion opcion, string anim){
		// Dictionary.Add throws if the same option is mapped twice.
		animDeOpcion.Add(opcion, anim);
	}


	public TemplateOpcion OpcionControl(TemplateOpcion opcion, string nombre, System.Func<string> display, System.Func<bool> asignarValor){
		// A prefab asset or an inactive template is cloned into the options container (the
		// inactive one is then activated). An active scene object is used as-is.
		if(opcion.gameObject.scene.rootCount == 0){
			opcion = Instantiate (opcion, contenedorOpciones);
		}else if(!opcion.gameObject.activeSelf){
			opcion = Instantiate (opcion, contenedorOpciones);
			opcion.gameObject.SetActive (true);
		}

		System.Action inputAction = () => {
			controlDefault = ControlEventos.Control;
			// Nulling the shared control stops the menu from reacting to input while a new binding
			// is being captured. The coroutine restores it afterwards.
			ControlEventos.Control = null;
			StartCoroutine(EsperandoNuevoValor(opcion, asignarValor));
		};
		opcion.Iniciar (display, inputAction, cambiandoValor);
		opcion.Nombre = nombre;
		opcion.Actualizar ();
		opciones.Add(opcion);

		return opcion;
	}

	IEnumerator EsperandoNuevoValor(TemplateOpcion tempOp, System.Func<bool> asignarValor){


		// If the jump button that opened the capture is still held, waits for its release so that
		// same press isn't taken as the new binding.
		if(controlDefault.Saltar){
			while(!controlDefault.SaltarReleased){
				yield return null;
			}
		}
		// Yields before each check. Capture ends when asignarValor reports a binding, when Volver
		// or Start is pressed, when any vertical input arrives, or when the option leaves
		// confirmation.
		while(tempOp.Confirmacion && asignarValor != null) {
			yield return null;
			if(asignarValor() || controlDefault.Volver || controlDefault.Start || controlDefault.Y != 0)
				break;
		}
		tempOp.Activa = true;
		ControlEventos.Control = controlDefault;
		controlDefault = null;
		tempOp.Actualizar ();
	}
}
