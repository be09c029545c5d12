/// <summary>
/// The ItemRewardType codes of the level table; the names prefix the reward's sprite id.
/// </summary>
public enum AwardType
{
    HeadDress = 1,
    Roof = 2,
    House = 3,
    Decorate = 4,
}
