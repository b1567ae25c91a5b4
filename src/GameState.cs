/// <summary>
/// Names four game phases: initial, play, game over and replay.
/// </summary>
public enum GameState {
    Initial,
    Play,
    GameOver,
    Replay
}
