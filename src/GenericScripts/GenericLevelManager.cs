/*
 * Holds per-level spawn settings and turns them, with the difficulty mode and ally state read from
 * Session, into wave counts, spawn delays and unit limits for derived level managers. Init must
 * run before the delay getters, because they read session; getSmallUnitAmountLimit runs Init
 * itself when session is still null. Start tints the camera background and enables the parallax
 * layer.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericLevelManager: MonoBehaviour {
    public ParallaxBackground activeParallax;
    public Color bgColor;
    public GameObject bossPrefab;

    [HideInInspector]
    public GameObject spawnedBossReference;

    public MasterLevelManager masterLevelManager;
    public LevelEvents eventManager;
    protected Session session;
    /// <summary>
    /// Elapsed-time accumulators; BaseLevel2Manager advances them by frame time and zeroes them
    /// when it spawns.
    /// </summary>
    protected float lastMajorSpawn = 0;
    protected float lastMinorSpawn = 0;


    public bool avoidAutoLoad;
    public int levelWaveAmount;
    [HideInInspector]
    public int wavesLeft;
    [HideInInspector]
    public bool bossSpawned = false;
    public float minorSpawnDelay = 3f;
    public float majorSpawnDelay = 12f;
    public float normalModeSlowdown = 2f;


    protected void Start() {
        EffectDirector.activeDirector.camera.GetComponent<Camera>().backgroundColor = bgColor;
        activeParallax.gameObject.SetActive(true);
    }

    void Update() {


    }

    /// <summary>
    /// Wave budget is levelWaveAmount, plus one on NORMAL or INSANE, plus one more when OWL_BRUTE
    /// is fully known and in the team; e.g. 10 on INSANE with that ally gives 12.
    /// </summary>
    protected virtual void Init() {
        session = Session.getInstance();

        wavesLeft = this.levelWaveAmount;
        if (session.difficultyMode == Session.DIFFICULTY_MODE.NORMAL) {
            this.wavesLeft += 1;
        } else if (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) {
            this.wavesLeft += 1;
        }
        if (Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.KNOW_ALL && Session.getInstance().isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE)) {
            this.wavesLeft += 1;
        }
    }

    public bool canSpawnStrongEnemies() {
        return wavesLeft > 0 && masterLevelManager.canSpawnStrongEnemies();
    }

    /// <summary>
    /// Example: base 3 on NORMAL with slowdown 2 and no unlocked allies gives 3 * 2 * 2 = 12; on
    /// INSANE with allies it stays 3.
    /// </summary>
    public float getMinorSpawnDelay() {
        return (minorSpawnDelay) * (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 1 : normalModeSlowdown) * (session.getUnlockedAllyAmount() == 0 ? 2 : 1);
    }

    public float getMajorSpawnDelay() {
        return majorSpawnDelay * (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 1 : normalModeSlowdown);
    }

    public int getSmallUnitAmountLimit() {
        if (session == null) {
			Init();
			Debug.Log("Session was not initialized properly, current wave amount: " + wavesLeft);
		}

        if (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) {
            return 8;
        } else if (session.difficultyMode == Session.DIFFICULTY_MODE.NORMAL) {
            return 4;
        } else {
            return 1;
        }
    }


    /// <summary>
    /// Conversations wait until no big unit and at most one small unit remain.
    /// </summary>
    public bool canStartConversation() {
        return masterLevelManager.bigUnits <= 0 && masterLevelManager.smallUnits < 2;
    }
}
