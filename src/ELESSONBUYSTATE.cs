/// <summary>The paid lessons' purchase state, as the server's pay_status reply gives it (buy_state).</summary>
public enum ELESSONBUYSTATE
{
    /// <summary>Unknown: the server gave no state.</summary>
    None = 0,
    No = 1,
    Yes = 2,
    Expire = 3,
}
