/*
 * Holds resource path constants and the texture path table used to load block sprites, together
 * with the block type enumeration.
 */
using UnityEngine;
[ExecuteInEditMode]
public class resource : XMonoSingleton<resource> {

    public const string c_editorResPrefix = "Assets/Resources/";
    public const string c_editorPngSuffix = ".png";

    public const string c_path_levels = "config/levels";

    public const string c_path_coins = "config/coins";

    public const string c_path_parts = "config/parts";

	public const string c_path_blockPrefebEditor = "Assets/Editor Default Resources/prefeb/Block.prefab";

    private resource()
    {
    }

    /// <summary>
    /// Nine entries, indexed by BlockType value from 0 (Blank) to 8 (BlockDarkBlue), so the order
    /// must match the enum.
    /// </summary>
    public static string[] c_path_blockTexture = {"texture/block_bg","texture/block_obstacle", "texture/block_blue", "texture/block_green", "texture/block_purple", "texture/block_red", "texture/block_yellow",  "texture/block_pink", "texture/block_darkBlue"  }; 
}

/// <summary>
/// Values 0 to 8 line up with c_path_blockTexture. Pool materials skip 0 by indexing with type
/// minus one.
/// </summary>
public enum BlockType
{
	Blank = 0,
	Obstacle = 1,
	BlockBlue = 2,
	BlockGreen = 3,
	BlockPurple = 4,
	BlockRed = 5,
	BlockYellow = 6,
    BlockPink = 7,
    BlockDarkBlue = 8
}
