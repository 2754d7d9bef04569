/// <summary>
/// Algo que pertenece a un equipo (-1 = sin equipo). Ver Jugador.MismoEquipo.
/// </summary>
public interface ITieneEquipo
{
    /// <summary>
    /// Read-only in this interface; implementers decide how and when the value changes.
    /// </summary>
    int Equipo { get; }
}
