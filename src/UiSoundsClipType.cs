/// <summary>
/// The kinds of sound the UI plays; each is paired with its clip in UiSoundsAudioManager.
/// </summary>
public enum UiSoundsClipType
{
    Click
}
