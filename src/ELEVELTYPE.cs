/// <summary>
/// What a lesson level plays: a mini-game or a video. Uploaded as its number with the archive.
/// </summary>
public enum ELEVELTYPE
{
    Game,
    Video,
}
