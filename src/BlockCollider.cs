/*
 * Forwards a mouse click on the block to the game singleton, passing the block's type.
 */
using UnityEngine;

public class BlockCollider : MonoBehaviour
{
    public Block _block;

    private void OnMouseDown()
    {
        XMonoSingleton<Game>.Instance.OnFocusBlock(_block.Info.type);
    }
}
