namespace MathWorld
{
    /// <summary>
    /// What a land is dressed with: one house, one roof on it, and decorations in numbered slots.
    /// </summary>
    public enum LandDressType
    {
        House,
        Roof,
        Decorate,
    }
}
