/*
 * Runs the board of a folding puzzle. OnStartNewGame builds an empty width×height grid from
 * DataMgr's level config and triggers the intro animation; its end handler places the starting
 * blocks and opens input. An arrow gesture collects every live block of the selected type and
 * mirrors it across a fold line beside the selection. The fold animation's end handlers either
 * commit the mirrored blocks into the grid or recycle them. A full grid ends the level through
 * DataMgr.GameSuccess, which picks a big or small success path. _isOpenTouch is the shared flag
 * that keeps input closed while folds, replays and overlays run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Game : XMonoSingleton<Game>
{
    public LyGame _ui;
    public Transform _boardTrans;
    public SpriteRenderer sp_boardBg;
    public SpriteRenderer sp_boardBgImage;
    public SpriteRenderer sp_boardFrame;
    public BlockHint _blockHint;
    public BlockFold _blockFold;
    public BlockBufferPool _blocksPool;
    public Effect _effect;

    protected float _screenScale;
    protected bool _isOpenTouch = false;
    protected bool _isListenGesture = false;

    /// <summary>
    /// Width, height and starting blocks of this config drive every grid loop. aa_blocks is indexed
    /// [x][y] with x below width and y below height; a null entry is an empty cell, and a grid with
    /// no nulls wins the level.
    /// </summary>
    protected LevelModel _currentLVConfig;
    //控制方块的状态
    protected List<List<Block>> aa_blocks;
    //当前方块选择的类型 0 未选

    protected int _selectType;    
    protected Animator _animator;

    /// <summary>
    /// Caches the Animator on first use. Every SetTrigger call below re-enables it first, because
    /// OnAnimEnd disables it.
    /// </summary>
    protected Animator MyAnimator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }
    }          
    void Start()
    {  
        // Moves the game root onto the UI frame before the touch handlers are registered.
        XMonoSingleton<GameFrameAdaptation>.Instance.GameOBJPosition2Frame( transform);
       
        _isOpenTouch = false;
        _isListenGesture = false;
        GetComponent<TouchUtils>().RegistTouchFunc(ActiveOnTouched);
        GetComponent<TouchUtils>().RegistArrowTapFunc(ActiveOnGesture);

    }
    //解决误操作问题
    protected void ActiveOnTouched(int index, TouchUtils.TouchBaseType touchType, Vector3 point)
    {
        // Touch events only arm or disarm gesture listening. TouchMoved arms it and TouchFinished
        // disarms it, so an arrow gesture is acted on only while a drag is armed.
        if (!_isOpenTouch)
        {
            return;
        }
        if (touchType == TouchUtils.TouchBaseType.TouchMoved)
        {
            _isListenGesture = true;
        }
        else if (touchType == TouchUtils.TouchBaseType.TouchFinished)
        {
            _isListenGesture = false;
        }
    }
    protected void ActiveOnGesture(TouchUtils.TouchBaseType touchType,TouchUtils.ArrowType arrowType,Vector3 touchPos)
    {
        if (_isOpenTouch && _isListenGesture)
        {
            // Disarming before acting means one armed drag yields at most one fold.
            _isListenGesture = false;
            OnGesture(arrowType);
            
        }
    }
   
    public void OnStartNewGame()
    {

        _currentLVConfig = XMonoSingleton<DataMgr>.Instance.CurrentLevelConfig;

        _blockHint.Reset(_currentLVConfig);


        _blockFold.ResetFold();
        _boardTrans.localPosition = Vector2.zero;
        sp_boardBgImage.sprite = null;
        // The background is sized in world units as cells times Block._modelWidth, and the frame
        // adds 0.4 on each axis. For example, a 4×3 level gets a frame of (4w+0.4, 3w+0.4), where
        // w is the cell width.
        sp_boardBg.size = new Vector2(_currentLVConfig.width, _currentLVConfig.height) * Block._modelWidth;
        sp_boardFrame.size = sp_boardBg.size + new Vector2(0.4f,0.4f);
        // Scales the board so the frame fits inside the UI frame rectangle.
        XMonoSingleton<GameFrameAdaptation>.Instance.GameOBJScale2Frame(_boardTrans, sp_boardFrame.size);
        //清除所有Blocks
        Block[] blocks = (Block[])GameObject.FindObjectsOfType(typeof(Block));
        // Every Block in the scene goes back to the pool before the grid is rebuilt, including
        // leftovers from the previous level.
        foreach (Block block in blocks)
        {
            _blocksPool.Recycle(block);
        }

        // The grid starts all null; the starting blocks are placed only in
        // OnStartNewGameAnimFinished.
        aa_blocks = new List<List<Block>>();
        for (int x = 0; x < _currentLVConfig.width; x++)
        {
            List<Block> tempList = new List<Block>();
            aa_blocks.Add(tempList);
            for (int y = 0; y < _currentLVConfig.height; y++)
            {
                tempList.Add(null);
            }
        }
        MyAnimator.enabled = true;
        MyAnimator.SetTrigger("OnStartNewGame");
    }
    //方块
    public void OnStartNewGameAnimFinished()
    {
        XMonoSingleton<AudioMgr>.Instance.SoundPlay("wood",0.5f);
        // Each starting block from the config is popped from the pool and stored at its own config
        // coordinates.
        foreach (var block in _currentLVConfig.blocks)
        {
                                                                                                       //针对于方块大小进行修改，
            aa_blocks[block.x][block.y] = _blocksPool.PopBlockInGame(block, new Vector2(_currentLVConfig.width, _currentLVConfig.height));
        }

        // Input opens here, once the starting blocks exist.
        _isOpenTouch = true;
        _isListenGesture = false;
    }
    //重玩
    public void OnReplay()
    {
        // Replay keeps the config's starting blocks and removes every block that folds added. If
        // none were added, no animation plays and cleanup runs at once.
        bool isOnlyStartBlocks = true;
        for (int x = 0; x < _currentLVConfig.width; x++)
        {
            for (int y = 0; y < _currentLVConfig.height; y++)
            {
                Block block = aa_blocks[x][y];
                if (block != null)
                {
                    bool isAddedBlock = true;
                    // Scans the starting list for each occupied cell; a cell that matches any
                    // starting coordinate is kept.
                    foreach (var b in _currentLVConfig.blocks)
                    {
                        if (b.x == x && b.y == y )
                        {
                            isAddedBlock = false;

                        }
                    }
                    
                    //判断这个方块是否会被起飞
                    if (isAddedBlock)
                    {
                        isOnlyStartBlocks = false;
                        // Clearing the cell frees it in the grid right away, while the block
                        // itself is recycled later in OnReplayAnimFinished.
                        aa_blocks[x][y] = null;
                        
                        block.PlayRemoveAnim();
                    }
                    else                      
                    {
                        // Kept blocks are lifted to z 0.02 while the others animate away;
                        // OnReplayAnimFinished puts them back to z 0.
                        block.transform.localPosition = new Vector3(block.transform.localPosition.x, block.transform.localPosition.y, 0.02f); 
                    }
                }                
            }
        }
        
        //遍历所有方块，只要不是初始方块就起飞回收
        
        if (isOnlyStartBlocks)
        {
            OnReplayAnimFinished();
        }
        else
        {
            XMonoSingleton<AudioMgr>.Instance.SoundPlay("woodJump",1f);
            // The 1.2 second delay lets the removal animations play before recycling.
            this.Invoke("OnReplayAnimFinished", 1.2f);
        }
       

    }
    private void OnReplayAnimFinished()
    {
        //只剩初始方块
        Block[] blocks = (Block[])GameObject.FindObjectsOfType(typeof(Block));
        foreach (Block block in blocks)
        {
            if (block != null)
            {
                // Blocks flagged _isRemove are recycled with the flag cleared, so a pooled block
                // returns unflagged. All other blocks return to z 0.
                if (block._isRemove)
                {
                    block._isRemove = false;
                    _blocksPool.Recycle(block);
                }
                else
                {
                    block.transform.localPosition = new Vector3(block.transform.localPosition.x, block.transform.localPosition.y, 0);                    
                }
            }            
        }
        _blockFold.ResetFold();
    }
    //点箭头
    public void OnGesture(TouchUtils.ArrowType arrowType)
    {
    
        // Types 0 and 1 are ignored. The field comment marks 0 as "nothing selected", and OnSkip
        // fills gaps with type 1 blocks.
        if (_selectType == 0 || _selectType == 1)
        {
            return ;
        }
        List<Block> currentSelectedBlocks = new List<Block>();
        Block[] blocks = (Block[])GameObject.FindObjectsOfType(typeof(Block));
        foreach (Block block in blocks)
        {
            // The selection gathers every live block of the chosen type from the whole scene,
            // skipping blocks already flagged for removal.
            if (block.Info.type == _selectType && !block._isRemove)
            {
                currentSelectedBlocks.Add(block);
            }
        }
        if (currentSelectedBlocks.Count == 0)
        {
            return;
        }

        // Input closes for the fold. The fold end handlers reopen it, except when the board
        // becomes full.
        _isOpenTouch = false;
        OnFoldingUp(currentSelectedBlocks, arrowType);
    }
    //翻起
    protected void OnFoldingUp(List<Block> selectedBlocks, TouchUtils.ArrowType arrowType)
    {
        //计算合适的位置
        Vector3 bottomCorner = selectedBlocks[0].gameObject.transform.localPosition;
        // Bounding box of the selection in local coordinates: bottomCorner holds the minimum x and
        // y, and topCorner holds the maximum.
        Vector3 topCorner = bottomCorner;
        foreach (Block block in selectedBlocks)
        {

            Vector3 pos = block.transform.localPosition;
            if (pos.x < bottomCorner.x)
            {
                bottomCorner.x = pos.x;
            }
            if (pos.x > topCorner.x)
            {
                topCorner.x = pos.x;
            }
            if (pos.y < bottomCorner.y)
            {
                bottomCorner.y = pos.y;
            }
            if (pos.y > topCorner.y)
            {
                topCorner.y = pos.y;
            }

        }

        // One out-of-bounds or occupied target fails the whole fold. Mirrored blocks are still
        // made for every selected block, so the failure animation can show them.
        bool isSuccess = true;


        Vector3 foldPos = Vector3.zero;
        if (arrowType == TouchUtils.ArrowType.Left)
        {
            // The fold line sits 1.8 units left of the leftmost block, at the vertical middle of
            // the selection.
            foldPos = new Vector3(bottomCorner.x - 1.8f, (bottomCorner.y + topCorner.y) / 2.0f, 0.15f);
            _blockFold.transform.localPosition = foldPos;
            foreach (Block block in selectedBlocks)
            {
                // Doubling the offset to the fold line gives the shift to the mirrored spot,
                // rounded to whole cells. With a cell width of 1.2, a block at x 2.0 and a line at
                // 0.2 shifts by (0.2−2.0)×2 = −3.6, which is −3 cells.
                Vector3 d = (foldPos - block.transform.localPosition) * 2.0f;
                // Left and right folds change only the column; the row stays.
                Vector2 info = new Vector2(block.Info.x + Mathf.Round(d.x / Block._modelWidth), block.Info.y );
                // A target outside the grid, or on any occupied cell, marks the fold as failed.
                if (info.x < 0 || info.y < 0 || info.x >= _currentLVConfig.width || info.y >= _currentLVConfig.height || aa_blocks[(int)info.x][(int)info.y] != null)
                {
                    isSuccess = false;
                }
                // Each mirrored block starts at the world position of its source block.
                _blocksPool.PopBlockInFold(new BlockModel((int)info.x, (int)info.y, block.Info.type), block.gameObject.transform.position);
            }
        }
        else if (arrowType == TouchUtils.ArrowType.Right)
        {
            foldPos = new Vector3(topCorner.x + 1.8f, (bottomCorner.y + topCorner.y) / 2.0f, 0.15f);
            _blockFold.transform.localPosition = foldPos;
            foreach (Block block in selectedBlocks)
            {
                Vector3 d = (foldPos - block.transform.localPosition) * 2.0f;
                Vector2 info = new Vector2(block.Info.x + Mathf.Round(d.x / Block._modelWidth), block.Info.y );
                if (info.x < 0 || info.y < 0 || info.x >= _currentLVConfig.width || info.y >= _currentLVConfig.height || aa_blocks[(int)info.x][(int)info.y] != null)
                {
                    isSuccess = false;
                }
                _blocksPool.PopBlockInFold(new BlockModel((int)info.x, (int)info.y, block.Info.type), block.gameObject.transform.position);
            }
        }
        else if (arrowType == TouchUtils.ArrowType.Up)
        {
            foldPos = new Vector3((bottomCorner.x + topCorner.x) / 2.0f, topCorner.y + 1.8f, 0.15f);
            _blockFold.transform.localPosition = foldPos;
            foreach (Block block in selectedBlocks)
            {
                Vector3 d = (foldPos - block.transform.localPosition) * 2.0f;
                // Up and down folds change only the row; the column stays.
                Vector2 info = new Vector2(block.Info.x, block.Info.y +Mathf.Round(d.y/Block._modelWidth));
                if (info.x < 0 || info.y < 0 || info.x >= _currentLVConfig.width || info.y >= _currentLVConfig.height || aa_blocks[(int)info.x][(int)info.y] != null)
                {
                    isSuccess = false;
                }
                _blocksPool.PopBlockInFold(new BlockModel((int)info.x, (int)info.y, block.Info.type), block.gameObject.transform.position);
            }
        }
        else if (arrowType == TouchUtils.ArrowType.Down)
        {
            foldPos = new Vector3((bottomCorner.x + topCorner.x) / 2.0f, bottomCorner.y - 1.8f, 0.15f);
            _blockFold.transform.localPosition = foldPos;
            foreach (Block block in selectedBlocks)
            {
                Vector3 d = (foldPos - block.transform.localPosition) * 2.0f;
                Vector2 info = new Vector2(block.Info.x, block.Info.y +Mathf.Round(d.y/Block._modelWidth));
                if (info.x < 0 || info.y < 0 || info.x >= _currentLVConfig.width || info.y >= _currentLVConfig.height || aa_blocks[(int)info.x][(int)info.y] != null)
                {
                    isSuccess = false;
                }
                _blocksPool.PopBlockInFold(new BlockModel((int)info.x, (int)info.y, block.Info.type), block.gameObject.transform.position);
            }
        }
        // The animation name is the arrow's enum value for a valid fold, or that value plus 4 for
        // a failed one. For example, arrow value 2 plays "2" on success and "6" on failure.
        _blockFold.PlayAnimation("" + ((int)arrowType + (isSuccess ? 0 : 4)));

    }
    //AnimFinished
    public void OnFoldingUpAnimFinished(Block[] blocks)
    {
        Vector2 LMaxSize = new Vector2(_currentLVConfig.width, _currentLVConfig.height);
        foreach (Block block in blocks)
        {
            // Committed blocks are reset into the game and written at their own Info coordinates.
            _blocksPool.ResetBlockInGame(block, LMaxSize);
            aa_blocks[block.Info.x][block.Info.y] = block;
        }
        //翻折成功屏幕判定
        bool isBoardFull = true;
        // The board counts as full only when no cell is null; this is the win check.
        for (int x = 0; x < LMaxSize.x; x++)
        {
            for (int y = 0; y < LMaxSize.y; y++)
            {
                if (aa_blocks[x][y] == null)
                {
                    isBoardFull = false;
                }
            }
        }

        if (isBoardFull)
        {

            OnGameSuccess();
            
        }
        else
        {
            MyAnimator.enabled = true;
            // The integer Random.Range excludes the upper bound, so this picks one of the triggers
            // OnShark1 to OnShark4.
            MyAnimator.SetTrigger("OnShark" + UnityEngine.Random.Range(1, 5));
            _isOpenTouch = true;
        }

    }

    /// <summary>
    /// A failed fold discards its mirrored blocks and reopens input without changing the grid.
    /// </summary>
    public void OnFoldingUpErrorAnimFinished(Block[] blocks)
    {
        foreach (Block block in blocks)
        {
            _blocksPool.Recycle(block);
        }
        _isOpenTouch = true;
    }

    /// <summary>
    /// Discards the returned blocks, plays a random shake and reopens input.
    /// </summary>
    public void OnFoldBackAnmFinished(Block[] blocks)
    {
        MyAnimator.enabled = true;
        MyAnimator.SetTrigger("OnShark" + UnityEngine.Random.Range(1, 5));
        foreach (Block block in blocks)
        {
            _blocksPool.Recycle(block);
        }
        _isOpenTouch = true;
    }
    //成功折叠时状态
    public void OnGameSuccess()
    {      
        _blockHint.RemoveHint();

        for (int x = 0; x < _currentLVConfig.width; x++)
        {
            for (int y = 0; y < _currentLVConfig.height; y++)
            {
                Block block = aa_blocks[x][y];
                if (block != null)
                {
                    block.PlayHappyAnim();
                }
            }
        }
        // The result of DataMgr.GameSuccess picks the path. True shows the big success. False
        // shows the small success and, after 0.8 s, triggers OnSmallSuccess;
        // OnSmallSuccessAnimFinished then starts a new game.
        if (XMonoSingleton<DataMgr>.Instance.GameSuccess())
        {
            XMonoSingleton<AudioMgr>.Instance.SoundPlay("completed", 1f);
            //显示折叠之后图片
            _ui.ShowBigSuccess();
            MyAnimator.enabled = true;
            MyAnimator.SetTrigger("OnShark" + UnityEngine.Random.Range(1, 5));
        }
        else
        {
            _ui.ShowSmallSuccess();
            XMonoSingleton<AudioMgr>.Instance.SoundPlay("smallCompleted", 1f);
            this.Invoke("OnGameSuccessLater", 0.8f);
        }
        

    }
    public void OnGameSuccessLater()
    {
        MyAnimator.enabled = true;
        MyAnimator.SetTrigger("OnSmallSuccess");
    }

    public void OnBigSuccessAnimFinished()
    {
        //颗粒效果
        _effect.PlayEffect(3);
        // Reveals the part image at the background's size, while every grid block plays its
        // removal animation.
        sp_boardBgImage.sprite = Resources.Load<Sprite>( XMonoSingleton<DataMgr>.Instance.CurrentPartImgUrl);
        sp_boardBgImage.size = sp_boardBg.size;

        XMonoSingleton<AudioMgr>.Instance.SoundPlay("woodJump",1f);
        for (int x = 0; x < _currentLVConfig.width; x++)
        {
            for (int y = 0; y < _currentLVConfig.height; y++)
            {
                Block block = aa_blocks[x][y];
                if (block != null)
                {
                    block.PlayRemoveAnim();
                }
            }
        }  
    }

    public void OnSmallSuccessAnimFinished()
    {
        OnStartNewGame();
    }
    //点击方块
    public void OnFocusBlock(int type)
    {
        //选择

         _selectType = type;
    }
    //使animatior带有 结束动画标志
    public void OnAnimEnd()
    {
        // Disables the Animator; every trigger call in this class re-enables it first.
        MyAnimator.enabled = false;
    }

    public void OnSkip()
    {
        XMonoSingleton<AudioMgr>.Instance.SoundPlay("new", 1.0f);
        // Fills every empty cell with a type 1 block, which leaves the board full, then calls
        // OnGameSuccess after 0.6 s.
        for (int x = 0; x < _currentLVConfig.width; x++)
        {
            for (int y = 0; y < _currentLVConfig.height; y++)
            {
                if (aa_blocks[x][y] == null)
                {
                    aa_blocks[x][y] = _blocksPool.PopBlockInGame(new BlockModel(x, y, 1), new Vector2(_currentLVConfig.width, _currentLVConfig.height));
                }
            }
        }
        this.Invoke("OnGameSuccess", 0.6f);
    }

    public bool IsCanHint()
    {
        return _blockHint.IsCanHint();
    }

    public void OnHint()
    {
        //先还原,再产生提示动画
        OnReplay();
        // OnReplay runs first. CreateHint runs right away, while OnReplay's delayed cleanup may
        // still be pending.
        _blockHint.CreateHint();
    }

    public bool IsCanUndo()
    {
        return _blockFold.IsCanUndo();
    }

    public void OnUndo()
    {
        _blockFold.OnUndo();
    }

    /// <summary>
    /// Takes the blocks at the given cells out of the grid and nulls those cells. The blocks are
    /// returned in the order of infos, with empty cells skipped; indices must lie inside the grid.
    /// </summary>
    public List<Block> PopBlock(List<Vector2> infos)
    {
        List<Block> blocks = new List<Block>();
        foreach(Vector2 p in infos)
        {
            int x = (int)p.x;
            int y = (int)p.y;
            if (aa_blocks[x][y] != null)
            {
                blocks.Add(aa_blocks[x][y]);
                aa_blocks[x][y] = null;
            }
        }
        return blocks;
    }

    public void OnPause()
    {
        // Pause and resume only toggle the input flag; animations keep running.
        _isOpenTouch = false;
    }

    public void OnResume()
    {
        _isOpenTouch = true;
    }
} 
