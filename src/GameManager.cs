/*
 * Holds a single shared game state that tracks the current level's timer, score and count of
 * required parts, and keeps saved records and options. The constructor loads these from
 * PlayerPrefs and resizes the per-level arrays to numberOfLevels. A level runs as OnLoadLevel,
 * which counts the parts still to remove, then OnDisassemble for each part taken off, until the
 * count reaches zero and CompleteLevel stores completion, high score and best time.
 */
using UnityEngine;
using System;

public class GameManager
{
    /// <summary>
    /// Starts at 1 so IsLevelCompleted is false before any level has loaded; OnLoadLevel resets it
    /// to the counted parts.
    /// </summary>
    private int totalParts = 1;
    private int level;
    private int score;
    /// <summary>
    /// Time.time when the running timer started; elapsed time is Time.time minus this.
    /// </summary>
    private float baseTime = Time.time;
    /// <summary>
    /// Last elapsed time computed; stays frozen while the timer is off.
    /// </summary>
    private float time;
    private float endTime;
    private bool timerEnable;
    /// <summary>
    /// Set once any exploded part is disassembled, and then blocks saving the high score and best
    /// time for that run.
    /// </summary>
    private bool usedBomb = false;
    private bool demoMode = false;

    /// <summary>
    /// Length every per-level save array is resized to; level indexes must stay below it.
    /// </summary>
    public static int numberOfLevels = 48;
    public static string twitterConsumerKey = "YOUR_TWITTER_CONSUMER_KEY";
    public static string twitterConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";
    /// <summary>
    /// Built by the static initializer; GetInstance always returns this one object.
    /// </summary>
    private static GameManager Instance = new GameManager();

    private GameManager() {
        if (Instance != null) {
            Debug.Log("this a singleton class, use MySingletonInstance.GetInstance() instead");
        }
        save.hiScores = PlayerPrefsX.GetIntArray("HiScores", 0, numberOfLevels);
        // Positive infinity marks a level with no best time, which GetBestTimeString shows as
        // dashes.
        save.bestTimes = PlayerPrefsX.GetFloatArray("BestTimes", float.PositiveInfinity, numberOfLevels);
        save.levelsCompleted = PlayerPrefsX.GetBoolArray("LevelsCompleted", false, numberOfLevels);
        save.soundOn = PlayerPrefsX.GetBool("SoundOn", true);
        save.viewingMode3d = PlayerPrefs.GetInt("ViewingMode3D", 0);
        save.guideDots3d = PlayerPrefsX.GetBool("GuideDots3D", true);
        save.showCameraLookHelp = PlayerPrefsX.GetBool("ShowCameraLookHelp", true);
        save.focusOnSelected = PlayerPrefsX.GetBool("FocusOnSelected", true);
        save.graphicsQuality = PlayerPrefs.GetInt("GraphicsQuality", 2);
        save.slowMotion = PlayerPrefs.GetFloat("SlowMotion", .05f);

        // Saved arrays of another length, for example 40 entries after numberOfLevels became 48,
        // are copied into arrays of the right size; the added high scores start at 0 and the added
        // completion flags at false.
        if (save.hiScores.Length != numberOfLevels) {
            int[] newHiScores = new int[numberOfLevels];
            Array.Copy(save.hiScores, newHiScores, save.hiScores.Length);
            save.hiScores = newHiScores;

        }
        if (save.bestTimes.Length != numberOfLevels) {
            float[] newBestTimes = new float[numberOfLevels];
            // Added best time slots start at infinity so unplayed levels have no record; the copy
            // then overwrites the leading slots with saved values.
            for (int i = 0; i < newBestTimes.Length; i++) newBestTimes[i] = Mathf.Infinity;
            Array.Copy(save.bestTimes, newBestTimes, save.bestTimes.Length);
            save.bestTimes = newBestTimes;
        }
        if (save.levelsCompleted.Length != numberOfLevels) {
            bool[] newLevelsCompleted = new bool[numberOfLevels];
            Array.Copy(save.levelsCompleted, newLevelsCompleted, save.levelsCompleted.Length);
            save.levelsCompleted = newLevelsCompleted;
        }
    }

    public static GameManager GetInstance() {
        return Instance;
    }

