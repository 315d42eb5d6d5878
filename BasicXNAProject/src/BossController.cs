/*
 * Runs one boss fight at a time. The constructor reads boss stat lists for two difficulties from
 * XML, and SelectMonster points the live stats at one entry and resets every timer. Update counts
 * down a swing timer and a special-ability timer, retargets toward whichever party member reports
 * the largest value, and then calls UpdateAttackEffects and UpdateSpecialAbility, which branch on
 * MonsterIndex for per-boss particles, sounds and board changes. TakeDamage lowers the shared
 * health and, the first time it reaches zero, ends the fight and records kill times. Draw,
 * DrawAbilityIcons and their helpers read the same timers to place the boss, its two dials, its
 * health bar and its ability overlays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;
using System.Xml.Serialization;

using System.IO;

using BasicXNAProject;

public sealed class BossController
{
    /// <summary>
    /// Each member's position is used as MonsterIndex, so one number selects the entry in Monsters,
    /// the first index of BossSounds, BossSpecialSounds and BossAbilityIcons, and the
    /// boss-specific branches that compare against these members. eNumMonsters sits after the last
    /// boss.
    /// </summary>
    public enum BossId
    {
        WrenchBot,
        Maurader,
        Archweld,
        Scavenger,
        SteamGolem,
        TickTheTimerKeeper,
        CaptainSkyplunder,
        GearBoltGiant,
        ShadowStalker,
        RustScale,
        BaronVonSmog,
        SteamVillains,
        eNumMonsters
    }

    /// <summary>
    /// A short-lived sprite record. DrawPotions turns mrTimeUntilEnd / mrMaxLifetime into a
    /// frame, a fade and a growth, and UpdateAttackEffects removes the record once mrTimeUntilEnd
    /// drops below zero. mrScale multiplies the drawn scale.
    /// </summary>
    public sealed class FloatingText
    {
        public float mrMaxLifetime;
        public float mrTimeUntilEnd;
        public Vector2 pos;
        public float mrScale = 1f;
    }

    /// <summary>
    /// A sprite that UpdateShockWaves moves by mVel times the elapsed seconds and
    /// DrawShockWaves draws at mPos. It is removed once it passes left of X = 320.
    /// </summary>
    public sealed class ShockWave
    {
        public Vector2 mPos;
        public float mrTimeSinceStart;
        public Vector2 mVel;
    }

    private GameContext game;
    /// <summary>
    /// Kept only for TickTheTimerKeeper. It rises by the elapsed seconds while an ability is lit
    /// and shrinks by 2.5% per tick afterwards. UpdateAttackEffects forces it to 0 for every other
    /// boss.
    /// </summary>
    public float ChargeGlow;
    /// <summary>
    /// At most one of these three targets is non-null, because each switch in Update clears the
    /// other two. Update reads the held target's value as the bar that the others must beat.
    /// </summary>
    private Controller dpsTarget;
    private Player tankTarget;
    private SpawnerMinerals supportTarget;
    /// <summary>
    /// The MonsterStats entry taken from Monsters by SelectMonster. Its mrHealth is what TakeDamage
    /// lowers, what Archweld and Scavenger raise, and what the health bar draws.
    /// </summary>
    private MonsterStats currentStats;
    public float FightTime;
    /// <summary>
    /// Countdown in seconds to the next swing, reset to SwingTime once it goes negative. SwingTime
    /// minus this value is therefore the time since the last swing, which the effect code calls sinceSwing.
    /// </summary>
    private float mrTimeWhenNextAttackTriggers;
    /// <summary>
    /// A positive value is the remaining cooldown. A negative value means the ability is running,
    /// and it stays negative until mrTimeInSpecialAbility exceeds SpecialAbilityLength and
    /// UpdateSpecialAbility reloads SpecialAbilityCoolTime.
    /// </summary>
    private float mrTimeWhenSpecialAbilityTriggers;
    /// <summary>
    /// Seconds spent in the current ability run. It is exactly 0 only on the tick when activation
    /// effects fire.
    /// </summary>
    private float mrTimeInSpecialAbility;
    /// <summary>
    /// Keeps the ability icon, glow and overlays lit. Activation sets it to SpecialAbilityLength,
    /// several bosses overwrite it with a fixed length, and Update subtracts the elapsed time every
    /// unpaused tick.
    /// </summary>
    private float mrTimeForActiveAbility;
    private float mrDamageImmunityTime;
    private float mrHasteTime;
    public SoundEffectInstance BossMusic;
    private bool mbFightHasBegun;
    private List<MonsterStats> statsEasy;
    private List<MonsterStats> statsHard;
    public List<MonsterStats> Monsters;
    /// <summary>
    /// Counts unpaused ticks since SelectMonster. It drives the entrance slide, idle frames,
    /// bobbing, the ability frame choice and every frame-based wobble in the draw code.
    /// </summary>
    private int mnTotalFrames;
    /// <summary>
    /// Keeps the CaptainSkyplunder skull burst to one per cooldown. It is cleared while the
    /// cooldown is still above the 8-second window.
    /// </summary>
    private bool mbSkullsCollected;
    public List<ShockWave> ShockWaves;
    public List<FloatingText> mhPotions;
    /// <summary>
    /// Added to the boss's y in Draw. It grows only in the CaptainSkyplunder branch of
    /// UpdateAttackEffects.
    /// </summary>
    private float mrDeathSinkOffset;
    private bool mbSwingWarningPlayed;
    private bool mbSpecialWarningPlayed;
    private bool mbSpecialSoundPlayed;
    /// <summary>
    /// Incremented each time the pre-ability sound plays. SelectMonster resets it to 0.
    /// </summary>
    private int mnSpecialSoundsPlayed;
    /// <summary>
    /// Seconds since a hit of more than 50 damage. DrawAbilityIcons shows the hurt overlay only
    /// while this is below 0.25.
    /// </summary>
    private float mrTimeSinceHit;
    /// <summary>
    /// Smoothed shares of the party total that position the left dial in Draw.
    /// </summary>
    public float smoothedTankShare;
    private float smoothedDpsShare;
    /// <summary>
    /// Both are set to animDuration by SetAnimState. The remaining time chooses the animation frame
    /// in Draw, and the lock time blocks non-interrupting SetAnimState calls.
    /// </summary>
    private float mrAnimTimeRemaining;
    private float mrAnimLockTime;
    private ContentLoader.MotionState currentMotion;
    public Vector2 Position;
    public bool HasEntered;
    public int MonsterIndex;
    /// <summary>
    /// Length in seconds of every non-idle animation. Draw maps it onto frames 0 to 2.
    /// </summary>
    private float animDuration = 0.5f;

    /// <summary>
    /// Both lists are loaded eagerly here, so a missing or unreadable XML file throws from this
    /// constructor.
    /// </summary>
    public BossController(GameContext context)
    {
        this.game = context;
        this.currentStats = new MonsterStats();
        this.mnTotalFrames = 0;
        statsHard = DeserializeFromXML("Content/MonsterStatsHard.xml");
        for (int i = 0; i < statsHard.Count; ++i)
        {
            // The logged figure is Damage / SwingTime. For example, Damage 30 with SwingTime 2
            // prints 15.00.
            float dps = statsHard[i].Damage / statsHard[i].SwingTime;
            Console.WriteLine( "  HARD_MONSTERSTATS[" + i +"] " + statsHard[i].Name + "-DPS: " + dps.ToString("0.00") +"  ");
            // Draw divides the frame counter by IdleAnimSpeed, so a zero from the XML becomes 4,
            // which advances one idle frame every 4 ticks.
            if(statsHard[i].IdleAnimSpeed == 0)
                statsHard[i].IdleAnimSpeed = 4f;
        }
        statsEasy = DeserializeFromXML("Content/MonsterStatsEasy.xml");
        for (int i = 0; i < statsEasy.Count; ++i)
        {
            float dps = statsEasy[i].Damage / statsEasy[i].SwingTime;
            Console.WriteLine(" EASY_MONSTERSTATS[" + i + "] " + statsEasy[i].Name + "-DPS: " + dps.ToString("0.00") + "  ");
            if (statsEasy[i].IdleAnimSpeed == 0)
                statsEasy[i].IdleAnimSpeed = 4f;
        }
        // Monsters starts as the list loaded from MonsterStatsHard.xml. Any other choice must be
        // made before SelectMonster indexes it.
        SelectNormalMonsters();
        this.FightTime = 0f;
        this.ShockWaves = new List<ShockWave>();
        this.mhPotions = new List<FloatingText>();
    }
    /// <summary>
    /// Points Monsters at the list loaded from MonsterStatsEasy.xml, as its log line says. It only
    /// affects later SelectMonster calls, not the boss already selected.
    /// </summary>
    public void SelectHardMonsters()
    {
        Monsters = statsEasy;
        Console.WriteLine("Starting the fight using EASY stats (EASY DIFFICULTY)");
    }
    /// <summary>
    /// Points Monsters at the list loaded from MonsterStatsHard.xml. The constructor uses this as
    /// the starting choice.
    /// </summary>
    public void SelectNormalMonsters()
    {
        Monsters = statsHard;
        Console.WriteLine("Starting the fight using HARD stats (NORMAL DIFFICULTY)");
    }
    /// <summary>
    /// Reads a serialized List&lt;MonsterStats&gt; from a path resolved against the process's
    /// working directory. Any IO or XmlSerializer exception reaches the caller.
    /// </summary>
    public static List<MonsterStats> DeserializeFromXML(string FileName)
    {
        List<MonsterStats> returnObject;
        XmlSerializer deserializer = new XmlSerializer(typeof(List<MonsterStats>));
        using (TextReader textReader = new StreamReader(FileName))
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // With DtdProcessing.Prohibit, a document that contains a DTD raises XmlException instead
            // of being parsed. The null XmlResolver stops the reader from fetching external resources.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            returnObject = (List<MonsterStats>)deserializer.Deserialize(XmlReader.Create(textReader, settings));
        }
        return returnObject;
    }
    public void Update(float seconds)
    {
        // The looping instance is built from sound [MonsterIndex, 9, 0] on the first call after
        // SelectMonster clears BossMusic. This happens before the pause check, so it also starts
        // on a zero-length tick. BaronVonSmog and Maurader get 0.3 volume instead of 0.15.
        if (this.BossMusic == null && this.game.contentLoader.BossSounds[this.MonsterIndex, 9, 0] != null)
        {
            this.BossMusic = this.game.contentLoader.BossSounds[this.MonsterIndex, 9, 0].CreateInstance();
            this.BossMusic.IsLooped = true;
            this.BossMusic.Volume = 0.15f;
            if (this.MonsterIndex == (int)BossId.BaronVonSmog)
                this.BossMusic.Volume = 0.3f;

            if (this.MonsterIndex == (int)BossId.Maurader)
                this.BossMusic.Volume = 0.3f;

            this.BossMusic.Play();
        }
        // A zero-length tick returns before any counter moves, so the frame count, all timers and
        // the entrance slide stay frozen.
        if (seconds == 0)
        { // do nothing if game is paused this last iteration
            return;
        }
        // Plays a sound from slot 4 on the first unpaused tick after selection, chosen through
        // game.random.Next(0, 3).
        if (mnTotalFrames == 0)
        {
            this.game.contentLoader.BossSounds[this.MonsterIndex, 4, this.game.random.Next(0, 3)].Play(1f, 0f, 0f);
        }
        // The counter passes 120 only once per selection, so WrenchBot sends IntroEnterBossFight
        // to game.ShowHint a single time.
        if (mnTotalFrames == 120 && this.MonsterIndex == (int)BossId.WrenchBot)
        {
            this.game.ShowHint(GameContext.GameEvent.IntroEnterBossFight);
        }
        this.mnTotalFrames++;
        // These run before the fight-begun check, so animation, lock, immunity and hit timers keep
        // moving during the entrance and after death.
        this.mrAnimTimeRemaining -= seconds;
        this.mrTimeForActiveAbility -= seconds;
        this.mrAnimLockTime -= seconds;
        this.mrDamageImmunityTime -= seconds;
        this.mrTimeSinceHit += seconds;
        // The lock is pinned at 0 for non-idle motions. While Idle it keeps falling below zero,
        // which SetAnimState treats the same way.
        if (this.mrAnimLockTime < 0 && this.currentMotion != ContentLoader.MotionState.Idle)
        {
            this.mrAnimLockTime = 0;
        }
        // Shock waves move even before the fight begins, since this runs ahead of the
        // mbFightHasBegun return.
        if (this.MonsterIndex == (int)BossId.BaronVonSmog)
        {
            this.UpdateShockWaves(seconds);
        }
        // Before SelectMonster, or after TakeDamage ends the fight, nothing below runs: no fight
        // time, retargeting, swings or abilities.
        if (!mbFightHasBegun)
            return; // seconds related updates should occur before this point
        this.FightTime += seconds;
        // The bar starts at -1 and is raised to the held target's own value, so the held target is
        // replaced only when another member strictly beats it.
        float highestThreat = -1.0f;
        if (this.dpsTarget != null)
        {
            highestThreat = this.dpsTarget.Threat;
        }
        if (this.tankTarget != null)
        {
            highestThreat = this.tankTarget.Threat;
        }
        if (this.supportTarget != null)
        {
            highestThreat = this.supportTarget.Threat;
        }
        // The checks run in a fixed order and use strict comparisons, so a tie keeps the earlier
        // choice and a later check wins if it beats the new bar. For example, with the tank held
        // at Threat 40, the damage dealer at 55 and the healer at 30: 55 beats 40, so the Controller is taken and the bar
        // becomes 55, and 30 fails. Each switch logs and stores its message in game.statusLine.
        if (this.game.encounter.GetTopThreatDamageDealer().Threat > highestThreat)
        {
            this.dpsTarget = this.game.encounter.GetTopThreatDamageDealer();
            highestThreat = this.dpsTarget.Threat;
            this.tankTarget = null;
            this.supportTarget = null;
            Console.WriteLine(currentStats.Name + " is prepared to take on our DPS player first!");
            this.game.statusLine = currentStats.Name + " is prepared to take on our DPS player first!";
        }
        if (this.game.encounter.GetTopThreatTank().Threat > highestThreat)
        {
            this.tankTarget = this.game.encounter.GetTopThreatTank();
            highestThreat = this.tankTarget.Threat;
            this.dpsTarget = null;
            this.supportTarget = null;
            Console.WriteLine(currentStats.Name + " is prepared to take on our tank player first!");
            this.game.statusLine = currentStats.Name + " is prepared to take on our tank player first!";
        }
        if (this.game.encounter.GetTopThreatHealer().Threat > highestThreat)
        {
            this.supportTarget = this.game.encounter.GetTopThreatHealer();
            highestThreat = this.supportTarget.Threat;
            this.tankTarget = null;
            this.dpsTarget = null;
            Console.WriteLine(currentStats.Name + " is prepared to take on our support player first!");
            this.game.statusLine = currentStats.Name + " is prepared to take on our support player first!";
        }
        // While mrHasteTime is positive, the countdown loses the elapsed time twice. For example,
        // a 0.016 s tick takes 0.032 s off the swing timer while haste lasts 0.016 s less.
        this.mrTimeWhenNextAttackTriggers -= seconds;
        if (mrHasteTime > 0)
        {
            mrHasteTime -= seconds;
            mrTimeWhenNextAttackTriggers -= seconds;
        }

        // Fires once per swing, when less than half a second remains. The flag clears when the
        // swing lands. The volume goes in as Play's first argument, which is the
        // volume. For RustScale it is game.random.Next(0, 50)/100 + 0.25, so between 0.25 and 0.74.
        if (!this.mbSwingWarningPlayed && this.mrTimeWhenNextAttackTriggers < 0.5f)
        {
            this.mbSwingWarningPlayed = true;
            this.game.contentLoader.BossSounds[this.MonsterIndex, 7, this.game.random.Next(0, 3)].Play(0.75f, 0f, 0f);

            float volume = 1f;
            if (this.MonsterIndex == (int)BossId.RustScale)
            {
                volume = this.game.random.Next(0, 50) / 100.0f;
                volume += 0.25f;
            }

            this.game.contentLoader.BossSounds[this.MonsterIndex, 2, this.game.random.Next(0, 3)].Play(volume, 0f, 0f);

            if (this.MonsterIndex == (int)BossId.WrenchBot)
                this.game.contentLoader.WrenchBotVoice[this.game.random.Next(0, 4)].Play(0.5f, 0f, 0f);
        }
        // The timer reloads to the full SwingTime instead of adding to it, so any time past zero
        // is dropped.
        if (this.mrTimeWhenNextAttackTriggers < 0f)
        {
            this.mrTimeWhenNextAttackTriggers = currentStats.SwingTime;
            this.mbSwingWarningPlayed = false;
            // The swing always goes to the Player from game.encounter.GetTopThreatTank(), whoever the current target
            // is. TakeDamage gets Damage, multiplied by four while the Controller or
            // SpawnerMinerals is targeted, so Damage 20 becomes 80. If GetTopThreatTank() returns null, the timer
            // is still reloaded and nothing else happens.
            Player tank = this.game.encounter.GetTopThreatTank();
            if (tank != null)
            {
                float swingDamage = currentStats.Damage;
                if (this.supportTarget != null || this.dpsTarget != null)
                    swingDamage *= 4;

                tank.TakeDamage(swingDamage);

                SetAnimState(ContentLoader.MotionState.Attack, true);
                // Scavenger regains SpecialAbilityTweakScalar health on every landed swing.
                // Nothing here caps it at MaxHealth.
                if (this.MonsterIndex == (int)BossId.Scavenger)
                {
                    currentStats.mrHealth += currentStats.SpecialAbilityTweakScalar;
                }
                AddSwingEffects();
            }
        }
        // While game.hardMode is true and Archweld is at or below 30% health, the cooldown is multiplied
        // by 0.85 every tick, so a 10-second wait drops to about 1.97 after ten ticks.
        if (this.game.hardMode && this.MonsterIndex == (int)BossId.Archweld)
        {
            float mrpercentHealthNow = (currentStats.mrHealth / currentStats.MaxHealth);
            if (mrpercentHealthNow <= 0.3f)
            {
                this.mrTimeWhenSpecialAbilityTriggers *= 0.85f;
            }
        }
        // These run after the swing check, so on the tick a swing lands, sinceSwing in the effect code
        // starts near zero.
        this.UpdateAttackEffects(seconds);
        this.UpdateSpecialAbility(seconds);
    }

    /// <summary>
    /// Per-tick visuals keyed on sinceSwing, the time since the last swing. The FightTime &gt; SwingTime
    /// tests hold every burst back until at least one swing interval has passed. It also ages the
    /// floating potion sprites and updates ChargeGlow.
    /// </summary>
    private void UpdateAttackEffects(float seconds)
    {
        if (this.MonsterIndex == (int)BossId.CaptainSkyplunder && currentStats.mrHealth <= 0)
        {
            this.mrDeathSinkOffset += seconds * 60;
        }

        // Scavenger adds one pair of particles per tick during the first second after a swing.
        // They start at x 990 with y between 330 and 370 and move left at 900 px/s, and the second
        // copy is flattened to y 350 with a tenth of the vertical speed.
        if (this.MonsterIndex == (int)BossId.Scavenger && this.FightTime > this.currentStats.SwingTime)
        {
            float sinceSwing = currentStats.SwingTime - mrTimeWhenNextAttackTriggers;
            if (sinceSwing < 1)
            {
                for (int v = 0; v < 1; v++)
                {
                    Vector2 pos = new Vector2(990f, (float)game.random.Next(330, 370));
                    Vector2 velocity = new Vector2(-900, (float)game.random.Next(-30, 30));

                    this.game.streakParticles.AddDirectionalExpandingParticle(pos, velocity, this.game.contentLoader.SwingParticleA, false, false, 0.5f, 2f, Vector4.One, -2f, 1f, 0.01f, 0f);

                    pos.Y = 350;
                    velocity.Y *= 0.1f;

                    this.game.tintedParticles.AddDirectionalExpandingParticle(pos, velocity, this.game.contentLoader.PuffParticleTexture, false, false, 0.5f, 2f, new Vector4(1f, 0.1f, 0.1f, 1), -2f, 1f, 0.01f, 0f);
                }
            }
        }
        // Archweld uses the same leftward stream as Scavenger, but only for half a second after a
        // swing and with an orange tint on the second particle.
        if (this.MonsterIndex == (int)BossId.Archweld && this.FightTime > this.currentStats.SwingTime)
        {
            float sinceSwing = currentStats.SwingTime - mrTimeWhenNextAttackTriggers;
            if (sinceSwing < 0.5f)
            {
                for (int v = 0; v < 1; v++)
                {
                    Vector2 pos = new Vector2(990f, (float)game.random.Next(330, 370));
                    Vector2 velocity = new Vector2(-900, (float)game.random.Next(-30, 30));

                    this.game.streakParticles.AddDirectionalExpandingParticle(pos, velocity, this.game.contentLoader.SwingParticleA, false, false, 0.5f, 2f, Vector4.One, -2f, 1f, 0.01f, 0f);
                    this.game.tintedParticles.AddDirectionalExpandingParticle(pos, velocity, this.game.contentLoader.PuffParticleTexture, false, false, 0.5f, 2f, new Vector4(1f, 0.4f, 0.1f, 1), -1f, 5f, 0.5f, 0f);
                }
            }
        }

        // Maurader runs two phases. Up to 0.2 s after a swing, fast streaks start 180 px below
        // Position with a base leftward speed of 3900. From 0.2 s to 0.5 s, a cluster near (220,
        // 450) moves up and to the right.
        if (this.MonsterIndex == (int)BossId.Maurader && this.FightTime > this.currentStats.SwingTime)
        {
            float sinceSwing = currentStats.SwingTime - mrTimeWhenNextAttackTriggers;
            if (sinceSwing < 0.2f)
            {
                Vector2 streakVelocity = new Vector2(-3900, (float)game.random.Next(-30, 30));
                Vector2 streakPos = Position + new Vector2(0, 180);
                streakPos.Y += game.random.Next(-32, 32);
                streakVelocity.X += game.random.Next(-512, 512);
                streakVelocity.Y += game.random.Next(-256, 256);
                this.game.streakParticles.AddDirectionalExpandingParticle(streakPos, streakVelocity * 0.75f, this.game.contentLoader.SwingParticleB, false, false, 2f, 2f, Vector4.One, -2f, 1f, 1f, 0f);
                this.game.tintedParticles.AddDirectionalExpandingParticle(streakPos, streakVelocity, this.game.contentLoader.SwingParticleC, false, false, 2f, 2f, Vector4.One, -2f, 1f, 1f, 0f);
            }
            else if (sinceSwing < 0.5f)
            {
                Vector2 clusterPos = new Vector2(220, 450);
                clusterPos.X += game.random.Next(-64, 64);
                clusterPos.Y += game.random.Next(-64, 64);
                Vector2 clusterVelocity = new Vector2(512, -512);

                this.game.tintedParticles.AddDirectionalExpandingParticle(clusterPos, clusterVelocity, this.game.contentLoader.SwingParticleC, true, true, 0.5f, 0.2f, Vector4.One, 0f, 1f, 1f, 0f);
                this.game.streakParticles.AddDirectionalExpandingParticle(clusterPos, clusterVelocity * 0.75f, this.game.contentLoader.SwingParticleB, true, true, 0.5f, 0.2f, Vector4.One, -2f, 1f, 1f, 0f);
            }
        }

        // Entry i loses i/1500 extra seconds per tick, so later entries expire a little sooner.
        // For example, entry 3 loses an extra 0.002 s. An entry is removed once its time goes
        // negative.
        for (int i = 0; i < this.mhPotions.Count; i++)
        {
            this.mhPotions[i].mrTimeUntilEnd -= seconds + i / 1500f;
            if (this.mhPotions[i].mrTimeUntilEnd < 0)
            {
                this.mhPotions.RemoveAt(i);
            }
        }
        // For example, the glow climbs by the elapsed seconds toward 1 while the ability is lit.
        // Afterwards it keeps 97.5% per tick, so after 60 ticks about 22% remains.
        if (this.MonsterIndex == (int)BossId.TickTheTimerKeeper)
        {
            if (mrTimeForActiveAbility > 0f)
            {
                if (ChargeGlow < 1.0f)
                {
                    this.ChargeGlow += seconds;
                }
            }
            else
            {
                this.ChargeGlow *= 0.975f;
            }
        }
        else
        {
            this.ChargeGlow = 0.0f;
        }

        // HasEntered is set by Draw only once the slide-in has reached its resting x, so this
        // burst waits for that. Every tick inside the 0.3 to 0.35 s window after a swing emits 16
        // particles cycling through five TickFrames.
        if (this.MonsterIndex == (int)BossId.TickTheTimerKeeper && HasEntered && this.FightTime > this.currentStats.SwingTime)
        {
            float sinceSwing = currentStats.SwingTime - mrTimeWhenNextAttackTriggers;
            if (sinceSwing > 0.3f && sinceSwing < 0.35f)
            {
                for (int i = 0; i < 16; ++i)
                {
                    Vector2 pos = this.Position;
                    pos.Y += 400f;
                    pos.X += game.random.Next(-2, 64);

                    float lifeSpan = 1 + (float)(game.random.NextDouble()) * 2.0f;
                    Vector2 velocity = new Vector2(game.random.Next(-1320, -38), game.random.Next(-1096, -400));

                    int pThisParticle = this.game.particleEngine.AddDirectionalExpandingParticle(pos, velocity, this.game.contentLoader.TickFrames[i % 5], true, true, game.random.Next(10, 30) / 250.0f, lifeSpan, new Vector4(1.0f,1.0f,1.0f,1.0f), lifeSpan - 0.5f, 2f, 0.10f, 0f);

                    // Bounce, gravity and spin are set only when the index returned by
                    // AddDirectionalExpandingParticle is positive. The particles bounce at y 560
                    // under a downward gravity of 500.
                    if (pThisParticle > 0)
                    {
                        game.particleEngine.maParticle[pThisParticle].mbBounceOffZeroY = true;
                        game.particleEngine.maParticle[pThisParticle].WhereIsZeroY = 560;
                        game.particleEngine.maParticle[pThisParticle].mGravityDir.Y = 500;
                        game.particleEngine.maParticle[pThisParticle].mbFaceDir = false;
                        game.particleEngine.maParticle[pThisParticle].mRotSpeed = game.random.Next(-32, 32) / 1500.0f;
                    }
                }
            }
        }

        // The voice plays only when game.boardController.voiceTimerMs is exactly 0. Each tick in the window subtracts the
        // tick length in milliseconds from it, and DropGearBolts adds 25. Its first Play
        // argument, the volume, is game.random.NextDouble()*0.75 + 0.25.
        if (this.MonsterIndex == (int)BossId.SteamGolem && HasEntered && this.FightTime > this.currentStats.SwingTime)
        {
            float sinceSwing = currentStats.SwingTime - mrTimeWhenNextAttackTriggers;
            if (sinceSwing > 0.3f && sinceSwing < 0.35f)
            {
                if (this.game.boardController.voiceTimerMs == 0)
                {
                    float voiceVolume = (float)game.random.NextDouble() * 0.75f;
                    voiceVolume += 0.25f;
                    this.game.contentLoader.SteamGolemVoice[this.game.random.Next(0, 6)].Play(voiceVolume, 0f, 0f);
                }
                float tickMilliseconds = seconds * 1000;
                this.game.boardController.voiceTimerMs -= tickMilliseconds;
                for (int i = 0; i < 16; ++i)
                {
                    Vector2 pos = this.Position;
                    pos.Y += 116f;
                    pos.X += 32f;
                    Vector2 velocity = new Vector2(game.random.Next(32, 384), game.random.Next(-296, -4));

                    int ourParticle = this.game.tintedParticles.AddDirectionalExpandingParticle(pos, velocity, this.game.contentLoader.PuffParticleTexture, true, true, 0.1f, 3f, new Vector4(1.0f, 0.6f, 0.1f, 1.0f), 0f, 2f, 0.10f, 0f);

                    if (ourParticle > 0)
                    {
                        game.tintedParticles.maParticle[ourParticle].mbBounceOffZeroY = true;
                        game.tintedParticles.maParticle[ourParticle].WhereIsZeroY = 560;
                        game.tintedParticles.maParticle[ourParticle].mGravityDir.Y = 500;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called from Update once per landed swing, and only when GetTopThreatTank() returned a Player. It adds the
    /// boss-specific swing visual: falling bolts for GearBoltGiant, a shock wave plus smoke for
    /// BaronVonSmog, and smoke for WrenchBot.
    /// </summary>
    private void AddSwingEffects()
    {
        if (this.MonsterIndex == (int)BossId.GearBoltGiant)
        {
            DropGearBolts();
        }
        if (this.MonsterIndex == (int)BossId.BaronVonSmog)
        {
            // The wave starts 128 px right of and 64 px below Position and moves left at 800 px/s.
            // From a resting x near 950, before HorizontalTweak, it reaches the 320 cutoff after
            // about (950 + 128 − 320)/800 ≈ 0.95 s.
            ShockWave wave = new ShockWave();
            wave.mPos = Position;
            wave.mPos.X += 128;
            wave.mPos.Y += 64;
            wave.mVel = new Vector2(-800, 0);
            wave.mrTimeSinceStart = 0;

            ShockWaves.Add(wave);

            // Four smoke columns sit 48 px apart, starting 160 px right of the boss. Each gets a
            // large rotating puff and a smaller facing one that share a velocity and a lifetime of
            // 18.5 to 28.5.
            for (int column = 0; column < 4; column++)
            {
                Vector2 smokePos = Position;
                smokePos.X += 160;
                smokePos.X += column * 48;
                Texture2D texture = this.game.contentLoader.SmokeParticleTexture;
                Vector2 velocity = new Vector2(this.game.random.Next(-40, 40), this.game.random.Next(-85, -75));

                float startingParticleSize = this.game.random.Next(25, 120) / 100f;
                float lifetimelength = this.game.random.Next(1850, 2850) / 100f;

                int particle = this.game.smokeParticles.AddDirectionalExpandingParticle(smokePos, velocity, texture, true, true, startingParticleSize * 0.6f, lifetimelength, new Vector4(0.2f, 0.5f, 0.2f, 0.5f), 0f, startingParticleSize, 0.25f, 0f);
                if (particle >= 0)
                {
                    this.game.smokeParticles.maParticle[particle].mGravityDir.Y = -15.0f;

                    this.game.smokeParticles.maParticle[particle].mRotSpeed = this.game.random.Next(-40, 40) / 1000.0f;
                    this.game.smokeParticles.maParticle[particle].mbFaceDir = false; // were quads, remember
                }
                // The second particle of each column uses a fifth of the first one's size, and its
                // first size argument is scaled by 0.01 instead of 0.6.
                startingParticleSize *= 0.2f;
                texture = this.game.contentLoader.SwingParticleA;
                particle = this.game.streakParticles.AddDirectionalExpandingParticle(smokePos, velocity, texture, true, true, startingParticleSize * 0.01f, lifetimelength, new Vector4(0.2f, 0.5f, 0.2f, 0.5f), -16.0f, startingParticleSize, 0.05f, 0f);
                if (particle >= 0)
                {
                    this.game.streakParticles.maParticle[particle].mGravityDir.Y = -15.0f;
                    this.game.streakParticles.maParticle[particle].mbFaceDir = true;
                }
            }
        }
        if (this.MonsterIndex == (int)BossId.WrenchBot)
        {
            // Three slow-rising puffs sit 32 px apart, starting 144 px right of and 40 px below
            // Position.
            for (int column = 0; column < 3; column++)
            {
                Vector2 smokePos = Position;
                smokePos.X += 8 * 18;
                smokePos.X += column * 32;
                smokePos.Y += 40;
                Texture2D texture = this.game.contentLoader.SmokeParticleTexture;
                Vector2 velocity = new Vector2(this.game.random.Next(-25, 25), this.game.random.Next(-85, -75));

                float startingParticleSize = this.game.random.Next(25, 35) / 100f;
                float lifetimelength = this.game.random.Next(1850, 2850) / 100f;

                int particle = this.game.smokeParticles.AddDirectionalExpandingParticle(smokePos, velocity, texture, true, true, startingParticleSize * 0.6f, lifetimelength, new Vector4(0.2f, 0.2f, 0.3f, 0.5f), 0f, startingParticleSize * 4f, 0.25f, 0f);
                if (particle >= 0)
                {
                    this.game.smokeParticles.maParticle[particle].mGravityDir.Y = -15.0f;

                    this.game.smokeParticles.maParticle[particle].mRotSpeed = this.game.random.Next(-40, 40) / 5000.0f;
                    this.game.smokeParticles.maParticle[particle].mbFaceDir = false; // were quads, remember
                }
            }
        }
    }

    /// <summary>
    /// Adds 16 bolts that start at x from -256 to 1535 and y from -300 to -101, above the top edge.
    /// Each falls with an initial downward speed of 100 to 699 under a gravity of 500. Afterwards
    /// game.boardController.voiceTimerMs grows by 25, which the SteamGolem voice check in UpdateAttackEffects compares
    /// against zero.
    /// </summary>
    private void DropGearBolts()
    {
        Texture2D texture = this.game.contentLoader.GearBoltTexture;
        for (int i = 0; i < 16; ++i)
        {
            Vector2 startPos = new Vector2(game.random.Next(-256, 1536), game.random.Next(-300, -100));
            Vector2 fallVelocity = new Vector2(0, game.random.Next(100, 700));
            float fFadeTime = 2.0f;

            float boltScale = game.random.Next(50, 150) / 100.0f;

            texture = this.game.contentLoader.GearBoltTexture;
            int particle = this.game.particleEngine.AddDirectionalExpandingParticle(startPos, fallVelocity, texture, true, false, boltScale, fFadeTime, new Vector4(1.0f, 1.0f, 1.0f, 1f), 1.0f, boltScale, 0.05f, 0f);
            if (particle >= 0)
            {
                this.game.particleEngine.maParticle[particle].mGravityDir.Y = 500.0f;
                this.game.particleEngine.maParticle[particle].mbFaceDir= false;
            }
        }
        this.game.boardController.voiceTimerMs += 25f;
    }

    /// <summary>
    /// Called only for BaronVonSmog, every unpaused tick. Each wave moves by its velocity times the
    /// elapsed seconds. Once it is left of x 320, it sprays 32 debris particles between 92 and 159
    /// px below it under a gravity of 500, and the wave is removed.
    /// </summary>
    private void UpdateShockWaves(float timeSeconds)
    {
        for (int i = 0; i < this.ShockWaves.Count; ++i)
        {
            this.ShockWaves[i].mPos.X += this.ShockWaves[i].mVel.X * timeSeconds;
            this.ShockWaves[i].mPos.Y += this.ShockWaves[i].mVel.Y * timeSeconds;
            if (this.ShockWaves[i].mPos.X < 320.0f)
            {
                for (int tmp = 0; tmp < 32; tmp++)
                {
                    Vector2 debrisPos = ShockWaves[i].mPos;
                    debrisPos.Y += game.random.Next(2 * 46, 160);
                    Texture2D texture = this.game.contentLoader.ShockWaveDebrisTexture;
                    Vector2 velocity = new Vector2(game.random.Next(-400, 400), game.random.Next(-500, -150));
                    float particleSize = game.random.Next(25, 120) / 100.0f;
                    float flifetime = game.random.Next(50, 350) / 100.0f;
                    int particle = game.particleEngine.AddDirectionalExpandingParticle(debrisPos, velocity, texture, true, true, particleSize, flifetime, Vector4.One, 0, particleSize, 0, 0);
                    if (particle >= 0)
                    {
                        game.particleEngine.maParticle[particle].mGravityDir.Y = 500;
                        game.particleEngine.maParticle[particle].mbFaceDir = true;
                    }
                }

                this.ShockWaves.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Draws every live shock wave at its current position with ShockWaveTexture.
    /// </summary>
    private void DrawShockWaves()
    {
        for (int i = 0; i < this.ShockWaves.Count; ++i)
        {
            this.game.spriteBatch.Draw(this.game.contentLoader.ShockWaveTexture, this.ShockWaves[i].mPos, Color.White);
        }
    }
    /// <summary>
    /// For example, with f = mrTimeUntilEnd / mrMaxLifetime, the frame is (1 − f)*5 capped at 3,
    /// and scale = (1 − f²)*2*mrScale. At f = 0.5 that gives frame 2 and scale 1.5. Frame 3 starts
    /// at f = 0.4 and fades: f = 0.2 gives alpha 1 − (0.8 − 0.6)*2.5 = 0.5, and f = 0 gives 0.
    /// </summary>
    private void DrawPotions()
    {
        for (int i = 0; i < this.mhPotions.Count; ++i)
        {
            float fLifetimeScaled01 = this.mhPotions[i].mrTimeUntilEnd / this.mhPotions[i].mrMaxLifetime;
            int frame = (int)((1.0f - fLifetimeScaled01) * 5.0f);

            float alpha = 1f;

            if (frame > 3)
                frame = 3;
            if (frame > 2)
            {
                alpha = 1.0f - fLifetimeScaled01;
                alpha -= 0.6f;
                alpha *= 2.5f;
                alpha = 1.0f - alpha;
            }

            // Each slot index gets a fixed rotation. The sprite turns about its point (64, 64),
            // and it is skipped when GearFrames or the chosen frame is null.
            float angle = i * 1.234f;
            float scale = fLifetimeScaled01 * fLifetimeScaled01;
            scale = 1f - scale;
            scale *= 2;
            scale *= this.mhPotions[i].mrScale;
            Color col = new Color(1f, 1f, 1f, alpha);
            if(game.contentLoader.GearFrames != null && game.contentLoader.GearFrames[frame] != null)
            { 
            this.game.spriteBatch.Draw(this.game.contentLoader.GearFrames[frame], this.mhPotions[i].pos, null, col, angle, new Vector2(8 * 8, 8 * 8), scale, SpriteEffects.None, 0f);
            }
        }
    }
    /// <summary>
    /// A timer-driven cycle. The cooldown counts down, the first negative tick fires the activation
    /// effects, and per-boss effects then run each tick until time in ability exceeds
    /// SpecialAbilityLength. Then the cooldown reloads. For example, with CoolTime 20 and Length 4,
    /// there is a 20-second wait followed by roughly 4 seconds of ability, unless EndSpecialAbility
    /// cuts it short.
    /// </summary>
    private void UpdateSpecialAbility(float seconds)
    {
        // game.tweener.abilityScale is reset to 1 on every call, and only a running BaronVonSmog ability sets it
        // back to the tweak scalar. The raised value therefore lasts only while that ability runs
        // and the fight continues.
        this.game.tweener.abilityScale = 1f;
        // Holding V makes the local seconds ten times larger, so only the cooldown and the time in
        // ability run faster. The swing and other timers in Update are unaffected.
        if (Keyboard.GetState().IsKeyDown(Keys.V))
        {
            seconds *= 10;
        }

        this.mrTimeWhenSpecialAbilityTriggers -= seconds;
        // Sets how long before activation the special sound plays: 1.5 s by default, 3.5 s for
        // Maurader and 2 s for CaptainSkyplunder.
        float soundLeadTime = 1.5f;
        if (this.MonsterIndex == (int)BossId.Maurader)
        {
            soundLeadTime = 3.5f;
        }
        if (this.MonsterIndex == (int)BossId.CaptainSkyplunder)
        {
            soundLeadTime = 2f;
        }
        // Fires once per cooldown. The flag is cleared on the activation tick, so the next
        // cooldown can play it again.
        if (this.mrTimeWhenSpecialAbilityTriggers > 0 && this.mrTimeWhenSpecialAbilityTriggers < soundLeadTime && !mbSpecialSoundPlayed)
        {
            mbSpecialSoundPlayed = true;

            if (this.game.contentLoader.BossSpecialSounds[this.MonsterIndex] != null)
            {
                this.game.contentLoader.BossSpecialSounds[this.MonsterIndex].Play();
            }

            this.mnSpecialSoundsPlayed++;
        }
        if (this.mrTimeWhenSpecialAbilityTriggers < 0)
        {
            // Past its length, the ability ends. The cooldown reloads, and time in ability goes
            // back to 0 so the next activation test matches.
            if (this.mrTimeInSpecialAbility > this.currentStats.SpecialAbilityLength)
            {
                this.mrTimeWhenSpecialAbilityTriggers = this.currentStats.SpecialAbilityCoolTime;
                this.mrTimeInSpecialAbility = 0;
                // BaronVonSmog's ability ends by passing HealingPotion to game.boardController.ScatterTiles and
                // returning.
                if (this.MonsterIndex == (int)BossId.BaronVonSmog)
                {
                    this.game.boardController.ScatterTiles(Tile.TileType.HealingPotion);
                    return;
                }
            }
            else
            {
                // The exact-zero test makes activation effects run on one tick only, because time
                // in ability is increased right after this block.
                if (this.mrTimeInSpecialAbility == 0)
                {
                    this.mbSpecialSoundPlayed = false;
                    this.SetAnimState(ContentLoader.MotionState.SpecialPowerActivate, true);
                    this.game.contentLoader.BossSounds[this.MonsterIndex, 5, this.game.random.Next(0, 3)].Play(1f, 0f, 0f);

                    this.mrTimeForActiveAbility = this.currentStats.SpecialAbilityLength;
                    this.game.ShowHint(GameContext.GameEvent.BossSpecialAbility);
                    if (this.game.hardMode && this.MonsterIndex == (int)BossId.Archweld && this.mrTimeInSpecialAbility == 0)
                    {
                        this.game.ShowHint(GameContext.GameEvent.HardModeArchweldRage);
                    }
                    // BaronVonSmog stays lit for a fixed 5 seconds. DrawSpecialAbilityEffects
                    // divides by the same 5 to scroll its layers.
                    if (this.MonsterIndex == (int)BossId.BaronVonSmog)
                    {
                        this.mrTimeForActiveAbility = 5f;
                    }
                    // SteamVillains calls TakeDamage with 999999 on the first entry of
                    // game.encounter.Tanks on activation.
                    if (this.MonsterIndex == (int)BossId.SteamVillains)
                    {
                        this.game.encounter.Tanks[0].TakeDamage(999999);
                    }
                }
                // Bosses below that call EndSpecialAbility apply their effect on this single tick.
                // ShadowStalker, Archweld, WrenchBot, RustScale and BaronVonSmog repeat theirs on
                // every tick until the length runs out.
                this.mrTimeInSpecialAbility += seconds;

                // While the swing timer is below SwingTime, WrenchBot adds back between 0.5 and
                // 1.49 times the elapsed seconds. On average this roughly cancels Update's
                // countdown, so swings mostly stall during the ability. Each tick it also throws
                // one bouncing particle from near the boss.
                if (this.MonsterIndex == (int)BossId.WrenchBot)
                {
                    if (this.mrTimeWhenNextAttackTriggers < this.currentStats.SwingTime)
                    {
                        this.mrTimeWhenNextAttackTriggers += seconds * ((float)this.game.random.Next(50, 150) / 100f);
                    }
                    Vector2 newPos = this.Position + new Vector2(150, 150);

                    newPos.X += this.game.random.Next(-50, 50);
                    newPos.Y += this.game.random.Next(-90, -50);
                    Vector2 velocity = new Vector2(this.game.random.Next(-400, 400), this.game.random.Next(-400, -350));

                    float fSize = this.game.random.Next(10, 100) / 500.0f;

                    // When game.random.Next(0, 50) returns 5, the particle gets double horizontal
                    // speed and an extra 1500 upward.
                    if (game.random.Next(0, 50) == 5)
                    {
                        velocity.X *= 2;
                        velocity.Y -= 1500.0f;
                    }

                    fSize = game.random.Next(10, 100) / 500.0f;

                    int nParticle = this.game.particleEngine.AddParticle(newPos, velocity, this.game.contentLoader.BossPhaseFrames[this.game.random.Next(0, 3)], true, true, fSize, 2f, Vector4.One);
                    if (nParticle >= 0)
                    {
                        this.game.particleEngine.maParticle[nParticle].mGravityDir.Y = 5000;
                        this.game.particleEngine.maParticle[nParticle].mbBounceOffZeroY = true;
                        this.game.particleEngine.maParticle[nParticle].WhereIsZeroY = 560.0f;
                        this.game.particleEngine.maParticle[nParticle].mRotSpeed = velocity.X / 400f;
                    }
                }
                // Maurader's ability is instant. Every HealingPotion tile gets a FloatingText at
                // its center, offset by 36 px, with a lifetime of 0.5 to 1.0 s, and a skull sound
                // plays per tile. Then game.boardController.ScatterTiles is called with HealingPotion, false and the
                // tweak scalar.
                if (this.MonsterIndex == (int)BossId.Maurader)
                {
                    this.EndSpecialAbility();
                    GameBoard board = this.game.boardController.GetBoard();
                    for (int tileX = 0; tileX < board.BoardSize; tileX++)
                    {
                        for (int tileY = 0; tileY < board.BoardSize; tileY++)
                        {
                            if (board.tiles[tileX, tileY].kind == Tile.TileType.HealingPotion)
                            {
                                FloatingText potion = new FloatingText();
                                potion.pos = board.tiles[tileX, tileY].Position + new Vector2(36f);
                                potion.mrTimeUntilEnd = 0.5f + (float)this.game.random.NextDouble() * 0.5f;
                                potion.mrMaxLifetime = potion.mrTimeUntilEnd;
                                this.mhPotions.Add(potion);

                                this.game.boardController.GetBoard().PlaySkullSound();
                            }
                        }
                    }
                    // Clearing the warning flag lets DrawSpecialAbilityEffects play the warning
                    // again before the next activation.
                    this.mbSpecialWarningPlayed = false;
                    this.game.boardController.ScatterTiles(Tile.TileType.HealingPotion, false, currentStats.SpecialAbilityTweakScalar);

                    // The icon stays lit for 1.5 s, and TakeDamage ignores all hits for 1 s.
                    this.mrTimeForActiveAbility = 1.5f;
                    this.mrDamageImmunityTime = 1.0f;
                }
                // Archweld heals SpecialAbilityTweakScalar per second while below MaxHealth. For
                // example, a scalar of 50 heals 0.8 over a 0.016 s tick. The check comes before
                // the add, so health can pass MaxHealth by up to one tick's heal.
                if (this.MonsterIndex == (int)BossId.Archweld)
                {
                    if (this.currentStats.mrHealth < this.currentStats.MaxHealth)
                    {
                        this.currentStats.mrHealth += seconds * this.currentStats.SpecialAbilityTweakScalar;
                    }

                    Vector2 particlePos = this.Position;
                    particlePos.X += 192;
                    particlePos.Y += 192;
                    Texture2D movingandhealingtexture = this.game.contentLoader.PuffParticleTexture;
                    Vector2 smokeoffset = new Vector2(game.random.Next(-400, 400), game.random.Next(-400, 400));
                    particlePos -= smokeoffset;
                    float fSize = this.game.random.Next(25, 120) / 100f;
                    float lifeSpan = 1.0f;
                    int particle = this.game.tintedParticles.AddDirectionalExpandingParticle(particlePos, smokeoffset, movingandhealingtexture, false, false, fSize * 0.6f, lifeSpan, new Vector4(0.2f, 0.5f, 0.2f, 0.5f), 0f, fSize, 0.25f, 0f);

                    particlePos = this.Position;
                    // The ability frame index is 2 + mnTotalFrames % 3, so the flash cycles
                    // through textures 2, 3 and 4 one tick at a time, centered on the texture's
                    // middle.
                    particlePos.X += this.game.contentLoader.BossAbilityFrames[this.game.selectedBoss, 2 + mnTotalFrames % 3].Width / 2;
                    particlePos.Y += this.game.contentLoader.BossAbilityFrames[this.game.selectedBoss, 2 + mnTotalFrames % 3].Height / 2;

                    float red = (float)game.random.NextDouble();
                    float g = (float)game.random.NextDouble();
                    float b = (float)game.random.NextDouble();
                    Vector4 DesiredColors = new Vector4(red, g, b, 1.0f);
                    particle = this.game.streakParticles.AddDirectionalExpandingParticle(particlePos, Vector2.Zero, this.game.contentLoader.BossAbilityFrames[this.game.selectedBoss, 2 + mnTotalFrames % 3], false, false, 0.01f, 3f, DesiredColors, -134f, 2f, 0.5f, 0f);
                    if (particle >= 0)
                    {
                        this.game.streakParticles.maParticle[particle].mrRotation = 0;
                        this.game.streakParticles.maParticle[particle].mRotSpeed = 0;
                    }
                }
                // SteamGolem calls game.tweener.Ease with the result of game.tweener.CurveExponent for each of the three
                // EasingMode values and ends the ability at once, staying lit for 1.5 s.
                if (this.MonsterIndex == (int)BossId.SteamGolem)
                {
                    this.game.tweener.Ease(this.game.tweener.CurveExponent(Tweener.EasingMode.Medium), Tweener.EasingMode.Medium);
                    this.game.tweener.Ease(this.game.tweener.CurveExponent(Tweener.EasingMode.Easy), Tweener.EasingMode.Easy);
                    this.game.tweener.Ease(this.game.tweener.CurveExponent(Tweener.EasingMode.Hard), Tweener.EasingMode.Hard);
                    this.EndSpecialAbility();
                    this.mrTimeForActiveAbility = 1.5f;
                    // Each of the 256 particles starts at an offset of up to 500 px from Position
                    // + (150, 150) and moves along the negated offset, so all of them head back
                    // toward that point.
                    for (int index = 0; index < 256; index++)
                    {
                        Vector2 offset = new Vector2(game.random.Next(-500, 500), game.random.Next(-500, 500));
                        Vector2 pos = this.Position + new Vector2(150, 150) + offset;
                        Vector2 velocity = -offset;
                        Vector4 tint = Vector4.One;
                        // The tint cycles by index: red for index % 3 == 0, yellow for 1, blue for
                        // 2.
                        if (index % 3 == 0)
                        { // red tint
                            tint = new Vector4(1, 0, 0, 1);
                        }
                        if (index % 3 == 1)
                        {// yellow
                            tint = new Vector4(1, 1, 0, 1);
                        }
                        if (index % 3 == 2)
                        {//blue
                            tint = new Vector4(0, 0, 1, 1);
                        }
                        this.game.tintedParticles.AddDirectionalExpandingParticle(pos, velocity, this.game.contentLoader.PuffParticleTexture, false, true, 0.5f, 1f, tint, -0.5f, 2f, 0.25f, (float)this.game.random.NextDouble());
                    }
                }
                // TickTheTimerKeeper applies StunRandomPartyMember once and stays lit for 5
                // seconds, which also drives its ChargeGlow.
                if (this.MonsterIndex == (int)BossId.TickTheTimerKeeper)
                {
                    this.StunRandomPartyMember();
                    this.EndSpecialAbility();
                    this.mrTimeForActiveAbility = 5f;
                }
                // CaptainSkyplunder passes Skull, false and the tweak scalar to game.boardController.ScatterTiles once,
                // stays lit for 1.5 s, and re-arms its warning sound for the next cycle.
                if (this.MonsterIndex == (int)BossId.CaptainSkyplunder)
                {
                    this.EndSpecialAbility();
                    this.game.boardController.ScatterTiles(Tile.TileType.Skull, false, currentStats.SpecialAbilityTweakScalar);
                    this.mrTimeForActiveAbility = 1.5f;
                    this.mbSpecialWarningPlayed = false;
                }
                // ShadowStalker is not ended early, so it emits smoke every tick for the full
                // SpecialAbilityLength.
                if (this.MonsterIndex == (int)BossId.ShadowStalker)
                {
                    this.SpawnShadowSmoke();
                    this.mbSpecialWarningPlayed = false;
                    // Activation set mrTimeForActiveAbility to exactly SpecialAbilityLength
                    // earlier in this call, and Update lowers it before the next call. This
                    // equality therefore holds only on the activation tick, firing one eight-way
                    // burst from the screen point (640, 360) at 300 px/s.
                    if (this.mrTimeForActiveAbility == this.currentStats.SpecialAbilityLength)
                    {
                        float burstSpeed = 300f;
                        this.game.particleEngine.AddParticle(new Vector2(640f, 360f), new Vector2(0f, -burstSpeed), this.game.contentLoader.ShadowStalkerProjectileTexture, false, false, 1f, 1f, Vector4.One);
                        this.game.particleEngine.AddParticle(new Vector2(640f, 360f), new Vector2(0f, burstSpeed), this.game.contentLoader.ShadowStalkerProjectileTexture, false, false, 1f, 1f, Vector4.One);
                        this.game.particleEngine.AddParticle(new Vector2(640f, 360f), new Vector2(-burstSpeed, 0f), this.game.contentLoader.ShadowStalkerProjectileTexture, false, false, 1f, 1f, Vector4.One);
                        this.game.particleEngine.AddParticle(new Vector2(640f, 360f), new Vector2(burstSpeed, 0f), this.game.contentLoader.ShadowStalkerProjectileTexture, false, false, 1f, 1f, Vector4.One);
                        this.game.particleEngine.AddParticle(new Vector2(640f, 360f), new Vector2(-burstSpeed, -burstSpeed), this.game.contentLoader.ShadowStalkerProjectileTexture, false, false, 1f, 1f, Vector4.One);
                        this.game.particleEngine.AddParticle(new Vector2(640f, 360f), new Vector2(-burstSpeed, burstSpeed), this.game.contentLoader.ShadowStalkerProjectileTexture, false, false, 1f, 1f, Vector4.One);
                        this.game.particleEngine.AddParticle(new Vector2(640f, 360f), new Vector2(burstSpeed, burstSpeed), this.game.contentLoader.ShadowStalkerProjectileTexture, false, false, 1f, 1f, Vector4.One);
                        this.game.particleEngine.AddParticle(new Vector2(640f, 360f), new Vector2(burstSpeed, -burstSpeed), this.game.contentLoader.ShadowStalkerProjectileTexture, false, false, 1f, 1f, Vector4.One);
                    }
                }
                // RustScale adds half of game.tweener.EaseLinear(tweak × seconds) to mrHasteTime every tick,
                // which makes Update run the swing countdown at double speed for that long.
                if (this.MonsterIndex == (int)BossId.RustScale)
                {
                    float hasteGain = this.game.tweener.EaseLinear(currentStats.SpecialAbilityTweakScalar * seconds);

                    hasteGain /= 2f;
                    this.mrHasteTime += hasteGain;

                    System.Console.WriteLine("Player is charging up his spell.. " + this.mrHasteTime.ToString("0.00") + StringTable.GetString(409030049));
                }
                if (this.MonsterIndex == (int)BossId.BaronVonSmog)
                {
                    this.game.tweener.abilityScale = currentStats.SpecialAbilityTweakScalar;
                }
            }
        }
    }

    /// <summary>
    /// The role comes from game.random.Next(0, 3) cast to PartyRole. Each branch hands
    /// SpecialAbilityTweakScalar to one member method: Stun on the Controller, the
    /// Player or the SpawnerMinerals. A value that matches no branch does nothing.
    /// </summary>
    private void StunRandomPartyMember()
    {
        ContentLoader.PartyRole role = (ContentLoader.PartyRole)this.game.random.Next(0, 3);
        if (role == ContentLoader.PartyRole.DPS)
        {
            this.game.encounter.GetTopThreatDamageDealer().Stun(currentStats.SpecialAbilityTweakScalar);
        }
        if (role == ContentLoader.PartyRole.Tank)
        {
            this.game.encounter.GetTopThreatTank().Stun(currentStats.SpecialAbilityTweakScalar);
        }
        if (role == ContentLoader.PartyRole.Healer)
        {
            this.game.encounter.GetTopThreatHealer().Stun(currentStats.SpecialAbilityTweakScalar);
        }
    }

    /// <summary>
    /// Places one smoke particle at x 354 to 927, y 72 to 639. The shade is 0.2 to 0.25, with green
    /// 1.1× and blue 1.4× for a bluish grey at 0.85 alpha, and the puff lives for 8.
    /// </summary>
    private void SpawnShadowSmoke()
    {
        Vector2 smokePos = Vector2.Zero;
        smokePos.X = this.game.random.Next(354, 928);
        smokePos.Y = this.game.random.Next(72, 640);
        float shade = (float)this.game.random.NextDouble() * 0.05f;
        shade += 0.2f;
        float red = shade;
        float green = shade * 1.1f;
        float blue = shade * 1.4f;
        Vector4 smokeColor = new Vector4(red, green, blue, 0.85f);
        int particle = this.game.smokeParticles.AddDirectionalExpandingParticle(smokePos, Vector2.Zero, this.game.contentLoader.SmokeParticleTexture, false, true, 0.1f, 8f, smokeColor, 4f, 2.75f, 0.5f, 0f);
        if (particle >= 0)
        {
            this.game.smokeParticles.maParticle[particle].mbFaceDir = false;
            this.game.smokeParticles.maParticle[particle].mrRotation = this.game.random.Next(-100, 100) / 100f;
            this.game.smokeParticles.maParticle[particle].mRotSpeed = this.game.random.Next(-100, 100) / 5000f;
        }
    }

    /// <summary>
    /// Pushes the time in ability 0.1 past SpecialAbilityLength, so the next UpdateSpecialAbility
    /// call takes the end branch and reloads the cooldown.
    /// </summary>
    private void EndSpecialAbility()
    {
        this.mrTimeInSpecialAbility = this.currentStats.SpecialAbilityLength + 0.1f;
    }

    /// <summary>
    /// Order matters here. The SteamVillains multiplier applies first, then immunity discards the
    /// hit, then GearBoltGiant's reduction. A hit still lowers health when the fight has not begun,
    /// but death handling and the hurt sound need mbFightHasBegun.
    /// </summary>
    public void TakeDamage(float damage)
    {
        // When game.encounter.HasActivity() is true and game.selectedBoss is SteamVillains, damage is scaled by the
        // SpecialAbilityTweakScalar from game.boss.GetStats().
        if (this.game.encounter.HasActivity() && this.game.selectedBoss == (int)BossId.SteamVillains)
        {
            damage *= this.game.boss.GetStats().SpecialAbilityTweakScalar;
        }
        if (this.mrDamageImmunityTime > 0f)
        {
            return;
        }
        // During GearBoltGiant's running ability only 1% gets through, so a 200 hit deals 2.
        if (this.mrTimeWhenSpecialAbilityTriggers < 0f && this.mrTimeInSpecialAbility < this.currentStats.SpecialAbilityLength && this.MonsterIndex == (int)BossId.GearBoltGiant)
        {
            damage *= 0.01f;
        }
        this.currentStats.mrHealth -= damage;
        // Clearing mbFightHasBegun makes this branch run once per selection. Later hits below zero
        // fall through and skip the hurt sound, and Update stops at its early return.
        if (this.currentStats.mrHealth <= 0f && this.mbFightHasBegun)
        {
            if (this.ShockWaves != null)
            {
                this.ShockWaves.Clear();
            }
            this.mbFightHasBegun = false;
            if (this.BossMusic != null)
            {
                this.BossMusic.Stop();
            }
            // Builds the defeat message from StringTable pieces, the boss name and the fight time
            // to two decimals, and stores it in game.statusLine.
            this.game.statusLine = string.Concat(StringTable.GetString(409029721), this.currentStats.Name, StringTable.GetString(409029708), this.FightTime.ToString("0.00"), StringTable.GetString(409029732));
            this.SetAnimState(ContentLoader.MotionState.Death, true);
            // game.hardMode chooses the hard best-time table and also reports the time through
            // game.highScoreManager.PutScoreAsync. Either table is updated only for a strictly faster time. For example,
            // 41.20 beats a stored 45.00, while an equal time leaves it.
            if (this.game.hardMode)
            {
                this.game.highScoreManager.PutScoreAsync(this.MonsterIndex, (double)this.FightTime);
                if (this.FightTime < this.game.saveGameManager.GetThisPlayerSaveData().mrBestBossKillTimeHard[this.MonsterIndex])
                {
                    this.game.saveGameManager.GetThisPlayerSaveData().mrBestBossKillTimeHard[this.MonsterIndex] = this.FightTime;
                    Console.WriteLine(StringTable.GetString(409029652) + this.FightTime.ToString("0.00"));
                    return;
                }
            }
            else if (this.FightTime < this.game.saveGameManager.GetThisPlayerSaveData().mrBestBossKillTime[this.MonsterIndex])
            {
                this.game.saveGameManager.GetThisPlayerSaveData().mrBestBossKillTime[this.MonsterIndex] = this.FightTime;
                Console.WriteLine(StringTable.GetString(409029652) + this.FightTime.ToString("0.00"));
            }
            return;
        }
        // Only hits above 50 after all multipliers restart the hurt overlay and play a slot-3
        // sound at half volume. For example, a 1000 hit on a shielded GearBoltGiant becomes 10 and
        // stays silent.
        if (this.mbFightHasBegun && damage > 50f)
        {
            this.mrTimeSinceHit = 0f;
            int hurtSound = this.game.random.Next(0, 5);
            this.game.contentLoader.BossSounds[this.MonsterIndex, 3, hurtSound].Play(0.5f, 0f, 0f);
        }
    }

    /// <summary>
    /// Plays the state's sound and restarts both animation timers at 0.5 s. Without
    /// interruptOtherActions, the call is dropped while the lock is still positive.
    /// </summary>
    public void SetAnimState(ContentLoader.MotionState newAnimationState, bool interruptOtherActions)
    {
        if (!interruptOtherActions && this.mrAnimLockTime > 0f)
        {
            return;
        }
        // Attack cannot replace SpecialPowerActivate, even with interruptOtherActions. It stays
        // blocked until Draw returns currentMotion to Idle once the 0.5 s run ends.
        if (this.currentMotion == ContentLoader.MotionState.SpecialPowerActivate && newAnimationState == ContentLoader.MotionState.Attack)
        {
            return;
        }
        // Idle is silent. Attack uses slot 8 at half volume, and any other state uses its own enum
        // value as the sound slot at full volume. TickTheTimerKeeper also plays a voice whose
        // volume argument comes from game.random.NextDouble()*0.75.
        if (newAnimationState != ContentLoader.MotionState.Idle)
        {
            if (newAnimationState != ContentLoader.MotionState.Attack)
            {
                this.game.contentLoader.BossSounds[this.MonsterIndex, (int)newAnimationState, this.game.random.Next(0, 3)].Play(1f, 0f, 0f);
            }
            else
            {
                this.game.contentLoader.BossSounds[this.MonsterIndex, 8, this.game.random.Next(0, 3)].Play(0.5f, 0f, 0f);
                if (this.MonsterIndex == (int)BossId.TickTheTimerKeeper)
                {
                    float volume = (float)this.game.random.NextDouble() * 0.75f;
                    this.game.contentLoader.TimerKeeperVoice[this.game.random.Next(0, 3)].Play(volume, 0f, 0f);
                }
            }
        }
        this.mrAnimTimeRemaining = this.animDuration;
        this.currentMotion = newAnimationState;
        this.mrAnimLockTime = this.animDuration;
    }

    public void Draw()
    {
        // The boss slides in one pixel per tick from 1280 and stops at 950 after 330 ticks.
        // HasEntered is true only once that rest point is reached, and UpdateAttackEffects gates
        // two bursts on it.
        float x = this.game.screenWidth - this.mnTotalFrames;
        float restingX = 950f;
        this.HasEntered = false;
        if (x < restingX)
        {
            x = restingX;
            this.HasEntered = true;
        }
        // Horizontal bob of ±4 px on a slow sine of the frame count. A matching cosine is added to
        // y below.
        x += (float)Math.Sin((double)(this.mnTotalFrames / 120f)) * 4f;
        int frame;
        // Once the 0.5 s motion has run out during the fight, the boss returns to Idle and cycles
        // four frames at one step per IdleAnimSpeed ticks. Otherwise, progress maps to frames 0 to
        // 2. For example, 0.2 s remaining gives progress 0.6 and frame 1. After death the fight
        // flag is false, so the clamp holds the last death frame.
        if (this.mrAnimTimeRemaining <= 0f && this.mbFightHasBegun)
        {
            this.currentMotion = ContentLoader.MotionState.Idle;
            frame = (int)(this.mnTotalFrames / this.currentStats.IdleAnimSpeed) % 4;
        }
        else
        {
            float progress = 1f - this.mrAnimTimeRemaining / this.animDuration;
            frame = (int)(progress * 3f);
            if (frame >= 3)
            {
                frame = 2;
            }
            if (frame < 0)
            {
                frame = 0;
            }
        }
        // Subtracting the frame's height keeps the sprite's bottom edge at y 620 whatever the
        // frame size, before the death sink, the bob and the stat tweaks.
        float y = 620 - this.game.contentLoader.BossMoveFrames[this.game.selectedBoss, (int)this.currentMotion, frame].Height + this.mrDeathSinkOffset;
        this.Position = new Vector2(x, y + (float)Math.Cos((double)(this.mnTotalFrames / 100f)) * 4f);
        this.Position.X += this.currentStats.HorizontalTweak;
        this.Position.Y += this.currentStats.VerticalTweak;
        this.game.spriteBatch.Draw(this.game.contentLoader.BossMoveFrames[this.game.selectedBoss, (int)this.currentMotion, frame], this.Position, Color.White);
        this.DrawShockWaves();
        // The left dial shows the Player's Threat as a share of the three members' combined threat.
        // The total is floored at 1 so the shares never divide by zero.
        float totalOutput = this.game.encounter.GetTopThreatDamageDealer().Threat + this.game.encounter.GetTopThreatTank().Threat + this.game.encounter.GetTopThreatHealer().Threat;
        if (totalOutput < 1f)
        {
            totalOutput = 1f;
        }
        float tankShare = this.game.encounter.GetTopThreatTank().Threat / totalOutput;
        float dpsShare = this.game.encounter.GetTopThreatDamageDealer().Threat / totalOutput;
        // Each frame moves the smoothed value a tenth of the way to the current share. For
        // example, 0.5 toward 0.7 becomes 0.52.
        this.smoothedTankShare -= (this.smoothedTankShare - tankShare) / 10f;
        this.smoothedDpsShare -= (this.smoothedDpsShare - dpsShare) / 10f;
        // Whenever the smoothed DPS share is below 1, the tank value is set straight to the
        // current share, replacing the smoothed one.
        if (this.smoothedDpsShare < 1f)
        {
            this.smoothedTankShare = tankShare;
        }
        Rectangle healthRect = default(Rectangle);
        Color healthColor;
        // Share 0.5 points the needle at 0 radians. Share 1 gives 4, which is clamped to π, and 0
        // gives −4, clamped to −π. Three sines add up to ±0.105 of shake.
        float angle = this.smoothedTankShare * 8f - 4f;
        angle += (float)Math.Sin((double)(this.mnTotalFrames / 15f)) * 0.035f;
        angle += (float)Math.Sin((double)(this.mnTotalFrames / 5f)) * 0.035f;
        angle += (float)Math.Sin((double)(this.mnTotalFrames / 12f)) * 0.035f;
        if (angle > Math.PI)
        {
            angle = MathHelper.Pi;
        }
        if (angle < -Math.PI)
        {
            angle = -MathHelper.Pi;
        }
        Vector2 dialPos = new Vector2(139f, 238f);
        this.game.spriteBatch.Draw(this.game.contentLoader.ArrowAltTexture, dialPos, null, Color.White, angle, new Vector2(32f), 1f, SpriteEffects.None, 0f);
        // TankStruggling is passed to game.ShowHint on every frame that the smoothed share stays below
        // 0.55, not just once.
        if (this.smoothedTankShare < 0.55f)
        {
            this.game.ShowHint(GameContext.GameEvent.TankStruggling);
        }
        // Right-dial value. During the ability it is time in ability over its length, plus up to
        // ±0.015 jitter; otherwise it is the remaining cooldown fraction. Inverted and scaled by
        // 1.1, it reads 0 when a wait starts and exceeds 1 in the last 9% of the wait. For
        // example, 1 s left of 20 gives 1.045.
        float cooldown = 0f;
        if (this.mrTimeWhenSpecialAbilityTriggers < 0f)
        {
            cooldown = this.mrTimeInSpecialAbility / this.currentStats.SpecialAbilityLength;
            cooldown += (float)Math.Sin((double)(this.mnTotalFrames * 8f)) * 0.005f;
            cooldown += (float)Math.Sin((double)(this.mnTotalFrames * 5f)) * 0.005f;
            cooldown += (float)Math.Sin((double)(this.mnTotalFrames * 6f)) * 0.005f;
        }
        else
        {
            cooldown = this.mrTimeWhenSpecialAbilityTriggers / this.currentStats.SpecialAbilityCoolTime;
        }
        cooldown = 1f - cooldown;
        cooldown *= 1.1f;
        // Past 1, steam puffs appear with a per-frame chance of (value − 1)×200 percent, so 1.045
        // gives 9%. During the ability the chance is forced to 1, so a bluish puff appears every
        // frame.
        if (cooldown > 1f || this.mrTimeWhenSpecialAbilityTriggers < 0f)
        {
            Vector2 steamPos = new Vector2(1145f, 52f);
            Vector4 steamColor = Vector4.One;
            Vector2 steamVelocity = Vector2.Zero;
            steamVelocity.X = this.game.random.Next(50, 150);
            steamVelocity.Y = this.game.random.Next(-10, 10);
            float steamChance = cooldown - 1f;
            if (this.mrTimeWhenSpecialAbilityTriggers < 0f)
            {
                steamChance = 1f;
                steamColor.X = 0.25f;
                steamColor.Y = 0.25f;
                steamColor.Z = 0.5f;
            }
            if (this.game.random.Next(0, 100) < steamChance * 200f)
            {
                int steamParticle = this.game.tintedParticles.AddDirectionalExpandingParticle(steamPos, steamVelocity, this.game.contentLoader.PuffParticleTexture, true, true, 0.1f, 1f, steamColor, 0f, 2f, 0.1f, 0f);
                if (steamParticle >= 0)
                {
                    this.game.tintedParticles.maParticle[steamParticle].mGravityDir.Y = -85f;
                }
            }
            // The needle is pinned at 1 with a little jitter while the wait is nearly over, and at
            // the start of the ability until the value falls below 1.
            if (this.mrTimeWhenSpecialAbilityTriggers < 0f)
            {
                if (cooldown > 1f)
                {
                    cooldown = 1f;
                    cooldown += (float)Math.Sin((double)(this.mnTotalFrames * 13f)) * 0.005f;
                    cooldown += (float)Math.Sin((double)(this.mnTotalFrames * 12f)) * 0.005f;
                    cooldown += (float)Math.Sin((double)(this.mnTotalFrames * 11f)) * 0.005f;
                }
            }
            else
            {
                cooldown = 1f;
                cooldown += (float)Math.Sin((double)(this.mnTotalFrames * 13f)) * 0.005f;
                cooldown += (float)Math.Sin((double)(this.mnTotalFrames * 12f)) * 0.005f;
                cooldown += (float)Math.Sin((double)(this.mnTotalFrames * 11f)) * 0.005f;
            }
        }
        // Value 0 points the needle at −2 radians and 1 at +2. For example, halfway through the
        // ability the value is 0.55 and the angle 0.2.
        angle = cooldown * 4f - 2f;
        dialPos = new Vector2(1126f, 107f);
        this.game.spriteBatch.Draw(this.game.contentLoader.ArrowTexture, dialPos, null, Color.White, angle, new Vector2(32f), 1f, SpriteEffects.None, 0f);
        // The health bar draws the frame at full width, then a fill whose width and color follow
        // the health fraction. For example, 25% gives width 42 and color (0.75, 0.25, 0.1). The
        // same fraction and geometry are also passed to game.HighlightBar.
        healthRect.X = 972;
        healthRect.Y = 581;
        healthRect.Width = 170;
        healthRect.Height = 32;
        this.game.spriteBatch.Draw(this.game.contentLoader.HealthBarTexture, healthRect, Color.White);
        float healthPercent = this.currentStats.mrHealth / this.currentStats.MaxHealth;
        healthRect.Width = (int)(healthRect.Width * healthPercent);
        healthColor = new Color(1f - healthPercent, healthPercent, 0.1f, 0.8f);
        this.game.spriteBatch.Draw(this.game.contentLoader.HealthBarTexture, healthRect, healthColor);
        this.game.HighlightBar(healthPercent, 32, 972, 170, 581, Color.YellowGreen);
        Rectangle iconRect = new Rectangle(1024, 63, 76, 60);
        this.game.spriteBatch.Draw(this.game.contentLoader.BossAbilityIcons[this.MonsterIndex, 0], iconRect, Color.White);
        // A black overlay with alpha 192 covers the icon in proportion to the remaining cooldown,
        // capped at 1. For example, half the wait left covers 30 of the 60 px. During the ability
        // nothing is covered.
        float cooldownFraction = 0f;
        if (!(this.mrTimeWhenSpecialAbilityTriggers < 0f))
        {
            cooldownFraction = this.mrTimeWhenSpecialAbilityTriggers / this.currentStats.SpecialAbilityCoolTime;
            if (cooldownFraction > 1f)
            {
                cooldownFraction = 1f;
            }
        }
        iconRect.Height = (int)(60f * cooldownFraction);
        this.game.spriteBatch.Draw(this.game.contentLoader.BossAbilityIcons[this.MonsterIndex, 0], iconRect, new Color(0, 0, 0, 192));
        // While the ability stays lit, the icon cycles BossAbilityIcons frames 1 to 3, changing
        // every 8 ticks.
        if (this.mrTimeForActiveAbility > 0f)
        {
            iconRect = new Rectangle(1024, 63, 76, 60);
            frame = this.mnTotalFrames / 8 % 3 + 1;
            this.game.spriteBatch.Draw(this.game.contentLoader.BossAbilityIcons[this.MonsterIndex, frame], iconRect, Color.White);
        }
        this.DrawSpecialAbilityEffects();
        this.DrawPotions();
    }

    /// <summary>
    /// Per-boss overlays tied to the special timer. Some run during the active time, others in a
    /// warning window before activation. They also play the one-shot slot-6 warning sounds.
    /// </summary>
    private void DrawSpecialAbilityEffects()
    {
        if (this.MonsterIndex == (int)BossId.BaronVonSmog && this.mrTimeForActiveAbility > 0f)
        {
            // BaronVonSmog's five layers scroll up as its 5-second active time runs down, and fade
            // over the last second. At the start, layers sit at y 720, 740, 696, 588 and 416; at
            // the halfway point, at 360, 290, 156, −42 and −304.
            float remaining = this.mrTimeForActiveAbility / 5f;
            float layerBase = 720f - (1f - remaining) * 720f;
            float alpha = this.mrTimeForActiveAbility;
            if (alpha > 1f)
            {
                alpha = 1f;
            }
            Color fade = new Color(1f, 1f, 1f, alpha);
            if (alpha > 0f)
            {
                for (int layer = 0; layer < 5; layer++)
                {
                    float layerY = layerBase * (1f + layer * 0.25f);
                    layerBase -= 128f;
                    this.game.spriteBatch.Draw(this.game.contentLoader.BaronFrames[layer], new Vector2(0f, layerY), fade);
                }
            }
        }
        // During the last second before activation, the portrait moves from the boss (t = 1) to
        // the screen point (640, 360) (t = 0). It lifts by sin(tπ)×256, so it peaks 256 px up at t
        // = 0.5, and leaves a smoke trail.
        if (this.MonsterIndex == (int)BossId.ShadowStalker && this.mrTimeWhenSpecialAbilityTriggers > 0f && this.mrTimeWhenSpecialAbilityTriggers < 1f)
        {
            if (!this.mbSpecialWarningPlayed)
            {
                this.game.contentLoader.BossSounds[this.MonsterIndex, 6, 0].Play(1f, 0f, 0f);
                this.mbSpecialWarningPlayed = true;
            }
            float t = this.mrTimeWhenSpecialAbilityTriggers;
            Vector2 bossPos = this.Position;
            bossPos.X += 180f;
            bossPos.Y += 120f;
            Vector2 center = new Vector2(640f, 360f);
            Vector2 shadowPos = Vector2.Zero;
            shadowPos.X = center.X * (1f - t) + bossPos.X * t;
            shadowPos.Y = center.Y * (1f - t) + bossPos.Y * t;
            shadowPos.Y -= (float)Math.Sin(t * Math.PI) * 256f;
            this.game.spriteBatch.Draw(this.game.contentLoader.ShadowStalkerProjectileTexture, shadowPos, Color.White);
            this.SpawnTrailSmoke(shadowPos);
        }
        // In the last 3 seconds before activation, a portrait leaves the boss toward each
        // HealingPotion tile as progress falls from 1 to 0. Its arc peaks at 256 + 16×tileX, it
        // turns from 2π down to π, and it shrinks from scale 1 to 0.5. Smoke is dropped 32 px
        // along game.uvCoord.AngleToVector of the rotation.
        if (this.MonsterIndex == (int)BossId.Maurader)
        {
            float duration = 3f;
            if (this.mrTimeWhenSpecialAbilityTriggers > 0f && this.mrTimeWhenSpecialAbilityTriggers < duration)
            {
                if (!this.mbSpecialWarningPlayed && this.mrTimeWhenSpecialAbilityTriggers < 3f)
                {
                    this.game.contentLoader.BossSounds[this.MonsterIndex, 6, 0].Play(1f, 0f, 0f);
                    this.mbSpecialWarningPlayed = true;
                }
                float progress = this.mrTimeWhenSpecialAbilityTriggers / duration;
                GameBoard board = this.game.boardController.GetBoard();
                for (int tileX = 0; tileX < board.BoardSize; tileX++)
                {
                    for (int tileY = 0; tileY < board.BoardSize; tileY++)
                    {
                        if (board.tiles[tileX, tileY].kind == Tile.TileType.HealingPotion)
                        {
                            Vector2 bossPos = this.Position;
                            bossPos.X += 180f;
                            bossPos.Y += 120f;
                            Vector2 tilePos = board.tiles[tileX, tileY].Position + new Vector2(36f);
                            Vector2 potionPos = Vector2.Zero;
                            potionPos.X = tilePos.X * (1f - progress) + bossPos.X * progress;
                            potionPos.Y = tilePos.Y * (1f - progress) + bossPos.Y * progress;
                            float arc = (float)Math.Sin(progress * Math.PI);
                            potionPos.Y -= arc * (256f + tileX * 16);
                            float rotation = progress * MathHelper.Pi;
                            rotation += MathHelper.Pi;
                            float scale = 0.5f + progress / 2f;
                            this.game.spriteBatch.Draw(this.game.contentLoader.MauraderProjectileTexture, potionPos, null, Color.White, rotation, new Vector2(64f, 64f), scale, SpriteEffects.None, 0f);
                            Vector2 direction = this.game.uvCoord.AngleToVector(rotation);
                            potionPos += direction * 32f;
                            this.SpawnTrailSmoke(potionPos);
                        }
                    }
                }
            }
        }
        // Within the 8 seconds before activation, a skull flies from the boss to each Skull tile.
        // The flag resets while the timer is above 8, so the burst below fires once per cooldown,
        // when under 0.08 s remain.
        if (this.MonsterIndex == (int)BossId.CaptainSkyplunder)
        {
            int skullCount = 0;
            bool burstNow = false;
            float duration = 8f;
            float overshoot = 0f;
            if (this.mrTimeWhenSpecialAbilityTriggers > duration)
            {
                this.mbSkullsCollected = false;
            }
            if (this.mrTimeWhenSpecialAbilityTriggers > 0f && this.mrTimeWhenSpecialAbilityTriggers < duration)
            {
                if (!this.mbSpecialWarningPlayed && this.mrTimeWhenSpecialAbilityTriggers < duration)
                {
                    this.game.contentLoader.BossSounds[this.MonsterIndex, 6, 0].Play(1f, 0f, 0f);
                    this.mbSpecialWarningPlayed = true;
                }
                GameBoard board = this.game.boardController.GetBoard();
                for (int tileX = 0; tileX < board.BoardSize; tileX++)
                {
                    for (int tileY = 0; tileY < board.BoardSize; tileY++)
                    {
                        // The per-tile start is staggered by (tileX + tileY)/32. For example, at 4
                        // s left the base is 0.75. Tile (0,0) ends at progress 0.25, close to its
                        // tile and 32 px lower from the overshoot of −0.25. Tile (4,4) reaches
                        // exactly 0 and sits on its tile.
                        float progress = this.mrTimeWhenSpecialAbilityTriggers / duration;
                        if (progress < 0.01f && !this.mbSkullsCollected)
                        {
                            this.mbSkullsCollected = true;
                            burstNow = true;
                            this.game.contentLoader.CaptainSkyplunderSound.Play(1f, 0f, 0f);
                        }
                        progress = 1f - progress;
                        progress *= 1.5f;
                        progress += tileX / 32f;
                        progress += tileY / 32f;
                        overshoot = progress - 1f;
                        if (progress > 1f)
                        {
                            progress = 1f;
                        }
                        progress = 1f - progress;
                        if (board.tiles[tileX, tileY].kind == Tile.TileType.Skull)
                        {
                            Vector2 bossPos = this.Position;
                            bossPos.X += 240f;
                            bossPos.Y += 360f;
                            Vector2 tilePos = board.tiles[tileX, tileY].Position + new Vector2(8f);
                            Vector2 skullPos = Vector2.Zero;
                            skullPos.X = tilePos.X * (1f - progress) + bossPos.X * progress;
                            skullPos.Y = tilePos.Y * (1f - progress) + bossPos.Y * progress;
                            float arc = (float)Math.Sin(progress * Math.PI);
                            skullPos.Y -= arc * (64f + tileX * 16);
                            skullPos.X += 16f;
                            skullPos.Y -= 32f;
                            skullPos.Y -= overshoot * (128f + tileX + tileY);
                            float rotation = (float)Math.Sin((double)(tileX + tileY + this.mnTotalFrames / 30f)) * 0.125f;
                            rotation += 0.25f;
                            float scale = 0.5f + progress / 2f;
                            int skullFrame = tileX + tileY + this.mnTotalFrames / 5;
                            skullFrame %= 4;
                            this.game.spriteBatch.Draw(this.game.contentLoader.SkyplunderFrames[skullFrame], skullPos, null, Color.White, rotation, new Vector2(64f, 64f), scale, SpriteEffects.None, 0f);
                            // At the burst, each skull adds 32 scattering particles and increments
                            // a count. From the 25th skull on, every further skull calls
                            // game.resourceTable.SetLocked with SkullHoarder and false.
                            if (burstNow)
                            {
                                skullCount++;
                                if (skullCount >= 25)
                                {
                                    this.game.resourceTable.SetLocked(ResourceTable.ResourceKind.SkullHoarder, false);
                                }
                                Console.WriteLine(StringTable.GetString(409029680) + skullCount + StringTable.GetString(409029666));
                                for (int n = 0; n < 32; n++)
                                {
                                    Vector2 burstVelocity = new Vector2(this.game.random.Next(-1000, 1000) / 1f, this.game.random.Next(10, 1000) / 3f);
                                    int burstParticle = this.game.particleEngine.AddDirectionalExpandingParticle(skullPos, burstVelocity, this.game.contentLoader.SkyplunderBurstTexture, true, true, 1f, 5f, Vector4.One, 0f, 1f, 0f, 0f);
                                    if (burstParticle >= 0)
                                    {
                                        this.game.particleEngine.maParticle[burstParticle].mrFriction = 0.95f;
                                        this.game.particleEngine.maParticle[burstParticle].mbFaceDir = false;
                                        this.game.particleEngine.maParticle[burstParticle].mGravityDir.Y = 128f;
                                        this.game.particleEngine.maParticle[burstParticle].mRotSpeed = this.game.random.Next(-100, 100) / 1000f;
                                    }
                                }
                            }
                            // A skull that has reached its tile pulses there. The scale is min(8 −
                            // timer, 1) times a sine between 0.5 and 1.5. Skulls still in flight
                            // get a half-size marker.
                            if (progress == 0f)
                            {
                                float pulse = 8f - this.mrTimeWhenSpecialAbilityTriggers;
                                if (pulse > 1f)
                                {
                                    pulse = 1f;
                                }
                                arc = (float)(Math.Sin((double)((this.mnTotalFrames + tileX + tileY) / 60f)) * 0.5) + 1f;
                                pulse *= arc;
                                if (pulse < 0f)
                                {
                                    pulse = -pulse;
                                }
                                skullPos = board.tiles[tileX, tileY].Position;
                                this.game.spriteBatch.Draw(this.game.contentLoader.ProfileTexture, skullPos + new Vector2(36f), null, Color.White, 0f, new Vector2(64f), pulse, SpriteEffects.None, 0f);
                            }
                            else
                            {
                                float smallScale = 0.5f;
                                this.game.spriteBatch.Draw(this.game.contentLoader.ProfileTexture, skullPos + new Vector2(8f, 64f), null, Color.White, 0f, new Vector2(64f), smallScale, SpriteEffects.None, 0f);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drops one grey-blue smoke particle, shaded like SpawnShadowSmoke but living for 2 with
    /// strong drag, and returns the given position unchanged.
    /// </summary>
    private Vector2 SpawnTrailSmoke(Vector2 trailPos)
    {
        float shade = (float)this.game.random.NextDouble() * 0.05f;
        shade += 0.2f;
        float red = shade;
        float green = shade * 1.1f;
        float blue = shade * 1.4f;
        Vector4 smokeColor = new Vector4(red, green, blue, 0.85f);
        int particle = this.game.smokeParticles.AddDirectionalExpandingParticle(trailPos, Vector2.Zero, this.game.contentLoader.SmokeParticleTexture, false, true, 0.1f, 2f, smokeColor, 0f, 1.25f, 0.95f, 0f);
        if (particle >= 0)
        {
            this.game.smokeParticles.maParticle[particle].mbFaceDir = false;
            this.game.smokeParticles.maParticle[particle].mrRotation = this.game.random.Next(-100, 100) / 100f;
            this.game.smokeParticles.maParticle[particle].mRotSpeed = this.game.random.Next(-100, 100) / 5000f;
        }
        return trailPos;
    }

    /// <summary>
    /// Draws the ability frame over the boss while the ability runs or stays lit. The frame is time × 8: 0
    /// and 1 for the first quarter second, then cycling 2 to 4. For example, 0.25 s gives 4, 0.375
    /// s gives 2, 0.5 s gives 3. After a hit, the hurt frames play in the first 0.25 s, sliding
    /// right at 32 px/s.
    /// </summary>
    public void DrawAbilityIcons()
    {
        int frame = -1;
        if (this.mrTimeWhenSpecialAbilityTriggers < 0f)
        {
            if (this.mrTimeInSpecialAbility < this.currentStats.SpecialAbilityLength)
            {
                frame = (int)(this.mrTimeInSpecialAbility * 8f);
                if (frame > 1)
                {
                    frame %= 3;
                    frame += 2;
                }
                this.game.spriteBatch.Draw(this.game.contentLoader.BossAbilityFrames[this.game.selectedBoss, frame], this.Position, Color.White);
                // On every other tick of RustScale's ability, a faint copy with alpha 0.1 of the
                // current ability frame is placed at x 360 to 859, y 264 to 564.
                if (this.MonsterIndex == (int)BossId.RustScale && this.mnTotalFrames % 2 == 0)
                {
                    float echoX = this.game.random.Next(160, 700);
                    float echoY = this.game.random.Next(64, 365);
                    Vector2 echoPos = new Vector2(echoX, echoY) + new Vector2(200f);
                    int echoParticle = this.game.streakParticles.AddParticle(echoPos, Vector2.Zero, this.game.contentLoader.BossAbilityFrames[this.game.selectedBoss, frame], false, false, 1f, 1f, Vector4.One);
                    if (echoParticle >= 0)
                    {
                        this.game.streakParticles.maParticle[echoParticle].mRotSpeed *= 0.001f;
                        this.game.streakParticles.maParticle[echoParticle].mrAlpha = 0.1f;
                    }
                }
            }
        }
        else if (this.mrTimeForActiveAbility > 0f)
        {
            // After the ability ends, the ability frame follows the remaining lit time, so the same
            // frame sequence plays while that time counts down.
            frame = (int)(this.mrTimeForActiveAbility * 8f);
            if (frame > 1)
            {
                frame %= 3;
                frame += 2;
            }
            this.game.spriteBatch.Draw(this.game.contentLoader.BossAbilityFrames[this.game.selectedBoss, frame], this.Position, Color.White);
        }
        if (this.mrTimeSinceHit < 1f)
        {
            int hurtFrame = (int)(this.mrTimeSinceHit * 12f);
            if (hurtFrame < 3)
            {
                this.game.spriteBatch.Draw(this.game.contentLoader.BossMoveFrames[this.game.selectedBoss, 3, hurtFrame], this.Position + new Vector2(this.mrTimeSinceHit * 32f, 0f), Color.White);
            }
        }
        this.DrawOverlayEffects();
    }

    /// <summary>
    /// WrenchBot flashes a full-screen image for 0.25 s after each swing, once the fight is over 2
    /// seconds old. A 1-in-4 check picks a vertical flip, and a second 1-in-4 check can replace it
    /// with a horizontal one.
    /// </summary>
    private void DrawOverlayEffects()
    {
        if (this.MonsterIndex == (int)BossId.WrenchBot && this.FightTime > 2f)
        {
            float sinceSwing = this.currentStats.SwingTime - this.mrTimeWhenNextAttackTriggers;
            if (sinceSwing < 0.25f)
            {
                SpriteEffects flip = SpriteEffects.None;
                if (this.game.random.Next(0, 4) == 0)
                {
                    flip = SpriteEffects.FlipVertically;
                }
                if (this.game.random.Next(0, 4) == 0)
                {
                    flip = SpriteEffects.FlipHorizontally;
                }
                this.game.spriteBatch.Draw(this.game.contentLoader.WrenchBotFlashTexture, Vector2.Zero, null, new Color(1f, 1f, 1f, 1f), 0f, Vector2.Zero, 1f, flip, 0f);
            }
        }
        // In Maurader's 3-second warning window, each HealingPotion tile shows a spinning marker.
        // Its scale is (1 − progress)×10 capped at 1, so it reaches full size within the first 0.3
        // s. For example, 0.15 s into the window gives scale 0.5.
        if (this.MonsterIndex == (int)BossId.Maurader)
        {
            float duration = 3f;
            if (this.mrTimeWhenSpecialAbilityTriggers > 0f && this.mrTimeWhenSpecialAbilityTriggers < duration)
            {
                float progress = this.mrTimeWhenSpecialAbilityTriggers / duration;
                GameBoard board = this.game.boardController.GetBoard();
                for (int tileX = 0; tileX < board.BoardSize; tileX++)
                {
                    for (int tileY = 0; tileY < board.BoardSize; tileY++)
                    {
                        if (board.tiles[tileX, tileY].kind == Tile.TileType.HealingPotion)
                        {
                            Vector2 potionPos = board.tiles[tileX, tileY].Position + new Vector2(36f);
                            float spin = tileX + tileY + this.mnTotalFrames / 30f;
                            float scale = 1f - progress;
                            scale *= 10f;
                            if (scale > 1f)
                            {
                                scale = 1f;
                            }
                            this.game.spriteBatch.Draw(this.game.contentLoader.MauraderMarkerTexture, potionPos, null, Color.White, spin, new Vector2(64f, 64f), scale, SpriteEffects.None, 0f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Needs Monsters to be chosen first. It points the live stats at Monsters[index], sets health
    /// to MaxHealth, reloads both timers, and resets the frame count so the entrance slide and
    /// intro sound replay. Stopping and clearing BossMusic lets the next Update build music for the
    /// new index.
    /// </summary>
    public void SelectMonster(int index)
    {
        this.mnSpecialSoundsPlayed = 0;
        this.MonsterIndex = index;
        this.currentStats = this.Monsters[index];
        this.currentStats.mrHealth = this.currentStats.MaxHealth;
        this.mrTimeWhenNextAttackTriggers = this.currentStats.SwingTime;
        this.mrTimeWhenSpecialAbilityTriggers = this.currentStats.SpecialAbilityCoolTime;
        Console.WriteLine(StringTable.GetString(409029845) + this.currentStats.Name);
        this.mbFightHasBegun = true;
        this.FightTime = 0f;
        this.mnTotalFrames = 0;
        this.mrTimeInSpecialAbility = 0f;
        this.mrTimeForActiveAbility = 0f;
        this.mrHasteTime = 0f;
        // A large value keeps the hurt overlay off until the first hit of more than 50.
        this.mrTimeSinceHit = 999.9f;
        this.mrDeathSinkOffset = 0f;
        this.mbSpecialWarningPlayed = false;
        if (this.BossMusic != null)
        {
            this.BossMusic.Stop();
            this.BossMusic = null;
        }
    }

    /// <summary>
    /// True whenever health is at or below zero, including a boss whose health was never set.
    /// </summary>
    public bool IsDead()
    {
        if (this.currentStats.mrHealth > 0f)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the live stats object that TakeDamage and the abilities change.
    /// </summary>
    public MonsterStats GetStats()
    {
        return this.currentStats;
    }
}
