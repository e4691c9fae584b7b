/*
 * Loads the level, part and coin tables from JSON resources on Awake and keeps the player's
 * progress and coins in PlayerPrefs. The current level is found by wrapping the part number over
 * the part table, then adding the level counts of all earlier parts to the index within the part.
 * GameSuccess moves that index on, or starts the next part at index 0, and saves.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataMgr : XMonoSingleton<DataMgr>
{
    protected LevelsModel _levels;
    protected PartsModel _parts;
    protected CoinsModel _coins;

    void Awake()
    {
        _levels = JsonUtility.FromJson<LevelsModel>(Resources.Load<TextAsset>(resource.c_path_levels).text);
        _levels.FilterLevelBlock();
        _parts = JsonUtility.FromJson<PartsModel>(Resources.Load<TextAsset>(resource.c_path_parts).text);
        _coins = JsonUtility.FromJson<CoinsModel>(Resources.Load<TextAsset>(resource.c_path_coins).text);
    }

    //大关,从1开始;最后一关之后从第一大关的关卡重新开始
    public int CurrentPart
    {
        get
        {
            return PlayerPrefs.GetInt("CurrentPart", 1);
        }
    }

    //大关中的小关,从0开始
    public int CurrentPartIndex
    {
        get
        {
            return PlayerPrefs.GetInt("CurrentPartIndex", 0);
        }
    }

    public int CoinCount
    {
        get
        {
            // Until a count has been stored, the coin table's starting coins are the balance.
            return PlayerPrefs.GetInt("CoinCount", _coins.coin);
        }
        set
        {
            PlayerPrefs.SetInt("CoinCount", value);
            PlayerPrefs.Save();
        }
    }

    protected int PartDataIndex(int part)
    {
        // Parts wrap: with 3 parts, part 4 uses entry 0, as part 1 does; part 0 gives -1, which is
        // out of range.
        return (part - 1) % _parts.parts.Count;
    }

    public int CurrentPartLevelCount
    {
        get
        {
            return _parts.parts[PartDataIndex(CurrentPart)].levelCount;
        }
    }

    //完成大关时显示的图片,此时CurrentPart已经是下一大关
    public string CurrentPartImgUrl
    {
        get
        {
            return _parts.parts[PartDataIndex(CurrentPart - 1)].image;
        }
    }

    public LevelModel CurrentLevelConfig
    {
        get
        {
            int index = CurrentPartIndex;
            // Example: parts of 10 and 15 levels, part 2 and index 3 give level 10 + 3 = 13.
            for (int i = 0; i < PartDataIndex(CurrentPart); i++)
            {
                index += _parts.parts[i].levelCount;
            }
            return _levels.levels[index];
        }
    }

    public int UseCoin_p_undo
    {
        get
        {
            return _coins.p_undo;
        }
    }

    public int UseCoin_p_hint
    {
        get
        {
            return _coins.p_hint;
        }
    }

    public int GetCoin_video
    {
        get
        {
            return _coins.video;
        }
    }

    //过关,进入下一关;完成大关时返回true
    public bool GameSuccess()
    {
        // Example: a part of 10 levels at index 9 gives 10 >= 10, so the part advances and the
        // index resets; both keys are saved together.
        bool isPartDone = CurrentPartIndex + 1 >= CurrentPartLevelCount;
        if (isPartDone)
        {
            PlayerPrefs.SetInt("CurrentPart", CurrentPart + 1);
            PlayerPrefs.SetInt("CurrentPartIndex", 0);
        }
        else
        {
            PlayerPrefs.SetInt("CurrentPartIndex", CurrentPartIndex + 1);
        }
        PlayerPrefs.Save();
        return isPartDone;
    }
}

[System.Serializable]
public class PartModel
{
    public int levelCount;
    public string image;
}

[System.Serializable]
public class PartsModel
{
    public List<PartModel> parts;
}

[System.Serializable]
public class CoinsModel
{
    //初始金币,撤回和提示的价格,看视频的奖励
    public int coin;
    public int p_undo;
    public int p_hint;
    public int video;
}
