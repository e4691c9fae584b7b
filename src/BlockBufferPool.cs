/*
 * Keeps a queue of inactive Block instances and hands them out either onto the playing grid or
 * into the fold parent. Each handed-out block gets its model, its material and a reset transform.
 * Recycle moves a block back under the default parent and makes it inactive, ready for the next
 * pop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlockBufferPool : MonoBehaviour
{
    public int _poolSize;
    public Block _prefeb;
    public Material[] _meterial;

    public Transform _defaultParent;

    public Transform _ballsParent;
    public Transform _foldParent;

    protected Queue<Block> _pool;

    private void OnEnable()
    {
        // Builds a new queue on every enable, instantiating _poolSize fresh blocks each time.
        _pool = new Queue<Block>(_poolSize);
        for (int i = 0; i < _poolSize; i++)
        {
            var b = GameObject.Instantiate(_prefeb);
            b.transform.parent = _defaultParent;
            b.gameObject.SetActive(false);
            _pool.Enqueue(b);
        }
    }

    public Block PopBlockInGame(BlockModel info, Vector2 frameSize)
    {
        // An empty pool falls back to a new instance; its parent is set later by the caller path.
        Block rtn = null;
        if (_pool.Count > 0)
        {
            rtn = _pool.Dequeue();
        }
        else
        {
            rtn = GameObject.Instantiate(_prefeb);
        }

        rtn._isRemove = false;
        rtn.Info = info;
        // Block types start at 1, so type 1 uses _meterial[0] and type N uses _meterial[N-1].
        rtn.GetComponentInChildren<MeshRenderer>().material = _meterial[info.type-1];

        ResetBlockInGame(rtn, frameSize);
        rtn.OnNewBlock(true);
        return rtn;
    }

    public Block PopBlockInFold(BlockModel info, Vector3 position)
    {
        Block rtn = null;
        if (_pool.Count > 0)
        {
            rtn = _pool.Dequeue();
        }
        else
        {
            rtn = GameObject.Instantiate(_prefeb);
        }

        rtn._isRemove = false;
        rtn.Info = info;
        rtn.GetComponentInChildren<MeshRenderer>().material = _meterial[info.type - 1];
        rtn.transform.parent = _foldParent;
        rtn.transform.localScale = new Vector3(1, 1, 1);
        rtn.transform.localEulerAngles = Vector3.zero;
        rtn.transform.position = position;
        rtn.gameObject.SetActive(true);

        // Fold blocks appear at once, without the staggered in-animation.
        rtn.OnNewBlock(false);
        return rtn;
    }

    public void ResetBlockInGame(Block block, Vector2 frameSize)
    {
        //挂载到游戏区域，必须在active之前
        block.transform.parent = _ballsParent;

        //设置位置尺寸
        block.transform.localScale = new Vector3(1, 1, 1);
        block.transform.localEulerAngles = Vector3.zero;

        var halfSize = frameSize / 2;
        // Centres the grid on the parent's origin. Even width 4: halfSize 2, x=0 gives 3.6*(0.5-2)
        // = -5.4 and x=3 gives 5.4. Odd width 3: (int)1.5 = 1, x=0 gives -3.6 and x=1 gives 0.
        var blockPosition = new Vector3(frameSize.x % 2 == 0 ? Block._modelWidth * (block.Info.x + 0.5f - (int)halfSize.x) : Block._modelWidth * (block.Info.x - (int)halfSize.x), frameSize.y % 2 == 0 ? Block._modelWidth * (block.Info.y + 0.5f - (int)halfSize.y) : Block._modelWidth * (block.Info.y - (int)halfSize.y), 0);
        block.transform.localPosition = blockPosition;
        block.gameObject.SetActive(true);
    }

    public void Recycle(Block block)
    {
        block.transform.parent = _defaultParent;
        block.gameObject.SetActive(false);
        // The recycled block is enqueued again, so the queue can grow beyond _poolSize.
        _pool.Enqueue(block);
    }
}
