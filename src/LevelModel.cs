/*
 * Serializable level data read from JSON: the board size, the starting blocks and the finished
 * board, each block a cell position with a type number.
 */
using System.Collections.Generic;

[System.Serializable]
public class LevelModel
{
    public int width;
    public int height;
    public List<BlockModel> blocks;
    //完成后的棋盘,每一格
    public List<BlockModel> result;
}

[System.Serializable]
public class BlockModel
{
    public int x;
    public int y;
    public int type;

    public BlockModel()
    {
    }

    public BlockModel(int x, int y, int type)
    {
        this.x = x;
        this.y = y;
        this.type = type;
    }
}
