namespace NorraRo.InGame.Wall
{
    public enum WallPositionType
    {
        Bottom,
        Top,
        Left,
        Right,
        None
    }

    /// <summary>
    /// The levels a wall cover reaches; level 1 is the plain wall.
    /// </summary>
    public enum WallMaterialLevel
    {
        Bronze = 2,
        Silver = 3,
        Gold = 4
    }
}
