using System;
using UnityEngine;

/// <summary>
/// Clase donde se guarda la configuracion del Zoom manager en el editor
/// </summary>
[System.Serializable]
public class ConfiguracionZoomManager
{
    // Factor del zoom
    public float factorZoom = 2f;

    // Configuracion de la curba de animacion de entrada en el zoom
    
    public AnimationCurve curvaEntrada = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    
    public float tiempoEntrada = 0.15f;

    public ConfigZoomAvanzada advanced = new ConfigZoomAvanzada();

    [Serializable]
    public class ConfigZoomAvanzada
    {
        // Velocidad del zoom cuando solo se quiere ajustar el zoom
        [Tooltip("Velocidad de zoom cuando cambia de un estado a otro sin hacer zoomout")]
        public float velocidadAjusteZoom = 5f;
        
        [Tooltip("Velocidad Zoom Out cuando ya no hay un EstadoZoom activo")]
        public float velocidadZoomOut = 5f;        
        public AnimationCurve curvaZoomOut = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        
        public string indentificadorDefault = "Zoom Generico";

        // Velocidad del movimiento para el zoom
        public float velocidadMovimiento = 22f;
    }
}
