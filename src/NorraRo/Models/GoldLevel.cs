namespace NorraRo.Models
{
    /// <summary>
    /// A coin takes the level of the wall cover that threw it.
    /// </summary>
    public enum GoldLevel
    {
        Bronze = 2,
        Silver = 3,
        Gold = 4
    }
}
