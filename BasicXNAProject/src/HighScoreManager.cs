/*
 * Keeps the local player's name and syncs best times with an online score service. The constructor
 * loads the name from an XML file in the application-data folder, builds the score store and
 * starts a background worker thread. The worker syncs when RequestSync sets its flag or after 6000
 * passes of its loop. A sync uploads each board's best hard-mode time and copies each board's top
 * ten into the save manager under cleaned names. On a first run, GameContext drives the name
 * prompt through HandleKeyboard and DrawPrompt, and SaveIfDirty writes the accepted name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ScoresLib;
using ScoresLib.Model;
using ScoresLib.Store;
using System.Threading;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BasicXNAProject;

public sealed class HighScoreManager
{
    public GameContext app;

    /// <summary>
    /// ResetStore replaces this whenever the worker finds CurrentException set.
    /// </summary>
    IScoreStore store;

    Thread _lbBoardGetWorker;
    /// <summary>
    /// Set by RequestSync or by the pass counter, and cleared by the worker just before it syncs.
    /// </summary>
    bool doRunScoreWorker;
    public bool stopRequested;
    /// <summary>
    /// Counts worker loop passes, not milliseconds, and is reset to 0 once it passes 6000.
    /// </summary>
    int _MilisecondsWait;

    /// <summary>
    /// Set when a new name is accepted on Enter; SavePlayerName clears it.
    /// </summary>
    public bool isDirty;
    KeyboardState oldKeyboardState;
    /// <summary>
    /// Calls left before a held Backspace may delete again.
    /// </summary>
    int backspaceDelay;

    /// <summary>
    /// playerName is the accepted name used for scores; userNameEdit is the text still being typed.
    /// </summary>
    public string playerName = string.Empty;
    string userNameEdit = string.Empty;
    public HighScoreManager(GameContext game)
    {
        app = game;
        Initialize();
    }

#region LEADER_BOARD_STUFF
    /// <summary>
    /// The board ids that will act As the names for our leader boards.
    /// </summary>
    string[] boardNames = new string[12];
    /// <summary>
    /// One leaderboard per entry of boardNames, matched by index. Board i is also paired with
    /// mrBestBossKillTimeHard[i] in the save data.
    /// </summary>
    ScoresLib.Model.LeaderBoard[] _leaderBoards = new ScoresLib.Model.LeaderBoard[12];
#endregion '' LEADER_BOARD_STUFF

    /// <summary>
    /// Initializes board names.
    /// </summary>
    public void LoadBoardNames()
    {
        // Index order matters here: SyncScores and PutScore use the same index for the board id
        // and for the save data's best-time slot.
        boardNames[0] = "335217979393617";
        boardNames[1] = "335217979393562";
        boardNames[2] = "335217979393729";
        boardNames[3] = "335217979393736";
        boardNames[4] = "335217979393625";
        boardNames[5] = "335217979393463";
        boardNames[6] = "335217979393473";
        boardNames[7] = "335217979393472";
        boardNames[8] = "335217979393720";
        boardNames[9] = "335217979393559";
        boardNames[10] = "335217979393707";
        boardNames[11] = "335015632";
    }
    /// <summary>
    /// Gets the score store.
    /// </summary>
    ScoresLib.Store.IScoreStore GetScoreStore()
    {
        AsyncHttpScoreStore httpStore = new AsyncHttpScoreStore();
        httpStore.APIKey = "YOUR_API_KEY";
        // This store is used with ASync off. PutScoreAsync makes its own store, turns ASync on and
        // calls Start.
        httpStore.ASync = false;
        // When the SCORES_URL environment variable is set, it overrides the built-in server
        // address.
        httpStore.ServerUrl = Environment.GetEnvironmentVariable("SCORES_URL") ?? "http://scores.example/rest/open";

        return httpStore;
    }

    /// <summary>
    /// public scores startup method.
    /// </summary>
    public void ResetStore()
    {
        store = GetScoreStore();
    }

    /// <summary>
    /// public leaderboards initialize method.
    /// </summary>
    public void InitBoards()
    {
        for (int l = 0; l < _leaderBoards.Length; l++)
        {
            // Every slot gets an empty board, so SyncScores can read SubsetCount even for boards
            // it failed to fetch.
            _leaderBoards[l] = new ScoresLib.Model.LeaderBoard();
        }
    }

    /// <summary>
    /// Sends our best times and stores the boards' best scores locally.
    /// </summary>
    public void SyncScores()
    {
        try
        {
            SaveData playerData = app.saveGameManager.GetThisPlayerSaveData();
            int i;

            //save our new score
            for (i = 0; i < _leaderBoards.Length; i++)
            {
                // float.MaxValue marks a board with no recorded time, so nothing is uploaded for
                // it.
                float thisBestTime = playerData.mrBestBossKillTimeHard[i];

                if (thisBestTime < float.MaxValue)
                {
                    try
                    {
                        // The upload and the fetch each have their own catch, so one failing board
                        // neither stops the others nor skips its own fetch.
                        PutScore(i, playerData.mrBestBossKillTimeHard[i]);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Score Servers Down. {0}{1}", e.Message, e.StackTrace);
                    }
                }

                // Fetches up to ten entries starting at position 0. On failure, the board from the
                // last successful fetch, or the empty one from InitBoards, stays in place.
                try
                {
                    //save our best
                    _leaderBoards[i] = store.GetBoard(boardNames[i], 0, 10);
                }
                catch (Exception r)
                {
                    Console.WriteLine("Score Servers Down. {0}{1}", r.Message, r.StackTrace);
                }
            }

            string cleanName = string.Empty;
            // In this second pass every fetched entry becomes a local save record, so the save
            // manager's rankings include online players.
            for (int boardIndex = 0; boardIndex < _leaderBoards.Length; boardIndex++)
            {
                //get 10 elements from it.
                for (int scoreIndex = 0; scoreIndex < _leaderBoards[boardIndex].SubsetCount; scoreIndex++)
                {
                    Score score = _leaderBoards[boardIndex][scoreIndex];
                    Console.WriteLine("Best Score Retrieval. Name: " + score.FriendlyName + " " + score.Value);

                    //Take only alphanumerics...
                    {
                        cleanName = score.FriendlyName;

                        char[] nameChars = cleanName.ToCharArray();

                        // Keeps letters, digits and whitespace; for example, "Ann-3!" becomes
                        // "Ann3".
                        nameChars = Array.FindAll<char>(nameChars, (c => (Char.IsLetterOrDigit(c) || Char.IsWhiteSpace(c))));
                        cleanName = new String(nameChars);
                    }

                    // Records are looked up or added by the cleaned name. The fetched value is
                    // converted to float and stored in that board's hard-mode slot.
                    SaveData holderData = app.saveGameManager.AddSaveData(cleanName);
                    double bestTime = Convert.ToDouble(score.Value);
                    holderData.mrBestBossKillTimeHard[boardIndex] = (float)bestTime;
                }
            }
        }
        catch (Exception fex)
        {
            Console.WriteLine("A score down was state processed and probably corrupted. {0}", fex.Message);
        }
    }

    /// <summary>
    /// Asks the worker to sync the scores.
    /// </summary>
    public void RequestSync()
    {
        Console.WriteLine(StringTable.GetString(409015302));
        // Only sets the flag; the worker thread runs the sync on its next loop pass.
        doRunScoreWorker = true;
    }

    /// <summary>
    /// Determine what connection state we're in and react to it
    /// </summary>
    private void ScoreWorker()
    {
        while (!stopRequested)
        {
            _MilisecondsWait++;
            // Forces a sync after 6000 passes even without a request.
            if (_MilisecondsWait > 6000)
            {
                _MilisecondsWait = 0;
                doRunScoreWorker = true;
            }

            if (doRunScoreWorker)
            {
                Console.WriteLine("Executing Score Servers' Settings Poll.");
                // A failed store is replaced and the loop restarts at once. The flag stays set, so
                // the sync is tried again with the new store.
                if (store.CurrentException != null) //current connection fail
                {
                    Console.WriteLine("Poll Enabled for Failed Boot - Starting One-Time Calls via .NET APIs...");
                    ResetStore();
                    continue;
                }
                else // It booted successfully
                {
                    // The flag is cleared before syncing, so a request made during the sync
                    // triggers another one.
                    doRunScoreWorker = false;
                    SyncScores();
                }
            }

            Thread.Sleep(1);
        }
    }

    /// <summary>
    /// public scores initialize method.
    /// </summary>
    public void Initialize()
    {
        // Order matters here: the names and boards are ready and the store exists before the
        // worker starts, because its first pass may read the store.
        LoadBoardNames();
        LoadPlayerName();
        InitBoards();
        ResetStore();
        // As a background thread it does not keep the process alive; app_Exiting also sets
        // stopRequested.
        _lbBoardGetWorker = new Thread(ScoreWorker) { IsBackground = true };
        _lbBoardGetWorker.Start();
        app.Exiting += new EventHandler<ExitingEventArgs>(app_Exiting);
    }

    /// <summary>
    /// public update leader boards method.
    /// </summary>
    public void PutScore(int boardIndex, double score)
    {
        // Reads the current store reference once, so a ResetStore on the worker during this call
        // does not switch stores midway.
        ScoresLib.Store.IScoreStore _store = store;
        string boardName = boardNames[boardIndex];
        ScoresLib.Model.Score newScore = new ScoresLib.Model.Score();
        // The player name serves as both the display name and the user id.
        newScore.FriendlyName = playerName;
        newScore.UserId = playerName;
        newScore.Value = score;
        _store.Put(boardName, newScore);
    }

    /// <summary>
    /// public Update leader boards async method.
    /// </summary>
    public void PutScoreAsync(int boardIndex, double score)
    {
        // The using block disposes this separate store as soon as Put returns.
        using (AsyncHttpScoreStore asyncHttpScoreStore = (AsyncHttpScoreStore)GetScoreStore())
        {
            asyncHttpScoreStore.ASync = true;
            asyncHttpScoreStore.Start();

            asyncHttpScoreStore.Put(boardNames[boardIndex], new Score { FriendlyName = playerName, UserId = playerName, Value = score });
        }
    }

    /// <summary>
    /// Load user_save.tmp
    /// </summary>
    public void LoadPlayerName()
    {
        // Uses the same path as SavePlayerName: user_save.tmp in the application-data folder.
        string filePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\user_save.tmp";
        string usrname = string.Empty;

        if (File.Exists(filePath))
        {
            System.IO.Stream objStream = File.Open(filePath, FileMode.Open);
            XmlSerializer serializer = new XmlSerializer(typeof(string));
            try
            {
                // The file holds one XML-serialized string. A read error leaves the name empty, so
                // the name prompt will appear.
                usrname = (string)serializer.Deserialize(objStream);
            }
            catch (Exception)
            {
                Console.WriteLine("Username exception.");
            }
            objStream.Close();
        }

        // With no file, playerName is empty as well.
        playerName = usrname;
    }

    /// <summary>
    /// Performs operation at game exit of userName saving...
    /// </summary>
    public void SaveIfDirty()
    {
        if (isDirty)
        {
            SavePlayerName();
        }
    }

    /// <summary>
    /// Does the save of the username
    /// </summary>
    public void SavePlayerName()
    {
        Console.WriteLine("Saving User ID.");
        string filePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\user_save.tmp";

        Console.WriteLine("Opened from root app data folder.");

        System.IO.Stream objStream;

        if (File.Exists(filePath))
        {
            // An existing file is truncated, so a shorter name leaves no old bytes behind.
            objStream = File.Open(filePath, FileMode.Truncate);
            Console.WriteLine("User File already exists, it has been opened Truncated.");
        }
        else
        {
            objStream = File.Open(filePath, FileMode.OpenOrCreate);
            Console.WriteLine("User File was not there, it has been created.");
        }

        XmlSerializer serializer = new XmlSerializer(typeof(string));
        serializer.Serialize(objStream, playerName);
        objStream.Close();
        Console.WriteLine("Saved User ID.");
        isDirty = false;
    }

    /// <summary>
    /// Updates the name gathering per-frame loop
    /// </summary>
    public void HandleKeyboard()
    {
        KeyboardState newKeyboardState = Keyboard.GetState();
        // Counts down once per call. For example, after a deletion sets it to 5, the fifth
        // following call with Backspace held brings it to 0 and deletes again.
        if (backspaceDelay > 0)
        {
            backspaceDelay--;
        }

        // Keys are processed only when the state changed or Backspace is held, so a held letter is
        // typed once.
        if (newKeyboardState != oldKeyboardState || newKeyboardState.IsKeyDown(Keys.Back))
        {
            ProcessKeys(newKeyboardState);
        }

        oldKeyboardState = newKeyboardState;
    }

    /// <summary>
    /// Applies the pressed keys to the name being typed.
    /// </summary>
    public void ProcessKeys(KeyboardState newKeyboardState)
    {
        string typedText = string.Empty;

        bool shiftHeld = newKeyboardState.IsKeyDown(Keys.LeftShift) || newKeyboardState.IsKeyDown(Keys.RightShift);

        bool endInput = false;
        // Only one key counts per call: the first in this chain that was up last time. Pressing A
        // and B together types A.
        if (newKeyboardState.IsKeyDown(Keys.A) && !oldKeyboardState.IsKeyDown(Keys.A))
            typedText = "A";
        else if (newKeyboardState.IsKeyDown(Keys.B) && !oldKeyboardState.IsKeyDown(Keys.B))
            typedText = "B";
        else if (newKeyboardState.IsKeyDown(Keys.C) && !oldKeyboardState.IsKeyDown(Keys.C))
            typedText = "C";
        else if (newKeyboardState.IsKeyDown(Keys.D) && !oldKeyboardState.IsKeyDown(Keys.D))
            typedText = "D";
        else if (newKeyboardState.IsKeyDown(Keys.E) && !oldKeyboardState.IsKeyDown(Keys.E))
            typedText = "E";
        else if (newKeyboardState.IsKeyDown(Keys.F) && !oldKeyboardState.IsKeyDown(Keys.F))
            typedText = "F";
        else if (newKeyboardState.IsKeyDown(Keys.G) && !oldKeyboardState.IsKeyDown(Keys.G))
            typedText = "G";
        else if (newKeyboardState.IsKeyDown(Keys.H) && !oldKeyboardState.IsKeyDown(Keys.H))
            typedText = "H";
        else if (newKeyboardState.IsKeyDown(Keys.I) && !oldKeyboardState.IsKeyDown(Keys.I))
            typedText = "I";
        else if (newKeyboardState.IsKeyDown(Keys.J) && !oldKeyboardState.IsKeyDown(Keys.J))
            typedText = "J";
        else if (newKeyboardState.IsKeyDown(Keys.K) && !oldKeyboardState.IsKeyDown(Keys.K))
            typedText = "K";
        else if (newKeyboardState.IsKeyDown(Keys.L) && !oldKeyboardState.IsKeyDown(Keys.L))
            typedText = "L";
        else if (newKeyboardState.IsKeyDown(Keys.M) && !oldKeyboardState.IsKeyDown(Keys.M))
            typedText = "M";
        else if (newKeyboardState.IsKeyDown(Keys.N) && !oldKeyboardState.IsKeyDown(Keys.N))
            typedText = "N";
        else if (newKeyboardState.IsKeyDown(Keys.O) && !oldKeyboardState.IsKeyDown(Keys.O))
            typedText = "O";
        else if (newKeyboardState.IsKeyDown(Keys.P) && !oldKeyboardState.IsKeyDown(Keys.P))
            typedText = "P";
        else if (newKeyboardState.IsKeyDown(Keys.Q) && !oldKeyboardState.IsKeyDown(Keys.Q))
            typedText = "Q";
        else if (newKeyboardState.IsKeyDown(Keys.R) && !oldKeyboardState.IsKeyDown(Keys.R))
            typedText = "R";
        else if (newKeyboardState.IsKeyDown(Keys.S) && !oldKeyboardState.IsKeyDown(Keys.S))
            typedText = "S";
        else if (newKeyboardState.IsKeyDown(Keys.T) && !oldKeyboardState.IsKeyDown(Keys.T))
            typedText = "T";
        else if (newKeyboardState.IsKeyDown(Keys.U) && !oldKeyboardState.IsKeyDown(Keys.U))
            typedText = "U";
        else if (newKeyboardState.IsKeyDown(Keys.V) && !oldKeyboardState.IsKeyDown(Keys.V))
            typedText = "V";
        else if (newKeyboardState.IsKeyDown(Keys.W) && !oldKeyboardState.IsKeyDown(Keys.W))
            typedText = "W";
        else if (newKeyboardState.IsKeyDown(Keys.X) && !oldKeyboardState.IsKeyDown(Keys.X))
            typedText = "X";
        else if (newKeyboardState.IsKeyDown(Keys.Y) && !oldKeyboardState.IsKeyDown(Keys.Y))
            typedText = "Y";
        else if (newKeyboardState.IsKeyDown(Keys.Z) && !oldKeyboardState.IsKeyDown(Keys.Z))
            typedText = "Z";
        else if (newKeyboardState.IsKeyDown(Keys.D1) && !oldKeyboardState.IsKeyDown(Keys.D1))
            typedText = "1";
        else if (newKeyboardState.IsKeyDown(Keys.D2) && !oldKeyboardState.IsKeyDown(Keys.D2))
            typedText = "2";
        else if (newKeyboardState.IsKeyDown(Keys.D3) && !oldKeyboardState.IsKeyDown(Keys.D3))
            typedText = "3";
        else if (newKeyboardState.IsKeyDown(Keys.D4) && !oldKeyboardState.IsKeyDown(Keys.D4))
            typedText = "4";
        else if (newKeyboardState.IsKeyDown(Keys.D5) && !oldKeyboardState.IsKeyDown(Keys.D5))
            typedText = "5";
        else if (newKeyboardState.IsKeyDown(Keys.D6) && !oldKeyboardState.IsKeyDown(Keys.D6))
            typedText = "6";
        else if (newKeyboardState.IsKeyDown(Keys.D7) && !oldKeyboardState.IsKeyDown(Keys.D7))
            typedText = "7";
        else if (newKeyboardState.IsKeyDown(Keys.D8) && !oldKeyboardState.IsKeyDown(Keys.D8))
            typedText = "8";
        else if (newKeyboardState.IsKeyDown(Keys.D9) && !oldKeyboardState.IsKeyDown(Keys.D9))
            typedText = "9";
        else if (newKeyboardState.IsKeyDown(Keys.D0) && !oldKeyboardState.IsKeyDown(Keys.D0))
            typedText = "0";
        else if (newKeyboardState.IsKeyDown(Keys.Space) && !oldKeyboardState.IsKeyDown(Keys.Space))
            typedText = " ";
        else if(newKeyboardState.IsKeyDown(Keys.Back))
        {
            // Deletes one character and restarts the 5-call delay; an empty edit is left as it is.
            if (backspaceDelay <= 0)
            {
                backspaceDelay = 5;
                if (userNameEdit.Length > 0)
                {
                    userNameEdit = userNameEdit.Remove(userNameEdit.Length - 1, 1);
                }
            }
        }
        else if (newKeyboardState.IsKeyDown(Keys.Enter) && !oldKeyboardState.IsKeyDown(Keys.Enter))
        {
            endInput = true;
        }

        if (endInput)
        {
            // Enter with nothing typed is ignored, which leaves playerName empty so the prompt
            // stays.
            if (userNameEdit.Length > 0)
            {
                playerName = userNameEdit;
                isDirty = true;

                char[] nameChars = playerName.ToCharArray();

                // Filters to letters, digits and whitespace, the same rule SyncScores applies to
                // fetched names.
                nameChars = Array.FindAll<char>(nameChars, (c => (Char.IsLetterOrDigit(c) || Char.IsWhiteSpace(c))));
                playerName = new String(nameChars);
            }
        }
        else
        {
            // The chain above only yields uppercase letters, digits or a space.
            if (shiftHeld)
                typedText = typedText.ToUpper();

            // The edit stops growing at 16 characters; an empty typedText appends nothing.
            if (userNameEdit.Length < 16)
                userNameEdit += typedText;
        }
    }

    /// <summary>
    /// Draw the name info
    /// </summary>
    public void DrawPrompt(SpriteBatch spriteBatch)
    {
        Vector2 panelOrigin = new Vector2(app.contentLoader.PanelTexture.Width / 2f, app.contentLoader.PanelTexture.Height / 2f);
        // Centred horizontally at 640 and vertically at 71% of the screen height, for example 511
        // on the 720-px screen.
        Vector2 promptPos = new Vector2(640, (float)((int)(app.screenHeight * 0.71f)));

        spriteBatch.Draw(app.contentLoader.PanelTexture, promptPos, null, Color.White, 0f, panelOrigin, 1, SpriteEffects.None, 0);

        // Texts are placed relative to the panel centre: two title lines above it and the typed
        // name 80 px below.
        app.SuperAlphaBlendDrawString(app.contentLoader.MainFont, promptPos + new Vector2(0,-60), "BEST FIVE COMBINED HEROES", Color.White, 0.7f);
        app.SuperAlphaBlendDrawString(app.contentLoader.MainFont, promptPos + new Vector2(0, -20), "ALL TIME CHALLENGE", Color.White, 0.7f);
        app.SuperAlphaBlendDrawString(app.contentLoader.MainFont, promptPos + new Vector2(0, 80), userNameEdit, Color.White, 0.55f);
    }

    /// <summary>
    /// public scores exit method.
    /// </summary>
    void app_Exiting(object sender, EventArgs e)
    {
        // Runs on Exiting and ends the worker's loop after its current pass.
        stopRequested = true;
    }
}
