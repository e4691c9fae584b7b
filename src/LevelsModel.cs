/*
 * Holds a serializable list of levels, reports how many there are, and calls CleanBlankBlock on
 * each level in list order.
 */
using System.Collections.Generic;
using UnityEngine;
using Methods;

[System.Serializable]
public class LevelsModel
{
    public List<LevelModel> levels;

    public LevelsModel()
    {
    }

    public int GetLevelCount()
    {
        // A null list counts as zero levels instead of throwing.
        return levels != null ? levels.Count : 0;
    }
    public void FilterLevelBlock()
    {
        foreach (LevelModel lv in levels)
        {
            lv.CleanBlankBlock();
        }
    }
}
