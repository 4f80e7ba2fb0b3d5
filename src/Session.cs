/*
 * Keeps the game's lasting and per-run state in one lazily created Session object, with a
 * PlayerDescriptor per player slot holding ship, weapon, allies and pickups. The first getInstance
 * call builds default structures and then tries to read the binary save file. If that read fails
 * or there is no file, any existing file is copied to a numbered backup and everything is reset to
 * defaults. Save and Load walk the same fields in the same order, hand blocks to Settings,
 * Leaderboard and each PlayerDescriptor, and skip fields that older file versions lack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using UnityEngine;
/// <summary>
/// Per-slot run state; Session keeps one per player slot and writes it to the save file only while
/// a run is in progress.
/// </summary>
public class PlayerDescriptor
{
    public int pNum;
    public ShipDescriptor.SHIP_TYPE selectedShip;
    public WeaponDescriptor.WEAPON_TYPE selectedWeapon;
    /// <summary>
    /// initiallySelectedAllies is the team chosen before the run, currentAllies the ones still
    /// present and deadAllies those removed during play; Reset rebuilds currentAllies from the
    /// first list on restart.
    /// </summary>
    public List<AllyDescriptor.AType> initiallySelectedAllies;
    public List<AllyDescriptor.AType> currentAllies;
    public List<AllyDescriptor.AType> deadAllies;
    public List<PickupDescriptor.PICKUP_TYPE> selectedPickups;
    public PlayerDescriptor(int _pNum, ShipDescriptor.SHIP_TYPE _currentShipType)
    {
        this.pNum = _pNum;
        selectedShip = _currentShipType;
        Debug.Log("Selecting ship " + selectedShip);
        initiallySelectedAllies = new List<AllyDescriptor.AType>();
        currentAllies = new List<AllyDescriptor.AType>();
        deadAllies = new List<AllyDescriptor.AType>();
        selectedPickups = new List<PickupDescriptor.PICKUP_TYPE>();

        // The lists must exist before this call because Reset clears them; with restart false it
        // also empties the initial selection and derives the weapon from the ship.
        Reset(false, false); //Just initialize with default values
    }
    /// <summary>
    /// Writes a count followed by one int per ally; ReadAllyList expects exactly this layout.
    /// </summary>
    private void WriteAllyList(BinaryWriter writer, List<AllyDescriptor.AType> allies)
    {
        writer.Write(allies.Count);
        for (int i=0; i<allies.Count; i++)
        {
            writer.Write((int)allies[i]);
        }
    }
    /// <summary>
    /// The field order here defines the player block of the save file and must match Load: slot
    /// number, ship, weapon, the three ally lists, then the pickups stored as uint.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(pNum);
        
        writer.Write((int)selectedShip);
        writer.Write((int)selectedWeapon);

        WriteAllyList(writer, initiallySelectedAllies);
        WriteAllyList(writer, currentAllies);
        WriteAllyList(writer, deadAllies);

        writer.Write(selectedPickups.Count);
        for (int i=0; i<selectedPickups.Count; i++)
        {
            writer.Write((uint)selectedPickups[i]);
        }
    }
    /// <summary>
    /// Reads the count written by WriteAllyList and appends that many entries to the given list.
    /// </summary>
    private void ReadAllyList(BinaryReader reader, ref List<AllyDescriptor.AType> allies)
    {
        int n = reader.ReadInt32();
        for (int i=0; i<n; i++)
        {
            allies.Add((AllyDescriptor.AType)reader.ReadInt32());
        }
    }
    /// <summary>
    /// Reads fields in exactly the order Save wrote them; pickups are read as uint to match the
    /// uint values written.
    /// </summary>
    public void Load(BinaryReader reader, int saveVer)
    {
        pNum = reader.ReadInt32();
        selectedShip = (ShipDescriptor.SHIP_TYPE)reader.ReadInt32();
        Debug.Log("Selecting ship " + selectedShip);

        selectedWeapon = (WeaponDescriptor.WEAPON_TYPE)reader.ReadInt32();

        ReadAllyList(reader, ref initiallySelectedAllies);
        ReadAllyList(reader, ref currentAllies);
        ReadAllyList(reader, ref deadAllies);

        int n = reader.ReadInt32();
        for (int i = 0; i<n; i++)
        {
            selectedPickups.Add((PickupDescriptor.PICKUP_TYPE)reader.ReadUInt32());
        }
    }
    /// <summary>
    /// Sets the ship and derives its weapon: ship types ordered after BASIC take the default weapon
    /// from ShipDescriptor.GAME_SHIPS, while BASIC and anything ordered before it use
    /// PLAYER_NORMAL.
    /// </summary>
    public void SelectShip(ShipDescriptor.SHIP_TYPE sType)
    {
        Debug.Log("Selecting ship " + sType);
        selectedShip = sType;
        if (sType > ShipDescriptor.SHIP_TYPE.BASIC)
        {
            selectedWeapon = ShipDescriptor.GAME_SHIPS[sType].defaultWeapon;
        }
        else
        {
            selectedWeapon = WeaponDescriptor.WEAPON_TYPE.PLAYER_NORMAL;
        }
    }

    /// <summary>
    /// An index inside the current selection overwrites that slot in both lists; any other index
    /// appends, so choosing slot 3 with only one ally selected places the ally at index 1.
    /// </summary>
    public void SelectAlly(int index, AllyDescriptor.AType allyType)
    {
        if (initiallySelectedAllies.Count > index)
        {
            initiallySelectedAllies[index] = allyType;
            currentAllies[index] = allyType; //Simplification
        }
        else
        {
            initiallySelectedAllies.Add(allyType);
            currentAllies.Add(allyType); //Simplification
        }
        Debug.Log("Selecting ally " + allyType + " Selected Ally amount:" + initiallySelectedAllies.Count);
    }

    /// <summary>
    /// With restart true the chosen team is replayed by rebuilding currentAllies from
    /// initiallySelectedAllies; with restart false the whole selection is dropped. Pickups and dead
    /// allies survive only when restart and easyMode are both true, so Reset(true, true) keeps
    /// earned pickups and the fallen list while Reset(true, false) clears both.
    /// </summary>
    public void Reset(bool restart, bool easyMode)
    {
        // Running SelectShip again resets the weapon to the one derived from the current ship.
        SelectShip(selectedShip);
        if (!easyMode || !restart) { selectedPickups.Clear(); }        
        currentAllies.Clear();
        if (restart)
        {   //Restart the Selected Playset
            for(int i=0; i<initiallySelectedAllies.Count; i++)
            {
                currentAllies.Add(initiallySelectedAllies[i]);
            }
        }
        else
        {
            initiallySelectedAllies.Clear();
        }
        if (!easyMode || !restart) { deadAllies.Clear(); }
    }
    /// <summary>
    /// Leaves deadAllies and the pickups untouched.
    /// </summary>
    public void ClearAllySelection()
    {
        initiallySelectedAllies.Clear();
        currentAllies.Clear();
    }
}

/// <summary>
/// The constructor is private, so the instance is only built through getInstance.
/// </summary>
public class Session
{
    private static Session sessionInstance = null;

    public static readonly string SAVE_FILE_NAME = "session.sav";
    /// <summary>
    /// Computed once, when the type is first used, from Unity's per-user persistent data folder.
    /// </summary>
    public static readonly string SAVE_FILE_PATH = Application.persistentDataPath + "/" + SAVE_FILE_NAME;

    public enum DIFFICULTY_MODE : byte
    {
        EASY = 0,
        NORMAL = 1,
        INSANE = 2
    }

    public Settings settings;
    public Leaderboard leaderboard;
    /// <summary>
    /// Starting values copied into partsToUnlockShip on init and on full reset; the copy loops
    /// assume exactly seven entries.
    /// </summary>
    public static readonly short[] MAX_PARTS_TO_UNLOCK_SHIP = { 0, 0, 0, 5, 10, 15, 15 };
    
    /// <summary>
    /// Version number read from the file header and passed to the Settings, Leaderboard and player
    /// loaders so they can skip fields older files lack.
    /// </summary>
    private int loadedSaveVer;
    private bool skipLoad;

    public Session.DIFFICULTY_MODE difficultyMode;
    public bool gameInProgress;
    public const int MAX_PLAYER_AMOUNT = 2;
    public int levelNum;
    public int currentPlayerAmount;
    public bool showIntro = true;
    public short[] partsToUnlockShip;
    public AllyDescriptor.AllyUnlockStatus[] allyUnlockStatus;
    public short[][] allyProgress;
    public ulong currentScore;          //This is done here since points are cumulative across 2 players
    public ulong comboMeter = 1; //Common points bonus (COMBO!)
    public float comboFill;
    public BulletProgressHolder[] bulletProgresses;
    public PlayerDescriptor[] players;
    public ulong accumulatedUnlockExp;
    public UnlockableDescriptor.UNLOCKABLE_TYPE currentUnlockableType;

    public static string GetFileSavePath()
    {
        return Session.SAVE_FILE_PATH;
    }

    /// <summary>
    /// Every save is written at this version, and the loaders compare the stored number with the
    /// Version thresholds.
    /// </summary>
    private const int CURRENT_SAVE_FILE_VERSION = 5;
    /// <summary>
    /// Thresholds for which fields a file holds; for example, run progress is read only when the
    /// stored version is at least RUN_PROGRESS_SAVE.
    /// </summary>
    public struct Version
    {
        public const int INITIAL                    = 0;
        public const int EXTRA_SETTINGS             = 1;
        public const int EXTRA_ALLIES               = 2;
        public const int SHIP_UNLOCKS               = 3;
        public const int RUN_PROGRESS_SAVE          = 4;
        public const int SKIP_CONVERSATIONS         = 5;
    };
    /// <summary>
    /// Stops Save from running again while a save is underway; isSaving exposes it.
    /// </summary>
    private bool saveInProgress;

    private Session()
    {
        // Because loading happens in the constructor, the first getInstance call performs all file
        // access and language setup.
        PerformLoad();
    }

    public static Session getInstance()
    {
        if (Session.sessionInstance == null)
        {
            Session.sessionInstance = new Session();
        }
        return Session.sessionInstance;
    }

    /// <summary>
    /// English is set before loading so translation tables exist even if Load fails, and Load may
    /// switch to the saved language afterwards. initStructures must run first because Load writes
    /// into the arrays it creates.
    /// </summary>
    private void PerformLoad()
    {
        bool loadingResult;
        TranslationHandler.getInstance().SetLanguage("en");
        initStructures();
        loadingResult = false;
        if (!skipLoad) { loadingResult = Load(); }
        if (!loadingResult)
        {
            TranslationHandler.getInstance().SetLanguage("en");
            // The unreadable or absent file is copied aside before defaults are applied, so the
            // next Save does not overwrite the only copy of the old data.
            makeBackup();
            this.fullReset();
        }
        else { return; }
    }

    public void SetLanguage(string lang)
    {
        TranslationHandler.getInstance().SetLanguage(lang);
    }

    /// <summary>
    /// Saves before exiting so settings and run progress reach the disk.
    /// </summary>
    public static void Quit()
    {
        Session.getInstance().Save();
        Application.Quit();
    }

    /// <summary>
    /// Allocates every array with default contents and replaces any earlier ones; players starts as
    /// nulls, so ResetPlayerData creates fresh descriptors.
    /// </summary>
    public void initStructures()
    {
        // A 9 by 9 matrix of relationship counts between ally types. Save, Load and fullReset use
        // the outer length for both loops, so every row must stay as long as the array itself.
        allyProgress = new short[9][];
        for (int a = 0; a < 9; a++) { allyProgress[a] = new short[9]; }
        players = new PlayerDescriptor[Session.MAX_PLAYER_AMOUNT];
        //Multiple options for type
        allyUnlockStatus = new AllyDescriptor.AllyUnlockStatus[8];
        allyUnlockStatus[(int)AllyDescriptor.AType.PLAYER] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
        // Entries from index 1 onward start LOCKED; getUnlockedAllyAmount also starts counting at
        // index 1.
        for (int i = 1; i < allyUnlockStatus.Length; i++) { allyUnlockStatus[i] = AllyDescriptor.AllyUnlockStatus.LOCKED; }
        partsToUnlockShip = new short[7];
        // Copied element by element so later progress never changes the static starting table.
        for (int i = 0; i < 7; i++) { partsToUnlockShip[i] = MAX_PARTS_TO_UNLOCK_SHIP[i]; }
        bulletProgresses = new BulletProgressHolder[Session.MAX_PLAYER_AMOUNT];
        settings = new Settings();
        leaderboard = new Leaderboard();
        this.ResetPlayerData(false); //Base structure for players
    }

    /// <summary>
    /// Raises an ally's status from its share of phrases heard. Above 0.995 it becomes KNOW_ALL
    /// whatever its current status; from 0.5 it becomes KNOW_MORE only if it was UNLOCKED_BASIC.
    /// With 60 total phrases and 30 recorded, 0.5 upgrades UNLOCKED_BASIC but leaves LOCKED
    /// unchanged.
    /// </summary>
    void checkUnlockAlly(AllyDescriptor.AType ally)
    {
        float unlockPercentage = getCharacterUnlockPercentage(ally);

        if (unlockPercentage > 0.995f)
        {
            allyUnlockStatus[(int)ally] = AllyDescriptor.AllyUnlockStatus.KNOW_ALL;
        }
        else if ((unlockPercentage >= 0.5f) && allyUnlockStatus[(int)ally] == AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC)
        {
            allyUnlockStatus[(int)ally] = AllyDescriptor.AllyUnlockStatus.KNOW_MORE;
        }

    }
    /// <summary>
    /// Increments both directions so the matrix stays symmetric; if a1 equals a2, the same diagonal
    /// cell is incremented twice.
    /// </summary>
    public void advanceAllyRelationships(AllyDescriptor.AType a1, AllyDescriptor.AType a2)
    {
        allyProgress[(int)a1][(int)a2]++;
        allyProgress[(int)a2][(int)a1]++;
        checkUnlockAlly(a1);
        checkUnlockAlly(a2);
    }

    /// <summary>
    /// Existing descriptors are reset in place and keep their ship and selection, while missing
    /// ones are created with the BASIC ship. Bullet progress is replaced for every slot. The player
    /// count falls back to 1, so callers needing more must set it afterwards, as PrepareForGame
    /// does.
    /// </summary>
    public void ResetPlayerData(bool restart=false, bool easyMode=false)
    {
        //This pays no attention to Session Max player amount
        for (int i = 0; i < players.Length; i++)
        {
            if(players[i] == null)
            {
                players[i] = new PlayerDescriptor(i, ShipDescriptor.SHIP_TYPE.BASIC);
            }
            else
            {
                players[i].Reset(restart, easyMode);
            }
            bulletProgresses[i] = new BulletProgressHolder();
        }
        this.currentPlayerAmount = 1;
    }

    /// <summary>
    /// Returns a damage multiplier: base 1, or 1.5 on EASY, plus the pickup bonus for the attacking
    /// ally type, plus 0.25 for any ally type while OXELG_SAMURAI is in the player's current team
    /// at KNOW_MORE or above. On EASY, a PLAYER shot with both bullet damage pickups gives 1.5 +
    /// 0.05 + 0.10 = 1.65.
    /// </summary>
    public float getDamageModifiers(int playerNum, AllyDescriptor.AType allyType)
    {
        float damageMods = 1f;
        if(difficultyMode == Session.DIFFICULTY_MODE.EASY) { damageMods = 1.5f;}
        if(playerNum >= 0 && playerNum <= currentPlayerAmount)
        {
            //Bonuses are now on the Ally Type not the Ship type
            if (allyType == AllyDescriptor.AType.GENTLEMAN_SNAKE)
            {
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_SNAKE_DAMAGE))
                {
                    damageMods += 0.25f;
                }
            }
            else if (allyType== AllyDescriptor.AType.ALLIGATOR_PRIEST)
            {
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_PRIEST_DAMAGE))
                {
                    damageMods += 0.5f;
                }
            }
            else if (allyType == AllyDescriptor.AType.PLAYER)
            {
                // Only the PLAYER type stacks several pickups; all three together add 0.40.
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_BULLET_DAMAGE_I))
                {
                    damageMods += 0.05f;
                }
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_BULLET_DAMAGE_II))
                {
                    damageMods += 0.10f;
                }
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_DAMAGE_MINUS_HP))
                {
                    damageMods += 0.25f;
                }
            }
            else if (allyType == AllyDescriptor.AType.HUMAN_VETERAN)
            {
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.JACK_DAMAGE_BOOST))
                {
                    damageMods += 0.50f;
                }
            }
            else if (allyType == AllyDescriptor.AType.OXELG_SAMURAI)
            {
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.OXELG_DAMAGE_BOOST))
                {
                    damageMods += 0.30f;
                }
            }
            else if (allyType == AllyDescriptor.AType.OWL_BRUTE)
            {
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.OWL_DAMAGE_BOOST))
                {
                    damageMods += 0.25f;
                }
            }
            else if (allyType == AllyDescriptor.AType.UNKILLABLE_GIRL)
            {
                if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.GIRL_DAMAGE_BOOST))
                {
                    damageMods += 0.40f;
                }
            }
        }

        // Status comparisons rely on the unlock statuses being ordered numerically, with higher
        // values meaning more is known.
        if (players[playerNum].currentAllies.Contains(AllyDescriptor.AType.OXELG_SAMURAI) && allyUnlockStatus[(int)AllyDescriptor.AType.OXELG_SAMURAI] >= AllyDescriptor.AllyUnlockStatus.KNOW_MORE)
        {
            damageMods += 0.25f;
        }

        return damageMods;
    }

    /// <summary>
    /// Returns 1.25 once HUMAN_VETERAN reaches KNOW_MORE or beyond, otherwise 1.
    /// </summary>
    public float GetHealBonus()
    {
        float healBonus = 1f;
        if (allyUnlockStatus[(int)AllyDescriptor.AType.HUMAN_VETERAN] >= AllyDescriptor.AllyUnlockStatus.KNOW_MORE)
        {
            healBonus += 0.25f;
        }
        return healBonus;
    }

    //Useful for despawning in level towns
    public void RemoveAlly(int playerNum, AllyDescriptor.AType aType)
    {
        // List.Remove drops only the first matching entry, if there is one.
        players[playerNum].currentAllies.Remove(aType);
        // UNKILLABLE_GIRL at KNOW_MORE or higher is not recorded as dead, so this player's dead
        // list does not keep her marked as in use.
        if(aType == AllyDescriptor.AType.UNKILLABLE_GIRL && allyUnlockStatus[(int)AllyDescriptor.AType.UNKILLABLE_GIRL]>= AllyDescriptor.AllyUnlockStatus.KNOW_MORE)
        {
            return;
        }
        players[playerNum].deadAllies.Add(aType);
    }

    /// <summary>
    /// Duplicates are allowed; HasPickup and the damage checks only test presence, so a second copy
    /// adds nothing there.
    /// </summary>
    public void AddPickUp(int playerNum, PickupDescriptor.PICKUP_TYPE pType)
    {
        players[playerNum].selectedPickups.Add(pType);
    }

    public bool HasPickup(int playerNum, PickupDescriptor.PICKUP_TYPE pType)
    {
        return players[playerNum].selectedPickups.Contains(pType);
    }

    /// <summary>
    /// Clears the run score and combo, resets the players and then clamps the requested count, so a
    /// request for 3 players becomes MAX_PLAYER_AMOUNT, which is 2. gameInProgress is left false,
    /// so Save writes no run data until it is set to true. Always returns true.
    /// </summary>
    public bool PrepareForGame(int numberOfPlayers, int levelNumber, bool restart, bool easyMode)
    {
        this.gameInProgress = false;
        currentScore = 0;
        comboFill = 0.0f;
        comboMeter = 1;
        //Setup the players for the game based on
        this.ResetPlayerData(restart, easyMode);
        // This must follow ResetPlayerData, which sets the count back to 1.
        this.currentPlayerAmount = Math.Min(numberOfPlayers, MAX_PLAYER_AMOUNT);
        this.levelNum = levelNumber;
        return true;
    }

    /// <summary>
    /// Counts entries from index 1 onward whose status is above LOCKED.
    /// </summary>
    public int getUnlockedAllyAmount()
    {
        int alliesUnlocked = 0;
        for(int i=1; i<allyUnlockStatus.Length; i++)
        {
            if(allyUnlockStatus[i] > AllyDescriptor.AllyUnlockStatus.LOCKED)
            {
                alliesUnlocked += 1;
            }
        }
        return alliesUnlocked;
    }

    public bool isAllyUnlocked(AllyDescriptor.AType aType)
    {
        return allyUnlockStatus[(int)aType] > AllyDescriptor.AllyUnlockStatus.LOCKED;
    }
    /// <summary>
    /// Restores starting progress: fresh structures, zeroed relationships, full ship part counts
    /// and no unlock experience, with currentUnlockableType back to NONE.
    /// </summary>
    public void fullReset()
    {
        this.initStructures();
        //Reset the Char Unlocks:
        for (int i = 0; i < allyProgress.Length; i++)
        {
            for (int y = 0; y < allyProgress.Length; y++)
            {
                allyProgress[i][y] = 0; //Reset to default value
            }
        }

        //Reset Ship Unlocks
        for (int u = 0; u < 7; u++)
        {
            this.partsToUnlockShip[u] = MAX_PARTS_TO_UNLOCK_SHIP[u];
        }

        //Reset accumulated unlock things
        accumulatedUnlockExp = 0u;
        currentUnlockableType = UnlockableDescriptor.UNLOCKABLE_TYPE.NONE;
    }

    /// <summary>
    /// Writes the whole session in a fixed order that Load mirrors: version, language, settings, 8
    /// unlock statuses as shorts, the 9 by 9 progress matrix, 7 ship part counts, the difficulty
    /// byte, unlock experience, the unlockable byte, the leaderboard, the in-progress flag and, if
    /// that flag is set, run data with one block per active player. Any change here needs the
    /// matching read in Load.
    /// </summary>
    public void Save()
    {
        // A call made while another save is running returns at once without writing.
        if (this.saveInProgress)
        {
            return;
        }
        this.saveInProgress = true;
        try
        {
            // Keeps the previous file under the same path plus .old, overwriting any older copy.
            // If the copy fails, for instance on the first save when no file exists yet, only a
            // log line is written and the save continues.
            File.Copy(Session.GetFileSavePath(), Session.GetFileSavePath() + ".old", true);
        }
        catch (System.Exception)
        {
            Debug.Log("Could not make file backup to path: " + Session.GetFileSavePath() + ".old");
        }

        try
        {
            //Save Version
            using BinaryWriter tSaver = new BinaryWriter(new FileStream(Session.GetFileSavePath(), FileMode.Create), Encoding.UTF8);
            tSaver.Write(Session.CURRENT_SAVE_FILE_VERSION);

            // BinaryWriter writes the string with a length prefix, which ReadString in Load
            // expects.
            tSaver.Write(TranslationHandler.getInstance().language);

            settings.Save(tSaver);
            for (int a = 0; a < this.allyUnlockStatus.Length; a++)
            {
                tSaver.Write((short)this.allyUnlockStatus[a]);
            }
            for (int a = 0; a < this.allyProgress.Length; a++)
            {
                for (int l = 0; l < this.allyProgress.Length; l++)
                {
                    tSaver.Write(this.allyProgress[a][l]);
                }
            }

            for (int a = 0; a < this.partsToUnlockShip.Length; a++)
            {
                tSaver.Write(this.partsToUnlockShip[a]);
            }

            tSaver.Write((byte)this.difficultyMode);
            tSaver.Write(accumulatedUnlockExp);
            tSaver.Write((byte)currentUnlockableType);

            leaderboard.Save(tSaver);

            // The flag is always written; the run fields follow only when it is true.
            tSaver.Write(gameInProgress);
            //Save Current Game Progress
            if (gameInProgress)
            {
                tSaver.Write(currentPlayerAmount);
                tSaver.Write(levelNum);
                tSaver.Write(currentScore);
                tSaver.Write(comboMeter);
                tSaver.Write(comboFill);
                // Only the active players are written, and Load reads back the same stored count.
                for(int i = 0; i<currentPlayerAmount; i++)
                {
                    players[i].Save(tSaver);
                }
            }
            tSaver.Close();
            this.saveInProgress = false;
        }
        catch (System.Exception e)
        {
            // A write error is only logged; the flag is cleared so later saves can run.
            Debug.Log(e);
            this.saveInProgress = false;
        }

    }

    /// <summary>
    /// Copies the current save to the first unused numbered name, such as session.sav1.bak, or
    /// session.sav2.bak if that already exists, so earlier backups are kept.
    /// </summary>
    private void makeBackup()
    {
        if (this.hasSaveFile())
        {
            int backupNum = 1;
            string fileNameBase = Session.GetFileSavePath();
            string fileExtension = ".bak";
            while (System.IO.File.Exists(fileNameBase + backupNum.ToString() + fileExtension))
                ++backupNum;
            //Return New File Name
            System.IO.File.Copy(Session.GetFileSavePath(), Session.GetFileSavePath() + backupNum.ToString() + fileExtension);
        }
    }

    public bool isSaving()
    {
        return this.saveInProgress;
    }

    /// <summary>
    /// Returns true only when a save file exists and is read without an exception; any failure
    /// returns false, and PerformLoad then resets to defaults.
    /// </summary>
    private bool Load()
    {
        try
        {
            if (hasSaveFile())
            {
                using BinaryReader tLoader = new BinaryReader(new FileStream(Session.GetFileSavePath(), FileMode.Open));
                // This header version decides which of the fields below are present.
                this.loadedSaveVer = tLoader.ReadInt32();
                string languageOld = tLoader.ReadString();
                settings.Load(tLoader, this.loadedSaveVer);
                for (int a = 0; a < this.allyUnlockStatus.Length; a++)
                {
                    // Files older than EXTRA_ALLIES hold only four statuses; the later slots are
                    // set LOCKED without reading anything.
                    if (this.loadedSaveVer < Session.Version.EXTRA_ALLIES && a > 3)
                    {
                        this.allyUnlockStatus[a] = AllyDescriptor.AllyUnlockStatus.LOCKED;
                    }
                    else
                    {
                        this.allyUnlockStatus[a] = (AllyDescriptor.AllyUnlockStatus)tLoader.ReadInt16();
                    }
                }
                for (int a = 0; a < this.allyProgress.Length; a++)
                {
                    for (int l = 0; l < this.allyProgress.Length; l++)
                    {
                        // Older files hold only the top-left 5 by 5 block of the matrix, read row
                        // by row; cells outside it are zeroed and consume no bytes.
                        if (this.loadedSaveVer < Session.Version.EXTRA_ALLIES)
                        {
                            if (a > 4 || l > 4)
                            {
                                this.allyProgress[a][l] = 0;
                                continue; //Reset the progress not unlocked
                            }
                        }
                        this.allyProgress[a][l] = tLoader.ReadInt16();
                    }
                }
                // Older files keep the default part counts set by initStructures.
                if (this.loadedSaveVer >= Session.Version.SHIP_UNLOCKS)
                {
                    for (int a = 0; a < this.partsToUnlockShip.Length; a++)
                    {
                        this.partsToUnlockShip[a] = tLoader.ReadInt16();
                    }
                }

                this.difficultyMode = (Session.DIFFICULTY_MODE)tLoader.ReadByte();
                this.accumulatedUnlockExp = tLoader.ReadUInt64();
                this.currentUnlockableType = (UnlockableDescriptor.UNLOCKABLE_TYPE)tLoader.ReadByte();

                leaderboard.Load(tLoader, this.loadedSaveVer);

                // Run progress exists only from RUN_PROGRESS_SAVE on; older files always load with
                // no run in progress.
                if (this.loadedSaveVer >= Session.Version.RUN_PROGRESS_SAVE)
                {
                    gameInProgress = tLoader.ReadBoolean();
                    if (gameInProgress)
                    {
                        currentPlayerAmount = tLoader.ReadInt32();
                        levelNum = tLoader.ReadInt32();
                        currentScore = tLoader.ReadUInt64();
                        comboMeter = tLoader.ReadUInt64();
                        comboFill = tLoader.ReadSingle();
                        // The player slots come from initStructures, so a stored count above
                        // MAX_PLAYER_AMOUNT throws here and the whole load is treated as failed.
                        for (int i = 0; i < this.currentPlayerAmount; i++)
                        {
                            players[i].Load(tLoader, this.loadedSaveVer);
                        }
                    }
                }
                else
                {
                    this.gameInProgress = false;
                }

                tLoader.Close();

                // An empty stored language falls back to English, and only English and Russian are
                // applied; any other code leaves the language set in PerformLoad.
                if (string.IsNullOrEmpty(languageOld)) { languageOld = "en"; }
                if (languageOld == "en" || languageOld == "ru")
                {
                    TranslationHandler.getInstance().SetLanguage(languageOld);
                }


                return true;
            }
        }
        catch (Exception e)
        {
            Debug.Log("Game loading error!" + e.Message + "\n" + e.StackTrace);
            Debug.Log(e.Message);
        }
        return false;
    }

    private bool hasSaveFile()
    {
        return File.Exists(SAVE_FILE_PATH);
    }

    /// <summary>
    /// Adds experience toward the current unlockable while any remain. Going strictly past the
    /// threshold advances one type and discards the surplus: with 900 stored, a score of 200 and a
    /// threshold of 1000, the total of 1100 exceeds it, the type advances and experience drops to
    /// 0. Once the type reaches UNLOCKABLE_AMOUNT, experience stays at 0.
    /// </summary>
    public void AddToUnlockScore(ulong score)
    {
        if (currentUnlockableType < UnlockableDescriptor.UNLOCKABLE_TYPE.UNLOCKABLE_AMOUNT)
        {
            accumulatedUnlockExp += score;
            Debug.Log("Accumulating exp: " + accumulatedUnlockExp);
            Debug.Log("Expected Exp: " + UnlockableDescriptor.getNextUnlockableExp(currentUnlockableType));
            if (accumulatedUnlockExp > UnlockableDescriptor.getNextUnlockableExp(currentUnlockableType))
            {
                currentUnlockableType += 1; //For now accumulates one goal per run
                Debug.Log("Unlock achieved:" + currentUnlockableType);
                accumulatedUnlockExp = 0u;
            }
        }
        else
        {
            accumulatedUnlockExp = 0u;
        }
    }

    /// <summary>
    /// Records the run under player 0's ship name whatever the player count, then credits the same
    /// score to unlock experience.
    /// </summary>
    public void WriteDownScore()
    {
        Debug.Log("Writing Down Score: " + currentScore);
        leaderboard.Add(ShipDescriptor.GAME_SHIPS[players[0].selectedShip].name, currentScore);
        Debug.Log("Written Down Score:" + currentScore);
        AddToUnlockScore(this.currentScore);
    }

    public bool isAllyInTeam(AllyDescriptor.AType aType)
    {
        // A count of 1 checks player 0 only; any other count checks both slots.
        if(this.currentPlayerAmount == 1)
        {
            return players[0].currentAllies.Contains(aType);
        }
        else
        {
            return (players[0].currentAllies.Contains(aType) || players[1].currentAllies.Contains(aType));
        }
    }

    //Use this to check if the Character is being used by ANYONE
    public bool isAllyInUse(AllyDescriptor.AType aType)
    {
        // Dead allies count as in use, so an ally lost during this run cannot be chosen by either
        // player.
        if(this.currentPlayerAmount == 1)
        {
            return (players[0].deadAllies.Contains(aType) || players[0].currentAllies.Contains(aType));
        }
        else
        {
            return (players[0].deadAllies.Contains(aType) || players[1].deadAllies.Contains(aType)
                     || players[0].currentAllies.Contains(aType) || players[1].currentAllies.Contains(aType));
        }
    }

    public bool isShipinUse(ShipDescriptor.SHIP_TYPE sType)
    {
        // Uses the same player-count rule as isAllyInTeam.
        if (this.currentPlayerAmount == 1)
        {
            return players[0].selectedShip == sType;
        }
        else
        {
            return (players[0].selectedShip == sType || players[1].selectedShip == sType);
        }
    }

    /// <summary>
    /// Divides the sum of this ally's row of relationship counts by its total phrase count from
    /// ConversationManager. With a total of 0, float division gives infinity when there is
    /// progress, which reaches KNOW_ALL, or NaN when there is none, which matches neither threshold
    /// in checkUnlockAlly.
    /// </summary>
    public float getCharacterUnlockPercentage(AllyDescriptor.AType ally)
    {
        int allyPhraseAmount = ConversationManager.getInstance().getCharacterTotalPhraseAmount(ally);

        int characterProgress = 0;
        for (int i = 0; i < this.allyProgress[(int)ally].Length; i++)
        {
            characterProgress += this.allyProgress[(int)ally][i];
        }

        return (float)characterProgress / allyPhraseAmount;
    }
}
