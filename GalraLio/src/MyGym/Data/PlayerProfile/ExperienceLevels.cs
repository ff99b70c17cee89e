/*
 * Maps experience points to levels using a table of cumulative totals, expected in ascending
 * order, where level L runs from entry L-1 up to entry L. Level lookups scan the table for the
 * first entry above the experience value. The span, label and ratio helpers subtract neighbouring
 * entries.
 */
using System.Linq;
using UnityEngine;

namespace GalraLio.MyGym.Data.PlayerProfile
{
  public class ExperienceLevels
  {
    public ExperienceLevels(int[] levelUpsData) => this.levelUpsData = levelUpsData;

    public int[] levelUpsData { get; private set; }

    public int maxLevel => this.levelUpsData.Length;

    /// <summary>
    /// With the table {0,100,250}, level 2 gives 250-100=150. Level 0, or any level at or past the
    /// table length, gives 0.
    /// </summary>
    public int GetExpThreshold(int level)
    {
      if (level <= 0 || level >= this.levelUpsData.Length)
        return 0;
      int levelStart = this.levelUpsData[level - 1];
      int levelEnd = this.levelUpsData[level];
      return levelEnd - levelStart;
    }

    public string GetExpRatioStr(int expValue, int curLevel)
    {
      if (curLevel <= 0 || curLevel >= this.levelUpsData.Length)
        return string.Empty;
      int levelStart = this.levelUpsData[curLevel - 1];
      int levelEnd = this.levelUpsData[curLevel];
      // Clamped at zero, so experience below the level start shows 0 rather than a negative count.
      int expInLevel = Mathf.Max(0, expValue - levelStart);
      int levelSpan = levelEnd - levelStart;
      return expInLevel.ToString() + "/" + levelSpan.ToString();
    }

    public float GetExpRatio(float expValue, int curLevel)
    {
      // Levels at or past the table length report 1. Otherwise, with {0,100,250}, 150 exp at level
      // 2 gives (150-100)/(250-100)=0.33.
      return curLevel >= this.levelUpsData.Length ? 1f : (expValue - (float) this.GetPrevExpThreshold(curLevel)) / ((float) this.GetCurrentExpThreshold((int) expValue) - (float) this.GetPrevExpThreshold(curLevel));
    }

    public int GetPrevExpThreshold(int level)
    {
      int previousTotal = 0;
      for (int index = 0; index < this.levelUpsData.Length; ++index)
      {
        if (level == index)
          return previousTotal;
        previousTotal = this.levelUpsData[index];
      }
      return 0;
    }

    public int ExpByLvl(int lvl) => lvl >= this.levelUpsData.Length ? this.levelUpsData[this.levelUpsData.Length - 1] : this.levelUpsData[lvl];

    /// <summary>
    /// With {0,100,250}, 150 exp returns 2. Exp at or above the last entry returns the table
    /// length, which is maxLevel.
    /// </summary>
    public int GetLevelByTable(int expVal)
    {
      for (int index = 0; index < this.levelUpsData.Length; ++index)
      {
        int levelUpsDatum = this.levelUpsData[index];
        if (expVal < levelUpsDatum)
          return index;
      }
      return this.levelUpsData.Length;
    }

    public int GetCurrentExpThreshold(int expValue)
    {
      for (int index = 0; index < this.levelUpsData.Length; ++index)
      {
        int levelUpsDatum = this.levelUpsData[index];
        if (expValue < levelUpsDatum)
          return levelUpsDatum;
      }
      return -1;
    }
  }
}
