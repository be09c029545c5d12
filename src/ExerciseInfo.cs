/// <summary>
/// An exercise as the picker shows it: its table row, its game (null while not made) and the
/// user's best score.
/// </summary>
public class ExerciseInfo
{
    public string ID { get; private set; }
    public ExerciseData Data { get; private set; }
    public GameData GameData { get; private set; }
    public ExerciseUserInfo UserInfo { get; private set; }
    public bool IsFree { get; private set; }
    public string Mark { get; private set; }

    public ExerciseInfo(ExerciseData data, int score)
    {
        ID = data.ID;
        Data = data;
        GameData = string.IsNullOrEmpty(data.GameID) ? null : new GameData { Id = data.GameID };
        UserInfo = new ExerciseUserInfo { Score = score };
        IsFree = data.IsFree;
        Mark = data.Mark;
    }
}
