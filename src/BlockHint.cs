/*
 * Works out which block types the player has too few of to reach the level's result, and shows
 * hint sprites for them one type at a time. Reset counts the types in the level's blocks and in
 * its result. CreateHint then takes the next short type and places a sprite at each result cell of
 * that type. Both methods first clear existing hints by destroying every object tagged "hint".
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockHint : MonoBehaviour
{
    public GameObject _Obj_hint;

    public Transform _parent_hint;

    protected LevelModel _currentLevel;

    protected List<int> _hintList;

    public void RemoveHint()
    {
        _hintList = new List<int>();
        //先删除已生成的
        GameObject[] hintGroups = GameObject.FindGameObjectsWithTag("hint");
        foreach (GameObject g in hintGroups)
        {
            GameObject.Destroy(g);
        }
    }

    public void Reset(LevelModel config)
    {
        _hintList = new List<int>();
        _currentLevel = config;
        //先删除已生成的
        GameObject[] hintGroups = GameObject.FindGameObjectsWithTag("hint");
        foreach (GameObject g in hintGroups)
        {
            GameObject.Destroy(g);
        }

        // Counts how many blocks of each type the level starts with.
        Dictionary<int, int> dic_blocks = new Dictionary<int, int>();
        Dictionary<int, int> dic_result = new Dictionary<int, int>();
        foreach (BlockModel b in _currentLevel.blocks)
        {
            if (dic_blocks.ContainsKey(b.type))
            {
                dic_blocks[b.type] += 1;
            }
            else
            {
                dic_blocks.Add(b.type, 1);
            }
        }

        // Counts how many blocks of each type the result needs.
        foreach (BlockModel b in _currentLevel.result)
        {
            if (dic_result.ContainsKey(b.type))
            {
                dic_result[b.type] += 1;
            }
            else
            {
                dic_result.Add(b.type, 1);
            }
        }

        //判断需要灯多少
        foreach (int key in dic_result.Keys)
        {
            // Every result type must also occur in blocks, because the indexer is read unchecked.
            // If the level has 2 red but the result needs 4, red is queued for a hint.
            if (dic_result[key] > dic_blocks[key])
            {
                _hintList.Add(key);
            }
        }
    }

    public bool IsCanHint()
    {
        return (_hintList.Count > 0);
    }

    public void CreateHint()
    {
        if (_hintList.Count == 0)
        {
            return;
        }

        XMonoSingleton<AudioMgr>.Instance.SoundPlay("hint",1.0f);

        // Hints are used up in the order the types were queued, one type per call.
        int curLightType = _hintList[0];
        _hintList.RemoveAt(0);

        List<BlockModel> lightList = new List<BlockModel>();
        foreach (BlockModel b in _currentLevel.result)
        {
            if (b.type == curLightType)
            {
                lightList.Add(b);
            }
        }

        Vector2 frameSize = new Vector2(_currentLevel.width, _currentLevel.height);
        foreach (BlockModel b in lightList)
        {
            GameObject _curGO_hint = GameObject.Instantiate(_Obj_hint);
            // The sprite path is looked up by the type's integer value in
            // resource.c_path_blockTexture.
            _curGO_hint.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(resource.c_path_blockTexture[b.type]);
            _curGO_hint.transform.parent = _parent_hint;
            _curGO_hint.transform.localScale = new Vector3(1, 1, 1);
            _curGO_hint.transform.localEulerAngles = Vector3.zero;

            var halfSize = frameSize / 2;
            // Uses the same grid-to-local formula as BlockBufferPool.ResetBlockInGame, so hints
            // line up with real blocks.
            var blockPosition = new Vector3(frameSize.x % 2 == 0 ? Block._modelWidth * (b.x + 0.5f - (int)halfSize.x) : Block._modelWidth * (b.x - (int)halfSize.x), frameSize.y % 2 == 0 ? Block._modelWidth * (b.y + 0.5f - (int)halfSize.y) : Block._modelWidth * (b.y - (int)halfSize.y), 0);
            _curGO_hint.transform.localPosition = blockPosition;
        }
    }
}
