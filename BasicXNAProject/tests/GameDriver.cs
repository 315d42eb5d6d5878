using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Runs the real GameContext in its own loop and hands each frame to a test's step; the step returns
/// true when the test is done, and the game then quits as a player would. Records and the name are kept
/// in a fresh folder for each run.
/// </summary>
sealed class GameDriver : GameComponent
{
    readonly Func<GameContext, int, bool> step;
    int frame;
    public bool Done;

    GameDriver(GameContext game, Func<GameContext, int, bool> step) : base(game)
    {
        this.step = step;
    }

    public override void Update(GameTime gameTime)
    {
        if (Done || frame++ > 20000)
            return;
        Done = step((GameContext)Game, frame);
        if (Done || frame > 20000)
            Game.Exit();
    }

    public static bool Run(Func<GameContext, int, bool> step)
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
        GameDriver driver;
        using (GameContext game = new GameContext())
        {
            driver = new GameDriver(game, step);
            game.Components.Add(driver);
            game.Run();
        }
        // MonoGame keeps the disposed game's GL context to delete on a later frame, which the next game in this
        // process would do after this game's window is gone (a crash): delete it now.
        typeof(GraphicsDevice).GetMethod("DisposeContexts", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        return driver.Done;
    }
}
