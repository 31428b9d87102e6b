/*
 * Shared game state. One GameManager lives for the whole run: the first one sets Instance in
 * Awake and survives scene reloads, and the copy that a reloaded scene brings destroys itself.
 * GameScript and the game's other scripts read and write these fields.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {

    public static GameManager Instance;

    public bool GameStarted, secondChance, MoveStatus, LevelFinished, isAllowed;
    public bool obstaclesTriggered, alreadyRun, fromBlast, endOnce, reward, rewardedFailed, continuedAlready;
    public bool isRestarting, MeterFilled, BlastFired, touchingBottles;
    public int LevelCount, stageCount, currentPlatform, maxPlatform = 6, bossBottleHitCount;
    public int levelFailedCount, levelCompCount, adcount, bottleCount, score;
    public int prevDifficulty, prevColor, prevPinColor, previousObstacle, textCount;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }
}
