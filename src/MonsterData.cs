/*
 * Describes one monster entry of the collection, parsed from a semicolon-separated config row,
 * with a catch counter saved per monster in PlayerPrefs. Equality and hashing use only type and
 * index, so two objects for the same entry compare equal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterData {
    public delegate void MonsterEvent(MonsterData data);

    public MonsterEvent OnCatch;

    private int weight;

    public MonsterData(MonsterTypes type, int index) {
        Type = type;
        Index = index;
    }

    public MonsterData(string inputFromConfig) {
        // Field 3 is not read. Index and page are 1-based in the row and stored 0-based, so
        // "Fire;3;2;x;5;0;10" gives Index 2, PageIndex 1, minimum level 5, maximum 0 and weight
        // 10.
        string[] memberData = inputFromConfig.Split(';');
        Type = Monster.GetType(memberData[0]);
        Index = int.Parse(memberData[1]) - 1;
        PageIndex = int.Parse(memberData[2]) - 1;
        MinimumLevel = int.Parse(memberData[4]);
        MaximumLevel = int.Parse(memberData[5]);
        weight = int.Parse(memberData[6]);
    }

    public MonsterTypes Type { get; private set; }
    public int Index { get; private set; }
    public int TimesCaught { get; private set; }
    /// <summary>
    /// The index is padded to two digits, as in "MonsterData_Fire|02".
    /// </summary>
    private string SaveFlag { get { return string.Format("MonsterData_{0}|{1:00}", Type, Index); } }
    public int PageIndex { get; private set; }
    /// <summary>
    /// For example, Index 4 maps to hole 1.
    /// </summary>
    public int HoleIndex { get { return Index % 3; } }
    public int MinimumLevel { get; private set; }
    public int MaximumLevel { get; private set; }

    public void Catch() {
        TimesCaught++;

        // The count is saved before OnCatch runs, so handlers see the persisted value.
        Save();

        if (OnCatch != null) {
            OnCatch(this);
        }
    }

    /// <summary>
    /// Returns this monster's weight divided by the summed weights of the given list; weights of 10
    /// and 30 give 0.25 and 0.75.
    /// </summary>
    public float SpawnPropability(List<MonsterData> available)
    {
        int sum = 0;
        foreach (MonsterData data in available)
        {
            sum += data.weight;
        }
        return (float)weight / sum;
    }

    public void Load() {
        TimesCaught = PlayerPrefs.GetInt(SaveFlag, 0);
    }

    private void Save() {
        PlayerPrefs.SetInt(SaveFlag, TimesCaught);
    }
    
    public override string ToString() {
        return base.GetType().ToString() + string.Format("(Type = {0}, Index = {1}, PageIndex = {2}, MinLevel = {3}, MaxLevel = {4})", Type, Index, PageIndex, MinimumLevel, MaximumLevel);
    }

    public override bool Equals(object obj) {
        if (obj is MonsterData) {
            MonsterData other = (MonsterData) obj;
            return other.Type == this.Type && other.Index == this.Index;
        }

        return false;
    }

    public override int GetHashCode() {
        // The hash combines type and index, matching what Equals compares.
        return ((int) this.Type * 100000) + this.Index;
    }

    public static bool operator ==(MonsterData a, MonsterData b) {
        if(System.Object.ReferenceEquals(a, b)) {
            return true;
        }

        if((object) a == null || (object) b == null) {
            return false;
        }

        return a.Type == b.Type && a.Index == b.Index;
    }

    public static bool operator !=(MonsterData a, MonsterData b) {
        return !(a == b);
    }
}
