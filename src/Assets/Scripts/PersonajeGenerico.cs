/*
 * Abstract base whose defaults describe a passive character: no ShadowBrawler, never stunned, zero
 * velocity that ignores writes, team -1, and the transform's position. Subclasses override what
 * applies to them.
 */
using UnityEngine;

public abstract class PersonajeGenerico : MonoBehaviour, ITieneEquipo
{
    /// <summary>
    /// The public property reads the protected virtual one, so only subclasses can change what it
    /// returns.
    /// </summary>
    public ShadowBrawler ShadowBrawler => ShadowBrawlerWrap;
    protected virtual ShadowBrawler ShadowBrawlerWrap { get => null; }
    public virtual bool Aturdido { get => false; }
    public virtual Vector3 Position { get => transform.position; }
    public virtual Vector2 Velocidad { get => Vector2.zero; set { } }
    public virtual void Aturdir(float duracion) { }
    public virtual int Equipo { get => -1; set { } }
}
