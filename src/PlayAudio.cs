/// <summary>
/// Sound effects, handed on to the AudioManager.
/// </summary>
public static class PlayAudio
{
    public static void PlayFX(string name, float delay = 0, float pitch = 1)
    {
        AudioManager.PlaySound2D(name, delay, pitch);
    }
}
