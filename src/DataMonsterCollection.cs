/*
 * Keeps the single collection of monsters read from a config table, tracks how often each was
 * caught, and decides when a boss is due. Initialize parses the table, then Load restores catch
 * counts and any pending boss, raising OnBossIsFreakingOut again for it. Catch sets the boss flag
 * when a catch lifts the lowest catch count on that monster's page. The flag blocks further
 * counting until ResetBoss clears it. Boss state is written to PlayerPrefs after each change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataMonsterCollection : IInitializable {
    /// <summary>
    /// Handlers are invoked whenever a boss is set up, both on a qualifying catch and when Load
    /// restores a pending boss.
    /// </summary>
    public delegate void BossEvent(MonsterTypes type);

    public BossEvent OnBossIsFreakingOut;

    private static DataMonsterCollection instance;
    public List<MonsterData> Monsters = new List<MonsterData>();
    public MonsterTypes BossType;

    /// <summary>
    /// The constructor is private, so the lazily created Instance is the only object.
    /// </summary>
    private DataMonsterCollection() {
    }

    public static DataMonsterCollection Instance {
        get {
            if (instance == null) {
                instance = new DataMonsterCollection();
            }

            return instance;
        }
    }

    public bool NextIsBoss { get; private set; }

    public int MonstersCollectedTotal { get; private set; }

    public int BossPageIndex { get; private set; }

    public int BossHoleIndex { get; private set; }

    public bool IsInitialized { get; set; }

    public void Initialize() {
        // Once parsing has succeeded, later calls do nothing; after a failure, a later call clears
        // the list and tries again.
        if (!IsInitialized) {
            try {
                Monsters.Clear();
                TextAsset file = Resources.Load<TextAsset>("Config/MonsterOrder");
                // Carriage returns are stripped so both line-ending styles split on '\n'. The
                // first row is skipped, and so are blank rows.
                string[] lines = file.text.Replace("\r", string.Empty).Split('\n');
                for (int i = 1; i < lines.Length; i++) {
                    if (lines[i] != string.Empty) {
                        Monsters.Add(new MonsterData(lines[i]));
                    }
                }

                IsInitialized = true;
            }
            catch (Exception) {
                IsInitialized = false;
            }

            Load();
        }
    }

    /// <summary>
    /// This is a linear search by type and index; a missing pair throws rather than returning null.
    /// </summary>
    public MonsterData Get(MonsterTypes type, int index) {
        foreach (MonsterData data in Monsters) {
            if (data.Type == type && data.Index == index) {
                return data;
            }
        }

        throw new Exception(string.Format("Unable to find '{0}' monster with index = {1}", type, index));
    }

    public int CountType(MonsterTypes type) {
        return CountTypeInList(Monsters, type);
    }

    public int CountUnlocked(int level) {
        return CountUnlockedInList(Monsters, level);
    }

    public void Catch(MonsterData data, bool success) {
        // Failed catches, and catches while a boss is pending, change nothing, not even the
        // counter.
        if (!NextIsBoss && success) {
            List<MonsterData> pageMonsters = GetMonstersOnPage(data.PageIndex);        
            // The page minimum must be taken before data.Catch() increments the count, or the two
            // minimums compared below could never differ.
            int pageMin = int.MaxValue;
            foreach (MonsterData monster in pageMonsters) {
                pageMin = pageMin < monster.TimesCaught ? pageMin : monster.TimesCaught;
            }
            data.Catch();
            
            int collectionMin = int.MaxValue;
            foreach (MonsterData monster in Monsters) {
                if (monster.PageIndex == data.PageIndex) {
                    collectionMin = collectionMin < monster.TimesCaught ? collectionMin : monster.TimesCaught;
                }
            }

            // A boss is due when the catch raised the page minimum. For example, with page counts
            // 1, 1 and 0, catching the monster at 0 lifts the minimum from 0 to 1 and triggers a
            // boss. Catching a monster at 1 leaves the minimum at 0.
            NextIsBoss = !(pageMin == collectionMin);
            if (NextIsBoss) {
                TriggerBoss(data.Type, data.PageIndex);
            }
            
            Save();
        }
    }

    private void TriggerBoss(MonsterTypes type, int pageIndex) {
        BossType = type;
        BossPageIndex = pageIndex;

        if (OnBossIsFreakingOut != null) {
            OnBossIsFreakingOut(type);
        }
    }

    public void ResetBoss() {
        // BossType and the boss page are left as they are; only the pending flag is cleared.
        NextIsBoss = false;

        Save();
    }

    public List<MonsterData> GetAvailableMonsters(int level) {
        List<MonsterData> available = new List<MonsterData>();
        foreach (MonsterData data in Monsters) {
            if (data.MinimumLevel <= level) {
                // A MaximumLevel of 0 means there is no upper bound. Both bounds are inclusive, so
                // a monster with Min 5 and Max 10 is available at levels 5 through 10.
                if (data.MaximumLevel == 0 || level <= data.MaximumLevel) {
                    available.Add(data);
                }
            }
        }

        return available;
    }

    public List<MonsterData> GetMonstersOnPage(int pageIndex) {
        List<MonsterData> onPage = new List<MonsterData>();
        
        foreach (MonsterData monster in Monsters) {
            if (monster.PageIndex == pageIndex) {
                onPage.Add(monster);
            }
        }

        return onPage;
    }

    public static int CountUnlockedInList(List<MonsterData> list, int level) {
        int count = 0;
        foreach (MonsterData data in list) {
            if (data.MinimumLevel <= level) {
                if (data.MaximumLevel == 0 || level <= data.MaximumLevel) {
                    count++;
                }
            }
        }

        return count;
    }

    public static int CountTypeInList(List<MonsterData> list, MonsterTypes type) {
        int count = 0;
        foreach (MonsterData data in list) {
            if (data.Type == type) {
                count++;
            }
        }

        return count;
    }

    public static MonsterData GetRandom(List<MonsterData> list, MonsterTypes type) {
        List<MonsterData> result = new List<MonsterData>();
        foreach (MonsterData data in list) {
            if (data.Type == type) {
                result.Add(data);
            }
        }

        // Picks uniformly among entries of the type, since the int Range excludes its upper bound.
        // Returns null if none match.
        return result.Count > 0 ? result[UnityEngine.Random.Range(0, result.Count)] : null;
    }

    private void Load() {
        if (IsInitialized) {
            foreach (MonsterData monster in Monsters) {
                monster.Load();
            }

            // The flag is stored as bool.ToString text, "True" or "False", which bool.Parse reads
            // back.
            NextIsBoss = bool.Parse(PlayerPrefs.GetString("MonsterCollection_NextIsBoss", "False"));
            BossType = Monster.GetType(PlayerPrefs.GetString("MonsterCollection_BossType", "Fire"));
            BossPageIndex = PlayerPrefs.GetInt("MonsterCollection_BossPageIndex", 0);
            BossHoleIndex = PlayerPrefs.GetInt("MonsterCollection_BossHoleIndex", 0);
            // Restoring a pending boss fires the event during Initialize, so only handlers
            // attached beforehand see it.
            if (NextIsBoss) {
                TriggerBoss(BossType, BossPageIndex);
            }
        }
    }

    private void Save() {
        PlayerPrefs.SetString("MonsterCollection_NextIsBoss", NextIsBoss.ToString());
        PlayerPrefs.SetString("MonsterCollection_BossType", BossType.ToString());
        PlayerPrefs.SetInt("MonsterCollection_BossPageIndex", BossPageIndex);
        PlayerPrefs.SetInt("MonsterCollection_BossHoleIndex", BossHoleIndex);
    }
}
