/*
 * Keeps a list of menu entries laid out in a column or a row. It moves a highlighted index through
 * them from one controller's input and, while open, draws black header and footer bands, the title
 * and the entries. Each Add method appends an entry and then recomputes every entry's position in
 * assignPositions, so a later entry shifts the earlier ones. Update runs a black fade-in and
 * fade-out overlay with a completion callback even while the menu is closed, then handles
 * navigation, cancel, slide-in and, for a row, scrolling the highlighted entry to the screen
 * centre. LoadContent must run before Draw, because it creates the one-pixel texture that every
 * band and the overlay are drawn with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNACommon;

public sealed class MenuScreen
{
    /// <summary>
    /// Supplies screen size, input, sprite batch, font and the callbacks that the action entries
    /// are bound to.
    /// </summary>
    GameContext game;

    /// <summary>
    /// Setting it through SetOpen also resets the highlight; assigning it directly skips that.
    /// </summary>
    public bool IsOpen;

    string displayText;
    /// <summary>
    /// Computed in assignPositions 70 pixels above the entries' starting row, and recomputed on
    /// every add.
    /// </summary>
    Microsoft.Xna.Framework.Vector2 titlePosition;
    bool horizontal;//If horizontal is true, entries are laid out in a row and the selected one is kept centred
    List<MenuItem> menuEntries;
    int hovering;//hovering will store the index of the option that is currently being selected in the menu
    public int ItemSpacing;//How much space there is between each selection automatically determined
    public bool IsEnabled;
    public bool IsLocked;
    Texture2D whiteTexture;
    /// <summary>
    /// While isFading, fadeTimer counts up to fadeDuration; isFadingOut then counts it back to
    /// zero; Draw darkens the screen by fadeTimer/fadeDuration through both.
    /// </summary>
    public bool isFading;
    public bool isFadingOut;
    public float fadeTimer;
    public float fadeDuration;
    /// <summary>
    /// Invoked when the fade-in reaches full black, then cleared so it fires once.
    /// </summary>
    public GameContext.Callback OnFadeComplete;
    /// <summary>
    /// Added to every entry's Y in assignPositions, so a change only shows after the next add.
    /// </summary>
    public int verticalOffset;
    /// <summary>
    /// Starts 50 pixels past the right edge and moves left while open; drawHeader derives a footer
    /// position from it.
    /// </summary>
    public int slideX;
    /// <summary>
    /// Reset to zero by SetOpen(true), so the A-press check in Update is skipped on the first
    /// update after opening.
    /// </summary>
    public float scrollElapsed;
    /// <summary>
    /// Reset to zero on each open update and counted back up while closed until it reaches 10.
    /// </summary>
    public float idleTime;
    public Microsoft.Xna.Framework.PlayerIndex ControllerSlot;
    /// <summary>
    /// Called once per B or Start press while open, so both pressed in one frame call it twice.
    /// </summary>
    public GameContext.Callback OnCancel;
    /// <summary>
    /// When false, slideX is pinned off-screen every update and drawHeader skips the translucent
    /// footer band.
    /// </summary>
    public bool UsesSlideIn = true;
    public MenuScreen(GameContext context, string text, bool horiz)
    {
        game = context;//We need to know about the game context so we can draw and find out about the screenWidth and screenHeight
        horizontal = horiz;//Keep track of our central display mode
        hovering = 0;//we default hovering to zero
        // Row menus use a smaller spacing because assignPositions multiplies it by half of each
        // entry's text length, not by one per entry.
        if (!horiz)
            ItemSpacing = 70;
        else
            ItemSpacing = 50;
        displayText = text;//Store the text to display at title position
        // Starts at the value where the closed branch of Update stops counting.
        idleTime = 10;
        menuEntries = new List<MenuItem>();
    }
    public void LoadContent()
    {
        // A 1x1 white texture, stretched and tinted by the sprite batch, draws every solid band
        // and the fade overlay.
        whiteTexture = new Texture2D(game.graphics.GraphicsDevice, 1, 1, true, SurfaceFormat.Color);
        Microsoft.Xna.Framework.Color[] colors = new Color[1];
        colors[0] = Microsoft.Xna.Framework.Color.White;
        whiteTexture.SetData<Microsoft.Xna.Framework.Color>(colors);
        slideX = game.screenWidth + 50;
    }
    public void SetOpen(bool open)
    {
        // Only a change from closed to open resets the highlight and scrollElapsed; calling it on
        // an open menu keeps the current selection.
        if (IsOpen != open)
        {
            if (open)
            {
                hovering = 0;
                int i = 0;
                scrollElapsed = 0;
                foreach (MenuItem entry in menuEntries)
                {
                    entry.SetSelected(i == hovering);
                    i++;
                }
            }
        }
        IsOpen = open;
    }
    public void AddItem(string name)
    {
        // The first entry added is created selected, matching hovering starting at 0.
        menuEntries.Add(new MenuItem(this, game, name, menuEntries.Count() == 0));
        assignPositions();
    }
    /// <summary>
    /// Takes an entry that is already built, so the caller decides its initial selected flag.
    /// </summary>
    internal void AddMenuItem(MenuItem entry)
    {
        menuEntries.Add(entry);
        assignPositions();
    }
    public void AddToggleItem(string name)
    {
        menuEntries.Add(new ToggleMenuItem(this, game, name, menuEntries.Count() == 0, null));
        assignPositions();
    }
    /// <summary>
    /// If called during a fade-out, that fade-out still runs to zero first, because Update checks
    /// isFadingOut before isFading.
    /// </summary>
    public void FadeIn(float duration, GameContext.Callback callback)
    {
        isFading = true;
        fadeDuration = duration;
        OnFadeComplete = callback;
    }
    public void Update(float elapsed)
    {
        // Fades advance before the IsOpen check, so a fade and its callback run even while the
        // menu is closed.
        if (isFadingOut)
        {
            fadeTimer -= elapsed;
            if (fadeTimer < 0)
            {
                fadeTimer = 0;
                isFadingOut = false;
            }
        }
        else if (isFading)
        {
            fadeTimer += elapsed;
            // Example: a duration of 0.5 with 1/60 s steps ends after about 30 updates; the timer
            // is clamped to 0.5 and the fade-out starts at the same rate.
            if (fadeTimer > fadeDuration)
            {
                fadeTimer = fadeDuration;
                isFading = false;
                isFadingOut = true;
                if (OnFadeComplete != null)
                {
                    OnFadeComplete();
                    OnFadeComplete = null;
                }
            }
        }
        // A closed menu reads no input, and its slide-in and selection stay where they are.
        if (!IsOpen)
        {
            if (idleTime < 10)
                idleTime += elapsed;

            return;
        }
        // Only one direction per frame is taken; Right or Down is checked first and wins if both
        // are pressed.
        if (horizontal)
        {
            if (game.inputController.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.Right, (int)ControllerSlot))
                this.hovering += 1;
            else if (game.inputController.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.Left, (int)ControllerSlot))
                this.hovering -= 1;
        }
        else
        {
            if (game.inputController.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.Down, (int)ControllerSlot))
                this.hovering += 1;
            else if (game.inputController.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.Up, (int)ControllerSlot))
                this.hovering -= 1;
        }
        if (game.inputController.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.B, (int)ControllerSlot))
        {
            if (OnCancel != null)
                OnCancel();
        }
        if (game.inputController.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.Start, (int)ControllerSlot))
        {
            if (OnCancel != null)
                OnCancel();
        }
        // The step is truncated to whole pixels: at 1/60 s, 150 * elapsed is 2.5 and becomes 2, so
        // the band moves about 120 pixels per second.
        if (UsesSlideIn)
            slideX -= (int)(150 * elapsed);
        else
            slideX = game.screenWidth + 50;
        // Once the menu has been open past its first update, an A press ends Update early,
        // skipping clamping, entry animation and scrolling.
        if (scrollElapsed > 0)
        {
            if (game.inputController.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.A, (int)ControllerSlot))
                return;
            game.inputController.wasButtonPressed(XNAInputController.XNAInputData.InputDataButtons.B, (int)ControllerSlot);
        }
        // A row stops at its ends while a column wraps: with 4 entries, Down on the last gives 4,
        // which becomes 0, and Up on the first gives -1, which becomes 3.
        if (this.hovering >= menuEntries.Count())
        {
            if (horizontal)
                hovering = menuEntries.Count() - 1;
            else
                hovering = 0;
        }
        if (hovering < 0)
        {
            if (horizontal)
                hovering = 0;
            else
                hovering = menuEntries.Count() - 1;
        }
        int i = 0;
        foreach (MenuItem entry in menuEntries)
        {
            // Each entry is told on every frame whether it is the highlighted one.
            entry.Animate(elapsed, i == hovering);
            i += 1;
        }
        float xMove;
        // All entries slide together at up to 1500 pixels per second until the highlighted one
        // sits at half the screen width; from X 600 with centre 640 and 1/60 s steps, one step
        // moves 25 and the next is cut to 15.
        if (horizontal)
        {
            xMove = 0;
            if (menuEntries[hovering].position.X < game.screenWidth / 2)
            {
                xMove = 1500 * elapsed;
                if (menuEntries[hovering].position.X + xMove > game.screenWidth / 2)
                    xMove = game.screenWidth / 2 - menuEntries[hovering].position.X;
            }
            else if (menuEntries[hovering].position.X > game.screenWidth / 2)
            {
                xMove = -1500 * elapsed;
                if (menuEntries[hovering].position.X + xMove < game.screenWidth / 2)
                    xMove = game.screenWidth / 2 - menuEntries[hovering].position.X;
            }

            foreach (MenuItem entry in menuEntries)
                entry.position.X += xMove;
        }
        // Reached only while open and without the early A return, so idleTime stays at zero while
        // the menu is in use.
        idleTime = 0;
        scrollElapsed += elapsed;
    }

    public void Reset()
    {
    }
    public void Draw()
    {
        // Issues only sprite batch Draw calls, so it must run between the caller's Begin and End.
        if (IsOpen)
        {
            drawHeader(1f);
            game.SuperAlphaBlendDrawString(game.contentLoader.MainFont, titlePosition, displayText, Color.White, 1f);
            foreach (MenuItem entry in menuEntries)
                entry.Draw(1f);
        }
        // Drawn whenever fadeTimer is positive, open or not; for example 0.25 of a 0.5 fade gives
        // alpha 127.
        if (fadeTimer > 0)
        {
            Color fade = Color.Black;
            fade.A = (byte)(255 * (fadeTimer / fadeDuration));
            game.spriteBatch.Draw(whiteTexture, new Rectangle(0, 0, game.screenWidth, game.screenHeight), fade);
        }
    }
    /// <summary>
    /// prog slides the bands in: at 1 they sit in place, and at 0 the top band lies above the
    /// screen and the bottom bands below it.
    /// </summary>
    private void drawHeader(float prog)
    {
        // With screen height 720: the top band covers 0 to 120, the half-transparent footer covers
        // 600 to 640 and the black bottom band covers 640 to 720.
        int height = game.screenHeight / 6;
        int shadowHeight = game.screenHeight / 9;
        Rectangle rect = new Rectangle(0, (-height) + (int)(height * prog), game.screenWidth, height);
        game.spriteBatch.Draw(whiteTexture, rect, Color.Black);
        if (UsesSlideIn)
        {
            Color colfooter = Color.Black;
            colfooter.A = 127;
            Rectangle rectfooter = new Rectangle(
                0,
                height - (int)(height * prog) + game.screenHeight - height,
            game.screenWidth,
                height - shadowHeight);

            game.spriteBatch.Draw(whiteTexture, rectfooter, colfooter);
            Color textCol = Color.White;
            textCol.A = (byte)(255 * prog);
            Vector2 foot = new Vector2(slideX, 25 + game.screenHeight - height + shadowHeight - (int)(shadowHeight * prog));
        }
        Rectangle rectbottom = new Rectangle(0, shadowHeight - (int)(shadowHeight * prog) + game.screenHeight - shadowHeight, game.screenWidth, shadowHeight);
        game.spriteBatch.Draw(whiteTexture, rectbottom, Color.Black);
    }
    private void assignPositions()
    {
        if (!horizontal)//IF we are a vertically orientated menu
        {
            int drawX = game.screenWidth / 2;//The X axis can stay the same
            // Integer halves centre the column: at height 720 with 5 entries and spacing 70, 5/2
            // is 2, so entries run from 220 to 500.
            int drawY = verticalOffset + game.screenHeight / 2 - (menuEntries.Count / 2) * ItemSpacing;
            titlePosition = new Vector2(drawX, drawY - 70);//We work out where we want the Title to be

            foreach (MenuItem entry in menuEntries)
            {

                entry.SetPosition(new Vector2(drawX, drawY));
                drawY += ItemSpacing;
            }
        }
        else//Do the same thing but for horizontal orientation
        {
            // Each entry gets a slot in proportion to its text length and is placed in the slot's
            // middle; with spacing 50, an 8-character name advances 200 before its position and
            // 200 after.
            int drawUntilX = game.screenWidth / 2 - menuEntries.Count / 2 * ItemSpacing;
            // Rows sit one sixth of the screen height above the bottom edge.
            int drawY = verticalOffset + game.screenHeight - (game.screenHeight / 6);
            titlePosition = new Vector2(drawUntilX, drawY - 70);
            foreach (MenuItem entry in menuEntries)
            {
                drawUntilX += (entry.Text.Length / 2) * ItemSpacing;
                entry.SetPosition(new Vector2(drawUntilX, drawY));
                drawUntilX += (entry.Text.Length / 2) * ItemSpacing;
            }
        }
    }
    /// <summary>
    /// Builds an action entry bound to game.doStartFight, with useTransition and closeOnActivate
    /// both set.
    /// </summary>
    public void AddStartFightItem(string text)
    {
        ActionMenuItem entry = new ActionMenuItem(this, game, text, menuEntries.Count() == 0, new GameContext.Callback(game.doStartFight));
        entry.useTransition = true;
        entry.closeOnActivate = true;
        menuEntries.Add(entry);
        assignPositions();
    }
    /// <summary>
    /// Same pattern, bound to game.doResetRecords.
    /// </summary>
    public void AddResetRecordsItem(string text)
    {
        ActionMenuItem entry = new ActionMenuItem(this, game, text, menuEntries.Count() == 0, new GameContext.Callback(game.doResetRecords));
        entry.useTransition = true;
        entry.closeOnActivate = true;
        menuEntries.Add(entry);
        assignPositions();
    }
    /// <summary>
    /// Same pattern, bound to game.doRestart.
    /// </summary>
    public void AddBackItem(string text)
    {
        ActionMenuItem entry = new ActionMenuItem(this, game, text, menuEntries.Count() == 0, new GameContext.Callback(game.doRestart));
        entry.useTransition = true;
        entry.closeOnActivate = true;
        menuEntries.Add(entry);
        assignPositions();
    }
    /// <summary>
    /// Unlike the other action entries, this one leaves closeOnActivate unset.
    /// </summary>
    public void AddExitItem(string text)
    {
        ActionMenuItem entry = new ActionMenuItem(this, game, text, menuEntries.Count() == 0, new GameContext.Callback(game.doSaveAndQuit));
        entry.useTransition = true;
        menuEntries.Add(entry);
        assignPositions();
    }
}
