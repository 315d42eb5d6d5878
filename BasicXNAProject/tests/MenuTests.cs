/*
 * Drives the running game through SDL's event queue to test menus, and also tests menu items
 * directly. Sdl.Script waits for the title menu. After that, each frame it calls the test's
 * callback, which builds and updates the test's own menus, and then advances a list of steps.
 * Sdl.Press pushes real key events, so input reaches menus through Keyboard.GetState as it does in
 * play. Probe items record their text when activated, so a test checks navigation by the order of
 * the log. DrawsItsString renders items and reference text into off-screen targets and compares
 * the pixels.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XNACommon;
using Xunit;

/// <summary>
/// Gives the running game keys and a quit the way the keyboard and the window do: as events in SDL's
/// queue, which the game's own loop reads into Keyboard.GetState.
/// </summary>
static class Sdl
{
    /// <summary>
    /// Only the type and the two key fields are declared; new Event zeroes the rest of the 56 bytes
    /// that SDL_PushEvent copies.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 56)]
    struct Event
    {
        [FieldOffset(0)] public uint Type;
        [FieldOffset(16)] public int Scancode;
        [FieldOffset(20)] public int Sym;
    }

    [DllImport("libSDL2-2.0.so.0")]
    static extern int SDL_PushEvent(ref Event e);

    /// <summary>
    /// Maps each key a test can press to the pair Push writes: the first value goes into Scancode,
    /// the second into Sym. Pressing a key not listed here throws KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<Keys, (int, int)> codes = new Dictionary<Keys, (int, int)>
    {
        { Keys.Enter, (40, 13) }, { Keys.Escape, (41, 27) }, { Keys.Back, (42, 8) }, { Keys.Space, (44, 32) },
        { Keys.Right, (79, 0x4000004F) }, { Keys.Left, (80, 0x40000050) }, { Keys.Down, (81, 0x40000051) }, { Keys.Up, (82, 0x40000052) },
    };

    static void Push(uint type, Keys key)
    {
        Event e = new Event { Type = type, Scancode = codes[key].Item1, Sym = codes[key].Item2 };
        SDL_PushEvent(ref e);
    }

    public static void Quit()
    {
        // Only the type is set; this is the quit the class summary names, which the game's loop
        // reads from the queue like a window's.
        Event e = new Event { Type = 0x100 };
        SDL_PushEvent(ref e);
    }

    /// <summary>
    /// A step of a script: it presses the key, holds it until a frame has read it, and is done once a frame reads it up.
    /// </summary>
    public static Func<bool> Press(Keys key)
    {
        // Captured by the closure, so each step returned by Press keeps its own progress across
        // frames: 0 before the press, 1 while waiting for a frame to see the key down, 2 while
        // waiting for it to read up.
        int stage = 0;
        return () =>
        {
            // Read before anything is pushed, so it shows what the game's last frame took from the
            // queue, not the event this call is about to push.
            bool down = Keyboard.GetState().IsKeyDown(key);
            // Stage 0 pushes the press with no check. Stage 1 pushes the release only once the key
            // reads down, and stage 2 finishes only once it reads up. A check that fails returns
            // false without advancing, so the step is tried again next frame.
            if (stage == 0)
                Push(0x300, key);
            else if (stage == 1 && down)
                Push(0x301, key);
            else if (stage == 2 && !down)
                return true;
            else
                return false;
            stage++;
            return false;
        };
    }

    public static Func<bool> Do(Action action)
    {
        // Finishes on the same call that runs the action, so Script's loop goes straight on to the
        // next step within the same frame.
        return () => { action(); return true; };
    }

    /// <summary>
    /// Runs the game to its title menu, then runs the steps in turn, each once a frame until it is done; each frame it
    /// first calls everyFrame.
    /// </summary>
    public static bool Script(Action<GameContext> everyFrame, params Func<bool>[] steps)
    {
        // Stays -1 until the title menu has opened. From then on Math.Max keeps it at 0 or more,
        // so a test may close the title menu without stalling the script.
        int next = -1;
        return GameDriver.Run((game, frame) =>
        {
            // Set on the first frame, before the wait for the title menu.
            if (frame == 1)
                game.highScoreManager.playerName = "Tester";
            if (next < 0 && !game.titleMenu.IsOpen)
                return false;
            next = Math.Max(next, 0);
            everyFrame(game);
            // Several steps can finish in one frame, for example a Do followed by the first stage
            // of a Press; a step that returns false is called again next frame.
            while (next < steps.Length && steps[next]())
                next++;
            // True once every step has finished; with no steps, that is the first frame after the
            // title menu opens.
            return next == steps.Length;
        });
    }
}

public class MenuTests
{
    /// <summary>
    /// Records its Text when activated, so the log shows which item each key press reached.
    /// </summary>
    sealed class Probe : MenuItem
    {
        readonly List<string> log;

        public Probe(MenuScreen screen, GameContext game, string name, List<string> log) : base(screen, game, name, false)
        {
            this.log = log;
        }

        public override void Activate()
        {
            log.Add(Text);
        }
    }

    static MenuScreen Menu(GameContext game, bool horizontal, List<string> log, params string[] names)
    {
        MenuScreen menu = new MenuScreen(game, string.Empty, horizontal);
        foreach (string name in names)
            menu.AddMenuItem(new Probe(menu, game, name, log));
        // Called after the items are in place, so it sees the whole list.
        menu.LoadContent();
        return menu;
    }

    [Fact]
    public void VerticalMenuWrapsHorizontalClampsAndBStartCancel()
    {
        List<string> log = new List<string>();
        MenuScreen vertical = null, horizontal = null;
        // Both menus are built on the first scripted frame and updated every frame whether open or
        // not; the expected log holds only answers from whichever menu is open.
        bool done = Sdl.Script(game =>
        {
            if (vertical == null)
            {
                vertical = Menu(game, false, log, "a", "b", "c");
                horizontal = Menu(game, true, log, "d", "e", "f");
                vertical.OnCancel = () => log.Add("cancel");
                vertical.SetOpen(true);
                game.titleMenu.SetOpen(false);
            }
            vertical.Update(1f / 60f);
            horizontal.Update(1f / 60f);
        },
            Sdl.Press(Keys.Up), Sdl.Press(Keys.Space), Sdl.Press(Keys.Enter), Sdl.Press(Keys.Down), Sdl.Press(Keys.Enter),
            Sdl.Press(Keys.Back), Sdl.Press(Keys.Escape),
            Sdl.Do(() => { vertical.SetOpen(false); horizontal.SetOpen(true); }),
            Sdl.Press(Keys.Left), Sdl.Press(Keys.Enter),
            Sdl.Press(Keys.Right), Sdl.Press(Keys.Right), Sdl.Press(Keys.Right), Sdl.Press(Keys.Enter));

        Assert.True(done);
        // Vertical, from a: Up wraps to c; Space adds nothing and Enter logs c; Down wraps to a
        // and Enter logs a; Back and Escape each cancel. Horizontal, from d: Left stays on d and
        // Enter logs d; three Rights reach f and stay there, so Enter logs f.
        Assert.Equal(new[] { "c", "a", "cancel", "cancel", "d", "f" }, log);
    }

    [Fact]
    public void ActionItemFadesThenCallsBack()
    {
        // No game is needed, because the item is activated and the menu updated directly.
        MenuScreen menu = new MenuScreen(null, string.Empty, false);
        int calls = 0;
        ActionMenuItem item = new ActionMenuItem(menu, null, "go", true, () => calls++) { useTransition = true, closeOnActivate = true };
        menu.IsOpen = true;

        // Closes the menu at once but holds the callback while the transition runs: it has not
        // been called after 0.6 seconds, and has been called once by 1.8.
        item.Activate();
        Assert.False(menu.IsOpen);
        menu.Update(0.6f);
        Assert.Equal(0, calls);
        menu.Update(0.6f);
        menu.Update(0.6f);
        Assert.Equal(1, calls);

        // Built without the two flags, this item calls back during Activate itself.
        new ActionMenuItem(menu, null, "now", true, () => calls++).Activate();
        Assert.Equal(2, calls);
    }

    [Fact]
    public void SelectorsWrapOrClampAndHandOnTheirValues()
    {
        List<int> range = new List<int>(), toggle = new List<int>(), strings = new List<int>();
        GameContext seen = null;
        MenuScreen menu = null;
        RangeSelectorMenuItem rangeItem = null;
        bool drawsItsString = false;
        bool done = Sdl.Script(game =>
        {
            if (menu == null)
            {
                seen = game;
                menu = new MenuScreen(game, string.Empty, false);
                rangeItem = new RangeSelectorMenuItem(menu, game, "R", true, range.Add);
                rangeItem.FillRange(5, 3);
                menu.AddMenuItem(rangeItem);
                menu.AddMenuItem(new ToggleMenuItem(menu, game, "T", false, toggle.Add));
                MenuStringSelectItem stringItem = new MenuStringSelectItem(menu, game, "S", false, strings.Add);
                stringItem.addString("x");
                stringItem.addString("y");
                menu.AddMenuItem(stringItem);
                menu.SetOpen(true);
                game.titleMenu.SetOpen(false);
            }
            menu.Update(1f / 60f);
        },
            Sdl.Press(Keys.Left), Sdl.Press(Keys.Right), Sdl.Press(Keys.Right), Sdl.Press(Keys.Right),
            Sdl.Do(() => rangeItem.wraps = true), Sdl.Press(Keys.Right), Sdl.Press(Keys.Left),
            Sdl.Press(Keys.Down), Sdl.Press(Keys.Left), Sdl.Press(Keys.Down), Sdl.Press(Keys.Right),
            Sdl.Do(() => drawsItsString = DrawsItsString(seen, menu)));

        Assert.True(done);
        // Range from 5: Left hands on nothing while clamped, two Rights give 6 and 7, and a third
        // gives nothing. Once wraps is set, Right gives 5 and Left gives 7. Then Down and Left
        // move the toggle to 0, and Down and Right move the string item to 1.
        Assert.Equal(new[] { 6, 7, 5, 7 }, range);
        Assert.Equal(new[] { 0 }, toggle);
        Assert.Equal(new[] { 1 }, strings);
        Assert.True(drawsItsString);
    }

    // Unselected items at full size draw their text in white; each must match the text it should show.
    static bool DrawsItsString(GameContext game, MenuScreen menu)
    {
        // Items and reference text are drawn at the same point, so matching pixels mean matching
        // text.
        Vector2 at = new Vector2(640, 360);
        Func<string, Color[]> text = s => Drawn(game, () => game.SuperAlphaBlendDrawString(game.contentLoader.MainFont, at, s, Color.White, 1f));
        ToggleMenuItem toggle = new ToggleMenuItem(menu, game, "T", false, null) { position = at };
        MenuStringSelectItem strings = new MenuStringSelectItem(menu, game, "S", false, null) { position = at };
        strings.addString("x");
        strings.addString("y");
        // A new toggle draws as disabled before any index is set; index 0 draws as enabled.
        bool disabled = Same(Drawn(game, () => toggle.Draw(1f)), text("T:Disabled"));
        toggle.selectedIndex = 0;
        bool enabled = Same(Drawn(game, () => toggle.Draw(1f)), text("T:Enabled"));
        strings.selectedIndex = 1;
        Color[] y = Drawn(game, () => strings.Draw(1f));
        // The last check, that y's drawing differs from "S: x", shows the comparison can tell the
        // two strings apart.
        return disabled && enabled && Same(y, text("S: y")) && !Same(y, text("S: x"));
    }

    static bool Same(Color[] a, Color[] b)
    {
        // SequenceEqual is false when the lengths differ, and otherwise compares every pixel.
        return a.AsSpan().SequenceEqual(b);
    }

    static Color[] Drawn(GameContext game, Action draw)
    {
        // Screen-sized, so every call returns an array of the same length; the using disposes the
        // target after its pixels are copied.
        using (RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, game.screenWidth, game.screenHeight))
        {
            game.GraphicsDevice.SetRenderTarget(target);
            // Cleared to black so that only what draw adds can differ between two calls.
            game.GraphicsDevice.Clear(Color.Black);
            game.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            draw();
            game.spriteBatch.End();
            // Unbound before GetData, which returns later drawing to the back buffer.
            game.GraphicsDevice.SetRenderTarget(null);
            Color[] pixels = new Color[game.screenWidth * game.screenHeight];
            target.GetData(pixels);
            return pixels;
        }
    }
}
