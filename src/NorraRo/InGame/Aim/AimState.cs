/*
 * Six aim states, valued zero to five in declaration order.
 */
namespace NorraRo.InGame.Aim
{
    public enum AimState
    {
        Show,
        Aming,
        Wait,
        ShootAnimation,
        Shoot,
        Hide
    }
}
