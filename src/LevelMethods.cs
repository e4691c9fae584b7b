/*
 * Extension that drops every Blank-typed block from a level's list in place.
 */
namespace Methods
{
    public static class LevelMethods
    {
        //去掉空白格
        public static void CleanBlankBlock(this LevelModel level)
        {
            level.blocks.RemoveAll(b => b.type == (int)BlockType.Blank);
        }
    }
}
