/// <summary>
/// Where the upgrade dialog was opened from (its "enterWay" extra).
/// </summary>
public enum EPAYMENTENTERWAY
{
    BuyExercise_Upgrade,
    BuyExercise_Expire,
}