    /// <summary>
    /// Ignored after completion so the final time stays fixed. Turning the timer back on resets
    /// baseTime, so elapsed time restarts from zero instead of resuming.
    /// </summary>
    public void EnableTimer(bool enable) {
        if (IsLevelCompleted())
            return;

        if (!timerEnable && enable)
            baseTime = Time.time;

        timerEnable = enable;
    }

    /// <summary>
    /// Starts true so OnDisassemble ignores parts until OnLoadLevel runs, and again after
    /// OnDestroyLevel.
    /// </summary>
    private bool levelDestroyed = true;
    public void OnLoadLevel(int levelNo) {
        timerEnable = false;
        level = levelNo;
        baseTime = Time.time;
        time = 0;
        score = 0;
        totalParts = 0;
        usedBomb = false;
        levelDestroyed = false;

        // Counts every non-optional part that starts assembled and marks each one counted on the
        // part itself.
        Disassemble[] disassembles = UnityEngine.Object.FindObjectsOfType(typeof(Disassemble)) as Disassemble[];
        foreach (Disassemble dis in disassembles) {
            if (!dis.isOptional && dis.GetDisassembleState() == DisassembleState.Assembled)
            {
                // Inactive parts are still counted; they are only logged as errors.
                if (!dis.gameObject.activeSelf)
                    Debug.LogError(dis.gameObject + " is inactive " + dis.gameObject.activeSelf);
                totalParts++;
                dis.SetAssembleCounted();
            }
        }
    }

    public void OnDestroyLevel () {
        levelDestroyed = true;
    }

    public void OnDisassemble (Disassemble dis) {
        // Disassembly outside a loaded level, such as during teardown, changes nothing.
        if (levelDestroyed) return;

        MeshFilter[] fs = dis.GetComponentsInChildren<MeshFilter>();

        if (dis.isExploded) usedBomb = true; // part of the level was blown up!

        // Score grows by the vertex count of every mesh under the part, so child meshes of 24 and
        // 100 vertices add 124; optional parts add score too.
        foreach (MeshFilter f in fs) {
            if (f && f.sharedMesh) score += f.sharedMesh.vertexCount;
        }

        // Only required parts bring the level closer to completion; removing the last one
        // completes it.
        if (!dis.isOptional) {
            totalParts--;
            dis.SetDisassembleCounted();
            if (totalParts == 0) {
                CompleteLevel();
            }
        }

        // Exploded parts are left out of the part stat.
        if (!dis.isExploded)
            AchievementManager.Instance.IncrementStat("part", 1);
    }

    public bool IsLevelCompleted () {
        return totalParts == 0;
    }

    public bool HasLevelBeenCompleted () {
        // Reads the saved flag for the current level, so it also reflects earlier runs.
        return save.levelsCompleted[level];
    }

    public bool AreAllLevelsCompleted () {
        foreach (bool c in save.levelsCompleted) {
            if (!c) return false;
        }
        return true;
    }

    public int GetScore () {
        return score;
    }

    public int GetParts () {
        return totalParts;
    }

    public float GetTime () {
        // Refreshes elapsed time only while the timer runs; otherwise returns the value from the
        // last refresh.
        if (timerEnable) time = Time.time - baseTime;
        return time;
    }

    public int GetHiScore () {
        return save.hiScores[level];
    }

    public float GetBestTime () {
        return save.bestTimes[level];
    }

    public string GetBestTimeString () {
        // Formats minutes and seconds with hundredths, so 125.5 gives "02:05.50".
        if (save.bestTimes[level] == Mathf.Infinity) return "--:--.--";
        int min = (int)(save.bestTimes[level] / 60.0f);
        float sec = save.bestTimes[level] % 60.0f;
        return string.Format("{0:00}:{1:00.00}", min, sec);
    }

    public string GetTimeString () {
        if (timerEnable) time = Time.time - baseTime;
        int min = (int)(time / 60.0f);
        int sec = (int)(time % 60.0f);
        // Capped at 59:59 so the minutes stay two digits.
        if (min > 59) {
            min = 59;
            sec = 59;
        }
        return string.Format("{0:00}:{1:00}", min, sec);
    }

