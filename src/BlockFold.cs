/*
 * Drives the folding animator and records each finished fold on a stack so it can be undone. It
 * reports each finished animation to the Game singleton with the blocks currently under this
 * transform. ResetFold must run first, because the stack is only created there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlockFold : MonoBehaviour
{
    public Animator _animator;

    protected Stack<BlockFoldPath> _pathQueue;

    protected int _currentDrc;

    public void ResetFold()
    {
        // Replaces the stack, discarding all undo history.
        _pathQueue = new Stack<BlockFoldPath>(10);
    }

    public void PlayAnimation(string id)
    {
        XMonoSingleton<AudioMgr>.Instance.SoundPlay("fold", 1.0f);
        // The id doubles as the animator trigger name and must parse as an integer, or int.Parse
        // throws.
        _currentDrc = int.Parse(id);
        _animator.SetTrigger(id);
    }

    public void EventFoldFinished()
    {
        XMonoSingleton<AudioMgr>.Instance.SoundPlay("folddown", 1.0f);
        _animator.StopPlayback();
        // -1 is set only by OnUndo, marking the fold-back animation, which records no new path.
        if (_currentDrc == -1)
        {
            XMonoSingleton<Game>.Instance.OnFoldBackAnmFinished(GetComponentsInChildren<Block>());
        }
        else
        {
            // Saves the direction, this transform's position and each child block's grid
            // coordinates so OnUndo can rebuild the fold.
            BlockFoldPath p = new BlockFoldPath();
            p.direction = _currentDrc;
            p.position = transform.localPosition;
            p.a_index = new List<Vector2>();
            var _blocks = GetComponentsInChildren<Block>();
            foreach (var b in _blocks)
            {
                p.a_index.Add(new Vector2(b.Info.x, b.Info.y));
            }
            _pathQueue.Push(p);
            XMonoSingleton<Game>.Instance.OnFoldingUpAnimFinished(_blocks);
        }
    }

    public void EventFoldErrorFinished()
    {
        _animator.StopPlayback();
        XMonoSingleton<Game>.Instance.OnFoldingUpErrorAnimFinished(GetComponentsInChildren<Block>());
    }

    public void EventChangeDir()
    {
        Block[] blocks = GetComponentsInChildren<Block>();
        foreach (Block b in blocks)
        {
            Quaternion q = b.gameObject.transform.localRotation;
            // Forces every child's Z angle to 180.
            b.gameObject.transform.localEulerAngles = new Vector3(q.x, q.y, 180);
        }
    }

    public bool IsCanUndo()
    {
        return _pathQueue.Count != 0;
    }

    public void OnUndo()
    {
        if (_pathQueue.Count == 0)
        {
            return;
        }

        XMonoSingleton<AudioMgr>.Instance.SoundPlay("fold", 1.0f);
        BlockFoldPath p = _pathQueue.Pop();

        // Restores the fold's position before the blocks are reattached.
        transform.localPosition = p.position;

        List<Block> popBlocks = XMonoSingleton<Game>.Instance.PopBlock(p.a_index);
        foreach (Block b in popBlocks)
        {
            b.transform.parent = transform;
        }

        // Undo plays a paired trigger: direction 1 plays "3", 2 plays "4", 3 plays "1" and 4 plays
        // "2".
        if (p.direction == 1)
        {
            _animator.SetTrigger("3");
        }
        else if (p.direction == 2)
        {
            _animator.SetTrigger("4");
        }
        else if (p.direction == 3)
        {
            _animator.SetTrigger("1");
        }
        else if (p.direction == 4)
        {
            _animator.SetTrigger("2");
        }
        _currentDrc = -1;
    }
}

/// <summary>
/// One undo entry, holding the fold position, the child grid coordinates and the direction code.
/// </summary>
public class BlockFoldPath
{
	public Vector3 position;
	public List<Vector2> a_index;
	//1:left 2:right 3:up 4:down
	public int direction;
}
