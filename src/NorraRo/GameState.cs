/*
 * Ten game states as a plain enum, valued zero to nine in declaration order.
 */
namespace NorraRo
{
    /// <summary>
    /// ゲームの状態
    /// </summary>
    public enum GameState
    {
        Opening,
        ReadyGame,
        ReadyStage,
        Animating,
        MoveBall,
        ClearStage,
        FailStage,
        TakeGold,
        Rewind,
        GameOver
    }
}
