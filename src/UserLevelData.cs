/// <summary>
/// One row of the user level table: the experience needed to reach the level and its reward.
/// </summary>
public class UserLevelData
{
    public int Level;
    public int Exp;
    public int CoinReward;
    public int ItemRewardType;
    public string ItemRewardId;
}
