/*
 * Runs one level of the scene. A first tap starts it, ChoosingDifficulty colours the scene and
 * activates a single or double obstacle layout for the current level, and Update raises the
 * current stage's rod, spins it and the obstacles, and lowers it one step each time
 * MoveNextPlatform is called. ChangeStages, called from outside, recolours the bottles that are
 * still visible and turns the Stages object half a turn so the second rod comes into play. State
 * is shared through GameManager.Instance, whose flags (reward, rewardedFailed, LevelFinished,
 * obstaclesTriggered and others) are polled each frame here. A level ends in GameEnd with the pass
 * screen or in CancelFunction with the fail screen, and RestartGame resets the shared state and
 * reloads the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;

/// <summary>
/// Scene component that relies on GameManager.Instance and ShowAds.Instance already existing when
/// Start and Update run, since it reads and writes them without null checks.
/// </summary>
public class GameScript : MonoBehaviour {

    public GameObject FireBtn, restartBtn, blackOverlay, guideText;
    public GameObject LevelCountText, LevelNumberText, MainLevelText;
    public GameObject BestScoreText, BestCountText;
    public GameObject LevelPassText, LevelFailText;
    public GameObject NextLevelBtn;
    public GameObject PercentageText;
    public GameObject MainScoreText;
    public GameObject BossPin, BossPin1;
    public GameObject continueBtn, cancelBtn;
    /// <summary>
    /// Degrees per second the active obstacle turns about y; the sign sets the direction. Double
    /// obstacles use it with opposite signs on their two children. SetRandomRotations replaces it
    /// every ChangeDelay seconds.
    /// </summary>
    float RotationSpeed = 50f;
    public Transform Gun;
    /// <summary>
    /// True while the rod should rise. StartRodAnim sets it one second after StartGame, and Update
    /// clears it once the rod reaches height 4.21.
    /// </summary>
    bool showRodAnim;
    public GameObject Launcher;
    public GameObject RateMenu;
    public GameObject Stages;
    public Image bg;
    public Image ChanceTime;
    public GameObject bottleBreakParticles;
    public Material mainPlatformMat, PlatformMat, PoleMat;
    /// <summary>
    /// rod is indexed by GameManager.Instance.stageCount, so index 0 is the first stage and index 1
    /// the second. The arrays ending in 1 hold the second-stage obstacle at the same index as the
    /// first-stage one, so each must be at least as long as its partner.
    /// </summary>
    public GameObject[] rod, SingleObstacles, DoubleObstacles, SingleObstacles1, DoubleObstacles1;
    /// <summary>
    /// The background, main platform, platform and pole arrays share one colour index, which runs 0
    /// to 9 above level 20, so each needs at least ten entries. PinColors is read with the same
    /// index as PinMaterials, so colour n matches material n.
    /// </summary>
    public Color[] PinColors, backgroundColors, mainPlatformColors, platformColors, poleColors;
    /// <summary>
    /// Height the rod drops for each ordinary platform and for the last platform of a stage;
    /// MovingToNextPlatform chooses between them.
    /// </summary>
    public float normalBottleDifference = 1.44f, bossBottleDifference = 1.44f;
    public Material[] particleMats;
    public Material[] PinMaterials;
    public Material[] LauncherMaterials;

    /// <summary>
    /// Seconds between obstacle speed changes. ChangeTime holds the Time.time of the next change
    /// and starts at zero, so the first moving frame picks a speed at once.
    /// </summary>
    float ChangeDelay = 15f;
    float ChangeTime;
    /// <summary>
    /// Three speeds in each direction; a negative value turns the obstacle the other way.
    /// </summary>
    float[] RotSpeeds = new float[] { -50, -35, -20, 20, 35, 50 };

    /// <summary>
    /// Filled once in Start. Bottles created later are not recoloured by ChoosingDifficulty or
    /// ChangeStages.
    /// </summary>
    GameObject[] allBottles;

    /// <summary>
    /// isGameStarted makes GameStarted run once per rising rod. isPlatformPositionChanged limits
    /// each drop to a single TrueAllowVariable call.
    /// </summary>
    bool isGameStarted, isPlatformPositionChanged;

    /// <summary>
    /// While changingPlatformPosition is true, Update lowers the rod toward positionFactor. That
    /// field first holds a drop distance and is then overwritten with the target height by
    /// ChangePlatformPosition.
    /// </summary>
    bool changingPlatformPosition;
    float positionFactor;

    /// <summary>
    /// PinMat colours the first-stage bottles and the first boss pin. PinMat1 colours the second
    /// boss pin and, after ChangeStages, the remaining bottles.
    /// </summary>
    Material PinMat,PinMat1;
    /// <summary>
    /// Index into PinColors used for particle colour in the second stage; it is two ahead of the
    /// first-stage pin colour, wrapping past 15, and matches PinMat1.
    /// </summary>
    int myPinColor;
    GameObject singleObstacle,singleObstacle1, doubleObstacle, doubleObstacle1,do1, do1_1, do2, do2_1;
    /// <summary>
    /// Index into the single or double obstacle arrays, set per level in ChoosingDifficulty.
    /// </summary>
    int randomObstacle;
    bool secondChance;
    /// <summary>
    /// Once ChoosingDifficulty has run, exactly one of these is true for any level of 1 or more.
    /// They select which obstacle fields Update rotates and MovingToNextPlatform lowers.
    /// </summary>
    bool isSingle, isDouble;

    void Start() {
        // Lets the first tap in Update call StartGame; GameStarted clears it again once the rod is
        // up.
        GameManager.Instance.GameStarted = true;
        GameAnalytics.Initialize();
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start,"game");
        // Clears any second-chance countdown carried over from the previous scene load.
        GameManager.Instance.secondChance = false;

        //Initializing Number of Levels
        if (!PlayerPrefs.HasKey("LevelCount"))
        {
            PlayerPrefs.SetInt("LevelCount", 1);
        }

        if(PlayerPrefs.HasKey("LevelCount"))
        {
            GameManager.Instance.LevelCount = PlayerPrefs.GetInt("LevelCount");
        }

        // IsRated stays 0 until RateNow stores 1, and the rating prompt in GameEndAction only
        // appears while it is below 1.
        if(!PlayerPrefs.HasKey("IsRated"))
        {
            PlayerPrefs.SetInt("IsRated", 0);
        }
        LevelCountText.GetComponent<Text>().text = GameManager.Instance.LevelCount.ToString();
        LevelNumberText.GetComponent<Text>().text = GameManager.Instance.LevelCount.ToString();
        // The high score is written elsewhere; when none is saved, 0 is shown.
        BestCountText.GetComponent<Text>().text = PlayerPrefs.GetInt("HighScore",0).ToString();

        // Collects every object tagged bottle at scene load. These references drive recolouring
        // for the whole level.
        allBottles = GameObject.FindGameObjectsWithTag("bottle");
        
        foreach (GameObject g in allBottles)
        {
            // Each bottle gets its own break particle child at its local origin, tilted -90
            // degrees on x. Its colour comes from the shared particleMats, which
            // ChoosingDifficulty and ChangeStages tint.
            GameObject particle = Instantiate(bottleBreakParticles, g.transform);
            particle.transform.localPosition = Vector3.zero; particle.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        }
    }

    /// <summary>
    /// Called once from Update on the first tap. It hides the start screen text and overlay, builds
    /// the level, then starts the rod rising one second later.
    /// </summary>
    void StartGame()
    {
        BestScoreText.SetActive(false);
        BestCountText.SetActive(false);
        MainLevelText.SetActive(false);
        LevelNumberText.SetActive(false);
        guideText.SetActive(false);
        blackOverlay.SetActive(false);
        ChoosingDifficulty();
        // The launcher skin is random on each start, including restarts, and does not depend on
        // the level.
        Launcher.GetComponent<MeshRenderer>().material = LauncherMaterials[UnityEngine.Random.Range(0, LauncherMaterials.Length)];
        Invoke("StartRodAnim", 1f);
    }

    /// <summary>
    /// Sets colours, pin materials and the obstacle layout for the current level. Levels 1 to 7, 18
    /// and 19 use a fixed single obstacle, 11 to 16 a fixed single, 8 to 10, 17 and 20 a fixed
    /// double, and above 20 the choice is random. These branches are separate if blocks, but their
    /// ranges do not overlap, so only one applies.
    /// </summary>
    void ChoosingDifficulty()
    {
        //For Single Obstacle.
        if (GameManager.Instance.LevelCount <= 7 || GameManager.Instance.LevelCount == 18 || GameManager.Instance.LevelCount == 19)
        {
            // Fixed single-obstacle levels. Each case picks an obstacle index, a scene colour
            // index and a pin material pair, then paints the boss pins, particles and bottles to
            // match.
            isSingle = true; isDouble = false;
            switch (GameManager.Instance.LevelCount)
            {
                case 1:
                    randomObstacle = 0;
                    // mainPlatformMat, PlatformMat and PoleMat are shared material assets, so
                    // setting their colour changes every renderer that uses them.
                    bg.color = backgroundColors[0];
                    mainPlatformMat.color = mainPlatformColors[0];
                    PlatformMat.color = platformColors[0];
                    PoleMat.color = poleColors[0];
                    // The second-stage material is two places ahead of the first, and myPinColor
                    // names the same index so particles match it after ChangeStages. For example,
                    // level 1 uses materials 0 and 2 and myPinColor 2.
                    PinMat = PinMaterials[0]; PinMat1 = PinMaterials[2];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 2;
                    // All break particle materials take the first-stage pin colour so bottles
                    // burst in the colour they are painted.
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[0]; 
                    }
                    
                    // Every bottle, visible or not, starts the level in the first-stage material.
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 2:
                    randomObstacle = 3;
                    bg.color = backgroundColors[1];
                    mainPlatformMat.color = mainPlatformColors[1];
                    PlatformMat.color = platformColors[1];
                    PoleMat.color = poleColors[1];
                    PinMat = PinMaterials[1]; PinMat1 = PinMaterials[3];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 3;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[1]; 
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 3:
                    randomObstacle = 9;
                    bg.color = backgroundColors[2];
                    mainPlatformMat.color = mainPlatformColors[2];
                    PlatformMat.color = platformColors[2];
                    PoleMat.color = poleColors[2];
                    PinMat = PinMaterials[2]; PinMat1 = PinMaterials[4];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 4;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[2];
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 4:
                    randomObstacle = 1;
                    bg.color = backgroundColors[3];
                    mainPlatformMat.color = mainPlatformColors[3];
                    PlatformMat.color = platformColors[3];
                    PoleMat.color = poleColors[3];
                    PinMat = PinMaterials[3]; PinMat1 = PinMaterials[5];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 5;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[3]; 
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 5:
                    randomObstacle = 4;
                    bg.color = backgroundColors[4];
                    mainPlatformMat.color = mainPlatformColors[4];
                    PlatformMat.color = platformColors[4];
                    PoleMat.color = poleColors[4];
                    PinMat = PinMaterials[4]; PinMat1 = PinMaterials[6];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 6;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[4];
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 6:
                    randomObstacle = 10;
                    bg.color = backgroundColors[5];
                    mainPlatformMat.color = mainPlatformColors[5];
                    PlatformMat.color = platformColors[5];
                    PoleMat.color = poleColors[5];
                    PinMat = PinMaterials[5]; PinMat1 = PinMaterials[7];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 7;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[5]; 
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 7:
                    randomObstacle = 12;
                    bg.color = backgroundColors[6];
                    mainPlatformMat.color = mainPlatformColors[6];
                    PlatformMat.color = platformColors[6];
                    PoleMat.color = poleColors[6];
                    PinMat = PinMaterials[6]; PinMat1 = PinMaterials[8];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 8;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[6];
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 18:
                    randomObstacle = 13;
                    bg.color = backgroundColors[7];
                    mainPlatformMat.color = mainPlatformColors[7];
                    PlatformMat.color = platformColors[7];
                    PoleMat.color = poleColors[7];
                    PinMat = PinMaterials[7]; PinMat1 = PinMaterials[9];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 9;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[7];
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 19:
                    randomObstacle = 14;
                    bg.color = backgroundColors[8];
                    mainPlatformMat.color = mainPlatformColors[8];
                    PlatformMat.color = platformColors[8];
                    PoleMat.color = poleColors[8];
                    PinMat = PinMaterials[8]; PinMat1 = PinMaterials[10];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 10;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[8];
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                default:
                    break;
            }
            // Runs after the switch even if no case matched, using whatever randomObstacle holds.
            ActivateSingleObstacle();
        }
        // Second block of fixed single-obstacle levels. Scene colour indices restart at 0 from
        // level 12, while pin materials continue from 9.
        if(GameManager.Instance.LevelCount >= 11 && GameManager.Instance.LevelCount <= 16)
        {
            isSingle = true; isDouble = false;
            switch (GameManager.Instance.LevelCount)
            {
                case 11:
                    randomObstacle = 7;
                    bg.color = backgroundColors[9];
                    mainPlatformMat.color = mainPlatformColors[9];
                    PlatformMat.color = platformColors[9];
                    PoleMat.color = poleColors[9];
                    PinMat = PinMaterials[9]; PinMat1 = PinMaterials[11];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 11;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[9]; 
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 12:
                    randomObstacle = 2;
                    bg.color = backgroundColors[0];
                    mainPlatformMat.color = mainPlatformColors[0];
                    PlatformMat.color = platformColors[0];
                    PoleMat.color = poleColors[0];
                    PinMat = PinMaterials[10]; PinMat1 = PinMaterials[12];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 12;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[10]; 
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 13:
                    randomObstacle = 5;
                    bg.color = backgroundColors[1];
                    mainPlatformMat.color = mainPlatformColors[1];
                    PlatformMat.color = platformColors[1];
                    PoleMat.color = poleColors[1];
                    PinMat = PinMaterials[11]; PinMat1 = PinMaterials[13];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 13;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[11]; 
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 14:
                    randomObstacle = 6;
                    bg.color = backgroundColors[2];
                    mainPlatformMat.color = mainPlatformColors[2];
                    PlatformMat.color = platformColors[2];
                    PoleMat.color = poleColors[2];
                    PinMat = PinMaterials[12]; PinMat1 = PinMaterials[14];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 14;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[12]; 
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 15:
                    randomObstacle = 8;
                    bg.color = backgroundColors[3];
                    mainPlatformMat.color = mainPlatformColors[3];
                    PlatformMat.color = platformColors[3];
                    PoleMat.color = poleColors[3];
                    PinMat = PinMaterials[13]; PinMat1 = PinMaterials[15];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 15;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[13];
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 16:
                    randomObstacle = 11;
                    bg.color = backgroundColors[4];
                    mainPlatformMat.color = mainPlatformColors[4];
                    PlatformMat.color = platformColors[4];
                    PoleMat.color = poleColors[4];
                    // Pin indices wrap here: material 14 pairs with material 0 and myPinColor 0,
                    // which keeps the two-ahead step within the sixteen materials.
                    PinMat = PinMaterials[14]; PinMat1 = PinMaterials[0];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 0;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[14];
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                default:
                    Debug.Log(GameManager.Instance.LevelCount);
                    break;
            }
            ActivateSingleObstacle();
        }
        //-----------------------------------

        //For Double Obstacle.
        ////////////////levels 8 to 10
        if (GameManager.Instance.LevelCount >= 8 && GameManager.Instance.LevelCount <= 10)
        {
            // Fixed double-obstacle levels. randomObstacle now indexes DoubleObstacles and
            // DoubleObstacles1.
            isSingle = false; isDouble = true;
            switch (GameManager.Instance.LevelCount)
            {
                case 8:
                    randomObstacle = 2;
                    bg.color = backgroundColors[5];
                    mainPlatformMat.color = mainPlatformColors[5];
                    PlatformMat.color = platformColors[5];
                    PoleMat.color = poleColors[5];
                    PinMat = PinMaterials[15]; PinMat1 = PinMaterials[1];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 1;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[15];
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 9:
                    randomObstacle = 0;
                    bg.color = backgroundColors[6];
                    mainPlatformMat.color = mainPlatformColors[6];
                    PlatformMat.color = platformColors[6];
                    PoleMat.color = poleColors[6];
                    PinMat = PinMaterials[0]; PinMat1 = PinMaterials[2];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 2;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[0];
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                case 10:
                    randomObstacle = 1;
                    bg.color = backgroundColors[7];
                    mainPlatformMat.color = mainPlatformColors[7];
                    PlatformMat.color = platformColors[7];
                    PoleMat.color = poleColors[7];
                    PinMat = PinMaterials[1]; PinMat1 = PinMaterials[3];
                    BossPin.GetComponent<MeshRenderer>().material = PinMat;
                    BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                    myPinColor = 3;
                    foreach (Material m in particleMats)
                    {
                        m.color = PinColors[1];
                    }
                    foreach (GameObject g in allBottles)
                    {
                        g.GetComponent<MeshRenderer>().material = PinMat;
                    }
                    break;
                default:
                    Debug.Log(GameManager.Instance.LevelCount);
                    break;
            }
            ActivateDoubleObstacle();
        }
        ///////levels 17 and 20

        if (GameManager.Instance.LevelCount == 17 || GameManager.Instance.LevelCount == 20)
        {
            isSingle = false; isDouble = true;
            // Levels 17 and 20 are the last fixed double layouts; everything above 20 is generated
            // below.
            if(GameManager.Instance.LevelCount == 17)
            {
                randomObstacle = 4;
                bg.color = backgroundColors[8];
                mainPlatformMat.color = mainPlatformColors[8];
                PlatformMat.color = platformColors[8];
                PoleMat.color = poleColors[8];
                PinMat = PinMaterials[2]; PinMat1 = PinMaterials[4];
                myPinColor = 4;
                BossPin.GetComponent<MeshRenderer>().material = PinMat;
                BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                foreach (Material m in particleMats)
                {
                    m.color = PinColors[2];
                }
                foreach (GameObject g in allBottles)
                {
                    g.GetComponent<MeshRenderer>().material = PinMat;
                }
            }
            else if(GameManager.Instance.LevelCount == 20)
            {
                randomObstacle = 3;
                bg.color = backgroundColors[9];
                mainPlatformMat.color = mainPlatformColors[9];
                PlatformMat.color = platformColors[9];
                PoleMat.color = poleColors[9];
                PinMat = PinMaterials[3]; PinMat1 = PinMaterials[5];
                myPinColor = 5;
                BossPin.GetComponent<MeshRenderer>().material = PinMat;
                BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
                foreach (Material m in particleMats)
                {
                    m.color = PinColors[3];
                }
                foreach (GameObject g in allBottles)
                {
                    g.GetComponent<MeshRenderer>().material = PinMat;
                }
            }
            ActivateDoubleObstacle();
        }


        // Random levels. The difficulty, colour and pin choices are stored in GameManager so a
        // restart of the same level rebuilds the same look and type.
        if (GameManager.Instance.LevelCount > 20)
        {

            int randNum = 0, curBack = 0, curPin = 0;
            // isRestarting is set by RestartGame(true), so a retry reuses the stored values and a
            // new level draws fresh ones.
            if (!GameManager.Instance.isRestarting)
            {
                // Integer Random.Range excludes the upper bound, so randNum is 0 for single or 1
                // for double.
                randNum = UnityEngine.Random.Range(0, 2);
                // Scene colour index 0 to 9 inclusive.
                curBack = UnityEngine.Random.Range(0, 10);
                curPin = UnityEngine.Random.Range(0, PinColors.Length);
                GameManager.Instance.prevDifficulty = randNum;
                GameManager.Instance.prevColor = curBack;
                GameManager.Instance.prevPinColor = curPin;
            }
            else
            {
                // The obstacle index is not stored, so a restart keeps the type and colours but
                // may pick a different layout.
                randNum = GameManager.Instance.prevDifficulty;
                curBack = GameManager.Instance.prevColor;
                curPin = GameManager.Instance.prevPinColor;
            }

            // One index colours the background and all three platform materials together.
            bg.color = backgroundColors[curBack];
            mainPlatformMat.color = mainPlatformColors[curBack];
            PlatformMat.color = platformColors[curBack];
            PoleMat.color = poleColors[curBack];
            PinMat = PinMaterials[curPin];
            // The second-stage material is two ahead of curPin, wrapping past 15. For example,
            // curPin 14 gives PinMat1 = material 0 and myPinColor 0, and curPin 3 gives material 5
            // and myPinColor 5.
            if (curPin == 0)
            {
                PinMat1 = PinMaterials[2]; myPinColor = 2;
            }
            else if (curPin == 1)
            {
                PinMat1 = PinMaterials[3]; myPinColor = 3;
            }
            else if (curPin == 2)
            {
                PinMat1 = PinMaterials[4]; myPinColor = 4;
            }
            else if (curPin == 3)
            {
                PinMat1 = PinMaterials[5]; myPinColor = 5;
            }
            else if (curPin == 4)
            {
                PinMat1 = PinMaterials[6]; myPinColor = 6;
            }
            else if (curPin == 5)
            {
                PinMat1 = PinMaterials[7]; myPinColor = 7;
            }
            else if (curPin == 6)
            {
                PinMat1 = PinMaterials[8]; myPinColor = 8;
            }
            else if (curPin == 7)
            {
                PinMat1 = PinMaterials[9]; myPinColor = 9;
            }
            else if (curPin == 8)
            {
                PinMat1 = PinMaterials[10]; myPinColor = 10;
            }
            else if (curPin == 9)
            {
                PinMat1 = PinMaterials[11]; myPinColor = 11;
            }
            else if (curPin == 10)
            {
                PinMat1 = PinMaterials[12]; myPinColor = 12;
            }
            else if (curPin == 11)
            {
                PinMat1 = PinMaterials[13]; myPinColor = 13;
            }
            else if (curPin == 12)
            {
                PinMat1 = PinMaterials[14]; myPinColor = 14;
            }
            else if (curPin == 13)
            {
                PinMat1 = PinMaterials[15]; myPinColor = 15;
            }
            else if (curPin == 14)
            {
                PinMat1 = PinMaterials[0]; myPinColor = 0;
            }
            else if (curPin == 15)
            {
                PinMat1 = PinMaterials[1]; myPinColor = 1;
            }
            // Boss pins, particles and bottles are painted just as in the fixed levels.
            BossPin.GetComponent<MeshRenderer>().material = PinMat;
            BossPin1.GetComponent<MeshRenderer>().material = PinMat1;
            foreach (Material m in particleMats)
            {
                m.color = PinColors[curPin];
            }
            foreach (GameObject g in allBottles)
            {
                g.GetComponent<MeshRenderer>().material = PinMat;
            }

            if (randNum == 0)
            {
                isSingle = true; isDouble = false;
                // The layout index is drawn from the full single list, so SingleObstacles1 must
                // have an entry at every index SingleObstacles has.
                randomObstacle = UnityEngine.Random.Range(0, SingleObstacles.Length);
                ActivateSingleObstacle();
            }
            else if (randNum == 1)
            {
                isSingle = false; isDouble = true;
                // The same holds for the double lists.
                randomObstacle = UnityEngine.Random.Range(0, DoubleObstacles.Length);
                ActivateDoubleObstacle();
            }
        }
    }

    /// <summary>
    /// Turns on the double layout for both stages at the chosen index, caches the two rotating
    /// halves of each, and starts only the first stage's obstacle group rising.
    /// </summary>
    void ActivateDoubleObstacle()
    {
        doubleObstacle = DoubleObstacles[randomObstacle];
        doubleObstacle.SetActive(true);

        doubleObstacle1 = DoubleObstacles1[randomObstacle];
        doubleObstacle1.SetActive(true);

        // Child 0 and child 1 are the two pieces that Update spins in opposite directions, so each
        // double prefab needs at least two children in this order.
        do1 = doubleObstacle.transform.GetChild(0).gameObject;
        do2 = doubleObstacle.transform.GetChild(1).gameObject;

        do1_1 = doubleObstacle1.transform.GetChild(0).gameObject;
        do2_1 = doubleObstacle1.transform.GetChild(1).gameObject;

        // Animates the shared parent, not the layout itself. The second-stage parent is raised
        // later, from AfterRotatingStages or RodAnimation2.
        ObstacleAnim(doubleObstacle.transform.parent.gameObject);
    }

    /// <summary>
    /// Single-layout version of ActivateDoubleObstacle: both stages' obstacles are enabled now, but
    /// only the first stage's parent is raised.
    /// </summary>
    void ActivateSingleObstacle()
    {
        singleObstacle = SingleObstacles[randomObstacle];
        singleObstacle.SetActive(true);

        singleObstacle1 = SingleObstacles1[randomObstacle];
        singleObstacle1.SetActive(true);

        ObstacleAnim(singleObstacle.transform.parent.gameObject);
    }

    /// <summary>
    /// Moves the whole obstacle group to y = 0 at 1.5 units per second with linear easing.
    /// MovingToNextPlatform later sends the same groups to y = -3 to clear them away.
    /// </summary>
    void ObstacleAnim(GameObject obsParent)
    {
        iTween.MoveTo(obsParent, iTween.Hash(
            "y", 0f,
            "speed", 1.5f,
            "easetype", "linear"
            ));
    }

    /// <summary>
    /// Invoked one second after StartGame, and called directly when the second stage begins, so the
    /// rod starts rising.
    /// </summary>
    void StartRodAnim()
    {
        showRodAnim = true;
    }

    /// <summary>
    /// Public entry used when a platform is cleared; the work runs as a coroutine so it can wait
    /// first.
    /// </summary>
    public void MoveNextPlatform()
    {
        StartCoroutine(MovingToNextPlatform());
    }

    /// <summary>
    /// Advances to the next platform after half a second and sets up the rod drop that Update
    /// carries out. With maxPlatform 6, platforms 1 to 5 drop by normalBottleDifference, and
    /// platform 6 lowers the obstacles and drops by bossBottleDifference.
    /// </summary>
    IEnumerator MovingToNextPlatform()
    {
        yield return new WaitForSeconds(0.5f);
        // Re-arms the one-time TrueAllowVariable call for this drop.
        isPlatformPositionChanged = false;
        GameManager.Instance.currentPlatform++;
        // The two conditions cannot both hold, so each call triggers at most one drop. A
        // currentPlatform beyond maxPlatform triggers none.
        if (GameManager.Instance.currentPlatform <= GameManager.Instance.maxPlatform - 1)
        {
            positionFactor = normalBottleDifference;
            ChangePlatformPosition(positionFactor);
        }
        // Last platform of the stage: the obstacle group for the current stage slides down out of
        // play before the rod drops.
        if (GameManager.Instance.currentPlatform == GameManager.Instance.maxPlatform)
        {
            if (isSingle)
            {
                if (GameManager.Instance.stageCount == 0)
                {
                    // The group is found by its scene name, so the parent objects must keep the
                    // names SingleObstacles, SingleObstacles1, DoubleObstacles and
                    // DoubleObstacles1.
                    iTween.MoveTo(GameObject.Find("SingleObstacles"), iTween.Hash(
                        "y", -3f,
                        "speed", 1.5f,
                        "easetype", "linear"
                        ));
                }
                else if(GameManager.Instance.stageCount == 1)
                {
                    iTween.MoveTo(GameObject.Find("SingleObstacles1"), iTween.Hash(
                        "y", -3f,
                        "speed", 1.5f,
                        "easetype", "linear"
                        ));
                }
            }
            if (isDouble)
            {
                if (GameManager.Instance.stageCount == 0)
                {
                    iTween.MoveTo(GameObject.Find("DoubleObstacles"), iTween.Hash(
                    "y", -3f,
                    "speed", 1.5f,
                    "easetype", "linear"
                    ));
                }
                else if(GameManager.Instance.stageCount == 1)
                {
                    iTween.MoveTo(GameObject.Find("DoubleObstacles1"), iTween.Hash(
                   "y", -3f,
                   "speed", 1.5f,
                   "easetype", "linear"
                   ));
                }
            }
            // The field first holds the drop distance; ChangePlatformPosition replaces it with the
            // target height.
            positionFactor = bossBottleDifference;
            ChangePlatformPosition(positionFactor);
        }
    }

    /// <summary>
    /// Turns a drop distance into a target height and hands the motion to Update.
    /// </summary>
    void ChangePlatformPosition(float factor)
    {
        // Target equals the current local height minus the drop. For example, a rod at 4.21 with a
        // 1.44 drop ends at 2.77. Update moves the rod down 10 units per second until it reaches
        // this height, then snaps it there.
        positionFactor = rod[GameManager.Instance.stageCount].transform.localPosition.y - factor;
        changingPlatformPosition = true;
    }

    /// <summary>
    /// Clears the flag at once so Update, which calls this while the flag is set, does not start
    /// more coroutines. The colliders are restored a second later.
    /// </summary>
    void TurnTriggerOff()
    {
        GameManager.Instance.obstaclesTriggered = false;
        StartCoroutine(TurnTriggerOffAction());
    }

    IEnumerator TurnTriggerOffAction()
    {
        yield return new WaitForSeconds(1f);
        // Every object tagged Obstacle becomes solid again, and shooting is re-enabled in the same
        // step.
        GameObject[] obstacles = GameObject.FindGameObjectsWithTag("Obstacle");
        foreach(var a in obstacles)
        {
            a.GetComponent<Collider>().isTrigger = false;
        }
        GameManager.Instance.isAllowed = true;
    }

    /// <summary>
    /// Runs once when the rod reaches the top. It closes the tap-to-start path, allows shooting and
    /// snaps the current rod to height 4.21 so later drops start from the same point.
    /// </summary>
    void GameStarted()
    {
        GameManager.Instance.GameStarted = false;
        isGameStarted = true;
        GameManager.Instance.isAllowed = true;
        rod[GameManager.Instance.stageCount].transform.localPosition = new Vector3(0f, 4.21f, 0f);
        // The fire button is unlocked only if it is visible but both its raycast and interactable
        // flags are off; otherwise it is left as it is.
        if(FireBtn.activeInHierarchy && !FireBtn.GetComponent<Image>().raycastTarget && !FireBtn.GetComponent<Button>().interactable)
        {
            FireBtn.GetComponent<Image>().raycastTarget = true;
            FireBtn.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Reloads the scene. flag true is a retry of the same level; flag false follows a completed
    /// level and counts toward the ad schedule.
    /// </summary>
    public void RestartGame(bool flag)
    {
        GameManager.Instance.GameStarted = false;
        if(!flag)
        {
            // Ads run on every second completion, alternating between the two networks. For
            // example, completions 2, 4, 6 and 8 raise adcount to 1, 2, 3 and 4, giving Unity,
            // AdMob, Unity and AdMob. The failure count resets at the same time.
            GameManager.Instance.levelCompCount++;
            if (GameManager.Instance.levelCompCount % 2 == 0)
            {
                GameManager.Instance.levelFailedCount = 0;
                GameManager.Instance.adcount++;
                if (GameManager.Instance.adcount % 2 == 0)
                {
                    ShowAds.Instance.ShowAdmobInterstitial();
                    // The next AdMob interstitial is loaded right after one is shown, ready for
                    // the next AdMob turn.
                    ShowAds.Instance.InitializeAdmobInterstitial();
                }
                else
                {
                    ShowAds.Instance.ShowUnityAd();
                }
            }
        }
        

        // Read by ChoosingDifficulty after the reload to decide whether to reuse the stored random
        // level settings.
        GameManager.Instance.isRestarting = flag;
        // Undoes the pause set by CancelFunction, which would otherwise carry into the reloaded
        // scene.
        Time.timeScale = 1f;
        GameManager.Instance.score = 0;
        GameManager.Instance.bottleCount = 0;
        GameManager.Instance.currentPlatform = 0;
        GameManager.Instance.bossBottleHitCount = 0;
        // Six platforms per stage. MovingToNextPlatform treats the sixth as the last.
        GameManager.Instance.maxPlatform = 6;
        GameManager.Instance.stageCount = 0;
        GameManager.Instance.isAllowed = false;
        GameManager.Instance.LevelFinished = false;
        GameManager.Instance.MeterFilled = false;
        GameManager.Instance.BlastFired = false;
        GameManager.Instance.alreadyRun = false;
        GameManager.Instance.previousObstacle = 0;
        GameManager.Instance.obstaclesTriggered = false;
        GameManager.Instance.fromBlast = false;
        GameManager.Instance.textCount = 0;
        GameManager.Instance.endOnce = false;
        GameManager.Instance.MoveStatus = false;
        GameManager.Instance.touchingBottles = false;
        GameManager.Instance.continuedAlready = false;
        // GameManager survives the reload, as its fields are read again after it, so the resets
        // above are what give the new scene a clean start.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    
    /// <summary>
    /// Level-complete path, reached from Update when LevelFinished is set. endOnce keeps it to a
    /// single run.
    /// </summary>
    void GameEnd()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "game",GameManager.Instance.score);
        GameManager.Instance.endOnce = true;
        // Stops the particle effect named underFire_p, found by scene name, so it must exist at
        // this point.
        GameObject.Find("underFire_p").GetComponent<ParticleSystem>().Stop();
        StartCoroutine(GameEndAction());
    }

    /// <summary>
    /// Waits three seconds of scaled time, so the level end can play out, before the pass screen is
    /// shown.
    /// </summary>
    IEnumerator GameEndAction()
    {
        yield return new WaitForSeconds(3f);
        // Counts level endings across sessions. For example, the rating menu appears on the 3rd,
        // 6th and 9th ending until RateNow stores IsRated = 1.
        PlayerPrefs.SetInt("ratecount", PlayerPrefs.GetInt("ratecount") + 1);
        if(PlayerPrefs.GetInt("ratecount") % 3 == 0 && PlayerPrefs.GetInt("IsRated") < 1)
        {
            ShowRateMenu();
        }
        BestScoreText.SetActive(true);
        BestCountText.SetActive(true);
        NextLevelBtn.SetActive(true);
        LevelPassText.SetActive(true);
        blackOverlay.SetActive(true);
        // Refreshes the best score, which may have changed during the level.
        BestCountText.GetComponent<Text>().text = PlayerPrefs.GetInt("HighScore").ToString();
    }
    /// <summary>
    /// Collapses the object named transparentPin to zero scale, which hides it without disabling
    /// it.
    /// </summary>
    void resetTransparentBottle()
    {
        GameObject.Find("transparentPin").transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Picks one of the six RotSpeeds at random, so the same speed can be picked twice in a row.
    /// </summary>
    public void SetRandomRotations()
    {
        int randNum = UnityEngine.Random.Range(0, RotSpeeds.Length);
        RotationSpeed = RotSpeeds[randNum];
    }

    /// <summary>
    /// Invoked half a second after a rod drop starts. It allows shooting unless a blast is in
    /// progress or shooting is already allowed.
    /// </summary>
    void TrueAllowVariable()
    {
        if(!GameManager.Instance.fromBlast && !GameManager.Instance.isAllowed)
        {
            GameManager.Instance.isAllowed = true;
        }
    }

    /// <summary>
    /// Player accepted the second chance. The result of the rewarded video arrives later through
    /// GameManager.Instance.reward or rewardedFailed, which Update polls.
    /// </summary>
    public void ContinueFunction()
    {
        // Stops the countdown in Update so it cannot call CancelFunction while the video plays.
        GameManager.Instance.secondChance = false;
        ShowAds.Instance.ShowRewardedVideo();
        Debug.Log("Show Rewarded Video");
        blackOverlay.SetActive(false);
        // Resumes time that the fail flow had paused. Shooting stays off until the reward path in
        // Update calls EnableShooting.
        Time.timeScale = 1f;
        continueBtn.SetActive(false);
        cancelBtn.SetActive(false);
        // Removes bullet-tagged children of Gun so no pin left over from before the pause can hit.
        foreach (Transform g in Gun)
        {
            if (g.tag == "bullet")
            {
                Destroy(g.gameObject);
            }
        }
    }
    /// <summary>
    /// Final failure, reached from the cancel button, the countdown reaching zero or a failed
    /// rewarded video. It runs the failure ad schedule, shows the fail screen and pauses the game.
    /// </summary>
    public void CancelFunction()
    {
        GameManager.Instance.continuedAlready = false;
        // Closes the second chance, so the countdown in Update stops and fails the level only once.
        GameManager.Instance.secondChance = false;
        // Mirrors RestartGame: every second failure shows an ad, alternating networks through the
        // shared adcount, and resets the completion count.
        GameManager.Instance.levelFailedCount++;
        if(GameManager.Instance.levelFailedCount % 2 == 0)
        {
            Debug.Log("Level Failed");
            GameManager.Instance.levelCompCount = 0;
            GameManager.Instance.adcount++;
            if (GameManager.Instance.adcount % 2 == 0)
            {
                ShowAds.Instance.ShowAdmobInterstitial();
                ShowAds.Instance.InitializeAdmobInterstitial();
            }
            else
            {
                ShowAds.Instance.ShowUnityAd();
            }
        }
        if (FireBtn.activeInHierarchy)
        {
            FireBtn.SetActive(false);
        }
        // The gun and meter are found by scene name, so objects named gun and meter must exist.
        GameObject.Find("gun").GetComponent<Animator>().SetBool("vibrator", false);
        GameObject.Find("meter").GetComponent<Image>().fillAmount = 0f;
        blackOverlay.SetActive(true);
        restartBtn.SetActive(true);
        LevelFailText.SetActive(true);
        PercentageText.SetActive(true);
        // Progress is the share of 96 bottles broken, cut to a whole number. For example, 50
        // bottles gives (50 / 96) * 100 ≈ 52.08, shown as 52%.
        int result = (int)((GameManager.Instance.bottleCount / 96f) * 100);
        PercentageText.GetComponent<Text>().text = result.ToString() + "%";
        // Freezes scaled time until RestartGame or a continue sets it back to 1.
        Time.timeScale = 0f;
        // Saves the level reached, so a failed level is the one loaded on next launch.
        PlayerPrefs.SetInt("LevelCount", GameManager.Instance.LevelCount);
        GameManager.Instance.isAllowed = false;
        GameManager.Instance.MoveStatus = false;
        continueBtn.SetActive(false);
        cancelBtn.SetActive(false);
    }

    /// <summary>
    /// Invoked one second after a successful reward so the player is not firing the instant play
    /// resumes.
    /// </summary>
    void EnableShooting()
    {
        GameManager.Instance.isAllowed = true;
    }

    public void ShowRateMenu()
    {
        RateMenu.SetActive(true);
    }

    public void RateNow()
    {
        // Marks the game as rated so GameEndAction stops showing the menu.
        PlayerPrefs.SetInt("IsRated", 1);
        RateMenu.SetActive(false);
        // Opens the store page built from this app's Application.identifier.
        Application.OpenURL("http://play.google.com/store/apps/details?id=" + Application.identifier);
    }

    /// <summary>
    /// Hides the menu without saving anything, so it returns on a later third ending.
    /// </summary>
    public void RateLater()
    {
        RateMenu.SetActive(false);
    }

    /// <summary>
    /// Switches to the second stage. In-flight bullets are removed, bottles still shown take the
    /// second-stage material, particles take its colour, and the stages turn four seconds later.
    /// </summary>
    public void ChangeStages()
    {
        foreach (Transform g in GameObject.Find("gun").transform)
        {
            if (g.tag == "bullet")
            {
                Destroy(g.gameObject);
            }
        }
        // Only bottles whose renderer is still on are recoloured; hidden ones keep their old
        // material.
        foreach (GameObject g in allBottles)
        {
            if (g.GetComponent<MeshRenderer>().enabled)
            {
                g.GetComponent<MeshRenderer>().material = PinMat1;
            }
        }
        // myPinColor was chosen in ChoosingDifficulty to match PinMat1, so bursts now match the
        // recoloured bottles.
        foreach (Material m in particleMats)
        {
            m.color = PinColors[myPinColor];
        }
        // The four-second delay gives the first stage time to finish before the Stages object
        // turns.
        Invoke("RotateStages", 4f);
        // A second sweep a tenth of a second later catches bullets that reached the gun after the
        // first sweep.
        Invoke("DestroyingBulletsLeftFormStage1", 0.1f);
    }
    /// <summary>
    /// Turns Stages to local y = 180 over two seconds with linear easing, bringing the second rod
    /// to the front.
    /// </summary>
    void RotateStages()
    {
        iTween.RotateTo(Stages, iTween.Hash(
            "y", 180f,
            "islocal", true,
            "time", 2f,
            "easetype", "linear"
            ));
        // 2.1 seconds is just longer than the 2-second turn, so the reset happens after the
        // rotation has finished.
        Invoke("AfterRotatingStages", 2.1f);
    }
    /// <summary>
    /// Prepares the second stage: platform counters are reset, any pending drop is cancelled and
    /// the rod rise starts again.
    /// </summary>
    void AfterRotatingStages()
    {
        GameManager.Instance.currentPlatform = 0;
        GameManager.Instance.bossBottleHitCount = 0;
        // Matches the top height that GameStarted snaps to.
        positionFactor = 4.21f;
        changingPlatformPosition = false;
        // Cleared so Update calls GameStarted again when the new rod reaches the top, which allows
        // shooting and unlocks the fire button.
        isGameStarted = false;
        StartRodAnim();
        // The second-stage obstacle group rises into place while the rod does.
        if (isSingle)
        {
            ObstacleAnim(singleObstacle1.transform.parent.gameObject);
        }
        else if (isDouble)
        {
            ObstacleAnim(doubleObstacle1.transform.parent.gameObject);
        }
    }
    /// <summary>
    /// Invoked shortly after ChangeStages to remove bullets under the object named gun that the
    /// first sweep missed.
    /// </summary>
    void DestroyingBulletsLeftFormStage1()
    {
        foreach (Transform g in GameObject.Find("gun").transform)
        {
            if (g.tag == "bullet")
            {
                Destroy(g.gameObject);
            }
        }
    }

    /// <summary>
    /// Coroutine that brings rod[1] to local y = 4.21 while spinning it to 1080 degrees over one
    /// second, then raises the second-stage obstacle group after half a second.
    /// </summary>
    IEnumerator RodAnimation2()
    {
        yield return new WaitForSeconds(0.1f);
        iTween.MoveTo(rod[1], iTween.Hash(
            "y", 4.21f,
           "islocal", true,
            "time", 1f,
            "easetype", "linear"
            ));
        // Both tweens run at the same time on the same rod, one for height and one for rotation.
        iTween.RotateTo(rod[1], iTween.Hash(
            "y", 1080f,
            "islocal", true,
            "time", 1f,
            "easetype", "linear"
            ));
        yield return new WaitForSeconds(0.5f);
        if (isSingle)
        {
            ObstacleAnim(singleObstacle1.transform.parent.gameObject);
        }
        else if (isDouble)
        {
            ObstacleAnim(doubleObstacle1.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// Per-frame driver. It handles the second-chance timer and reward results, the first tap, rod
    /// rise, spin and drops, obstacle rotation, speed changes and the level-end handoff.
    /// </summary>
    void Update()
    {
        if(GameManager.Instance.secondChance)
        {
            // The ring drains by a fifth of the fixed time step each frame while the second chance
            // is open. For example, with a 0.02 step it loses 0.004 per frame, so 250 frames empty
            // it.
            ChanceTime.fillAmount -= (Time.fixedDeltaTime) / 5;
        }
        
        // When the ring is empty, the level is failed and the ring refilled for the next use.
        if (ChanceTime.fillAmount == 0)
        {
            CancelFunction();
            ChanceTime.fillAmount = 1;
        }
        // Set by ad code outside this class when the rewarded video does not complete; it is
        // treated as declining the continue.
        if (GameManager.Instance.rewardedFailed)
        {
            GameManager.Instance.rewardedFailed = false;
            CancelFunction();
        }
        // Reward granted: the flag is consumed, the second chance is marked as used, and play
        // resumes with shooting delayed by a second.
        if (GameManager.Instance.reward)
        {
            GameManager.Instance.reward = false;
            GameManager.Instance.continuedAlready = true;
            blackOverlay.SetActive(false);
            Time.timeScale = 1f;
            continueBtn.SetActive(false);
            cancelBtn.SetActive(false);
            foreach (Transform g in Gun)
            {
                if (g.tag == "bullet")
                {
                    Destroy(g.gameObject);
                }
            }
            Invoke("EnableShooting", 1f);
        }

        // start the rod animation...
        if (Input.GetMouseButtonDown(0) && !GameManager.Instance.MoveStatus && GameManager.Instance.GameStarted)
        {
            GameManager.Instance.MoveStatus = true;
            StartGame();
        }

        if (GameManager.Instance.MoveStatus)
        {
            //rod animation and rotation
            if (!GameManager.Instance.LevelFinished)
            {
                // Uses world height, while drops use local height. Once the rod reaches 4.21 it
                // stops rising, GameStarted runs once, and the rod keeps spinning at 160 degrees
                // per second.
                if (rod[GameManager.Instance.stageCount].transform.position.y >= 4.21f)
                {
                    if (!isGameStarted)
                    {
                        GameStarted();
                    }
                    showRodAnim = false;
                    rod[GameManager.Instance.stageCount].transform.Rotate(new Vector3(0f, 160f, 0f) * Time.deltaTime);
                }
                // Rising phase: 2.5 units per second upward plus the same spin. For example, a rod
                // 2.5 units below the top takes about one second to reach it.
                if (showRodAnim)
                {
                    rod[GameManager.Instance.stageCount].transform.Translate(new Vector3(0, 2.5f, 0) * Time.deltaTime);
                    rod[GameManager.Instance.stageCount].transform.Rotate(new Vector3(0f, 160f, 0f) * Time.deltaTime);
                }                
                // Only the current stage's obstacle turns, at RotationSpeed.
                if (isSingle && !isDouble)
                {
                    if (GameManager.Instance.stageCount == 0)
                    {
                        singleObstacle.transform.Rotate(new Vector3(0f, RotationSpeed, 0f) * Time.deltaTime);
                    }
                    else if (GameManager.Instance.stageCount == 1)
                    {
                        singleObstacle1.transform.Rotate(new Vector3(0f, RotationSpeed, 0f) * Time.deltaTime);
                    }
                }
                // The two halves of a double layout turn at the same speed in opposite directions.
                if (!isSingle && isDouble)
                {
                    if(GameManager.Instance.stageCount == 0)
                    {
                        do1.transform.Rotate(new Vector3(0f, RotationSpeed, 0f) * Time.deltaTime);
                        do2.transform.Rotate(new Vector3(0f, -RotationSpeed, 0f) * Time.deltaTime);
                    }
                    else if(GameManager.Instance.stageCount == 1)
                    {
                        do1_1.transform.Rotate(new Vector3(0f, RotationSpeed, 0f) * Time.deltaTime);
                        do2_1.transform.Rotate(new Vector3(0f, -RotationSpeed, 0f) * Time.deltaTime);
                    }
                }
                if (changingPlatformPosition)
                {
                    // Moves down 10 units per second until at or below the target. The first frame
                    // of each drop schedules TrueAllowVariable once.
                    if (rod[GameManager.Instance.stageCount].transform.localPosition.y > positionFactor)
                    {
                        rod[GameManager.Instance.stageCount].transform.Translate(0f, -10f * Time.deltaTime, 0f);
                        if(!isPlatformPositionChanged)
                        {
                            isPlatformPositionChanged = true;
                            Invoke("TrueAllowVariable", 0.5f);
                        }
                    }
                    else
                    {
                        // Snaps to the exact target so drops do not build up overshoot. Obstacle
                        // triggers are switched back off if another script turned them on.
                        rod[GameManager.Instance.stageCount].transform.localPosition = new Vector3(0, positionFactor, 0f);
                        GameManager.Instance.alreadyRun = false;
                        if (GameManager.Instance.obstaclesTriggered)
                        {
                            TurnTriggerOff();
                        }
                    }
                    // The rod keeps spinning during and after a drop while
                    // changingPlatformPosition stays set.
                    rod[GameManager.Instance.stageCount].transform.Rotate(new Vector3(0f, 160f, 0f) * Time.deltaTime);
                }
                // Every ChangeDelay seconds of game time a new obstacle speed is drawn; this stops
                // once the level has finished.
                if (Time.time >= ChangeTime)
                {
                    ChangeTime = Time.time + ChangeDelay;
                    SetRandomRotations();
                }
            }
            else
            {
                // Level finished: firing is stopped, stray bullets are cleared every frame, and
                // GameEnd runs only once because it sets endOnce.
                if (FireBtn.activeInHierarchy)
                {
                    FireBtn.SetActive(false);
                }
                foreach (Transform g in GameObject.Find("gun").transform)
                {
                    if (g.tag == "bullet")
                    {
                        Destroy(g.gameObject);
                    }
                }
                if (!GameManager.Instance.endOnce)
                {
                    GameEnd();
                }
            }
        }
    }
}
