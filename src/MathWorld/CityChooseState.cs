namespace MathWorld
{
    /// <summary>
    /// A city of the list: Lock (the user's level is too low), WaitUnLock (the level is enough, the
    /// server has not unlocked it yet), UnLock, Develop (still in development).
    /// </summary>
    public enum CityChooseState
    {
        Lock,
        UnLock,
        WaitUnLock,
        Develop,
    }
}
