/*
 * Loads the game's textures, fonts, songs and sound effects through the game's ContentManager into
 * public fields that other code reads, and overwrites StatusText at each step to report progress.
 * LoadIntroAssets runs on the caller's thread and creates several boss sound and song arrays.
 * StartSequenceThread then runs LoadIntroTextures and LoadTitleAssets on a background thread, and
 * LoadTitleAssets creates the per-boss and party arrays that the boss, portrait and roster loaders
 * write into. Boss, roster, title-card and end-screen loads each run on their own background
 * thread, started by a Begin method that first checks a flag or a thread field. Public bool flags
 * are set at the end of each loader, and asset names are built by joining StringTable entries with
 * indices and enum member names.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using BossId = BossController.BossId;

/// <summary>
/// Fields are written from background loader threads and read elsewhere; the bool flags mark when a
/// group of fields has been filled. Per-boss arrays have length 12 and are indexed by a BossId cast
/// to int.
/// </summary>
public sealed class ContentLoader
{
	/// <summary>
	/// End2 is 0 and CongratulationsScreen01 is 27, which gives the 28 screens that LoadEndScreens
	/// loads; the last member equals 28. Each member's name is appended to an asset prefix, so
	/// renaming a member changes which asset is loaded.
	/// </summary>
	public enum EndScreenId
	{
		End2,
		End3,
		End4,
		End5,
		End6,
		End7,
		End8,
		End9,
		End10,
		End11,
		End12,
		End13,
		End14,
		End15,
		End16,
		End17,
		End18,
		End19,
		End20,
		End21,
		End22,
		End23,
		End24,
		End25,
		End26,
		End27,
		End28,
		CongratulationsScreen01,
		eNumIntroStuffs
	}

	/// <summary>
	/// LoadIntroTextures sizes IntroFrames by NumIntroStuff, which is 33, and loads each member by
	/// its name. Member order therefore fixes the array index, and the member name fixes the asset.
	/// </summary>
	public enum IntroStuff
	{
		IntroBackground1,
		IntroBackground2,
		BegText,
		BegText1,
		BegText2,
		BegText3,
		BegText4,
		BegText5,
		BegText6,
		BegText7,
		BegText8,
		Smog1,
		Smog2,
		Smog3,
		Enemy1,
		Enemy2,
		Enemy3,
		Enemy4,
		Enemy5,
		Enemy6,
		Enemy7,
		Max1,
		Pearl1,
		Harrison1,
		MaxName,
		PearlName,
		HarrisonName,
		IntroBackground3,
		IntroBackground4,
		IntroBackground5,
		TitleText,
		TitleCharacters,
		TitleEnemies,
		NumIntroStuff
	}

	/// <summary>
	/// NumMenuOptions is 5 and sizes MenuOptionImages. Each member name is appended to the
	/// menu-image prefix in LoadTitleAssets.
	/// </summary>
	public enum MenuOption
	{
		StoryMode,
		AdventureLog,
		SteamHeroMode,
		Credits,
		AbandonQuest,
		NumMenuOptions
	}

	/// <summary>
	/// The loaders use 0, 1, 2, 3 and 5 as the second index of BossMoveFrames and
	/// PartyMotionFrames, which match these members' values. No member has the value 4, although
	/// BossSounds also uses rows 4, 6, 7, 8 and 9.
	/// </summary>
	public enum MotionState
	{
		Idle = 0,
		Death = 1,
		Attack = 2,
		Hit = 3,
		SpecialPowerActivate = 5
	}

	/// <summary>
	/// Healer, DPS and Tank are 0 to 2 and index the three-long party arrays; eNumPartyFrames
	/// equals 3. Member names are also inserted into party asset paths, so renaming one changes the
	/// loaded asset.
	/// </summary>
	public enum PartyRole
	{
		Healer,
		DPS,
		Tank,
		eNumPartyFrames
	}

	/// <summary>
	/// State object handed to the System.Threading.Timer in LoadSequence. The callback runs on a
	/// thread-pool thread and is the only code that increments TickCount.
	/// </summary>
	private sealed class SequenceTimerState
	{
		public int TickCount;
		public Timer SequenceTimer;
	}

	public SpriteFont MainFont;
	public Effect ShaderEffect;
	public Thread SequenceThread;
	private GameContext game;
	public BossId currentBoss;
	public Song mainMenuSong;
	public Song combatSong;
	public Song bossSong;
	public Song lobbySong;
	public Song endingSong;
	public Texture2D[] IntroFrames;
	public Texture2D[] EndScreenImages;
	public Texture2D[] MenuOptionImages;
	public Texture2D PanelTexture;
	public Texture2D ButtonTexture;
	public Texture2D CursorTexture;
	public Texture2D FrameTexture;
	public Texture2D HighlightTexture;
	public Texture2D TimerTexture;
	public Texture2D TimerBackTexture;
	public Texture2D GaugeTexture;
	public Texture2D GaugeBackTexture;
	public Texture2D BarTexture;
	public Texture2D BarBackTexture;
	public Texture2D BackdropTexture;
	public Texture2D RosterPanelTexture;
	public Texture2D TitleLogoTexture;
	public Texture2D SplashTexture;
	public Texture2D MenuBackgroundTexture;
	public Texture2D MenuFrameTexture;
	public Texture2D TitleTexture;
	public Texture2D SubtitleTexture;
	public SoundEffect ClickSound;
	public bool IsSequencePlaying;
	/// <summary>
	/// Becomes true once intro frame index 6 has loaded, while the remaining intro frames are still
	/// loading.
	/// </summary>
	public bool IntroFramesReady;
	public bool IsLoadingIntro;
	public Texture2D StatusIconTexture;
	public Texture2D StatusIconAltTexture;
	public Texture2D StatusIconBackTexture;
	public Texture2D OptionsIconTexture;
	public Texture2D ControlsIconTexture;
	public Texture2D AudioIconTexture;
	public Texture2D VideoIconTexture;
	public Texture2D ScrollTexture;
	public Texture2D ScrollEdgeTexture;
	public Texture2D WideBannerTexture;
	public Texture2D ShockWaveTexture;
	public Texture2D ShockWaveDebrisTexture;
	public Texture2D[] BaronFrames;
	public Texture2D[] TickFrames;
	public Texture2D[] GearFrames;
	public Texture2D MauraderProjectileTexture;
	public Texture2D MauraderMarkerTexture;
	public Texture2D[] SkyplunderFrames;
	public Texture2D SkyplunderBurstTexture;
	public Texture2D ProgressBarTexture;
	public Texture2D TickPortrait;
	public Texture2D TickPortraitAlt;
	public Texture2D SmokeParticleTexture;
	public Texture2D PuffParticleTexture;
	public Texture2D HealthBarTexture;
	public Texture2D[] RosterFrames;
	public Texture2D[] HeroIconFrames;
	public Texture2D WrenchBotFlashTexture;
	public Texture2D ShadowStalkerProjectileTexture;
	public Texture2D TargetTexture;
	public Texture2D SwingParticleA;
	public Texture2D SwingParticleB;
	public Texture2D SwingParticleC;
	public Texture2D HudFrameTexture;
	public Texture2D HudBackTexture;
	public Texture2D HudBarTexture;
	public Texture2D HudBarAltTexture;
	public Texture2D FooterTexture;
	public Texture2D SearchTexture;
	public Texture2D FilterTexture;
	public Texture2D ArrowTexture;
	public Texture2D ArrowAltTexture;
	public Texture2D PointerTexture;
	public Texture2D ToggleTexture;
	public Texture2D[] BossPhaseFrames;
	public Texture2D ToggleAltTexture;
	public Texture2D[] PartyIdleFrames;
	public Texture2D[] PartyHitFrames;
	/// <summary>
	/// Indexed by role, motion row and frame slot; LoadTitleAssets creates it as 3 by 10 by 4.
	/// </summary>
	public Texture2D[,,] PartyMotionFrames;
	public Texture2D[] BossPreviewTextures;
	public Texture2D[] BossThumbnails;
	public Texture2D[] BossPosterTextures;
	public Texture2D[] BossBannerTextures;
	public Texture2D[] IntroStepFrames;
	public Texture2D[] IntroFrameSet;
	public Texture2D FadeTexture;
	public Song[] BossSongs;
	public Song[] BossThemes;
	public Texture2D[] BossCardTextures;
	public Texture2D[] CharacterPortraits;
	public Texture2D[,] BossAbilityIcons;
	public Texture2D[,] BossAbilityFrames;
	public Texture2D[] SettingsIcons;
	public SoundEffect CaptainSkyplunderSound;
	public SoundEffect[,,] BossSounds;
	public SoundEffect[] BossSpecialSounds;
	public SoundEffect[] BossIntroSounds;
	public SoundEffect[] BossAttackSoundA;
	public SoundEffect[] BossAttackSoundB;
	public SoundEffect[] MenuSounds;
	public SoundEffect SelectSound;
	public SoundEffect ConfirmSound;
	public SoundEffect CancelSound;
	public SoundEffect HoverSound;
	public SoundEffect BackSound;
	public SoundEffect[] UISoundsA;
	public SoundEffect[] UISoundsB;
	public SoundEffect[] UISoundsC;
	public Texture2D TitleBannerTexture;
	public Texture2D TitleBannerAltTexture;
	public Texture2D TitleBackdropTexture;
	public Texture2D CreditsTexture;
	public Texture2D ProfileTexture;
	public Texture2D RoomTexture;
	public Texture2D RoomAltTexture;
	/// <summary>
	/// One flag per boss index. LoadBossAssets sets it at its end, and BeginBossLoad checks it to
	/// skip bosses that are already loaded.
	/// </summary>
	public bool[] BossAssetsLoaded;
	/// <summary>
	/// Starts as a table string and is overwritten by nearly every load step, including steps on
	/// background threads, so it holds the text of the most recent step reached.
	/// </summary>
	public string StatusText = StringTable.GetString(409028991);
	/// <summary>
	/// Indexed by boss, motion row and frame slot; LoadBossAssets fills rows 0, 1, 2, 3 and 5.
	/// </summary>
	public Texture2D[,,] BossMoveFrames;
	public bool IsLoadComplete;
	public Texture2D GearBoltTexture;
	public SoundEffect IntroSound;
	/// <summary>
	/// Set after the last roster texture loads. It is cleared at the start of each roster run,
	/// while IsRosterLoading is true for the duration of the run.
	/// </summary>
	public bool IsRosterLoaded;
	public bool IsRosterLoading;
	public Texture2D DefaultPortrait;
	public Texture2D DefaultPortraitAlt;
	public Texture2D[] PlayerPortraits;
	public Texture2D[] PlayerThumbnails;
	/// <summary>
	/// Volatile, so reads on other threads see the latest write from the boss-load thread rather
	/// than a cached value.
	/// </summary>
	public volatile bool IsBossLoading;
	public Thread BossLoadThread;
	public Thread RosterLoadThread;
	public Texture2D ButtonBackTexture;
	public Texture2D OrbitSpriteTexture;
	public Texture2D ScrollbarThumbTexture;
	public Texture2D MenuBannerTexture;
	public SoundEffect[] WrenchBotVoice;
	public SoundEffect[] SteamGolemVoice;
	public SoundEffect[] TimerKeeperVoice;
	public Texture2D[] PartyMemberPortraits;
	public Texture2D[] PartyMemberThumbnails;
	public SoundEffect NavSoundA;
	/// <summary>
	/// Chooses which half of each role's assets LoadPartyRoleAssets loads. True loads motion rows
	/// 2, 0 and 3; false hands over to LoadPartyRoleTextures. LoadTitleAssets sets it true and
	/// LoadRosterAssets sets it false just before their role calls.
	/// </summary>
	private bool loadPartyAttackFrames = true;
	public SoundEffect NavSoundB;
	public SoundEffect NavSoundC;
	public SoundEffect NavSoundD;
	public SoundEffect[] NumberSounds;
	public SoundEffect[] DigitSounds;
	/// <summary>
	/// Checked at the start of LoadUiAssets and set at its end, so a completed sound load is not
	/// repeated. If a load throws partway, it stays false and the next call starts over.
	/// </summary>
	private bool soundsLoaded;
	public SoundEffect TitleStinger;
	public SoundEffect SelectStinger;
	public SoundEffect OpenMenuSound;
	public SoundEffect CloseMenuSound;
	public SoundEffect GameStartSound;
	public SoundEffect GameOverSound;
	public SoundEffect VictorySound;
	public SoundEffect DefeatSound;
	public SoundEffect PurchaseSound;
	public SoundEffect ErrorSound;
	public SoundEffect LevelUpSound;
	public SoundEffect CoinSound;
	public SoundEffect ItemPickupSound;
	public Texture2D ParticleTexture;
	/// <summary>
	/// Raised by BeginEndScreenLoad and not cleared by this class. IsEndScreensLoading, in
	/// contrast, is true only while LoadEndScreens runs.
	/// </summary>
	public bool IsEndScreenQueued;
	public bool IsEndScreensLoading;
	public bool IsTitleLoaded;
	public bool IsTitleLoading;
	public Texture2D TitleCardTexture;
	public Texture2D TitleCardAltTexture;
	public Texture2D TitleCardBackTexture;
	public bool IsCreditsReady;
	public bool AreEndScreensLoaded;
	public bool IsIntroLoaded;

	/// <summary>
	/// Stores the game context, whose Content, Exiting event, spriteBatch, random and screen size
	/// the other methods use. No assets load until a Load or Begin method runs.
	/// </summary>
	public ContentLoader(GameContext context)
	{
		this.game = context;
	}

	/// <summary>
	/// Loads the first batch on the caller's thread: the shader, the backdrop, the font, menu music
	/// and title textures. It must run before LoadTitleAssets, because LoadBossPreview writes into
	/// BossThemes and BossIntroSounds, which are created here. It must also run before
	/// LoadUiAssets, which fills BossSounds, BossSongs and the attack and special sound arrays.
	/// </summary>
	public void LoadIntroAssets()
	{
		StatusText = StringTable.GetString(409028963);
		ShaderEffect = game.Content.Load<Effect>(StringTable.GetString(409028895));
		BackdropTexture = game.Content.Load<Texture2D>(StringTable.GetString(409028915));
		LoadFontAssets();
		// The dimensions are boss, sound row and variant: 12 by 10 by 6. LoadBossSoundSet uses
		// rows 1 to 9 and variants up to index 4. Every call creates a new array, dropping entries
		// from earlier calls.
		BossSounds = new SoundEffect[12, 10, 6];
		StatusText = StringTable.GetString(409028901);
		mainMenuSong = game.Content.Load<Song>(StringTable.GetString(409029060));
		StatusText = StringTable.GetString(409029115);
		TitleTexture = game.Content.Load<Texture2D>(StringTable.GetString(409029023));
		SubtitleTexture = game.Content.Load<Texture2D>(StringTable.GetString(409029046));
		PanelTexture = game.Content.Load<Texture2D>(StringTable.GetString(409029026));
		BossSongs = new Song[12];
		BossThemes = new Song[12];
		StatusText = StringTable.GetString(409028700);
		TitleLogoTexture = game.Content.Load<Texture2D>(StringTable.GetString(409028725));
		StatusText = StringTable.GetString(409028708);
		MenuBackgroundTexture = game.Content.Load<Texture2D>(StringTable.GetString(409028634));
		MenuFrameTexture = game.Content.Load<Texture2D>(StringTable.GetString(409028618));
		ParticleTexture = game.Content.Load<Texture2D>(StringTable.GetString(409028641));
		GameStartSound = game.Content.Load<SoundEffect>(StringTable.GetString(409028824));
		GameOverSound = game.Content.Load<SoundEffect>(StringTable.GetString(409028859));
		SplashTexture = game.Content.Load<Texture2D>(StringTable.GetString(409028742));
		ClickSound = game.Content.Load<SoundEffect>(StringTable.GetString(409028745));
		// These four arrays are created only when missing, so calling this method again keeps
		// sounds already loaded into them. BossSounds, BossSongs and BossThemes above are replaced
		// on every call.
		if (BossSpecialSounds == null)
		{
			BossSpecialSounds = new SoundEffect[12];
		}
		if (BossIntroSounds == null)
		{
			BossIntroSounds = new SoundEffect[12];
		}
		if (BossAttackSoundA == null)
		{
			BossAttackSoundA = new SoundEffect[12];
		}
		if (BossAttackSoundB == null)
		{
			BossAttackSoundB = new SoundEffect[12];
		}
		// Three slots: slots 0 and 1 are filled here, and slot 2 is filled by LoadBossAssets only
		// when WrenchBot loads.
		BossPhaseFrames = new Texture2D[3];
		BossPhaseFrames[0] = game.Content.Load<Texture2D>(StringTable.GetString(409028778));
		BossPhaseFrames[1] = game.Content.Load<Texture2D>(StringTable.GetString(409029447));
		StatusText = StringTable.GetString(409029489);
		IsIntroLoaded = true;
	}

	/// <summary>
	/// Runs LoadSequence on a background thread, which does not keep the process alive once the
	/// foreground threads end, and subscribes a handler to game.Exiting.
	/// </summary>
	public void StartSequenceThread()
	{
		Console.Out.WriteLine(StringTable.GetString(409029396));
		SequenceThread = new Thread(LoadSequence) { IsBackground = true };
		SequenceThread.Start();
		game.Exiting += OnExitingAbortSequence;
	}

	/// <summary>
	/// Runs once a second from the timer in LoadSequence. The logged figure is TickCount times 100,
	/// so the third tick logs 300.
	/// </summary>
	private void OnSequenceTimerTick(object state)
	{
		SequenceTimerState timerState = (SequenceTimerState)state;
		timerState.TickCount++;
		Console.Out.WriteLine(StringTable.GetString(409029387) + (timerState.TickCount*100).ToString() + StringTable.GetString(409029419));
	}

	/// <summary>
	/// Runs the background load in order: intro textures, then title assets, then the log line,
	/// then game.OnLoadSequenceDone. The timer first fires after 1000 ms and then every 1000 ms
	/// until it is disposed below.
	/// </summary>
	public void LoadSequence()
	{
		IsSequencePlaying = true;
		var timerState = new SequenceTimerState();
		var timer = new Timer(OnSequenceTimerTick, timerState, 1000, 1000);
		timerState.SequenceTimer = timer;
		LoadIntroTextures();
		LoadTitleAssets();
		LogLoadComplete();
		// IsLoadComplete is set only after this callback returns, so code running inside the
		// callback still sees it false.
		game.OnLoadSequenceDone();
		SequenceThread = null;
		timer.Dispose();
		timerState.SequenceTimer.Dispose();
		IsLoadComplete = true;
		IsSequencePlaying = false;
	}

	/// <summary>
	/// Loads all 33 intro frames in IntroStuff order, using each member's name as the asset suffix,
	/// then the timer, gauge and bar textures. IsLoadingIntro is true for the whole method.
	/// </summary>
	public void LoadIntroTextures()
	{
		StatusText = StringTable.GetString(409029584);
		IsLoadingIntro = true;
		IntroFrames = new Texture2D[(int)IntroStuff.NumIntroStuff];
		for (int index = 0; index < (int)IntroStuff.NumIntroStuff; index++)
		{
			string frameName = ((IntroStuff)index).ToString();
			IntroFrames[index] = game.Content.Load<Texture2D>(StringTable.GetString(409029578) + frameName);
			// For indices 0 to 5 the flag is untouched. At index 6 (BegText4) it becomes true, so
			// indices 0 to 6 are in place before any reader sees it true; later iterations set it
			// again with no effect.
			if (index > 5)
			{
				IntroFramesReady = true;
			}
			StatusText = StringTable.GetString(409029628) + frameName;
		}
		StatusText = StringTable.GetString(409029522);
		TimerTexture = game.Content.Load<Texture2D>(StringTable.GetString(409029558));
		TimerBackTexture = game.Content.Load<Texture2D>(StringTable.GetString(409029540));
		GaugeTexture = game.Content.Load<Texture2D>(StringTable.GetString(409029205));
		GaugeBackTexture = game.Content.Load<Texture2D>(StringTable.GetString(409029185));
		BarTexture = game.Content.Load<Texture2D>(StringTable.GetString(409029224));
		BarBackTexture = game.Content.Load<Texture2D>(StringTable.GetString(409029174));
		StatusText = StringTable.GetString(409029330);
		IsLoadingIntro = false;
	}

	public void LogLoadComplete()
	{
		Console.Out.WriteLine(StringTable.GetString(409029321));
	}

	/// <summary>
	/// Requires CharacterPortraits from LoadTitleAssets, and index must be 0 to 11 or the write
	/// throws IndexOutOfRangeException. The asset name is the per-boss prefix, then the index, then
	/// a fixed suffix; for example, index 3 puts "3" between the two table strings.
	/// </summary>
	public void LoadCharacterPortrait(int index)
	{
		CharacterPortraits[index] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + index.ToString() + StringTable.GetString(409029347));
	}

	/// <summary>
	/// Runs on the thread started by BeginRosterLoad and needs PartyMotionFrames, PartyIdleFrames
	/// and PartyHitFrames from LoadTitleAssets. IsRosterLoaded is cleared first and set only after
	/// the last texture, so it never reads true partway through a run. The method ends by starting
	/// the end-screen load, so end screens load only after a roster load finishes.
	/// </summary>
	public void LoadRosterAssets()
	{
		IsRosterLoaded = false;
		IsRosterLoading = true;
		Console.WriteLine(StringTable.GetString(409029277));
		StatusText = StringTable.GetString(409029284);
		SwingParticleC = game.Content.Load<Texture2D>(StringTable.GetString(409040195));
		SwingParticleB = game.Content.Load<Texture2D>(StringTable.GetString(409040249));
		SwingParticleA = game.Content.Load<Texture2D>(StringTable.GetString(409040157));
		RosterPanelTexture = game.Content.Load<Texture2D>(StringTable.GetString(409040189));
		StatusText = StringTable.GetString(409040338);
		RosterFrames = new Texture2D[5];
		RosterFrames[0] = game.Content.Load<Texture2D>(StringTable.GetString(409040329));
		RosterFrames[1] = game.Content.Load<Texture2D>(StringTable.GetString(409040364));
		RosterFrames[2] = game.Content.Load<Texture2D>(StringTable.GetString(409040259));
		RosterFrames[3] = game.Content.Load<Texture2D>(StringTable.GetString(409040294));
		RosterFrames[4] = game.Content.Load<Texture2D>(StringTable.GetString(409039965));
		StatusText = StringTable.GetString(409039984);
		HeroIconFrames = new Texture2D[15];
		HeroIconFrames[0] = game.Content.Load<Texture2D>(StringTable.GetString(409039895));
		HeroIconFrames[1] = game.Content.Load<Texture2D>(StringTable.GetString(409039883));
		HeroIconFrames[2] = game.Content.Load<Texture2D>(StringTable.GetString(409039909));
		HeroIconFrames[3] = game.Content.Load<Texture2D>(StringTable.GetString(409040089));
		HeroIconFrames[4] = game.Content.Load<Texture2D>(StringTable.GetString(409040121));
		HeroIconFrames[5] = game.Content.Load<Texture2D>(StringTable.GetString(409040005));
		HeroIconFrames[6] = game.Content.Load<Texture2D>(StringTable.GetString(409040047));
		HeroIconFrames[7] = game.Content.Load<Texture2D>(StringTable.GetString(409040706));
		HeroIconFrames[8] = game.Content.Load<Texture2D>(StringTable.GetString(409040741));
		HeroIconFrames[9] = game.Content.Load<Texture2D>(StringTable.GetString(409040647));
		HeroIconFrames[10] = game.Content.Load<Texture2D>(StringTable.GetString(409040678));
		HeroIconFrames[11] = game.Content.Load<Texture2D>(StringTable.GetString(409040861));
		HeroIconFrames[12] = game.Content.Load<Texture2D>(StringTable.GetString(409040881));
		HeroIconFrames[13] = game.Content.Load<Texture2D>(StringTable.GetString(409040787));
		HeroIconFrames[14] = game.Content.Load<Texture2D>(StringTable.GetString(409040822));
		StatusText = StringTable.GetString(409040812);
		// With the flag false, each role call goes to LoadPartyRoleTextures, which loads motion
		// row 1, the portrait, the thumbnail, and the idle and hit textures. The other motion rows
		// were loaded earlier by LoadTitleAssets with the flag set to true.
		loadPartyAttackFrames = false;
		LoadPartyRoleAssets(PartyRole.DPS);
		LoadPartyRoleAssets(PartyRole.Tank);
		LoadPartyRoleAssets(PartyRole.Healer);
		StatusText = StringTable.GetString(409040503);
		ButtonTexture = game.Content.Load<Texture2D>(StringTable.GetString(409040404));
		CursorTexture = game.Content.Load<Texture2D>(StringTable.GetString(409040396));
		FrameTexture = game.Content.Load<Texture2D>(StringTable.GetString(409040423));
		HighlightTexture = game.Content.Load<Texture2D>(StringTable.GetString(409040597));
		OrbitSpriteTexture = game.Content.Load<Texture2D>(StringTable.GetString(409040578));
		StatusText = StringTable.GetString(409040637);
		StatusIconTexture = game.Content.Load<Texture2D>(StringTable.GetString(409040531));
		StatusIconAltTexture = game.Content.Load<Texture2D>(StringTable.GetString(409040525));
		StatusIconBackTexture = game.Content.Load<Texture2D>(StringTable.GetString(409040548));
		StatusText = StringTable.GetString(409039189);
		// StatusText is updated before each gear frame, so progress is reported per frame.
		GearFrames = new Texture2D[4];
		StatusText = StringTable.GetString(409039223);
		GearFrames[0] = game.Content.Load<Texture2D>(StringTable.GetString(409039127));
		StatusText = StringTable.GetString(409039117);
		GearFrames[1] = game.Content.Load<Texture2D>(StringTable.GetString(409039149));
		StatusText = StringTable.GetString(409039299);
		GearFrames[2] = game.Content.Load<Texture2D>(StringTable.GetString(409039331));
		StatusText = StringTable.GetString(409039257);
		GearFrames[3] = game.Content.Load<Texture2D>(StringTable.GetString(409039289));
		StatusText = StringTable.GetString(409038943);
		ProfileTexture = game.Content.Load<Texture2D>(StringTable.GetString(409038965));
		StatusText = StringTable.GetString(409038957);
		Console.WriteLine(StringTable.GetString(409038957));
		IsRosterLoaded = true;
		IsRosterLoading = false;
		BeginEndScreenLoad();
	}

	/// <summary>
	/// Loads one boss's textures on the thread started by BeginBossLoad, using the currentBoss set
	/// there before the thread started. Needs the arrays created by LoadTitleAssets. Move and
	/// ability frames are loaded from names made of the per-boss prefix, the boss index, a row
	/// suffix and a 1-based frame number, and are stored at 0-based slots. At the end it marks the
	/// boss loaded and clears BossLoadThread and IsBossLoading, so BeginBossLoad can start another
	/// load.
	/// </summary>
	public void LoadBossAssets()
	{
		var bossIndex = (int)currentBoss;
		StatusText = StringTable.GetString(409038900) + currentBoss;
		Console.WriteLine(StatusText);
		StatusText = StringTable.GetString(409038893);
		if (DefaultPortrait == null)
		{
			DefaultPortrait = game.Content.Load<Texture2D>(StringTable.GetString(409039046));
		}
		if (DefaultPortraitAlt == null)
		{
			DefaultPortraitAlt = game.Content.Load<Texture2D>(StringTable.GetString(409039103));
		}
		PlayerPortraits[bossIndex] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409038999));
		PlayerThumbnails[bossIndex] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409038990));
		// Frames 1 to 3 go to slots 0 to 2 of rows 2, 3, 1 and 5. The row-2, row-3 and row-1
		// suffix entries are the same ones the party loaders use for their rows 2, 3 and 1.
		for (var frame = 1; frame < 4; frame++)
		{
			StatusText = StringTable.GetString(409039032) + frame;
			BossMoveFrames[(int)currentBoss, 2, frame - 1] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409039023) + frame);
			BossMoveFrames[(int)currentBoss, 3, frame - 1] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409039711) + frame);
			BossMoveFrames[(int)currentBoss, 1, frame - 1] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409039681) + frame);
			BossMoveFrames[(int)currentBoss, 5, frame - 1] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409039728) + frame);
		}
		// Row 0 has four frames: names 1 to 4 go into slots 0 to 3, which fills the third
		// dimension of length 4.
		for (var idleFrame = 1; idleFrame < 5; idleFrame++)
		{
			BossMoveFrames[(int)currentBoss, 0, idleFrame - 1] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409039720) + idleFrame);
		}
		// The loop index 0 to 4 is the slot, and the index plus 1 is the number in the asset name;
		// for example, slot 0 loads frame 1.
		for (int abilityFrame = 0; abilityFrame < 5; abilityFrame++)
		{
			StatusText = StringTable.GetString(409039642) + abilityFrame;
			int abilityFrameNumber = abilityFrame + 1;
			BossAbilityFrames[(int)currentBoss, abilityFrame] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409039628) + abilityFrameNumber);
		}
		StatusText = StringTable.GetString(409039679);
		BossAbilityIcons[(int)currentBoss, 0] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409039651));
		BossAbilityIcons[(int)currentBoss, 1] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409039834));
		BossAbilityIcons[(int)currentBoss, 2] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409039861));
		BossAbilityIcons[(int)currentBoss, 3] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409039852));
		StatusText = StringTable.GetString(409039751);
		BossCardTextures[(int)currentBoss] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409039753));
		BossPosterTextures[(int)currentBoss] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409039780));
		BossBannerTextures[(int)currentBoss] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409039455));
		// Loads the preview, theme and intro sound for the next boss index during this boss's
		// load. Index 11 has no next slot in the 12-long arrays, so it is skipped.
		if (bossIndex < 11)
		{
			LoadBossPreview(bossIndex + 1);
		}
		StatusText = StringTable.GetString(409039433);
		// These extras are stored in single fields rather than per-boss arrays, and only the block
		// matching currentBoss runs.
		if (currentBoss == BossId.GearBoltGiant)
		{
			GearBoltTexture = game.Content.Load<Texture2D>(StringTable.GetString(409039468));
		}
		if (currentBoss == BossId.TickTheTimerKeeper)
		{
			TickFrames = new Texture2D[5];
			TickFrames[0] = game.Content.Load<Texture2D>(StringTable.GetString(409039360));
			TickFrames[1] = game.Content.Load<Texture2D>(StringTable.GetString(409039397));
			TickFrames[2] = game.Content.Load<Texture2D>(StringTable.GetString(409039558));
			TickFrames[3] = game.Content.Load<Texture2D>(StringTable.GetString(409039611));
			TickFrames[4] = game.Content.Load<Texture2D>(StringTable.GetString(409039516));
			TickPortrait = game.Content.Load<Texture2D>(StringTable.GetString(409039537));
			TickPortraitAlt = game.Content.Load<Texture2D>(StringTable.GetString(409042267));
		}
		if (currentBoss == BossId.BaronVonSmog)
		{
			BaronFrames = new Texture2D[5];
			BaronFrames[0] = game.Content.Load<Texture2D>(StringTable.GetString(409042277));
			BaronFrames[1] = game.Content.Load<Texture2D>(StringTable.GetString(409042182));
			BaronFrames[2] = game.Content.Load<Texture2D>(StringTable.GetString(409042235));
			BaronFrames[3] = game.Content.Load<Texture2D>(StringTable.GetString(409042396));
			BaronFrames[4] = game.Content.Load<Texture2D>(StringTable.GetString(409042417));
			ShockWaveTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042322));
			ShockWaveDebrisTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042313));
		}
		if (currentBoss == BossId.CaptainSkyplunder)
		{
			SkyplunderFrames = new Texture2D[4];
			SkyplunderFrames[0] = game.Content.Load<Texture2D>(StringTable.GetString(409042346));
			SkyplunderFrames[1] = game.Content.Load<Texture2D>(StringTable.GetString(409041987));
			SkyplunderFrames[2] = game.Content.Load<Texture2D>(StringTable.GetString(409042040));
			SkyplunderFrames[3] = game.Content.Load<Texture2D>(StringTable.GetString(409041937));
			SkyplunderBurstTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041974));
		}
		if (currentBoss == BossId.WrenchBot)
		{
			WrenchBotFlashTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041966));
			// Fills the third BossPhaseFrames slot, which LoadIntroAssets leaves empty.
			BossPhaseFrames[2] = game.Content.Load<Texture2D>(StringTable.GetString(409042127));
		}
		if (currentBoss == BossId.ShadowStalker)
		{
			ShadowStalkerProjectileTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042169));
		}
		if (currentBoss == BossId.Maurader)
		{
			MauraderProjectileTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042077));
			MauraderMarkerTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042100));
		}
		BossAssetsLoaded[(int)currentBoss] = true;
		BossLoadThread = null;
		IsBossLoading = false;
		StatusText = StringTable.GetString(409042775);
	}

	/// <summary>
	/// Loads the thumbnail, preview, theme song and intro sound for one boss index into arrays from
	/// LoadTitleAssets and LoadIntroAssets. LoadTitleAssets calls it with 0, and LoadBossAssets
	/// calls it with the next index, so boss n's preview is loaded during the full load of boss n
	/// minus 1.
	/// </summary>
	private void LoadBossPreview(int bossIndex)
	{
		Console.WriteLine(StringTable.GetString(409042759) + ((BossId)bossIndex).ToString());
		StatusText = StringTable.GetString(409042805);
		string thumbnailPath = StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409028567);
		BossThumbnails[bossIndex] = game.Content.Load<Texture2D>(thumbnailPath);
		BossPreviewTextures[bossIndex] = game.Content.Load<Texture2D>(StringTable.GetString(409028390) + bossIndex + StringTable.GetString(409028487));
		BossThemes[bossIndex] = game.Content.Load<Song>(StringTable.GetString(409034503) + bossIndex);
		string soundPath = StringTable.GetString(409042789) + bossIndex + StringTable.GetString(409042717);
		// Indices below 10 get an extra table segment before the number, so index 3 and index 11
		// produce names of different shapes. LoadBossSoundSet builds its attack sound names the
		// same way.
		if (bossIndex < 10)
		{
			soundPath += StringTable.GetString(409027865);
		}
		soundPath += bossIndex;
		soundPath += StringTable.GetString(409042702);
		BossIntroSounds[bossIndex] = game.Content.Load<SoundEffect>(soundPath);
	}

	/// <summary>
	/// Returns at once for a boss already marked loaded. Otherwise it raises IsBossLoading and
	/// starts a thread only when BossLoadThread is null. If a boss thread is already running,
	/// currentBoss keeps the running boss and this call starts nothing.
	/// </summary>
	public void BeginBossLoad(BossId boss)
	{
		EventHandler<ExitingEventArgs> abortHandler = null;
		if (BossAssetsLoaded[(int)boss])
		{
			return;
		}
		IsBossLoading = true;
		if (BossLoadThread == null)
		{
			currentBoss = boss;
			Console.Out.WriteLine(StringTable.GetString(409042739));
			BossLoadThread = new Thread(LoadBossAssets) { IsBackground = true };
			BossLoadThread.Start();
			if (abortHandler == null)
			{
				abortHandler = OnExitingAbortBossLoad;
			}
			game.Exiting += abortHandler;
			return;
		}
	}

	/// <summary>
	/// Starts LoadRosterAssets on a background thread only while RosterLoadThread is null.
	/// LoadRosterAssets does not reset that field, so at most one roster thread starts per
	/// ContentLoader.
	/// </summary>
	public void BeginRosterLoad()
	{
		EventHandler<ExitingEventArgs> abortHandler = null;
		if (RosterLoadThread == null)
		{
			Console.Out.WriteLine(StringTable.GetString(409042910));
			RosterLoadThread = new Thread(LoadRosterAssets) { IsBackground = true };
			RosterLoadThread.Start();
			if (abortHandler == null)
			{
				abortHandler = OnExitingAbortRosterLoad;
			}
			game.Exiting += abortHandler;
		}
	}

	/// <summary>
	/// Second stage of the sequence thread. It loads HUD and menu textures, then creates the
	/// per-boss arrays that LoadBossAssets, LoadCharacterPortrait and BeginBossLoad index into. It
	/// then loads boss 0's preview, menu images, icons and both intro frame sets. Finally, with
	/// loadPartyAttackFrames true, it loads motion rows 2, 0 and 3 for all three party roles.
	/// </summary>
	public void LoadTitleAssets()
	{
		Console.Out.WriteLine(StringTable.GetString(409042917));
		MenuBannerTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042843));
		CreditsTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042870));
		ScrollbarThumbTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042852));
		ButtonBackTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042525));
		PuffParticleTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042545));
		WideBannerTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042455));
		HealthBarTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042442));
		HudBarTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042470));
		SmokeParticleTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042653));
		HudBackTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042678));
		HudBarAltTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042669));
		// These arrays are created here rather than in the constructor, so BeginBossLoad called
		// before this point indexes a null BossAssetsLoaded and throws NullReferenceException.
		BossMoveFrames = new Texture2D[12, 10, 4];
		PlayerPortraits = new Texture2D[12];
		PlayerThumbnails = new Texture2D[12];
		CharacterPortraits = new Texture2D[12];
		BossAssetsLoaded = new bool[12];
		BossPreviewTextures = new Texture2D[12];
		BossPosterTextures = new Texture2D[12];
		BossBannerTextures = new Texture2D[12];
		BossThumbnails = new Texture2D[12];
		BossCardTextures = new Texture2D[12];
		BossAbilityIcons = new Texture2D[12, 4];
		BossAbilityFrames = new Texture2D[12, 5];
		IntroStepFrames = new Texture2D[12];
		IntroFrameSet = new Texture2D[12];
		LoadBossPreview(0);
		StatusText = StringTable.GetString(409042566);
		TitleBannerAltTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042608));
		TitleBannerTexture = game.Content.Load<Texture2D>(StringTable.GetString(409042605));
		// Uses the same asset name as PanelTexture in LoadIntroAssets. ContentManager caches
		// assets by name, so both fields refer to the same texture object.
		TitleBackdropTexture = game.Content.Load<Texture2D>(StringTable.GetString(409029026));
		RoomTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041220));
		RoomAltTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041277));
		StatusText = StringTable.GetString(409041170);
		// Slots follow MenuOption values, not the load order: AbandonQuest is written to slot 4
		// before Credits is written to slot 3.
		MenuOptionImages = new Texture2D[(int)MenuOption.NumMenuOptions];
		MenuOptionImages[0] = game.Content.Load<Texture2D>(StringTable.GetString(409041207) + MenuOption.StoryMode);
		MenuOptionImages[1] = game.Content.Load<Texture2D>(StringTable.GetString(409041207) + MenuOption.AdventureLog);
		MenuOptionImages[2] = game.Content.Load<Texture2D>(StringTable.GetString(409041207) + MenuOption.SteamHeroMode);
		MenuOptionImages[4] = game.Content.Load<Texture2D>(StringTable.GetString(409041207) + MenuOption.AbandonQuest);
		MenuOptionImages[3] = game.Content.Load<Texture2D>(StringTable.GetString(409041207) + MenuOption.Credits);
		StatusText = StringTable.GetString(409041210);
		OptionsIconTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041363));
		ControlsIconTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041399));
		AudioIconTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041385));
		VideoIconTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041335));
		StatusText = StringTable.GetString(409041323);
		ScrollTexture = game.Content.Load<Texture2D>(StringTable.GetString(409040972));
		ScrollEdgeTexture = game.Content.Load<Texture2D>(StringTable.GetString(409040995));
		SearchTexture = game.Content.Load<Texture2D>(StringTable.GetString(409040900));
		FilterTexture = game.Content.Load<Texture2D>(StringTable.GetString(409040952));
		int frame;
		// Asset names are a table prefix followed by the numbers 0 to 11.
		for (frame = 0; frame < 12; frame++)
		{
			StatusText = StringTable.GetString(409041105) + frame;
			IntroFrameSet[frame] = game.Content.Load<Texture2D>(StringTable.GetString(409041101) + frame);
		}
		// Here the number comes first and the table string follows; for example, step 5 gives "5"
		// followed by the suffix.
		for (var step = 0; step < 12; step++)
		{
			StatusText = StringTable.GetString(409041126) + step;
			IntroStepFrames[step] = game.Content.Load<Texture2D>(step + StringTable.GetString(409041031));
		}
		FadeTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041079));
		// The party arrays are created here and filled by LoadPartyRoleAssets under both flag
		// values, so roster loading has to come after this stage.
		PartyIdleFrames = new Texture2D[3];
		PartyHitFrames = new Texture2D[3];
		PartyMotionFrames = new Texture2D[3, 10, 4];
		ProgressBarTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041069));
		loadPartyAttackFrames = true;
		LoadPartyRoleAssets(PartyRole.DPS);
		LoadPartyRoleAssets(PartyRole.Tank);
		LoadPartyRoleAssets(PartyRole.Healer);
		StatusText = StringTable.GetString(409041782);
		ArrowTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041762));
		ArrowAltTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041678));
		PointerTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041720));
		ToggleTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041876));
		ToggleAltTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041870));
		SettingsIcons = new Texture2D[7];
		SettingsIcons[0] = game.Content.Load<Texture2D>(StringTable.GetString(409041888));
		SettingsIcons[1] = game.Content.Load<Texture2D>(StringTable.GetString(409041822));
		SettingsIcons[2] = game.Content.Load<Texture2D>(StringTable.GetString(409041804));
		SettingsIcons[3] = game.Content.Load<Texture2D>(StringTable.GetString(409041850));
		SettingsIcons[4] = game.Content.Load<Texture2D>(StringTable.GetString(409041832));
		SettingsIcons[5] = game.Content.Load<Texture2D>(StringTable.GetString(409041477));
		StatusText = StringTable.GetString(409041534);
		FooterTexture = game.Content.Load<Texture2D>(StringTable.GetString(409041425));
	}

	/// <summary>
	/// Unboxes an object state as PartyRole for callbacks that pass object, then loads that role
	/// under the current loadPartyAttackFrames setting. The state must be a boxed PartyRole.
	/// </summary>
	private void LoadPartyRoleFromState(object state)
	{
		var role = (PartyRole)state;
		LoadPartyRoleAssets(role);
	}

	/// <summary>
	/// Loads one boss's sounds into arrays created by LoadIntroAssets: two attack clips, the battle
	/// song, any boss-specific clips and the BossSounds grid. The attack clip names use the same
	/// prefix, index and under-10 segment as the intro sound in LoadBossPreview and differ only in
	/// the final suffix.
	/// </summary>
	public void LoadBossSoundSet(BossId boss)
	{
		Console.WriteLine(StringTable.GetString(409041422) + boss);
		var bossIndex = (int)boss;
		string soundPath = StringTable.GetString(409042789) + bossIndex + StringTable.GetString(409042717);
		if (bossIndex < 10)
		{
			soundPath += StringTable.GetString(409027865);
		}
		soundPath += bossIndex;
		soundPath += StringTable.GetString(409041455);
		BossAttackSoundA[bossIndex] = game.Content.Load<SoundEffect>(soundPath);
		soundPath = StringTable.GetString(409042789) + bossIndex + StringTable.GetString(409042717);
		if (bossIndex < 10)
		{
			soundPath += StringTable.GetString(409027865);
		}
		soundPath += bossIndex;
		soundPath += StringTable.GetString(409041617);
		BossAttackSoundB[bossIndex] = game.Content.Load<SoundEffect>(soundPath);
		// Pauses this thread for 100 ms per boss. LoadUiAssets calls this method for 12 bosses,
		// which adds at least 1.2 seconds.
		Thread.Sleep(100);
		BossSongs[bossIndex] = game.Content.Load<Song>(StringTable.GetString(409041604) + bossIndex);
		// Each listed boss writes one fixed BossSpecialSounds slot; for example, BaronVonSmog uses
		// 10 and WrenchBot uses 0. Bosses with no block write nothing to that array.
		if (boss == BossId.BaronVonSmog)
		{
			BossSpecialSounds[10] = game.Content.Load<SoundEffect>(StringTable.GetString(409041648));
		}
		if (boss == BossId.GearBoltGiant)
		{
			BossSpecialSounds[7] = game.Content.Load<SoundEffect>(StringTable.GetString(409041558));
		}
		if (boss == BossId.RustScale)
		{
			BossSpecialSounds[9] = game.Content.Load<SoundEffect>(StringTable.GetString(409041548));
		}
		if (boss == BossId.Archweld)
		{
			BossSpecialSounds[2] = game.Content.Load<SoundEffect>(StringTable.GetString(409041570));
		}
		if (boss == BossId.ShadowStalker)
		{
			BossSpecialSounds[8] = game.Content.Load<SoundEffect>(StringTable.GetString(409036120));
		}
		if (boss == BossId.Maurader)
		{
			BossSpecialSounds[1] = game.Content.Load<SoundEffect>(StringTable.GetString(409036158));
		}
		if (boss == BossId.CaptainSkyplunder)
		{
			CaptainSkyplunderSound = game.Content.Load<SoundEffect>(StringTable.GetString(409036052) + bossIndex + StringTable.GetString(409036033));
			BossSpecialSounds[6] = game.Content.Load<SoundEffect>(StringTable.GetString(409036090));
		}
		if (boss == BossId.WrenchBot)
		{
			BossSpecialSounds[0] = game.Content.Load<SoundEffect>(StringTable.GetString(409036240));
			WrenchBotVoice = new SoundEffect[4];
			WrenchBotVoice[0] = game.Content.Load<SoundEffect>(StringTable.GetString(409036278));
			WrenchBotVoice[1] = game.Content.Load<SoundEffect>(StringTable.GetString(409036266));
			WrenchBotVoice[2] = game.Content.Load<SoundEffect>(StringTable.GetString(409036174));
			WrenchBotVoice[3] = game.Content.Load<SoundEffect>(StringTable.GetString(409036194));
		}
		if (boss == BossId.SteamGolem)
		{
			SteamGolemVoice = new SoundEffect[6];
			SteamGolemVoice[0] = game.Content.Load<SoundEffect>(StringTable.GetString(409035846));
			SteamGolemVoice[1] = game.Content.Load<SoundEffect>(StringTable.GetString(409035878));
			SteamGolemVoice[2] = game.Content.Load<SoundEffect>(StringTable.GetString(409035782));
			SteamGolemVoice[3] = game.Content.Load<SoundEffect>(StringTable.GetString(409035814));
			SteamGolemVoice[4] = game.Content.Load<SoundEffect>(StringTable.GetString(409035974));
			SteamGolemVoice[5] = game.Content.Load<SoundEffect>(StringTable.GetString(409036006));
			BossSpecialSounds[4] = game.Content.Load<SoundEffect>(StringTable.GetString(409035910));
		}
		if (boss == BossId.TickTheTimerKeeper)
		{
			// All three slots load the same asset name, and ContentManager returns its cached
			// instance for a repeated name, so the three slots share one SoundEffect.
			TimerKeeperVoice = new SoundEffect[3];
			TimerKeeperVoice[0] = game.Content.Load<SoundEffect>(StringTable.GetString(409035964));
			TimerKeeperVoice[1] = game.Content.Load<SoundEffect>(StringTable.GetString(409035964));
			TimerKeeperVoice[2] = game.Content.Load<SoundEffect>(StringTable.GetString(409035964));
			BossSpecialSounds[5] = game.Content.Load<SoundEffect>(StringTable.GetString(409036636));
		}
		// Rows 2, 7 and 8 append the variant 0 to 2 to the name, while rows 1, 4 and 5 load a
		// single name into all three slots. Rows 6 and 9 below fill only slot 0.
		for (int variant = 0; variant < 3; variant++)
		{
			BossSounds[(int)boss, 2, variant] = game.Content.Load<SoundEffect>(StringTable.GetString(409036052) + bossIndex + StringTable.GetString(409039023) + variant);
			BossSounds[(int)boss, 1, variant] = game.Content.Load<SoundEffect>(StringTable.GetString(409036052) + bossIndex + StringTable.GetString(409036658));
			BossSounds[(int)boss, 4, variant] = game.Content.Load<SoundEffect>(StringTable.GetString(409036052) + bossIndex + StringTable.GetString(409036644));
			BossSounds[(int)boss, 5, variant] = game.Content.Load<SoundEffect>(StringTable.GetString(409036052) + bossIndex + StringTable.GetString(409036566));
			BossSounds[(int)boss, 7, variant] = game.Content.Load<SoundEffect>(StringTable.GetString(409036052) + bossIndex + StringTable.GetString(409036552) + variant);
			BossSounds[(int)boss, 8, variant] = game.Content.Load<SoundEffect>(StringTable.GetString(409036052) + bossIndex + StringTable.GetString(409036581) + variant);
		}
		BossSounds[(int)boss, 6, 0] = game.Content.Load<SoundEffect>(StringTable.GetString(409036052) + bossIndex + StringTable.GetString(409036753));
		BossSounds[(int)boss, 9, 0] = game.Content.Load<SoundEffect>(StringTable.GetString(409036052) + bossIndex + StringTable.GetString(409036785));
		int step;
		// Row 3 takes five steps, 0 to 4, named with the row-3 suffix that the texture loaders
		// also use; the third dimension of 6 has room for them.
		for (step = 0; step < 5; step++)
		{
			string stepPath = StringTable.GetString(409036052) + bossIndex + StringTable.GetString(409039711) + step;
			BossSounds[(int)boss, 3, step] = game.Content.Load<SoundEffect>(stepPath);
		}
	}

	/// <summary>
	/// Creates the portrait and thumbnail arrays on first use, then branches on
	/// loadPartyAttackFrames. True loads motion rows 2, 0 and 3 for frames 1 to 3 into slots 0 to 2
	/// and returns; false hands over to LoadPartyRoleTextures. Both paths need PartyMotionFrames
	/// from LoadTitleAssets.
	/// </summary>
	public void LoadPartyRoleAssets(PartyRole role)
	{
		if (PartyMemberPortraits == null)
		{
			PartyMemberPortraits = new Texture2D[3];
		}
		if (PartyMemberThumbnails == null)
		{
			PartyMemberThumbnails = new Texture2D[3];
		}
		if (loadPartyAttackFrames)
		{
			StatusText = StringTable.GetString(409036783) + role;
			int frame;
			string texturePath;
			for (frame = 1; frame < 4; frame++)
			{
				StatusText = StringTable.GetString(409036783) + role + StringTable.GetString(409033422) + frame + StringTable.GetString(409034189);
				texturePath = StringTable.GetString(409036702) + role + StringTable.GetString(409039023) + frame;
				PartyMotionFrames[(int)role, 2, frame - 1] = game.Content.Load<Texture2D>(texturePath);
				texturePath = StringTable.GetString(409036702) + role + StringTable.GetString(409039720) + frame;
				PartyMotionFrames[(int)role, 0, frame - 1] = game.Content.Load<Texture2D>(texturePath);
				texturePath = StringTable.GetString(409036702) + role + StringTable.GetString(409039711) + frame;
				PartyMotionFrames[(int)role, 3, frame - 1] = game.Content.Load<Texture2D>(texturePath);
			}
			return;
		}
		LoadPartyRoleTextures(role);
	}

	/// <summary>
	/// Loads motion row 1 for frames 1 to 3, plus the portrait, thumbnail, idle and hit textures
	/// for one role. Each path is the party prefix, the role name and a suffix, and each is written
	/// to StatusText after it loads.
	/// </summary>
	public void LoadPartyRoleTextures(PartyRole role)
	{
		for (int frame = 1; frame < 4; frame++)
		{
			string framePath = StringTable.GetString(409036702) + role + StringTable.GetString(409039681) + frame;
			PartyMotionFrames[(int)role, 1, frame - 1] = game.Content.Load<Texture2D>(framePath);
		}
		// The status prefix is the same table entry that LoadIntroAssets uses as the backdrop's
		// asset name.
		StatusText = StringTable.GetString(409028915) + role + StringTable.GetString(409036674);
		var texturePath = StringTable.GetString(409036702) + role + StringTable.GetString(409036680);
		PartyMemberPortraits[(int)role] = game.Content.Load<Texture2D>(texturePath);
		StatusText = texturePath;
		texturePath = StringTable.GetString(409036702) + role + StringTable.GetString(409036729);
		PartyMemberThumbnails[(int)role] = game.Content.Load<Texture2D>(texturePath);
		StatusText = texturePath;
		texturePath = StringTable.GetString(409036702) + role + StringTable.GetString(409036717);
		PartyIdleFrames[(int)role] = game.Content.Load<Texture2D>(texturePath);
		StatusText = texturePath;
		texturePath = StringTable.GetString(409036702) + role + StringTable.GetString(409036353);
		PartyHitFrames[(int)role] = game.Content.Load<Texture2D>(texturePath);
		StatusText = texturePath;
	}

	/// <summary>
	/// Called from LoadIntroAssets, so MainFont is in place before the sequence thread starts.
	/// </summary>
	public void LoadFontAssets()
	{
		Console.Out.WriteLine(StringTable.GetString(409036390));
		MainFont = game.Content.Load<SpriteFont>(StringTable.GetString(409036306));
	}

	/// <summary>
	/// Loads navigation, select and result sounds and the ending song with no loaded flag. A repeat
	/// call asks ContentManager again, and it returns its cached instances for names it has already
	/// loaded.
	/// </summary>
	public void LoadSoundAssets()
	{
		NavSoundA = game.Content.Load<SoundEffect>(StringTable.GetString(409036300));
		NavSoundB = game.Content.Load<SoundEffect>(StringTable.GetString(409036321));
		NavSoundC = game.Content.Load<SoundEffect>(StringTable.GetString(409036507));
		NavSoundD = game.Content.Load<SoundEffect>(StringTable.GetString(409036532));
		SelectSound = game.Content.Load<SoundEffect>(StringTable.GetString(409036526));
		endingSong = game.Content.Load<Song>(StringTable.GetString(409036423));
		TitleStinger = game.Content.Load<SoundEffect>(StringTable.GetString(409036469));
		OpenMenuSound = game.Content.Load<SoundEffect>(StringTable.GetString(409036459));
		DefeatSound = game.Content.Load<SoundEffect>(StringTable.GetString(409035086));
		VictorySound = game.Content.Load<SoundEffect>(StringTable.GetString(409035109));
	}

	/// <summary>
	/// StatusText is set before the guard, so even a repeated call updates it. A first call loads
	/// the UI sounds, the music and the counted sound sets, then every boss's sound set for indices
	/// 0 to 11, which requires the arrays from LoadIntroAssets.
	/// </summary>
	public void LoadUiAssets()
	{
		StatusText = StringTable.GetString(409035034);
		if (soundsLoaded)
		{
			return;
		}
		Console.WriteLine(StringTable.GetString(409035034));
		PurchaseSound = game.Content.Load<SoundEffect>(StringTable.GetString(409035061));
		SelectStinger = game.Content.Load<SoundEffect>(StringTable.GetString(409035216));
		ErrorSound = game.Content.Load<SoundEffect>(StringTable.GetString(409035254));
		LevelUpSound = game.Content.Load<SoundEffect>(StringTable.GetString(409035243));
		CoinSound = game.Content.Load<SoundEffect>(StringTable.GetString(409035139));
		ItemPickupSound = game.Content.Load<SoundEffect>(StringTable.GetString(409035192));
		Console.WriteLine(StringTable.GetString(409034840));
		UISoundsB = new SoundEffect[3];
		UISoundsC = new SoundEffect[3];
		UISoundsA = new SoundEffect[4];
		UISoundsB[0] = game.Content.Load<SoundEffect>(StringTable.GetString(409034876));
		UISoundsB[1] = game.Content.Load<SoundEffect>(StringTable.GetString(409034781));
		UISoundsB[2] = game.Content.Load<SoundEffect>(StringTable.GetString(409034810));
		UISoundsC[0] = game.Content.Load<SoundEffect>(StringTable.GetString(409034971));
		UISoundsC[1] = game.Content.Load<SoundEffect>(StringTable.GetString(409034997));
		UISoundsC[2] = game.Content.Load<SoundEffect>(StringTable.GetString(409034991));
		UISoundsA[0] = game.Content.Load<SoundEffect>(StringTable.GetString(409034905));
		UISoundsA[1] = game.Content.Load<SoundEffect>(StringTable.GetString(409034942));
		UISoundsA[2] = game.Content.Load<SoundEffect>(StringTable.GetString(409035607));
		UISoundsA[3] = game.Content.Load<SoundEffect>(StringTable.GetString(409035596));
		StatusText = StringTable.GetString(409034840);
		ConfirmSound = game.Content.Load<SoundEffect>(StringTable.GetString(409035621));
		CancelSound = game.Content.Load<SoundEffect>(StringTable.GetString(409035533));
		HoverSound = game.Content.Load<SoundEffect>(StringTable.GetString(409035733));
		BackSound = game.Content.Load<SoundEffect>(StringTable.GetString(409035775));
		MenuSounds = new SoundEffect[7];
		MenuSounds[0] = game.Content.Load<SoundEffect>(StringTable.GetString(409035672));
		MenuSounds[1] = game.Content.Load<SoundEffect>(StringTable.GetString(409035699));
		MenuSounds[2] = game.Content.Load<SoundEffect>(StringTable.GetString(409035690));
		MenuSounds[3] = game.Content.Load<SoundEffect>(StringTable.GetString(409035333));
		MenuSounds[6] = game.Content.Load<SoundEffect>(StringTable.GetString(409035388));
		MenuSounds[4] = game.Content.Load<SoundEffect>(StringTable.GetString(409035282));
		MenuSounds[5] = game.Content.Load<SoundEffect>(StringTable.GetString(409035272));
		StatusText = StringTable.GetString(409035310);
		lobbySong = game.Content.Load<Song>(StringTable.GetString(409035481));
		combatSong = game.Content.Load<Song>(StringTable.GetString(409035506));
		bossSong = game.Content.Load<Song>(StringTable.GetString(409035503));
		StatusText = StringTable.GetString(409035419);
		NumberSounds = new SoundEffect[6];
		DigitSounds = new SoundEffect[8];
		// Indices 0 to 5 load names ending in 1 to 6; the digit loop below does the same for 1 to
		// 8.
		for (int index = 0; index < 6; index++)
		{
			int number = index + 1;
			NumberSounds[index] = game.Content.Load<SoundEffect>(StringTable.GetString(409035440) + number);
		}
		for (var index = 0; index < 8; index++)
		{
			int digit = index + 1;
			DigitSounds[index] = game.Content.Load<SoundEffect>(StringTable.GetString(409038170) + digit);
		}
		for (int bossIndex = 0; bossIndex < 12; bossIndex++)
		{
			LoadBossSoundSet((BossId)bossIndex);
		}
		IntroSound = game.Content.Load<SoundEffect>(StringTable.GetString(409038181));
		soundsLoaded = true;
		StatusText = StringTable.GetString(409038082);
	}

	/// <summary>
	/// Draws one full-screen pass of ParticleTexture with a random crop, brightness and flips,
	/// inside its own Begin and End pair. It must not be called while game.spriteBatch is already
	/// begun, because SpriteBatch throws on a nested Begin. ParticleTexture comes from
	/// LoadIntroAssets.
	/// </summary>
	public void DrawSparkles()
	{
		game.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
		// Random.Next excludes its upper bound, so the crop starts at 0 to 19 on each axis and
		// spans screen size minus 20 up to screen size minus 1. For example, on a 1280-wide screen
		// the width is 1260 to 1279.
		var sourceRect = new Rectangle(game.random.Next(0, 20), game.random.Next(0, 20), game.random.Next(game.screenWidth - 20, game.screenWidth),
			game.random.Next(game.screenHeight - 20, game.screenHeight));
		// NextDouble returns 0 up to 1; halving and adding 0.5 gives 0.5 up to 1, so a draw of 0.4
		// becomes 0.7. Alpha stays at 0.125 under non-premultiplied blending.
		float brightness = (float)game.random.NextDouble();
		brightness /= 2f;
		brightness += 0.5f;
		var tint = new Color(brightness, brightness, brightness, 0.125f);
		SpriteEffects flip = SpriteEffects.None;
		// Each flip uses 50 of 100 outcomes, independently, so none, horizontal only, vertical
		// only and both each occur a quarter of the time.
		if (game.random.Next(0, 100) < 50)
		{
			flip = SpriteEffects.FlipHorizontally;
		}
		if (game.random.Next(0, 100) < 50)
		{
			flip |= SpriteEffects.FlipVertically;
		}
		game.spriteBatch.Draw(ParticleTexture, new Rectangle(0, 0, game.screenWidth, game.screenHeight), sourceRect, tint, 0f, Vector2.Zero, flip, 0f);
		game.spriteBatch.End();
	}

	/// <summary>
	/// Runs on the end-screen thread and loads EndScreenId members 0 to 27, End2 through
	/// CongratulationsScreen01, by name. AreEndScreensLoaded is set only after all 28 have loaded.
	/// </summary>
	private void LoadEndScreens()
	{
		IsEndScreensLoading = true;
		int count = 28;
		EndScreenImages = new Texture2D[count];
		for (var index = 0; index < count; index++)
		{
			var screen = (EndScreenId)index;
			string screenPath = StringTable.GetString(409038136) + screen;
			EndScreenImages[index] = game.Content.Load<Texture2D>(screenPath);
		}
		AreEndScreensLoaded = true;
		IsEndScreensLoading = false;
	}

	/// <summary>
	/// Runs on the thread started by BeginTitleLoad and sets IsTitleLoaded only after all three
	/// cards have loaded.
	/// </summary>
	private void LoadTitleCards()
	{
		IsTitleLoading = true;
		TitleCardTexture = game.Content.Load<Texture2D>(StringTable.GetString(409038123));
		TitleCardAltTexture = game.Content.Load<Texture2D>(StringTable.GetString(409038297));
		TitleCardBackTexture = game.Content.Load<Texture2D>(StringTable.GetString(409038321));
		IsTitleLoaded = true;
		IsTitleLoading = false;
	}

	/// <summary>
	/// Both flags are checked, so a load that has finished or is under way is not started twice.
	/// IsTitleLoading is raised before the thread starts, so an immediate second call returns.
	/// </summary>
	public void BeginTitleLoad()
	{
		if (IsTitleLoaded)
		{
			return;
		}
		if (IsTitleLoading)
		{
			return;
		}
		IsTitleLoading = true;
		Console.Out.WriteLine(StringTable.GetString(409038317));
		var titleThread = new Thread(LoadTitleCards) { IsBackground = true };
		titleThread.Start();
		game.Exiting += delegate
		{
		};
	}

	/// <summary>
	/// IsEndScreenQueued is raised before the thread starts and is not cleared, so at most one
	/// end-screen thread starts per instance, even though every roster load calls this method.
	/// </summary>
	public void BeginEndScreenLoad()
	{
		if (AreEndScreensLoaded)
		{
			return;
		}
		if (IsEndScreenQueued)
		{
			return;
		}
		IsEndScreenQueued = true;
		Console.Out.WriteLine(StringTable.GetString(409038262));
		var endScreenThread = new Thread(LoadEndScreens) { IsBackground = true };
		endScreenThread.Start();
		game.Exiting += delegate
		{
		};
	}

	private void OnExitingAbortSequence(object sender, EventArgs e)
	{
	}

	private void OnExitingAbortBossLoad(object sender, EventArgs e)
	{
	}

	private void OnExitingAbortRosterLoad(object sender, EventArgs e)
	{
	}
}
