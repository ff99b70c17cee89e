using System.Linq;
using UnityEngine;

namespace GalraLio.MyGym.Data.PlayerProfile
{
  /// <summary>
  /// levelUpsData holds cumulative experience totals. Reaching entry i means level i+1; e.g.
  /// {100,250,450}: 0-99 gives level 0, 250 gives level 2.
  /// </summary>
  public class ExperienceLevels
  {
    public ExperienceLevels(int[] levelUpsData) => this.levelUpsData = levelUpsData;

    public int[] levelUpsData { get; private set; }

    public int maxLevel => this.levelUpsData.Length;

    /// <summary>
    /// Experience span of a level, e.g. level 1 with {100,250}: 250-100 = 150. Returns 0 for level
    /// 0 or the last level.
    /// </summary>
    public int GetExpThreshold(int level)
    {
      if (level <= 0 || level >= this.levelUpsData.Length)
        return 0;
      int num = this.levelUpsData[level - 1];
      int levelUpsDatum = this.levelUpsData[level];
      return levelUpsDatum - num;
    }

    public string GetExpRatioStr(int expValue_, int curLevel)
    {
      if (curLevel <= 0 || curLevel >= this.levelUpsData.Length)
        return string.Empty;
      int expValue = expValue_;
      int num1 = curLevel;
      int levelUpsDatum1 = this.levelUpsData[num1 - 1];
      int levelUpsDatum2 = this.levelUpsData[num1];
      // Clamped so experience below the level's start shows 0, not a negative value.
      int num2 = Mathf.Max(0, expValue - levelUpsDatum1);
      int num3 = levelUpsDatum2 - levelUpsDatum1;
      return num2.ToString() + "/" + num3.ToString();
    }

    public float GetExpRatio(float expValue_, int curLevel)
    {
      float num = (float) expValue_;
      int index = curLevel;
      // Result 1 at or past the last level. The divisor comes from the experience, not from
      // curLevel, so experience and level must agree.
      return index >= this.levelUpsData.Length ? 1f : (num - (float) this.GetPrevExpThreshold(index)) / ((float) this.GetCurrentExpThreshold((int) num) - (float) this.GetPrevExpThreshold(index));
    }

    public int GetPrevExpThreshold(int level)
    {
      int num = 0;
      for (int index = 0; index < this.levelUpsData.Length; ++index)
      {
        if (level == index)
          return num;
        num = this.levelUpsData[index];
      }
      return 0;
    }

    /// <summary>
    /// Levels past the table end clamp to the final total.
    /// </summary>
    public int ExpByLvl(int lvl) => lvl >= this.levelUpsData.Length ? this.levelUpsData[this.levelUpsData.Length - 1] : this.levelUpsData[lvl];

    public int GetLevelByTable(int expVal)
    {
      for (int index = 0; index < this.levelUpsData.Length; ++index)
      {
        int levelUpsDatum = this.levelUpsData[index];
        if (expVal < levelUpsDatum)
          return index;
      }
      // Experience at or above the last total gives maxLevel.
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
      // -1 when the experience is past every total.
      return -1;
    }
  }
}
