/*
 * On grab, pushes a timescale state into TimeManager, optionally with gradual entry and exit
 * curves, and destroys the pickup immediately. An optional vfx stays on until the state is flagged
 * for removal.
 */
using UnityEngine;

public class PowerUpSlowMo : PowerUp
{
    [Range(0.01f, 1f)]
    public float timescale = 0.5f;

    public float tiempoGradualEntrada = 3;
    public float tiempoGradualSalida = 1;
    public AnimationCurve curvaEntrada = new AnimationCurve(
        new Keyframe(0, 0),
        new Keyframe(1, 1));
    public AnimationCurve curvaSalida = new AnimationCurve(
        new Keyframe(0, 0),
        new Keyframe(1, 1));

    public VfxBasico vfxSlowMo;
    public bool gradual;

    public override void Agarrar(ShadowBrawler sb)
    {
        if (!enabled)
        {
            return;
        }
        // A zero duration or timescale skips the effect but still consumes the pickup.
        if (duracion > 0 && timescale > 0)
        {
            // The duration argument is duracion multiplied by timescale; for example, 4 s at 0.5
            // gives 2.
            var estado = new EstadoTiempo(timescale, "SlowMo Power Up", duracion*timescale, false,
                gradual, gradual, tiempoGradualEntrada, tiempoGradualSalida, curvaEntrada, curvaSalida);
            TimeManager.Add(estado);
            if (vfxSlowMo)
            {
                var vfx = Instanciador.Instantiate(vfxSlowMo, transform.position, vfxSlowMo.transform.rotation);
                // Polled on the vfx rather than on this object, because the power-up is destroyed
                // right after this line.
                vfx.StartCoroutine(Mivoro.EsperarFalseYEntonces(() => !estado.Eliminar, () => { vfx.enabled = false; }));
            }
        }
        enabled = false;
        Destroy(gameObject);
    }
}
