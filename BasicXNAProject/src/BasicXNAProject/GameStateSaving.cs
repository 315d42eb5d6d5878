/*
 * Keeps per-gamertag progress and boss statistics in memory and writes them as one XML file in the
 * user's application-data folder. Each SaveData record sits in a dictionary keyed by gamertag, and
 * a parallel key list gives the stable index order that the ranking loops walk. Callers only set
 * request flags. Update, polled each frame, runs a load on its own thread and a save on a
 * background thread, and a load never starts while a save is still running. mSaveMutex serialises
 * disk work and changes to the collections, and the game's Exiting handler waits on it so a
 * running save can finish first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;


namespace BasicXNAProject
{
    /// <summary>
    /// Progress for one gamertag. XmlSerializer writes every public field, so elements missing from
    /// an older file keep the values this constructor sets.
    /// </summary>
    public class SaveData
    {
        public bool mbFakePlayerData;

        /// <summary>
        /// Per-level or per-boss arrays with 12 entries; callers must pass a bossIndex from 0 to
        /// 11.
        /// </summary>
        public bool[] mbLevelLocked;
        public int[] mnTimesBossKilled;
        public int[] mnTimesBossWon;
        /// <summary>
        /// Lower is better. float.MaxValue marks a boss never beaten, and the ranking methods
        /// filter it out with their 999 and 999999 thresholds.
        /// </summary>
        public float[] mrBestBossKillTime;

        public int[] mnTimesBossKilledHard;
        public int[] mnTimesBossWonHard;
        public float[] mrBestBossKillTimeHard;

        /// <summary>
        /// Fixed sizes of 3 and 10 set by the constructor.
        /// </summary>
        public int[] mnSpecialPowersUsed;
        public int[] mnGemsPopped;

        public int mnFourInARows;
        public int mnFiveInARow;

        public int mnTwoChains;
        public int mnThreeChains;
        public int mnFourChains;
        public int mnFiveChains;

        public float mrTotalTimePlayed;


        // constructor
        public SaveData()
        {
            // Every level starts locked, with zero counts and no best time.
            mbLevelLocked = new bool[12];
            mnTimesBossKilled = new int[12];
            mnTimesBossWon = new int[12];
            mrBestBossKillTime = new float[12];

            mnTimesBossKilledHard = new int[12];
            mnTimesBossWonHard = new int[12];
            mrBestBossKillTimeHard = new float[12];

            for (int lnIndex = 0; lnIndex < 12; lnIndex++)
            {
                mbLevelLocked[lnIndex] = true;
                mnTimesBossKilled[lnIndex] = 0;
                mnTimesBossWon[lnIndex] = 0;
                // The sentinel is far above the 999 cutoff in BuildBossRankingList, so an unbeaten
                // boss never enters a ranking.
                mrBestBossKillTime[lnIndex] = float.MaxValue;

                mnTimesBossKilledHard[lnIndex] = 0;
                mnTimesBossWonHard[lnIndex] = 0;
                mrBestBossKillTimeHard[lnIndex] = float.MaxValue;
            }

            mnSpecialPowersUsed = new int[3];
            for (int lnIndex = 0; lnIndex < mnSpecialPowersUsed.Count(); lnIndex++)
            {
                mnSpecialPowersUsed[lnIndex] = 0;
            }

            mnGemsPopped = new int[10];
            for (int lnIndex = 0; lnIndex < mnGemsPopped.Count(); lnIndex++)
            {
                mnGemsPopped[lnIndex] = 0;
            }

            mbFakePlayerData = false;
            mrTotalTimePlayed = 0.0f;
        }

        // clone
        public SaveData ShallowCopy()
        {
            // MemberwiseClone copies the array references, so the copy and the original share
            // their arrays; changing an element through one changes it in the other.
            return (SaveData)this.MemberwiseClone();
        }
    }

    public class SaveGameManager
    {
        /// <summary>
        /// Tag to record; mGameSaveDataKeys must hold exactly the same tags so index and key
        /// lookups agree.
        /// </summary>
        public Dictionary<string, GamerSaveData> mSaveData;
        /// <summary>
        /// Gamertags in insertion order; position here is the index used by GetSaveData(int) and
        /// GetSaveDataGamerTag.
        /// </summary>
        public List<string> mGameSaveDataKeys;
        public List<BossRankingListItem> mBossRankingList;


        /// <summary>
        /// Non-null only while a save is running; SaveGameData sets it back to null when it ends.
        /// </summary>
        public Thread mSavingThread;
        IAsyncResult mAsyncResult;

        public bool mbLoadRequested;
        public bool mbSaveRequested;
        /// <summary>
        /// False from the start of a save thread to its end, which blocks both new saves and loads.
        /// </summary>
        bool mbSafeToAccessDisk;
        /// <summary>
        /// Ensures the Exiting handler is attached only once, on the first save.
        /// </summary>
        bool mbExitWaitAdded;
        /// <summary>
        /// Held for all file I/O and for every change AddSaveData and LoadGameData make to the
        /// collections.
        /// </summary>
        public object mSaveMutex = new object();

        public PlayerIndex mActivePlayerIndex;
        /// <summary>
        /// Names the active player's record and marks that player in rankings until SetActivePlayer
        /// replaces it.
        /// </summary>
        public string mActivePlayerGamertag = "EA Jet";
        public StorageDevice mDevice;

        public delegate void LoadCompletedCallback();
        GameContext mGame;

        public List<string> mRandomNamePrefix;
        public List<string> mRandomNameMiddle;
        public List<string> mRandomNameFinal;

        /// <summary>
        /// Must be set before a load runs, or LoadGameData throws after loading.
        /// </summary>
        public LoadCompletedCallback mPostLoadCallback;

        public int[] mLeaderBoardIndexes = { 511, 512, 513, 514, 515, 516, 517, 518, 519, 520, 521, 522 };

        private object _syncRoot = new object();

        // constructor
        public SaveGameManager(GameContext lGame)
        {
            mGame = lGame;

            mbSafeToAccessDisk = true;

            mbLoadRequested = false;
            mbSaveRequested = false;

            mSaveData = new Dictionary<string, GamerSaveData>();
            mGameSaveDataKeys = new List<String>();
            mBossRankingList = new List<BossRankingListItem>();

            InitRandomNameGenerator();
        }

        public void SetActivePlayer(PlayerIndex lActivePlayerIndex)
        {
            mActivePlayerIndex = lActivePlayerIndex;
            // The tag comes from the high score manager's player name, not from the PlayerIndex.
            mActivePlayerGamertag = mGame.highScoreManager.playerName;
        }

        public struct BossRankingListItem
        {
            public float mDefeatTime;
            public string mName;
        }

        /// <summary>
        /// Rebuilds mBossRankingList as an insertion sort, fastest first, and returns the active
        /// player's position. Example: times 30, 20 and 25 end up ordered 20, 25, 30; if the active
        /// player has 25, the method returns 1.
        /// </summary>
        public int BuildBossRankingList(int bossIndex, bool hardMode)
        {
            mBossRankingList.Clear();

            for (int lnGamerIndex = 0; lnGamerIndex < mSaveData.Count; lnGamerIndex++)
            {
                // Any time at or above 999, including the float.MaxValue sentinel, leaves the
                // gamer out of the list.
                float lrDefeatTime = 999.0f;

                SaveData lData = GetSaveData(lnGamerIndex);

                if (lData != null)
                {
                    if (hardMode)
                    {
                        lrDefeatTime = lData.mrBestBossKillTimeHard[bossIndex];
                    }
                    else
                    {
                        lrDefeatTime = lData.mrBestBossKillTime[bossIndex];
                    }

                    if (lrDefeatTime < 999.0f)
                    {
                        BossRankingListItem lItem;
                        lItem.mName = mGameSaveDataKeys[lnGamerIndex];
                        lItem.mDefeatTime = lrDefeatTime;

                        bool lbInserted = false;

                        // The strict comparison puts an equal time after the entries already
                        // there, so ties keep dictionary key order.
                        for (int lnBossRank = 0; lnBossRank < mBossRankingList.Count; lnBossRank++)
                        {
                            if (lrDefeatTime < mBossRankingList[lnBossRank].mDefeatTime)
                            {
                                mBossRankingList.Insert(lnBossRank, lItem);
                                lbInserted = true;
                                break;
                            }
                        }

                        if (!lbInserted)
                        {
                            mBossRankingList.Add(lItem);
                        }
                    }


                }
            }

            for (int lnBossRank = 0; lnBossRank < mBossRankingList.Count; lnBossRank++)
            {
                if (mBossRankingList[lnBossRank].mName == mActivePlayerGamertag)
                {
                    return lnBossRank;
                }
            }

            // Also 0 when the active player is not in the list, which looks the same as holding
            // first place.
            return 0;
        }

        /// <summary>
        /// Compares the active player's best time with every stored record. It returns the overall
        /// best time and its holder, how many others were faster, and that count as a fraction of
        /// the other players.
        /// </summary>
        public GameContext.BossRankingInfo GetBossRankingInfo(int bossIndex, bool hardMode)
        {
            GameContext.BossRankingInfo lInfo;
            lInfo = new GameContext.BossRankingInfo();
            lInfo.mnNumScoresBelow = 0;
            lInfo.mnNumScoresCompared = 0;
            // Starts above any real time, so the first beaten score replaces it and it ends as the
            // best time.
            lInfo.mrBossRank = 999999.0f;

            SaveData lSaveData = GetThisPlayerSaveData();

            if (lSaveData != null)
            {
                if (hardMode)
                {
                    lInfo.mrScore = lSaveData.mrBestBossKillTimeHard[bossIndex];
                }
                else
                {
                    lInfo.mrScore = lSaveData.mrBestBossKillTime[bossIndex];
                }

                for (int lnLoopIndex = 0; lnLoopIndex < mGameSaveDataKeys.Count; lnLoopIndex++)
                {
                    float lrScore = 0.0f;

                    if (hardMode)
                    {
                        // The key comes from mGameSaveDataKeys, which has a matching dictionary
                        // entry, so the lookup returns a record.
                        lrScore = GetSaveData(mGameSaveDataKeys[lnLoopIndex]).mrBestBossKillTimeHard[bossIndex];
                    }
                    else
                    {
                        lrScore = GetSaveData(mGameSaveDataKeys[lnLoopIndex]).mrBestBossKillTime[bossIndex];
                    }

                    // float.MaxValue is above this threshold, so unbeaten records are skipped.
                    if (lrScore <= 999999.0f)   // only process if player has beat the current boss
                    {
                        if (lrScore < lInfo.mrBossRank)
                        {
                            lInfo.mrBossRank = lrScore;
                            lInfo.mstrBossFighterName = GetSaveDataGamerTag(lnLoopIndex);
                        }

                        lInfo.mnNumScoresCompared++;

                        // The player's own entry counts toward mnNumScoresCompared but not toward
                        // mnNumScoresBelow; this is why the divisor below subtracts one.
                        if (mGameSaveDataKeys[lnLoopIndex] != mActivePlayerGamertag)
                        {
                            if (lrScore < lInfo.mrScore)
                            {
                                lInfo.mnNumScoresBelow++;
                            }
                        }
                    }
                }
            }

            if (lInfo.mnNumScoresCompared > 1)
            {
                // Example: 5 records compared, including the player, with 2 others faster gives 2
                // / (5 - 1) = 0.5.
                lInfo.mrPercentile = ((float)lInfo.mnNumScoresBelow / ((float)lInfo.mnNumScoresCompared - 1.0f));
            }
            else
            {
                lInfo.mrPercentile = 0.0f;
            }

            return lInfo;

        }

        /// <summary>
        /// Creates the active player's record on demand, so this returns null only when the
        /// gamertag is null.
        /// </summary>
        public SaveData GetThisPlayerSaveData()
        {
            if (mActivePlayerGamertag == null)
            {
                return null;
            }

            AddSaveData(mActivePlayerGamertag);

            return GetSaveData(mActivePlayerGamertag);
        }

        public int GetNumScores()
        {
            return mSaveData.Count;
        }

        /// <summary>
        /// An index at or past the key count gives null instead of throwing.
        /// </summary>
        public SaveData GetSaveData(int index)
        {
            if (index >= mGameSaveDataKeys.Count)
            {
                return null;
            }

            if (index < mGameSaveDataKeys.Count)
            {
                return mSaveData[mGameSaveDataKeys[index]].mSaveData;
            }

            return null;
        }

        /// <summary>
        /// Returns a fixed placeholder name when the index is past the key list.
        /// </summary>
        public string GetSaveDataGamerTag(int index)
        {
            if (index < mGameSaveDataKeys.Count)
            {
                return mGameSaveDataKeys[index];
            }

            return "Poser McPoserson";
        }

        /// <summary>
        /// A missing key makes the dictionary throw; that exception, like any other here, is caught
        /// and turned into null.
        /// </summary>
        public SaveData GetSaveData(string gamerTag)
        {
            try
            {
                return mSaveData[gamerTag].mSaveData;
            }
            catch (Exception e)
            {
                return null;
            }
        }


        /// <summary>
        /// Get-or-create under mSaveMutex; calling it again with the same tag returns the existing
        /// record and adds nothing.
        /// </summary>
        public SaveData AddSaveData(string gamerTag)
        {
            GamerSaveData lGamerSaveData;

            lock (mSaveMutex)
            {
                SaveData lSaveData = GetSaveData(gamerTag);

                if (lSaveData != null)
                {
                    return lSaveData;
                }
                else
                {
                    lGamerSaveData = new GamerSaveData();
                    lGamerSaveData.mSaveData = new SaveData();
                    lGamerSaveData.mGamerTag = gamerTag;

                    // Both collections grow together so index and key lookups stay in step.
                    mSaveData.Add(gamerTag, lGamerSaveData);
                    mGameSaveDataKeys.Add(gamerTag);
                }
            }

            return GetSaveData(gamerTag);
        }

        /// <summary>
        /// Blocks the calling thread until the storage device has opened the container, then closes
        /// the wait handle.
        /// </summary>
        static StorageContainer OpenContainer(StorageDevice storageDevice, string saveGameName)
        {
            System.Console.WriteLine("open container B");
            IAsyncResult result = storageDevice.BeginOpenContainer(saveGameName, null, null);

            // Wait for the operation to complete.  
            result.AsyncWaitHandle.WaitOne();

            // Get the result.  
            StorageContainer container = storageDevice.EndOpenContainer(result);

            // Close the wait handle.  
            result.AsyncWaitHandle.Close();

            System.Console.WriteLine("open container E");

            return container;
        }

        /// <summary>
        /// Runs on mSavingThread. It writes every record while holding mSaveMutex, so loads and the
        /// exit wait cannot overlap the write.
        /// </summary>
        private void SaveGameData()
        {
            try {
                System.Console.WriteLine("SaveGameData()");

                lock (mSaveMutex)
                {
                    // The high score data is saved under the same lock, before the gamer data.
                    mGame.highScoreManager.SaveIfDirty();

                    System.Console.Write("S ");

                    string lstrFilepath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\GamerData.memo";

                    System.Console.WriteLine("Extended Settings Path:");


                    Stream lDataFileStream;

                    if (System.IO.File.Exists(lstrFilepath))
                    {
                        // The previous file is copied to .bak before being truncated, so a failed
                        // write still leaves the last good copy.
                        System.IO.File.Copy(lstrFilepath, lstrFilepath + ".bak", true);

                        lDataFileStream = System.IO.File.Open(lstrFilepath, System.IO.FileMode.Truncate);
                        System.Console.WriteLine("EKSettings existed.  Truncated.");
                    }
                    else
                    {
                        lDataFileStream = System.IO.File.Open(lstrFilepath, System.IO.FileMode.OpenOrCreate);
                        System.Console.WriteLine("EKSettings created.");
                    }

                    // XmlSerializer cannot serialize a Dictionary, so the values are copied into a
                    // list; each GamerSaveData carries its own tag, which lets LoadGameData
                    // rebuild the keys.
                    XmlSerializer ser = new XmlSerializer(typeof(List<GamerSaveData>));

                    List<GamerSaveData> lTmpSaveDataList = new List<GamerSaveData>();


                    // The Value of an IDictionaryEnumerator is a boxed GamerSaveData, so it is
                    // cast back before being added.
                    System.Collections.IDictionaryEnumerator iter = (System.Collections.IDictionaryEnumerator)mSaveData.GetEnumerator();

                    while (iter.MoveNext()) 
                    {
                        lTmpSaveDataList.Add((GamerSaveData)iter.Value);
                        System.Console.Write("G ");
                    }

                    System.Console.WriteLine("Num GamerSaveData ready to save: " + mSaveData.Count.ToString() + StringTable.GetString(409038643));
                
                    using (lDataFileStream)
                    {
                        ser.Serialize(lDataFileStream, lTmpSaveDataList);
                    }
                }
                System.Console.WriteLine("ser.Serialize(lDataFileStream)");
            }
            catch(Exception e)
            {
                // Errors are only logged; the thread ends normally either way.
                System.Console.WriteLine("Save Game Exception:" +e.ToString());
            }

                    // Reached after success or failure, which lets Update start the next save or a
                    // pending load.
                    mbSafeToAccessDisk = true;

                    mSavingThread = null;

        }

        /// <summary>
        /// Runs synchronously on Update's thread and replaces all in-memory records with the file's
        /// contents.
        /// </summary>
        private void LoadGameData()
        {
            lock (mSaveMutex)
            {
                System.Console.WriteLine("LoadGameData()");

                // Both collections are cleared together to keep their tags matching.
                mSaveData.Clear();
                mGameSaveDataKeys.Clear();

                string lstrFilepath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\GamerData.memo";
                System.Console.WriteLine("loading game state from " + lstrFilepath + StringTable.GetString(409033768));

                if (System.IO.File.Exists(lstrFilepath))
                {
                    Stream lDataFileStream = System.IO.File.Open(lstrFilepath, System.IO.FileMode.Open);

                    XmlSerializer ser = new XmlSerializer(typeof(List<GamerSaveData>));

                    try
                    {
                        List<GamerSaveData> lTmpSaveDataList = new List<GamerSaveData>();
                        lTmpSaveDataList = (List<GamerSaveData>)ser.Deserialize(lDataFileStream);

                        for (int lnLoadDataIndex = 0; lnLoadDataIndex < lTmpSaveDataList.Count; lnLoadDataIndex++)
                        {
                            // If a tag appears twice in the file, its key is added once and the
                            // later record replaces the earlier one.
                            if (!mSaveData.ContainsKey(lTmpSaveDataList[lnLoadDataIndex].mGamerTag))
                                mGameSaveDataKeys.Add(lTmpSaveDataList[lnLoadDataIndex].mGamerTag);
                            mSaveData[lTmpSaveDataList[lnLoadDataIndex].mGamerTag] = lTmpSaveDataList[lnLoadDataIndex];
                        }

                        System.Console.WriteLine("Num GamerSaveData loaded: " + lTmpSaveDataList.Count + " ready to load");

                        if (mSaveData.Count == 0)
                        {
                            AddSaveData(mActivePlayerGamertag);
                        }

                    }
                    catch (Exception e)
                    {
                        System.Console.WriteLine("Error Loading File: " + e.Message);
                        // kept aside, as the next save overwrites the file that could not be read
                        lDataFileStream.Close();
                        System.IO.File.Copy(lstrFilepath, lstrFilepath + ".unread", true);
                    }

                    lDataFileStream.Close();


                    System.Console.WriteLine("loaded game state");
                }
                else
                {
                    System.Console.WriteLine("save file doesn't exist");
                }

                // AddSaveData takes mSaveMutex again on the same thread; Monitor locks are
                // reentrant, so this does not deadlock.
                AddSaveData(mActivePlayerGamertag);

                // The callback runs while mSaveMutex is still held.
                if (mPostLoadCallback != null)
                {
                    mPostLoadCallback();
                }
                else
                {
                    throw new Exception("SaveGameManager:LoadGameData: mPostLoadCallback is null");
                }
            }
        }

        /// <summary>
        /// Replaces both collections together so they stay empty and matching.
        /// </summary>
        public void ResetData()
        {
            mSaveData = null;
            mSaveData = new Dictionary<string, GamerSaveData>();

            mGameSaveDataKeys = null;
            mGameSaveDataKeys = new List<string>();
        }

        /// <summary>
        /// Only sets a flag; the next Update does the work.
        /// </summary>
        public void RequestLoadGameData()
        {
            mbLoadRequested = true;
        }

        public void RequestSaveGameData()
        {
            mbSaveRequested = true;
        }

        public void Update()
        {
            if (mbSaveRequested && mbSafeToAccessDisk && mSavingThread == null)
            {
                mbSafeToAccessDisk = false;
                // The flag is cleared before the thread starts, so a request made during this save
                // stays pending for the next one.
                mbSaveRequested = false;

                mSavingThread = new Thread(SaveGameData);
                mSavingThread.Start();

                if (!mbExitWaitAdded)
                {
                    mbExitWaitAdded = true;
                    // The empty lock blocks exit until a running save releases mSaveMutex.
                    mGame.Exiting += delegate
                    {
                        if (mSavingThread != null)
                        {
                            lock (mSaveMutex)
                            {
                            }
                        }
                    } ;
                }

            }

            // Loads wait until no save is writing. If LoadGameData throws, the flag stays set and
            // the load is tried again on the next Update.
            if (mbLoadRequested && mbSafeToAccessDisk)
            {
                LoadGameData();
                mbLoadRequested = false;
            }
        }

        /// <summary>
        /// Fills three name pools from the string table: 16 prefixes, 17 middles and 28 endings.
        /// </summary>
        private void InitRandomNameGenerator()
        {
            mRandomNamePrefix = new List<string>();
            mRandomNameMiddle = new List<string>();
            mRandomNameFinal = new List<string>();

            mRandomNamePrefix.Add(StringTable.GetString(409038540));
            mRandomNamePrefix.Add(StringTable.GetString(409038578));
            mRandomNamePrefix.Add(StringTable.GetString(409038566));
            mRandomNamePrefix.Add(StringTable.GetString(409038569));
            mRandomNamePrefix.Add(StringTable.GetString(409038488));
            mRandomNamePrefix.Add(StringTable.GetString(409038474));
            mRandomNamePrefix.Add(StringTable.GetString(409038513));
            mRandomNamePrefix.Add(StringTable.GetString(409038502));
            mRandomNamePrefix.Add(StringTable.GetString(409038511));
            mRandomNamePrefix.Add(StringTable.GetString(409037141));
            mRandomNamePrefix.Add(StringTable.GetString(409037145));
            mRandomNamePrefix.Add(StringTable.GetString(409037135));
            mRandomNamePrefix.Add(StringTable.GetString(409037170));
            mRandomNamePrefix.Add(StringTable.GetString(409037157));
            mRandomNamePrefix.Add(StringTable.GetString(409037160));
            mRandomNamePrefix.Add(StringTable.GetString(409037082));

            mRandomNameMiddle.Add(StringTable.GetString(409037057));
            mRandomNameMiddle.Add(StringTable.GetString(409037109));
            mRandomNameMiddle.Add(StringTable.GetString(409037112));
            mRandomNameMiddle.Add(StringTable.GetString(409037101));
            mRandomNameMiddle.Add(StringTable.GetString(409037265));
            mRandomNameMiddle.Add(StringTable.GetString(409037250));
            mRandomNameMiddle.Add(StringTable.GetString(409037257));
            mRandomNameMiddle.Add(StringTable.GetString(409037311));
            mRandomNameMiddle.Add(StringTable.GetString(409037282));
            mRandomNameMiddle.Add(StringTable.GetString(409037207));
            mRandomNameMiddle.Add(StringTable.GetString(409037208));
            mRandomNameMiddle.Add(StringTable.GetString(409037196));
            mRandomNameMiddle.Add(StringTable.GetString(409037233));
            mRandomNameMiddle.Add(StringTable.GetString(409037221));
            mRandomNameMiddle.Add(StringTable.GetString(409037224));
            mRandomNameMiddle.Add(StringTable.GetString(409036870));
            mRandomNameMiddle.Add(StringTable.GetString(409036876));

            mRandomNameFinal.Add(StringTable.GetString(409036913));
            mRandomNameFinal.Add(StringTable.GetString(409036921));
            mRandomNameFinal.Add(StringTable.GetString(409036897));
            mRandomNameFinal.Add(StringTable.GetString(409036905));
            mRandomNameFinal.Add(StringTable.GetString(409036831));
            mRandomNameFinal.Add(StringTable.GetString(409036805));
            mRandomNameFinal.Add(StringTable.GetString(409036811));
            mRandomNameFinal.Add(StringTable.GetString(409036849));
            mRandomNameFinal.Add(StringTable.GetString(409036837));
            mRandomNameFinal.Add(StringTable.GetString(409036842));
            mRandomNameFinal.Add(StringTable.GetString(409037008));
            mRandomNameFinal.Add(StringTable.GetString(409037017));
            mRandomNameFinal.Add(StringTable.GetString(409037006));
            mRandomNameFinal.Add(StringTable.GetString(409037047));
            mRandomNameFinal.Add(StringTable.GetString(409037052));
            mRandomNameFinal.Add(StringTable.GetString(409037026));
            mRandomNameFinal.Add(StringTable.GetString(409036951));
            mRandomNameFinal.Add(StringTable.GetString(409036956));
            mRandomNameFinal.Add(StringTable.GetString(409036933));
            mRandomNameFinal.Add(StringTable.GetString(409036938));
            mRandomNameFinal.Add(StringTable.GetString(409036979));
            mRandomNameFinal.Add(StringTable.GetString(409036984));
            mRandomNameFinal.Add(StringTable.GetString(409036961));
            mRandomNameFinal.Add(StringTable.GetString(409037654));
            mRandomNameFinal.Add(StringTable.GetString(409037663));
            mRandomNameFinal.Add(StringTable.GetString(409037636));
            mRandomNameFinal.Add(StringTable.GetString(409037645));
            mRandomNameFinal.Add(StringTable.GetString(409037682));

        }

        /// <summary>
        /// Joins one random piece from each pool and removes those pieces, so no piece is reused.
        /// Every pool must still hold a piece; the prefix pool allows at most 16 calls.
        /// </summary>
        private string GetRandomPlayerName()
        {
            Random lRand = new Random();

            int lnPrefix = lRand.Next(0, mRandomNamePrefix.Count);
            int lnMiddle = lRand.Next(0, mRandomNameMiddle.Count);
            int lnFinal = lRand.Next(0, mRandomNameFinal.Count);

            string lstrName = mRandomNamePrefix[lnPrefix] + mRandomNameMiddle[lnMiddle] + mRandomNameFinal[lnFinal];

            mRandomNamePrefix.RemoveAt(lnPrefix);
            mRandomNameMiddle.RemoveAt(lnMiddle);
            mRandomNameFinal.RemoveAt(lnFinal);

            return lstrName;
        }

        /// <summary>
        /// Pairs a gamertag with its record for serialization; copying this struct copies the
        /// reference, so copies share the same SaveData.
        /// </summary>
        public struct GamerSaveData
        {
            public SaveData mSaveData;
            public string mGamerTag;
        }

    }
}
