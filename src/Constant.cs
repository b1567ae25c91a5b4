/// <summary>
/// Values fixed for a build of the game.
/// </summary>
public static class Constant
{
    // The game's version, sent to the score server with each report.
    public const string VER = "1.0";
}
