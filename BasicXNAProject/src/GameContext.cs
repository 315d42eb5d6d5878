/*
 * The game's main class. It creates every part of the game, loads the intro assets and starts the
 * loading sequence, then runs its screens in turn: loading, the name prompt on a first run, the title
 * menu, the boss fight and the after-fight menu. Each frame it reads the input, lets the save manager
 * load or save, and updates and draws the menus, whose fades run even while they are closed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BasicXNAProject;
using XNACommon;

public sealed class GameContext : Game
{
    public delegate void Callback();
    public delegate void MenuOptionCallBack(int value);

    public struct BossRankingInfo
    {
        public int mnNumScoresBelow;
        public int mnNumScoresCompared;
        public float mrBossRank;
        public float mrPercentile;
        public float mrScore;
        public string mstrBossFighterName;
    }

    public enum GameEvent
    {
        IntroEnterBossFight,
        BossSpecialAbility,
        HardModeArchweldRage,
        TankStruggling
    }

    enum Screen
    {
        Loading,
        NameEntry,
        Menus,
        Fight
    }

    public GraphicsDeviceManager graphics;
    public int screenWidth = 1280;
    public int screenHeight = 720;
    public SpriteBatch spriteBatch;
    public ContentLoader contentLoader;
    public XNAUVCoord uvCoord;
    public PG2DParticleSystem tintedParticles;
    public PG2DParticleSystem streakParticles;
    public PG2DParticleSystem smokeParticles;
    public PG2DParticleSystem particleEngine;
    public HighScoreManager highScoreManager;
    public ResourceTable resourceTable;
    public Random random;
    public BoardController boardController;
    public Tweener tweener;
    public BossController boss;
    public Encounter encounter;
    public string statusLine = string.Empty;
    public int selectedBoss;
    public SaveGameManager saveGameManager;
    public bool hardMode;
    public int gameRunning;
    public float attackCooldown;
    public XNAInputController inputController;
    public TexturedParticlePool texturedParticles;

    public MenuScreen titleMenu;
    public MenuScreen endMenu;
    ParticlePool trails;
    Screen screen;
    /// <summary>
    /// One flag per GameEvent, indexed by the event's numeric value, so the length must match the
    /// enum's four members.
    /// </summary>
    bool[] eventsSeen = new bool[4];
    bool quitRequested;
    Texture2D whitePixel;

    public GameContext()
    {
        graphics = new GraphicsDeviceManager(this);
        graphics.PreferredBackBufferWidth = screenWidth;
        graphics.PreferredBackBufferHeight = screenHeight;
        IsFixedTimeStep = true;
        // With a fixed 60 Hz step, the elapsed seconds passed to every Update are normally about
        // 1/60.
        TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 60.0);
        Content = new PlaceholderContentManager(Services, "Content");
    }

    protected override void Initialize()
    {
        XNALog.Init();
        random = new Random();
        uvCoord = new XNAUVCoord();
        contentLoader = new ContentLoader(this);
        inputController = new XNAInputController();
        highScoreManager = new HighScoreManager(this);
        saveGameManager = new SaveGameManager(this);
        // Runs after the save data loads and only writes the record count to the log.
        saveGameManager.mPostLoadCallback = () => XNALog.debug("Records loaded: " + saveGameManager.GetNumScores() + "\n");
        saveGameManager.SetActivePlayer(PlayerIndex.One);
        // This only requests the load, after the active player is set. The manager's Update is
        // then called each frame from Update.
        saveGameManager.RequestLoadGameData();
        resourceTable = new ResourceTable(this);
        boss = new BossController(this);
        encounter = new Encounter(this);
        boardController = new BoardController(this);
        tweener = new Tweener();
        texturedParticles = new TexturedParticlePool(this);
        trails = new ParticlePool(this);

        titleMenu = new MenuScreen(this, string.Empty, false);
        titleMenu.AddStartFightItem(ContentLoader.MenuOption.StoryMode.ToString());
        // The selector's callback stores the chosen index in selectedBoss, which doStartFight and
        // DrawRecords read.
        RangeSelectorMenuItem bossItem = new RangeSelectorMenuItem(titleMenu, this, "Boss", false, value => selectedBoss = value);
        bossItem.FillRange(0, (int)BossController.BossId.eNumMonsters);
        titleMenu.AddMenuItem(bossItem);
        // SetDifficulty receives the string's index. Adding Normal and then Hard makes index 1
        // mean hard mode.
        MenuStringSelectItem difficultyItem = new MenuStringSelectItem(titleMenu, this, "Difficulty", false, SetDifficulty);
        difficultyItem.addString("Normal");
        difficultyItem.addString("Hard");
        titleMenu.AddMenuItem(difficultyItem);
        titleMenu.AddResetRecordsItem("ResetRecords");
        titleMenu.AddExitItem(ContentLoader.MenuOption.AbandonQuest.ToString());

        endMenu = new MenuScreen(this, string.Empty, false);
        endMenu.AddStartFightItem("FightAgain");
        endMenu.AddBackItem("Title");
        // In XNA, base.Initialize calls LoadContent, so the menus built above exist before their
        // LoadContent runs there.
        base.Initialize();
    }

    protected override void LoadContent()
    {
        spriteBatch = new SpriteBatch(GraphicsDevice);
        // A 1x1 white texture that DrawFight and HighlightBar stretch and tint to draw solid
        // rectangles.
        whitePixel = new Texture2D(GraphicsDevice, 1, 1);
        whitePixel.SetData(new[] { Color.White });
        contentLoader.LoadIntroAssets();
        tintedParticles = new PG2DParticleSystem();
        streakParticles = new PG2DParticleSystem();
        smokeParticles = new PG2DParticleSystem();
        particleEngine = new PG2DParticleSystem();
        tintedParticles.InitWithThreading(this, GraphicsDevice.Viewport.AspectRatio, Content, spriteBatch, 1024, "tintedParticles");
        streakParticles.InitWithThreading(this, GraphicsDevice.Viewport.AspectRatio, Content, spriteBatch, 1024, "streakParticles");
        smokeParticles.InitWithThreading(this, GraphicsDevice.Viewport.AspectRatio, Content, spriteBatch, 1024, "smokeParticles");
        particleEngine.InitWithThreading(this, GraphicsDevice.Viewport.AspectRatio, Content, spriteBatch, 2048, "particleEngine");
        titleMenu.LoadContent();
        endMenu.LoadContent();
        // The loading thread starts last, after the sprite batch, the particle systems and the
        // menus' content are ready.
        contentLoader.StartSequenceThread();
    }

    protected override void Update(GameTime gameTime)
    {
        // Seconds since the last frame; every subsystem below gets the same value.
        float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
        inputController.Update();
        saveGameManager.Update();
        // Quitting waits until no save is requested and no saving thread remains, so the save
        // started by doSaveAndQuit can finish before Exit.
        if (quitRequested && !saveGameManager.mbSaveRequested && saveGameManager.mSavingThread == null)
            Exit();

        // Loading becomes NameEntry once the loader reports completion. NameEntry becomes Menus as
        // soon as a player name exists, so a name loaded from disk skips the prompt in that same
        // frame.
        if (screen == Screen.Loading && contentLoader.IsLoadComplete)
            screen = Screen.NameEntry;
        if (screen == Screen.NameEntry)
        {
            // Keys are read only while no name is set; ProcessKeys sets playerName when Enter is
            // pressed.
            if (highScoreManager.playerName.Length == 0)
                highScoreManager.HandleKeyboard();
            // A newly accepted name is written to disk, and then the save manager's active player
            // is set again.
            if (highScoreManager.isDirty)
            {
                highScoreManager.SaveIfDirty();
                saveGameManager.SetActivePlayer(PlayerIndex.One);
            }
            if (highScoreManager.playerName.Length > 0)
            {
                screen = Screen.Menus;
                titleMenu.SetOpen(true);
            }
        }
        else if (screen == Screen.Menus)
        {
            // While the title menu is open, about one frame in 30 spawns a trail from a random
            // point on the bottom edge to a random point on the top edge.
            if (titleMenu.IsOpen && random.Next(0, 30) == 0)
                trails.Spawn(new Vector2(random.Next(0, screenWidth), screenHeight), new Vector2(random.Next(0, screenWidth), 0f), 2f, new Vector4(1f, 0.6f, 0.2f, 1f));
            trails.Update(elapsed);
        }
        else if (screen == Screen.Fight)
        {
            UpdateFight(elapsed);
        }

        // The four particle systems are neither updated nor rendered while loading.
        if (screen != Screen.Loading)
        {
            tintedParticles.UpdateAsync(elapsed);
            streakParticles.UpdateAsync(elapsed);
            smokeParticles.UpdateAsync(elapsed);
            particleEngine.UpdateAsync(elapsed);
        }
        titleMenu.Update(elapsed);
        endMenu.Update(elapsed);
        base.Update(gameTime);
    }

    void UpdateFight(float elapsed)
    {
        // While the chosen boss is still loading, nothing in the fight is updated and the end
        // checks are skipped.
        if (contentLoader.IsBossLoading)
            return;
        boss.Update(elapsed);
        encounter.Update(elapsed);
        texturedParticles.Update(elapsed);
        bool bossDead = boss.IsDead();
        // The fight continues while the boss lives and at least one tank is alive.
        if (!bossDead && encounter.HasLivingTank())
            return;
        // Only a boss kill saves and requests a score sync; losing all tanks just returns to the
        // menus with the end menu open.
        if (bossDead)
        {
            saveGameManager.RequestSaveGameData();
            highScoreManager.RequestSync();
        }
        gameRunning = 0;
        screen = Screen.Menus;
        endMenu.SetOpen(true);
    }

    protected override void Draw(GameTime gameTime)
    {
        GraphicsDevice.Clear(Color.Black);
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        // The first sprite batch draws the screen's main content. The loader's status text is
        // shown both while loading and while a fight waits for its boss.
        if (screen == Screen.NameEntry)
            highScoreManager.DrawPrompt(spriteBatch);
        else if (screen == Screen.Fight && !contentLoader.IsBossLoading)
            DrawFight();
        else if (screen == Screen.Loading || screen == Screen.Fight)
            SuperAlphaBlendDrawString(contentLoader.MainFont, new Vector2(screenWidth / 2, screenHeight / 2), contentLoader.StatusText, Color.White, 1f);
        spriteBatch.End();

        // Particles are rendered between the two sprite batches, so they are drawn after the board
        // and before the status line and menus.
        if (screen != Screen.Loading)
        {
            tintedParticles.Render(BlendState.NonPremultiplied, 1f, Vector2.Zero);
            streakParticles.Render(BlendState.NonPremultiplied, 1f, Vector2.Zero);
            smokeParticles.Render(BlendState.NonPremultiplied, 1f, Vector2.Zero);
            particleEngine.Render(BlendState.NonPremultiplied, 1f, Vector2.Zero);
        }

        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        // The status line, which ShowHint sets, is centred 24 px above the bottom edge.
        if (screen == Screen.Fight && !contentLoader.IsBossLoading)
            SuperAlphaBlendDrawString(contentLoader.MainFont, new Vector2(screenWidth / 2, screenHeight - 24), statusLine, Color.White, 0.8f);
        if (titleMenu.IsOpen)
            DrawRecords();
        titleMenu.Draw();
        endMenu.Draw();
        spriteBatch.End();
        if (titleMenu.IsOpen)
            contentLoader.DrawSparkles();
        base.Draw(gameTime);
    }

    void DrawFight()
    {
        GameBoard board = boardController.GetBoard();
        for (int x = 0; x < board.BoardSize; x++)
            for (int y = 0; y < board.BoardSize; y++)
            {
                Tile tile = board.tiles[x, y];
                // Skulls are dark red, healing potions are green and gems are steel blue.
                Color tint = tile.kind == Tile.TileType.Skull ? Color.DarkRed : tile.kind == Tile.TileType.HealingPotion ? Color.Green : Color.SteelBlue;
                // Each 68-px square is inset 2 px inside its 72-px cell, which leaves a 4-px gap
                // between neighbours.
                spriteBatch.Draw(whitePixel, new Rectangle((int)tile.Position.X + 2, (int)tile.Position.Y + 2, 68, 68), tint);
            }
        boss.Draw();
        encounter.Draw();
        boss.DrawAbilityIcons();
        texturedParticles.Draw();
    }

    void DrawRecords()
    {
        // Every frame the title menu is open, this fetches the summary for the selected boss and
        // difficulty and rebuilds the ranking list shown beneath it.
        BossRankingInfo info = saveGameManager.GetBossRankingInfo(selectedBoss, hardMode);
        saveGameManager.BuildBossRankingList(selectedBoss, hardMode);
        string line = (BossController.BossId)selectedBoss + (hardMode ? " (hard)" : string.Empty);
        // A best score of 999 or more counts as no record, so only the boss name is shown.
        // Otherwise the rank is mnNumScoresBelow plus one out of mnNumScoresCompared. For example,
        // 2 and 10 show 3/10, and a percentile of 0.75 shows 75.
        if (info.mrScore < 999f)
            line += "  best " + info.mrScore.ToString("0.0") + "s  rank " + (info.mnNumScoresBelow + 1) + "/" + info.mnNumScoresCompared + "  percentile " + (info.mrPercentile * 100f).ToString("0");
        Vector2 position = new Vector2(screenWidth / 2, screenHeight - 180);
        SuperAlphaBlendDrawString(contentLoader.MainFont, position, line, Color.Yellow, 0.8f);
        // At most the first three entries are listed, 26 px apart.
        for (int i = 0; i < saveGameManager.mBossRankingList.Count && i < 3; i++)
        {
            position.Y += 26;
            SuperAlphaBlendDrawString(contentLoader.MainFont, position, (i + 1) + ". " + saveGameManager.mBossRankingList[i].mName + "  " + saveGameManager.mBossRankingList[i].mDefeatTime.ToString("0.0") + "s", Color.White, 0.7f);
        }
    }

    void SetDifficulty(int index)
    {
        // Index 1 means Hard; any other index selects the normal monster set.
        hardMode = index == 1;
        if (hardMode)
            boss.SelectHardMonsters();
        else
            boss.SelectNormalMonsters();
    }

    /// <summary>
    /// Shows a hint the first time an event comes: the log gets it and the status line shows its name.
    /// </summary>
    public void ShowHint(GameEvent gameEvent)
    {
        // Each event is shown at most once per run, because its flag is never cleared.
        if (eventsSeen[(int)gameEvent])
            return;
        eventsSeen[(int)gameEvent] = true;
        XNALog.debug("Hint: " + gameEvent + "\n");
        statusLine = gameEvent.ToString();
    }

    /// <summary>
    /// Draws a 2-pixel outline in color around the filled part of a bar.
    /// </summary>
    public void HighlightBar(float ratio, int height, int x, int width, int y, Color color)
    {
        // Only the outline is drawn, and height comes before x, width and y in the parameters. For
        // example, ratio 0.5 with width 170 at x 139 gives filled 85, and the right edge strip
        // starts at x 222.
        int filled = (int)(width * ratio);
        spriteBatch.Draw(whitePixel, new Rectangle(x, y, filled, 2), color);
        spriteBatch.Draw(whitePixel, new Rectangle(x, y + height - 2, filled, 2), color);
        spriteBatch.Draw(whitePixel, new Rectangle(x, y, 2, height), color);
        spriteBatch.Draw(whitePixel, new Rectangle(x + filled - 2, y, 2, height), color);
    }

    /// <summary>
    /// Called by ContentLoader.LoadSequence, on its thread, when the intro and title assets are in.
    /// </summary>
    public void OnLoadSequenceDone()
    {
        contentLoader.BeginRosterLoad();
        contentLoader.LoadSoundAssets();
        contentLoader.LoadUiAssets();
        contentLoader.BeginTitleLoad();
    }

    public void SuperAlphaBlendDrawString(SpriteFont font, Vector2 position, string text, Color color, float scale)
    {
        // Using half the measured size as the origin centres the text on position at any scale.
        Vector2 origin = font.MeasureString(text) / 2f;
        spriteBatch.DrawString(font, text, position, color, 0f, origin, scale, SpriteEffects.None, 0f);
    }

    public void doStartFight()
    {
        // The boss load is only begun here. UpdateFight and Draw hold the fight until
        // IsBossLoading clears.
        contentLoader.BeginBossLoad((BossController.BossId)selectedBoss);
        encounter.Reset();
        boss.SelectMonster(selectedBoss);
        gameRunning = 1;
        statusLine = string.Empty;
        screen = Screen.Fight;
    }

    public void doRestart()
    {
        titleMenu.SetOpen(true);
    }

    public void doResetRecords()
    {
        // Clears the records, then requests a save so the cleared state is written, and reopens
        // the title menu.
        saveGameManager.ResetData();
        saveGameManager.RequestSaveGameData();
        titleMenu.SetOpen(true);
    }

    public void doSaveAndQuit()
    {
        saveGameManager.RequestSaveGameData();
        // The actual Exit happens in Update once the requested save has finished.
        quitRequested = true;
    }

    protected override void OnExiting(object sender, ExitingEventArgs args)
    {
        // The log is closed after the base handler, which raises the Exiting event to subscribers
        // such as HighScoreManager.
        base.OnExiting(sender, args);
        XNALog.Close();
    }
}