    public string GetEndTimeString () {
        int min = (int)(endTime / 60.0f);
        float sec = endTime % 60.0f;
        if (min > 59) {
            min = 59;
            sec = 59;
        }
        return string.Format("{0:00}:{1:00.00}", min, sec);
    }

    public bool GetSoundOn () {
        return save.soundOn;
    }

    public void SetSoundOn (bool on) {
        // Writes to PlayerPrefs only when the value changes; the other option setters below follow
        // the same pattern.
        if (save.soundOn != on) {
            save.soundOn = on;
            PlayerPrefsX.SetBool("SoundOn", on);
        }
    }

    public int GetViewingMode3D () {
        return save.viewingMode3d;
    }

    public void SetViewingMode3D (int mode) {
        if (save.viewingMode3d != mode) {
            save.viewingMode3d = mode;
            PlayerPrefs.SetInt("ViewingMode3D", mode);
        }
    }

    public bool GetGuideDots3D () {
        return save.guideDots3d;
    }

    public void SetGuideDots3D (bool on) {
        if (save.guideDots3d != on) {
            save.guideDots3d = on;
            PlayerPrefsX.SetBool("GuideDots3D", on);
        }
    }

    public bool GetShowCameraLookHelp () {
        return save.showCameraLookHelp;
    }

    public void SetShowCameraLookHelp (bool on) {
        if (save.showCameraLookHelp != on) {
            save.showCameraLookHelp = on;
            PlayerPrefsX.SetBool("ShowCameraLookHelp", on);
        }
    }

    public bool GetFocusOnSelected () {
        return save.focusOnSelected;
    }

    public void SetFocusOnSelected (bool on) {
        if (save.focusOnSelected != on) {
            save.focusOnSelected = on;
            PlayerPrefsX.SetBool("FocusOnSelected", on);
        }
    }

    public int GetGraphicsQuality () {
        return save.graphicsQuality;
    }

    public void SetGraphicsQuality (int mode) {
        if (save.graphicsQuality != mode) {
            save.graphicsQuality = mode;
            PlayerPrefs.SetInt("GraphicsQuality", mode);
        }
    }

    public float GetSlowMotion () {
        return save.slowMotion;
    }

    public void SetSlowMotion (float slowmo) {
        if (save.slowMotion != slowmo) {
            save.slowMotion = slowmo;
            PlayerPrefs.SetFloat("SlowMotion", slowmo);
        }
    }

    public bool GetDemoMode () {
        return demoMode;
    }

    public void SetDemoMode (bool demo) {
        demoMode = demo;
    }

    /// <summary>
    /// Field initializers run before the constructor body, so this object already exists when the
    /// constructor fills it.
    /// </summary>
    private GameSave save = new GameSave();

    private void CompleteLevel () {
        // Stops the timer and records the run time before the saves are updated.
        timerEnable = false;
        endTime = Time.time - baseTime;
        save.levelsCompleted[level] = true;
        PlayerPrefsX.SetBoolArray("LevelsCompleted", save.levelsCompleted);
        // High score and best time are saved only for runs without a bomb, and only when they beat
        // the stored value.
        if (!usedBomb && score > save.hiScores[level]) {
            save.hiScores[level] = score;
            PlayerPrefsX.SetIntArray("HiScores", save.hiScores);
        }
        if (!usedBomb && endTime < save.bestTimes[level]) {
            // Runs under 60 seconds are still saved after being logged; a time of zero or less is
            // never stored.
            if (endTime < 60)
                Debug.LogError("Best time " + endTime + " too fast!");
            if (endTime > 0) {
                save.bestTimes[level] = endTime;
                PlayerPrefsX.SetFloatArray("BestTimes", save.bestTimes);
            }
        }
    }
}

/// <summary>
/// Plain holder for loaded records and options; its defaults match those used when loading.
/// </summary>
[System.Serializable]
public class GameSave {
    public int viewingMode3d = 0;
    public int[] hiScores = new int[0];
    public float[] bestTimes = new float[0];
    public bool[] levelsCompleted = new bool[0];
    public bool soundOn = true;
    public bool guideDots3d = true;
    public bool showCameraLookHelp = true;
    public bool focusOnSelected = true;
    public int graphicsQuality = 2;
    public float slowMotion = .05f;
}
