/*
 * Drives one row of a settings menu. Each Iniciar overload binds the row to a value through getter
 * and setter delegates and replaces the public actions Izquierda, Derecha, Accion, Actualizar,
 * ActivarDesactivar and Cancelar, which outside input code invokes. The matching TemplateSet
 * overload does the work behind each action: it reads the value, steps or toggles it, writes it
 * back, reads it again, and redraws text, sprites, bar segments and Animator parameters. Activa
 * marks whether the row is the selected one, and its setter refreshes the row through
 * ActivarDesactivar. The confirmacion field is the two-step confirm state that the button, list,
 * number and live-value modes share, and the enabled state, whether set directly or after a delay,
 * is mirrored into an Animator bool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TemplateOpcion : MonoBehaviour
{
    /// <summary>
    /// Not serialized, so it starts false; Awake and OnEnable push its current value through the
    /// setter so the visuals match it.
    /// </summary>
    private bool activa;
        public bool Activa{
            get => activa;
            // Assigning the same value still reruns the whole refresh, which is why several
            // Iniciar overloads and Cancelar closures end with Activa = Activa.
            set {
                activa = value;
                // The layout under Rect is queued for rebuild only when the row becomes active,
                // not when it is deselected.
                if(activa)LayoutRebuilder.MarkLayoutForRebuild(Rect);
                ActivarDesactivar();
                // Every Animator update below needs animBoolOn; when it is empty the setter only
                // stores the flag, rebuilds layout and calls ActivarDesactivar.
                if(!string.IsNullOrEmpty(animBoolOn)){
                    if(animatorOpcion)animatorOpcion.SetBool(animBoolOn, activa);
                    // For confirming rows and Control rows a change of selection clears
                    // confirmacion, so leaving an armed row disarms it. ActivarDesactivar above
                    // has already run with the old confirmacion, so a row in edit mode redraws
                    // before it is reset.
                    if((botonDebeConfirmar || tipo == Tipo.Control)){
                        confirmacion = false;
                        if(animatorValor && !string.IsNullOrEmpty(animBoolOn))animatorValor.SetBool(animBoolOn, confirmacion);
                    }else{
                        // On other rows the arrow icons simply follow selection.
                        if(iconoIzq)iconoIzq.SetBool(animBoolOn, activa);
                        if(iconoDer)iconoDer.SetBool(animBoolOn, activa);
                    }
                }
            }
        }
        /// <summary>
        /// Iniciar overloads only log when the row's Tipo does not fit them; Barra also makes the
        /// integer overload drive bar segments, and Control makes the Activa setter reset
        /// confirmacion.
        /// </summary>
        public enum Tipo{
            Barra, Texto, Control, Boton, Icono
        }
        [SerializeField] private Tipo tipo = Tipo.Texto;

    
        /// <summary>
        /// State replayed from its start when the value changes (on animatorValor, the arrow for
        /// that direction, or animatorOpcion for buttons); leave it empty to skip.
        /// </summary>
        [SerializeField, AnimatorStateString("animatorValor")] private string animValorAlCambiar = "";
        /// <summary>
        /// One bool name reused on nearly every Animator: selection on animatorOpcion, lit or unlit
        /// on arrows and bar segments, and the confirm flag on animatorValor.
        /// </summary>
        [SerializeField, AnimatorVariable("animatorOpcion")] private string animBoolOn = "activo";
        /// <summary>
        /// State played on the arrow for the direction moved after a successful step in bar mode.
        /// </summary>
        [SerializeField, AnimatorStateString("iconoIzq")] private string animIzqDerActivar = "";
        /// <summary>
        /// State played on the arrow for the direction pressed when the step is refused because the
        /// value is already at that end.
        /// </summary>
        [SerializeField, AnimatorStateString("iconoIzq")] private string animIzqDerTope = "";
        /// <summary>
        /// Bool on animatorOpcion that mirrors whether this component is enabled.
        /// </summary>
        [SerializeField, AnimatorVariable("animatorOpcion")] private string animBoolEnabled = "visible";
    
        /// <summary>
        /// Texts shown for true and false in binary mode; if either is non-empty, IconoOnOff is
        /// true whenever textoValor exists.
        /// </summary>
        [SerializeField] private string textoOn = "Si";
        [SerializeField] private string textoOff = "No";
    

        [SerializeField] private Animator iconoIzq;
        [SerializeField] private Animator iconoDer;
        /// <summary>
        /// Only read to log a mismatch in the boolean overload.
        /// </summary>
        [SerializeField] private bool opcionBinaria;
        /// <summary>
        /// When true, Accion must arm the row first (confirmacion true) before a button fires or
        /// before the arrows change a list or number.
        /// </summary>
        [SerializeField] private bool botonDebeConfirmar;

        [SerializeField] private Text textoValor;
        [SerializeField] private Text textoOpcion;
        [SerializeField] private Image iconoValor;
        [SerializeField] private Animator animatorValor;
        [SerializeField] private Animator animatorOpcion;
        

        [SerializeField] private Sprite iconoOn;
        [SerializeField] private Sprite iconoOff;

        /// <summary>
        /// Input hooks that start as no-ops so callers can invoke them before any Iniciar; an
        /// Iniciar overload replaces only the hooks it assigns, and the rest keep their earlier
        /// closures.
        /// </summary>
        public Action 
            Izquierda = () => {}, 
            Derecha = () => {}, 
            Accion = () => {}, 
            Actualizar = () => {},
            ActivarDesactivar = () => {},
            Cancelar = () => {};

        /// <summary>
        /// Two-step confirm flag, changed only by the Iniciar closures and the Activa setter.
        /// </summary>
        private bool confirmacion;
        public bool Confirmacion => confirmacion;

        /// <summary>
        /// Filled lazily by Rect on first use.
        /// </summary>
        private RectTransform rectTransform;

        public string Nombre {
            get => textoOpcion ? textoOpcion.text : null;
            set {if(textoOpcion)textoOpcion.text = value;}}
        public string DisplayValor {
            get => textoValor ? textoValor.text : null;
            set {if(textoValor)textoValor.text = value;}}
        /// <summary>
        /// Chooses how binary mode shows its value: true if iconoValor exists with at least one
        /// sprite, or textoValor exists with at least one non-empty text; the single | binds
        /// tighter than ||. When false, the value goes to animatorValor's bool instead.
        /// </summary>
        public bool IconoOnOff =>  (iconoValor && iconoOn) | (iconoValor && iconoOff) || (textoValor && (!string.IsNullOrEmpty(textoOn) | !string.IsNullOrEmpty(textoOff)));
        public RectTransform Rect {get{
            if(!rectTransform) rectTransform = GetComponent<RectTransform>();
            return rectTransform;
        }}
        /// <summary>
        /// The getter handed to the boolean Iniciar, kept so other code can read the current state;
        /// null until that overload runs.
        /// </summary>
        public Func<bool> GetBool { get; private set; }

        /// <summary>
        /// With no confirmation every Accion runs efecto. With confirmation the first Accion arms
        /// the row and lights animatorValor, and the second disarms it, replays animValorAlCambiar
        /// on animatorOpcion and runs efecto.
        /// </summary>
        public void Iniciar(Action efecto){// boton con animacion de confirmacion
            if(tipo != Tipo.Boton)Debug.Log($"Opcion no marcada como Boton ({tipo})");

            // The arrows do nothing on a button.
            Izquierda = Derecha = () => {};

            Accion = () => 
            {
                if(confirmacion || (!botonDebeConfirmar)){
                    if(botonDebeConfirmar) confirmacion = false;
                    if(botonDebeConfirmar && animatorValor)animatorValor.SetBool(animBoolOn, confirmacion);
                    if(animatorOpcion && !string.IsNullOrEmpty(animValorAlCambiar))
                        animatorOpcion.Play(this.animValorAlCambiar, -1, 0);
                    efecto();
                }else{
                    confirmacion = true;
                    if(animatorValor)animatorValor.SetBool(animBoolOn, confirmacion);
                }
            };
            
            // Has an effect only on an armed confirming button: it disarms without running efecto.
            Cancelar = () => {
                if(confirmacion || !botonDebeConfirmar){
                    if(botonDebeConfirmar) confirmacion = false;
                    if(botonDebeConfirmar && animatorValor)animatorValor.SetBool(animBoolOn, confirmacion);
                }
            };
        }


        /// <summary>
        /// Binds an integer in 0..cantidadBarritas. With Tipo.Barra the segments are the Animator
        /// siblings of animatorValor, that is, the children of its parent.
        /// </summary>
        public void Iniciar(Func<int> getValor, Action<int> setValor, int cantidadBarritas, bool loopea){// BARRAS - opcion con valor númerico discreto, se representa como una barra 
            if(tipo != Tipo.Texto && tipo != Tipo.Barra) Debug.Log($"Opcion no marcada como Texto ni como Barra ({tipo})");

            int valInicial = getValor();

            List<Animator> barra = null;

            if(tipo == Tipo.Barra){
                if(animatorValor.transform.parent){
                    var padre = animatorValor.transform.parent;
                    barra = new List<Animator>();
                    for(int i = 0; i < padre.childCount; i++){
                        // Children are read from last to first, so barra[0] is the last sibling;
                        // segment i is lit while the value is above i, so a value of 3 lights
                        // barra[0] to barra[2].
                        var hijo = padre.GetChild(padre.childCount-1 - i).GetComponent<Animator>();
                        if(hijo){ 
                            barra.Add(hijo);
                            hijo.SetBool(animBoolOn, (valInicial > i));
                        }
                    }
                    // With fewer segments than requested, the maximum drops to the segment count
                    // so that every value can be drawn; extra segments only cause a log.
                    if(barra.Count != cantidadBarritas){
                        Debug.Log($"no coincide 'cantidadBarritas' ({cantidadBarritas}) con la cantidad de barritas que hay ({barra.Count})");
                        if(barra.Count < cantidadBarritas){
                            Debug.Log("reduciendo maximo");
                            cantidadBarritas = barra.Count;
                        }
                    }
                }else Debug.LogError("No puede hacerse funcionar la barra si animatorValor no tiene padre");
            }

            Izquierda = () => {
                TemplateSet(-1, getValor, setValor, cantidadBarritas, barra, loopea);
            };

            Derecha = () => {
                TemplateSet(1, getValor, setValor, cantidadBarritas, barra, loopea);
            };

            // Accion steps up, the same as Derecha.
            Accion = () => {
                TemplateSet(1, getValor, setValor, cantidadBarritas, barra, loopea);
            };
            // A step of 0 with no setter only redraws from getValor.
            Actualizar = () => {
                TemplateSet(0, getValor, null, cantidadBarritas, barra, loopea);
            };

            

        }
        public void TemplateSet(int variacion, Func<int> getValor, Action<int> setValor, int cantidadBarritas, List<Animator> barra = null, bool loopea = false){

            int valorInicial = getValor();
            // A step of 0, as from Actualizar, picks iconoIzq.
            var maybeAnimDer = variacion > 0 ? iconoDer : iconoIzq;
            // Without looping, a step past either end is refused and only plays animIzqDerTope on
            // that side's arrow.
            if(!loopea && ((valorInicial == 0 && variacion < 0) ||  (valorInicial == cantidadBarritas && variacion > 0)) ){
                if(!string.IsNullOrEmpty(animIzqDerTope) && maybeAnimDer)
                maybeAnimDer.Play(animIzqDerTope, -1, 0);
                return;
            }

            valorInicial += variacion;
            // Wraps into 0..cantidadBarritas; adding the modulus again turns C#'s negative
            // remainder positive. With 5 segments, 5+1=6 gives 0, and 0-1=-1 gives (-1+6)%6 = 5.
            valorInicial = (valorInicial % (cantidadBarritas+1) + (cantidadBarritas+1)) % (cantidadBarritas+1);
            setValor?.Invoke(valorInicial);
            // Reads the value again after writing, so the display shows what the setter actually
            // stored.
            valorInicial = getValor();
            if(textoValor)textoValor.text = ""+valorInicial;

            if(barra != null) for(int i = 0; i < barra.Count; i++)
                barra[i].SetBool(animBoolOn, (valorInicial > i));

            if(!string.IsNullOrEmpty(animIzqDerActivar) && maybeAnimDer)
                maybeAnimDer.Play(animIzqDerActivar, -1, 0);

            // Without looping, each arrow stays lit only while a step that way is possible; with
            // looping the arrows are left as they are.
            if(!loopea){
                if(iconoIzq) iconoIzq.SetBool(animBoolOn, (valorInicial > 0));
                if(iconoDer) iconoDer.SetBool(animBoolOn, (valorInicial < cantidadBarritas));
            }
        }


        /// <summary>
        /// Binds an index into listaFija and shows that entry, so the starting index must be valid.
        /// </summary>
        public void Iniciar(Func<int> getValor, Action<int> setValor, List<string> listaFija, bool loopea = false){// TEXTO - opcion strings, hay una lista fija y uno elige. Tiene que poder hacerse con una cantidad finita
            if(tipo != Tipo.Texto) Debug.Log($"Opcion no marcada como Texto ({tipo})");

            int valInicial = getValor();

            if(iconoIzq) iconoIzq.SetBool(animBoolOn, loopea || valInicial > 0);
            if(iconoDer) iconoDer.SetBool(animBoolOn, loopea || valInicial < listaFija.Count-1);
            if(textoValor) textoValor.text = listaFija[valInicial];

            void TemplateSetActual(int variacion) => TemplateSet(variacion, getValor, setValor, listaFija, loopea);

            Izquierda = () => TemplateSetActual(-1);
            Derecha = () => TemplateSetActual(1);
            
            // With confirmation, Accion toggles edit mode, and the arrows act only while it is on
            // because TemplateSet returns early otherwise. Entering edit mode saves the current
            // value so that Cancelar can restore it.
            if(botonDebeConfirmar) Accion = () => {
                confirmacion = !confirmacion;
                if(confirmacion){
                    var valorInicialAhora = getValor();
                    Cancelar = () => {
                        setValor(valorInicialAhora);
                        // Rerunning the setter redraws through ActivarDesactivar and, when
                        // animBoolOn is set, leaves edit mode.
                        Activa = Activa;
                    };
                }
                if(animatorValor)animatorValor.SetBool(animBoolOn, confirmacion);
                // While editing, both arrows light up regardless of the ends.
                if(iconoIzq) iconoIzq.SetBool(animBoolOn, confirmacion);
                if(iconoDer) iconoDer.SetBool(animBoolOn, confirmacion);
            };
            else Accion = () => TemplateSetActual(1);

            // One closure serves both hooks, so enabling the row and a passive refresh both redraw
            // the current entry.
            Actualizar = ActivarDesactivar = () => TemplateSet(0, getValor, null, listaFija, loopea); // lo mismo util para el enable y un update pasivo
            // Applies the selection visuals now that ActivarDesactivar is bound.
            Activa = Activa;
        }
        public void TemplateSet(int variacion, Func<int> getValor, Action<int> setValor, List<string> listaFija, bool loopea = false){

            // On a confirming row outside edit mode nothing happens, not even the redraw from
            // Actualizar.
            if(botonDebeConfirmar && !confirmacion)return;

            int valorInicial = getValor();
            var maybeAnimDer = variacion > 0 ? iconoDer : iconoIzq;
            if(!loopea && ((valorInicial == 0 && variacion < 0) ||  (valorInicial == listaFija.Count-1 && variacion > 0)) ){
                if(!string.IsNullOrEmpty(animIzqDerTope) && maybeAnimDer)
                maybeAnimDer.Play(animIzqDerTope, -1, 0);
                return;
            }

            valorInicial += variacion;
            // Wraps the index; with 3 entries, 2+1 gives 0 and 0-1 gives 2. The list must not be
            // empty.
            valorInicial = ((valorInicial % listaFija.Count) + listaFija.Count) % listaFija.Count;
            setValor?.Invoke(valorInicial);
            valorInicial = getValor();
            if(textoValor)textoValor.text = listaFija[valorInicial];

            if(!string.IsNullOrEmpty(animValorAlCambiar)){
                if(animatorValor)animatorValor.Play(animValorAlCambiar, -1, 0);
                if(maybeAnimDer)maybeAnimDer.Play(animValorAlCambiar, -1, 0);
            }
            
            if(!loopea){
                if(iconoIzq) iconoIzq.SetBool(animBoolOn, (valorInicial > 0));
                if(iconoDer) iconoDer.SetBool(animBoolOn, (valorInicial < listaFija.Count-1));
            }
        }


        /// <summary>
        /// valMin and valMax limit the value only when valMin &lt; valMax, so the defaults 0 and 0
        /// mean no limits. The display function receives no value, so it must read the current
        /// state itself.
        /// </summary>
        public void Iniciar(Func<int> getValor, Action<int> setValor, int variacionBase = 1, int valMin = 0, int valMax = 0, bool loopea = false, Func<string> display = null){// TEXTO DISCRETO - valores discretos que no pueden (o no se quiere) mostrarse como barra ej-> BGM 0 - BGM 1 - BGM 2 - ...  donde se cambia de la clase BGM a el nivel de BGM deseado (en este caso int). Si los textos siguen un patron se puede dar la funcion "display" para los textos
            if(tipo != Tipo.Texto) Debug.Log($"Opcion no marcada como Texto ({tipo})");

            int valInicial = getValor();

            if(iconoIzq) iconoIzq.SetBool(animBoolOn, loopea || valInicial > valMin);
            if(iconoDer) iconoDer.SetBool(animBoolOn, loopea || valInicial < valMax);
            if(textoValor) textoValor.text = (display == null) ? valInicial.ToString() : display();

            void TemplateSetActual(int variacion) => TemplateSet(variacion, getValor, setValor, loopea, valMin, valMax, display);

            Izquierda = () => TemplateSetActual(-variacionBase);
            Derecha = () => TemplateSetActual(variacionBase);

            if(botonDebeConfirmar) Accion = () => {
                confirmacion = !confirmacion;
                if(confirmacion){
                    var valorInicialAhora = getValor();
                    Cancelar = () => {
                        setValor(valorInicialAhora);
                        Activa = Activa;
                    };
                }
                if(animatorValor)animatorValor.SetBool(animBoolOn, confirmacion);
                if(iconoIzq) iconoIzq.SetBool(animBoolOn, confirmacion);
                if(iconoDer) iconoDer.SetBool(animBoolOn, confirmacion);
            };

            // Actualizar and enabling redraw the number, or display(), without writing.
            Actualizar = ActivarDesactivar = () => TemplateSet(0, getValor, null, loopea, valMin, valMax, display);
            Activa = Activa;
        }
        public void TemplateSet(int variacion, Func<int> getValor, Action<int> setValor, bool loopea = false, int valMin = 0, int valMax = 0, Func<string> display = null){

            if(botonDebeConfirmar && !confirmacion)return;

            int valorInicial = getValor();
            var maybeAnimDer = variacion > 0 ? iconoDer : iconoIzq;
            // A step is refused only from exactly valMin or valMax; from 9 with a step of 2 and a
            // maximum of 10 it goes ahead and is clamped below.
            if(!loopea && valMin < valMax){
                if((valorInicial == valMin && variacion < 0) || (valorInicial == valMax && variacion > 0)){
                    if(!string.IsNullOrEmpty(animIzqDerTope) && maybeAnimDer)
                    maybeAnimDer.Play(animIzqDerTope, -1, 0);
                    return;
                }
            }

            valorInicial += variacion;
            // Without looping, an overshoot is clamped: 9+2 with a maximum of 10 gives 10, and an
            // undershoot gives valMin.
            if(valMin<valMax && (valorInicial < valMin || valorInicial > valMax) ){
                if(loopea){
                    // Wraps within the inclusive range: with min 1 and max 3, 3+1=4 becomes 3
                    // after subtracting min, 3%3=0, plus 1 gives 1; 1-1=0 becomes -1, then
                    // (-1%3+3)%3=2, plus 1 gives 3.
                    int range = valMax - valMin + 1;
                    valorInicial -= valMin;
                    valorInicial = ((valorInicial % range) + range) % range;
                    valorInicial += valMin;
                }else if(valorInicial < valMin) valorInicial = valMin;
                    else valorInicial = valMax;
            }
            setValor?.Invoke(valorInicial);
            // Reads the value back so the text and arrows reflect what the setter kept.
            valorInicial = getValor();
            
            if(textoValor){
                if(display == null)textoValor.text = valorInicial.ToString();
                else textoValor.text = display();
            }

            if(!string.IsNullOrEmpty(animValorAlCambiar)){
                if(animatorValor)animatorValor.Play(animValorAlCambiar, -1, 0);
                if(maybeAnimDer)maybeAnimDer.Play(animValorAlCambiar, -1, 0);
            }

            if(!loopea && valMin < valMax){
                if(iconoIzq) iconoIzq.SetBool(animBoolOn, (valorInicial > valMin));
                if(iconoDer) iconoDer.SetBool(animBoolOn, (valorInicial < valMax));
            }

        }


        /// <summary>
        /// Float version. Whenever a range exists and a step leaves it, the value wraps even if
        /// loopea is false; loopea only controls refusal at the ends and arrow lighting.
        /// </summary>
        public void Iniciar(Func<float> getValor, Action<float> setValor, float variacionBase = 1.0f, float valMin = 0, float valMax = 0, bool loopea = false, Func<string> display = null){// TEXTO PERIODICO - como la anterior pero con floats. Cuando se va al infinito positivo o negativo da un numero igual al resto entre el maximo y el minimo que se mapean linealmente. Por ejemplo un limite [0 - 1]: entonces 4,1 = 0,1 ; -6,3 = 0,7
            if(tipo != Tipo.Texto) Debug.Log($"Opcion no marcada como Texto ({tipo})");

            float valInicial = getValor();

            if(iconoIzq) iconoIzq.SetBool(animBoolOn, loopea || valInicial > valMin);
            if(iconoDer) iconoDer.SetBool(animBoolOn, loopea || valInicial < valMax);
            if(textoValor) textoValor.text = ""+valInicial;

            void TemplateSetActual(float variacion) => TemplateSet(variacion, getValor, setValor, loopea, valMin, valMax, display);

            Izquierda = () => TemplateSetActual(-variacionBase);
            Derecha = () => TemplateSetActual(variacionBase);

            if(botonDebeConfirmar) Accion = () => {
                confirmacion = !confirmacion;
                if(confirmacion){
                    var valorInicialAhora = getValor();
                    Cancelar = () => {
                        setValor(valorInicialAhora);
                        Activa = Activa;
                    };
                }
                if(animatorValor)animatorValor.SetBool(animBoolOn, confirmacion);
                if(iconoIzq) iconoIzq.SetBool(animBoolOn, confirmacion);
                if(iconoDer) iconoDer.SetBool(animBoolOn, confirmacion);
            };

            Actualizar = ActivarDesactivar = () => TemplateSet(0, getValor, null, loopea, valMin, valMax, display);
            Activa = Activa;
        }
        public void TemplateSet(float variacion, Func<float> getValor, Action<float> setValor, bool loopea = false, float valMin = 0, float valMax = 0, Func<string> display = null){

            if(botonDebeConfirmar && !confirmacion)return;

            float valorInicial = getValor();
            var maybeAnimDer = variacion > 0 ? iconoDer : iconoIzq;
            // Uses exact float equality, so refusal happens only when the stored value equals an
            // end exactly.
            if(!loopea && valMin < valMax){
                if((valorInicial == valMin && variacion < 0) || (valorInicial == valMax && variacion > 0)){
                    if(!string.IsNullOrEmpty(animIzqDerTope) && maybeAnimDer)
                    maybeAnimDer.Play(animIzqDerTope, -1, 0);
                    return;
                }
            }

            valorInicial += variacion;
            if((valMin < valMax)){
                    if((valorInicial < valMin || valorInicial > valMax)){
                    // The period adds |variacion| so that stepping past one end lands on the
                    // other: in [0,1] with a step of 0.25, 1.25 % 1.25 gives 0, and -0.25 gives
                    // (-0.25+1.25)%1.25 = 1. With a step of 0 the period is exactly valMax -
                    // valMin.
                    float range = valMax - valMin + Mathf.Abs(variacion);
                    valorInicial -= valMin;
                    valorInicial = ((valorInicial % range) + range) % range;
                    valorInicial += valMin;
                }
            }
            setValor?.Invoke(valorInicial);
            valorInicial = getValor();

            if(textoValor){
                if(display == null)textoValor.text = valorInicial.ToString();
                else textoValor.text = display();
            }

            if(!string.IsNullOrEmpty(animValorAlCambiar)){
                if(animatorValor)animatorValor.Play(animValorAlCambiar, -1, 0);
                if(maybeAnimDer)maybeAnimDer.Play(animValorAlCambiar, -1, 0);
            }

            if(!loopea && valMin < valMax){
                if(iconoIzq) iconoIzq.SetBool(animBoolOn, (valorInicial > valMin));
                if(iconoDer) iconoDer.SetBool(animBoolOn, (valorInicial < valMax));
            }
        }

        /// <summary>
        /// Left sets false and right sets true, each only if that arrow icon exists; Accion toggles
        /// the value.
        /// </summary>
        public void Iniciar(Func<bool> getValor, Action<bool> setValor){ // binaria. Activados solo si indica true, usar TOGGLE para que el action indique que invierta
            if(!opcionBinaria) Debug.Log($"Opcion no marcada como binaria");

            if(tipo != Tipo.Icono && tipo != Tipo.Texto) Debug.Log($"Opcion no marcada como Icono ni como Texto ({tipo})");

            GetBool = getValor;

            var valInicial = getValor();

            // Shows either text or sprite, or, when IconoOnOff is false, animatorValor's bool.
            if(IconoOnOff){
                if(textoValor) textoValor.text = valInicial ? textoOn : textoOff;
                if(iconoValor) iconoValor.sprite = valInicial ? iconoOn : iconoOff;
            }else
            if(animatorValor && !string.IsNullOrEmpty(animBoolOn)) animatorValor.SetBool(animBoolOn, valInicial);

            if(iconoIzq) {
                // iconoIzq is lit while the value is true (left leads to false), and iconoDer
                // while it is false.
                iconoIzq.SetBool(animBoolOn, valInicial);
                Izquierda = () => TemplateSet(false, getValor, setValor);
            }else Izquierda = () => {};
            if(iconoDer){
                iconoDer.SetBool(animBoolOn, !valInicial);
                Derecha = () => TemplateSet(true, getValor, setValor);
            }else Derecha = () => {};
            Accion = () => TemplateSet(!getValor(), getValor, setValor);

            // Passing the current value with no setter takes the redraw branch of TemplateSet
            // without writing.
            Actualizar = () => TemplateSet(getValor(), getValor, null);// Actualizar lo mismo qu Set pero no intenta ajustar el valor
        }
        public void TemplateSet(bool nuevo, Func<bool> getValor, Action<bool> setValor){
            var valInicial = getValor();
            // Redraws when the value changes or when there is no setter (a refresh); pressing
            // toward the value already held only plays the end animation.
            if(valInicial != nuevo || setValor == null)// si el valor nuevo es distinto o si no puede cambiar el valor -> animar
            {
                valInicial = nuevo;
                setValor?.Invoke(valInicial);
                if(IconoOnOff){

                    if(animatorValor  && !string.IsNullOrEmpty(animValorAlCambiar)) animatorValor.Play(animValorAlCambiar, -1, 0);
                    if(iconoValor) iconoValor.sprite = valInicial ? iconoOn : iconoOff;
                    if(textoValor) textoValor.text = valInicial ? textoOn : textoOff;
                } else
                if(animatorValor && !string.IsNullOrEmpty(animBoolOn)) animatorValor.SetBool(animBoolOn, valInicial);
                if(!string.IsNullOrEmpty(animBoolOn)){
                    if(iconoIzq) iconoIzq.SetBool(animBoolOn, valInicial);
                    if(iconoDer) iconoDer.SetBool(animBoolOn, !valInicial);
                }
            }else{
                // nuevo true comes from a right press, so the right arrow plays the end animation.
                var anim = nuevo ? iconoDer : iconoIzq;// si no cambio el valor y no puede cambiar, al menos animar el topazo
                if(anim && !string.IsNullOrEmpty(animIzqDerTope))anim.Play(animIzqDerTope, -1, 0);
            }
        }

        /// <summary>
        /// Accion starts the change only once: it sets confirmacion, shows cambiandoValor and calls
        /// modificarValor. Later presses are ignored until the Activa setter clears confirmacion,
        /// which happens for Control or confirming rows when animBoolOn is set.
        /// </summary>
        public void Iniciar(Func<string> display, Action modificarValor, string cambiandoValor){
        // Valores que pueden estar cambiando y se desea mostrarlos en tiempo real. El valor está cambiando mientras la tecla está apretada -> MNETRAS SE APRIETE LA TECLA "ACCION", debe modificar el valor
            Izquierda = Derecha = () => {};
            Accion = () => {
                if(!confirmacion){
                    confirmacion = true;
                    if(animatorValor)animatorValor.SetBool(animBoolOn, true);
                    if(textoValor) textoValor.text = cambiandoValor;
                    modificarValor();
                }
            };

            // Both hooks just show the display text, so enabling the row refreshes the live value.
            Actualizar = () => TemplateSet(display);
            ActivarDesactivar = Actualizar;
        }
        public void TemplateSet(Func<string> display){
            if(textoValor) textoValor.text = display();
        }

        void Awake(){
            // Pushes the starting selection through the setter before any Iniciar has bound
            // ActivarDesactivar.
            Activa = activa;
            if(animatorOpcion && !string.IsNullOrEmpty(animBoolEnabled)){
                // Layer index 1 of animatorOpcion is forced to full weight whenever the enabled
                // bool is driven.
                animatorOpcion.SetLayerWeight(1, 1);
                animatorOpcion.SetBool(animBoolEnabled, this.enabled);
            }
        }
        void OnEnable(){
            if(animatorOpcion && !string.IsNullOrEmpty(animBoolEnabled)){
                animatorOpcion.SetLayerWeight(1, 1);
                animatorOpcion.SetBool(animBoolEnabled, this.enabled);
            }
            // A direct enable cancels any pending delayed toggle.
            if(delayedEnableDisable != null){StopCoroutine(delayedEnableDisable); delayedEnableDisable = null;}
            Activa = activa;
        }
        void OnDisable(){
            if(animatorOpcion && !string.IsNullOrEmpty(animBoolEnabled)){
                // During OnDisable, enabled already reads false, so the bool turns off.
                animatorOpcion.SetBool(animBoolEnabled, this.enabled);
            }
            if(delayedEnableDisable != null){StopCoroutine(delayedEnableDisable); delayedEnableDisable = null;}
        }
        /// <summary>
        /// Handle of the pending toggle started by DelayEnable or DelayDisable.
        /// </summary>
        private Coroutine delayedEnableDisable;
        /// <summary>
        /// Returns the routine without starting it, for the caller to run; its handle is not
        /// stored, so OnEnable and OnDisable do not stop it.
        /// </summary>
        public IEnumerator DelayEnableCorut(float delay) => CorutDisableEnableDelay(delay, true);
        public void DelayEnable(float delay) => delayedEnableDisable = StartCoroutine(CorutDisableEnableDelay(delay, true));
        public void DelayDisable(float delay) => delayedEnableDisable = StartCoroutine(CorutDisableEnableDelay(delay, false));

        private IEnumerator CorutDisableEnableDelay(float delay, bool nuevoEnable = true){
            // When started through StartCoroutine, this line runs before the new handle is
            // assigned, so it stops the previous pending toggle and the latest request wins.
            if(delayedEnableDisable != null) {StopCoroutine(delayedEnableDisable); delayedEnableDisable = null;}
            // A realtime wait ignores Time.timeScale, so it still runs while the game is paused; a
            // delay of 0 or less toggles at once.
            if(delay > 0)yield return new WaitForSecondsRealtime(delay);
            // Changing enabled triggers OnEnable or OnDisable, which update the enabled bool on
            // animatorOpcion.
            enabled = nuevoEnable;
            delayedEnableDisable = null;
        }
}
