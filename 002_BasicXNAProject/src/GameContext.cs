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
    public SpriteBatch el;
    public ContentLoader em;
    public XNAUVCoord en;
    public PG2DParticleSystem eo;
    public PG2DParticleSystem ep;
    public PG2DParticleSystem eq;
    public PG2DParticleSystem er;
    public HighScoreManager es;
    public ResourceTable fa;
    public Random fu;
    public BoardController fy;
    public p fz;
    public BossController ga;
    public Encounter gb;
    public string gf = string.Empty;
    public int gg;
    public SaveGameManager gk;
    public bool gq;
    public int gameRunning;
    public float attackCooldown;
    public XNAInputController inputController;
    public TexturedParticlePool sound;

    public MenuScreen titleMenu;
    public MenuScreen endMenu;
    ParticlePool trails;
    Screen screen;
    bool[] eventsSeen = new bool[4];
    bool quitRequested;
    Texture2D whitePixel;

    public GameContext()
    {
        graphics = new GraphicsDeviceManager(this);
        graphics.PreferredBackBufferWidth = screenWidth;
        graphics.PreferredBackBufferHeight = screenHeight;
        IsFixedTimeStep = true;
        TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 60.0);
        Content = new PlaceholderContentManager(Services, "Content");
    }

    protected override void Initialize()
    {
        XNALog.Init();
        fu = new Random();
        en = new XNAUVCoord();
        em = new ContentLoader(this);
        inputController = new XNAInputController();
        es = new HighScoreManager(this);
        gk = new SaveGameManager(this);
        gk.mPostLoadCallback = () => XNALog.debug("Records loaded: " + gk.GetNumScores() + "\n");
        gk.SetActivePlayer(PlayerIndex.One);
        gk.RequestLoadGameData();
        fa = new ResourceTable(this);
        ga = new BossController(this);
        gb = new Encounter(this);
        fy = new BoardController(this);
        fz = new p();
        sound = new TexturedParticlePool(this);
        trails = new ParticlePool(this);

        titleMenu = new MenuScreen(this, string.Empty, false);
        titleMenu.AddActionItem(ContentLoader.MenuOption.StoryMode.ToString());
        RangeSelectorMenuItem bossItem = new RangeSelectorMenuItem(titleMenu, this, "Boss", false, value => gg = value);
        bossItem.FillRange(0, (int)BossController.BossId.eNumMonsters);
        titleMenu.AddMenuItem(bossItem);
        MenuStringSelectItem difficultyItem = new MenuStringSelectItem(titleMenu, this, "Difficulty", false, SetDifficulty);
        difficultyItem.addString("Normal");
        difficultyItem.addString("Hard");
        titleMenu.AddMenuItem(difficultyItem);
        titleMenu.AddOptionItem("ResetRecords");
        titleMenu.AddExitItem(ContentLoader.MenuOption.AbandonQuest.ToString());

        endMenu = new MenuScreen(this, string.Empty, false);
        endMenu.AddActionItem("FightAgain");
        endMenu.AddBackItem("Title");
        base.Initialize();
    }

    protected override void LoadContent()
    {
        el = new SpriteBatch(GraphicsDevice);
        whitePixel = new Texture2D(GraphicsDevice, 1, 1);
        whitePixel.SetData(new[] { Color.White });
        em.LoadIntroAssets();
        eo = new PG2DParticleSystem();
        ep = new PG2DParticleSystem();
        eq = new PG2DParticleSystem();
        er = new PG2DParticleSystem();
        eo.InitWithThreading(this, GraphicsDevice.Viewport.AspectRatio, Content, el, 1024, "eo");
        ep.InitWithThreading(this, GraphicsDevice.Viewport.AspectRatio, Content, el, 1024, "ep");
        eq.InitWithThreading(this, GraphicsDevice.Viewport.AspectRatio, Content, el, 1024, "eq");
        er.InitWithThreading(this, GraphicsDevice.Viewport.AspectRatio, Content, el, 2048, "er");
        titleMenu.LoadContent();
        endMenu.LoadContent();
        em.StartSequenceThread();
    }

    protected override void Update(GameTime gameTime)
    {
        float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
        inputController.Update();
        gk.Update();
        if (quitRequested && !gk.mbSaveRequested && gk.mSavingThread == null)
            Exit();

        if (screen == Screen.Loading && em.IsLoadComplete)
            screen = Screen.NameEntry;
        if (screen == Screen.NameEntry)
        {
            if (es.playerName.Length == 0)
                es.HandleKeyboard();
            if (es.isDirty)
            {
                es.SaveIfDirty();
                gk.SetActivePlayer(PlayerIndex.One);
            }
            if (es.playerName.Length > 0)
            {
                screen = Screen.Menus;
                titleMenu.SetOpen(true);
            }
        }
        else if (screen == Screen.Menus)
        {
            if (titleMenu.IsOpen && fu.Next(0, 30) == 0)
                trails.Spawn(new Vector2(fu.Next(0, screenWidth), screenHeight), new Vector2(fu.Next(0, screenWidth), 0f), 2f, new Vector4(1f, 0.6f, 0.2f, 1f));
            trails.Update(elapsed);
        }
        else if (screen == Screen.Fight)
        {
            UpdateFight(elapsed);
        }

        if (screen != Screen.Loading)
        {
            eo.UpdateAsync(elapsed);
            ep.UpdateAsync(elapsed);
            eq.UpdateAsync(elapsed);
            er.UpdateAsync(elapsed);
        }
        titleMenu.Update(elapsed);
        endMenu.Update(elapsed);
        base.Update(gameTime);
    }

    void UpdateFight(float elapsed)
    {
        if (em.IsBossLoading)
            return;
        ga.Update(elapsed);
        gb.Update(elapsed);
        sound.Update(elapsed);
        bool bossDead = ga.IsDead();
        if (!bossDead && gb.HasActiveJumper())
            return;
        if (bossDead)
        {
            gk.RequestSaveGameData();
            es.RequestSync();
        }
        gameRunning = 0;
        screen = Screen.Menus;
        endMenu.SetOpen(true);
    }

    protected override void Draw(GameTime gameTime)
    {
        GraphicsDevice.Clear(Color.Black);
        el.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        if (screen == Screen.NameEntry)
            es.DrawPrompt(el);
        else if (screen == Screen.Fight && !em.IsBossLoading)
            DrawFight();
        else if (screen == Screen.Loading || screen == Screen.Fight)
            SuperAlphaBlendDrawString(em.MainFont, new Vector2(screenWidth / 2, screenHeight / 2), em.StatusText, Color.White, 1f);
        el.End();

        if (screen != Screen.Loading)
        {
            eo.Render(BlendState.NonPremultiplied, 1f, Vector2.Zero);
            ep.Render(BlendState.NonPremultiplied, 1f, Vector2.Zero);
            eq.Render(BlendState.NonPremultiplied, 1f, Vector2.Zero);
            er.Render(BlendState.NonPremultiplied, 1f, Vector2.Zero);
        }

        el.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        if (screen == Screen.Fight && !em.IsBossLoading)
            SuperAlphaBlendDrawString(em.MainFont, new Vector2(screenWidth / 2, screenHeight - 24), gf, Color.White, 0.8f);
        if (titleMenu.IsOpen)
            DrawRecords();
        titleMenu.Draw();
        endMenu.Draw();
        el.End();
        if (titleMenu.IsOpen)
            em.DrawSparkles();
        base.Draw(gameTime);
    }

    void DrawFight()
    {
        GameBoard board = fy.nx();
        for (int x = 0; x < board.BoardSize; x++)
            for (int y = 0; y < board.BoardSize; y++)
            {
                Tile tile = board.tiles[x, y];
                Color tint = tile.kind == Tile.TileType.Skull ? Color.DarkRed : tile.kind == Tile.TileType.HealingPotion ? Color.Green : Color.SteelBlue;
                el.Draw(whitePixel, new Rectangle((int)tile.Position.X + 2, (int)tile.Position.Y + 2, 68, 68), tint);
            }
        ga.Draw();
        gb.Draw();
        ga.DrawAbilityIcons();
        sound.Draw();
    }

    void DrawRecords()
    {
        BossRankingInfo info = gk.GetBossRankingInfo(gg, gq);
        gk.BuildBossRankingList(gg, gq);
        string line = (BossController.BossId)gg + (gq ? " (hard)" : string.Empty);
        if (info.mrScore < 999f)
            line += "  best " + info.mrScore.ToString("0.0") + "s  rank " + (info.mnNumScoresBelow + 1) + "/" + info.mnNumScoresCompared + "  percentile " + (info.mrPercentile * 100f).ToString("0");
        Vector2 position = new Vector2(screenWidth / 2, screenHeight - 180);
        SuperAlphaBlendDrawString(em.MainFont, position, line, Color.Yellow, 0.8f);
        for (int i = 0; i < gk.mBossRankingList.Count && i < 3; i++)
        {
            position.Y += 26;
            SuperAlphaBlendDrawString(em.MainFont, position, (i + 1) + ". " + gk.mBossRankingList[i].mName + "  " + gk.mBossRankingList[i].mDefeatTime.ToString("0.0") + "s", Color.White, 0.7f);
        }
    }

    void SetDifficulty(int index)
    {
        gq = index == 1;
        if (gq)
            ga.SelectHardMonsters();
        else
            ga.SelectNormalMonsters();
    }

    /// <summary>
    /// Shows a hint the first time an event comes: the log gets it and the status line shows its name.
    /// </summary>
    public void jd(GameEvent gameEvent)
    {
        if (eventsSeen[(int)gameEvent])
            return;
        eventsSeen[(int)gameEvent] = true;
        XNALog.debug("Hint: " + gameEvent + "\n");
        gf = gameEvent.ToString();
    }

    /// <summary>
    /// Draws a 2-pixel outline in color around the filled part of a bar.
    /// </summary>
    public void jd(float ratio, int height, int x, int width, int y, Color color)
    {
        int filled = (int)(width * ratio);
        el.Draw(whitePixel, new Rectangle(x, y, filled, 2), color);
        el.Draw(whitePixel, new Rectangle(x, y + height - 2, filled, 2), color);
        el.Draw(whitePixel, new Rectangle(x, y, 2, height), color);
        el.Draw(whitePixel, new Rectangle(x + filled - 2, y, 2, height), color);
    }

    /// <summary>
    /// Called by ContentLoader.LoadSequence, on its thread, when the intro and title assets are in.
    /// </summary>
    public void jl()
    {
        em.BeginRosterLoad();
        em.LoadSoundAssets();
        em.LoadUiAssets();
        em.BeginTitleLoad();
    }

    public void SuperAlphaBlendDrawString(SpriteFont font, Vector2 position, string text, Color color, float scale)
    {
        Vector2 origin = font.MeasureString(text) / 2f;
        el.DrawString(font, text, position, color, 0f, origin, scale, SpriteEffects.None, 0f);
    }

    public void doLoadStore()
    {
        em.BeginBossLoad((BossController.BossId)gg);
        gb.Reset();
        ga.SelectMonster(gg);
        gameRunning = 1;
        gf = string.Empty;
        screen = Screen.Fight;
    }

    public void doRestart()
    {
        titleMenu.SetOpen(true);
    }

    public void doResetGAME()
    {
        gk.ResetData();
        gk.RequestSaveGameData();
        titleMenu.SetOpen(true);
    }

    public void doLoadSave()
    {
        gk.RequestSaveGameData();
        quitRequested = true;
    }

    protected override void OnExiting(object sender, ExitingEventArgs args)
    {
        base.OnExiting(sender, args);
        XNALog.Close();
    }
}
