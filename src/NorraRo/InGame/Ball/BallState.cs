/*
 * Three ball states, valued zero to two in declaration order.
 */
namespace NorraRo.InGame.Ball
{
    public enum BallState
    {
        Wait,
        Fast,
        Slow
    }
}
