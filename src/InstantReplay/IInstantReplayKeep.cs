namespace InstantReplay
{
    // Componentes que el replay deja funcionando mientras reproduce.
    public interface IInstantReplayKeep
    {
    }
}
