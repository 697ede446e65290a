using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the scene "main" of host/ with its own saved-data file, as a player types commands.
/// </summary>
public abstract class Play : IDisposable
{
    protected readonly string prefs = Path.GetTempFileName();
    protected Session game;

    protected Play()
    {
        game = new Session(prefs);
    }

    protected string Run(params string[] lines)
    {
        return string.Join("\n", lines.Select(game.Run));
    }

    /// <summary>Leaves the app and starts host/ again on the same saved data.</summary>
    protected void Restart()
    {
        game.End();
        game = new Session(prefs);
    }

    public void Dispose()
    {
        File.Delete(prefs);
    }
}
