using ToolScripts.Extentions;

/// <summary>
/// Names for the bots, so that they pass for other players.
/// </summary>
public static class FakeNicknames
{
    private static readonly string[] Names =
    {
        "Ace", "Blaze", "Comet", "Dash", "Echo", "Flash", "Nova", "Rocket", "Storm", "Zoom"
    };

    public static string GetRandomName()
    {
        return Names.RandomItem();
    }
}
