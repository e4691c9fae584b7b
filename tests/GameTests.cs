/*
 * Drives the game scene through the same text commands the console entry point reads. After each
 * run it checks the board text, the labels, the coins, the saved progress and the touch component.
 * Each test calls Start, which wipes saved preferences and builds a fresh Scene, then feeds
 * commands in order through Run; Run can add more commands to a scene already under way. Board
 * strings have one line per row and a dot for an empty cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Methods;
using UnityEngine;
using Xunit;

// The engine stand-in is one world: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    const string Level2 = "1.5\n2..";
    /// <summary>
    /// Winning moves for level 1 ("2.\n2."): mirroring the tapped left column to the right fills
    /// all four cells.
    /// </summary>
    static readonly string[] WinLevel1 = { "tap 0 0", "swipe right" };
    static readonly string[] WinLevel2 = { "tap 2 1", "swipe down", "swipe left" };
    /// <summary>
    /// Wins level 1, then makes one fold on level 2 that turns its board into "1.5\n2.5", leaving a
    /// fold to undo, replay or hint away.
    /// </summary>
    static readonly string[] Level2RedDown = { "play", "tap 0 0", "swipe right", "tap 2 1", "swipe down" };

    static DataMgr Data => XMonoSingleton<DataMgr>.Instance;

    static Scene Start(params string[] commands)
    {
        // Clearing saved preferences keeps part, level and coins from an earlier test out of this
        // one; the new-start test relies on a later Scene reading what this one saved.
        PlayerPrefs.DeleteAll();
        return Run(new Scene(), commands);
    }

    static Scene Run(Scene scene, params string[] commands)
    {
        foreach (string command in commands)
        {
            scene.Command(command);
        }
        return scene;
    }

    /// <summary>
    /// Order is current part, next part, coins, undo price, hint price, so play shows 30 coins,
    /// undo at 10 and hint at 20.
    /// </summary>
    static string[] Texts(Scene s) => new[] { s.lyGame.tx_currentLevel, s.lyGame.tx_nextLevel, s.lyGame.tx_coinCount, s.lyGame.tx_pUndo, s.lyGame.tx_pHint }.Select(t => t.text).ToArray();

    [Fact]
    public void Launch_closes_the_splash_into_the_main_layer_showing_the_part()
    {
        Scene s = Start();
        Assert.False(s.lySplash.gameObject.activeSelf);
        Assert.True(s.lyMain.gameObject.activeSelf);
        Assert.Equal("1", s.lyMain._lvText.text);
    }

    [Fact]
    public void Play_shows_the_part_prices_bar_and_the_board_scaled_to_the_frame()
    {
        Scene s = Start("play");
        Assert.False(s.lyMain.gameObject.activeSelf);
        Assert.Equal(new[] { "1", "2", "30", "10", "20" }, Texts(s));
        Assert.Single(GameObject.FindGameObjectsWithTag("barLine"));
        Assert.Equal(0, s.lyGame.bar_Level.power.fillAmount);
        Assert.Equal("2.\n2.", s.Board());
        Assert.Equal(7.2f, s.game.sp_boardBg.size.x, 3);
        // frame 800 px high, 96 px a unit, board frame 2 * 3.6 + 0.4
        Assert.Equal(800f / 96 / 7.6f, s.game._boardTrans.localScale.x, 3);
        Assert.Single(GameObject.FindGameObjectsWithTag("howToPlay"));
        // placed on the frame at the start, a second placing leaves it there
        Vector3 placed = s.game.transform.position;
        XMonoSingleton<GameFrameAdaptation>.Instance.GameOBJPosition2Frame(s.game.transform);
        Assert.Equal(placed, s.game.transform.position);
    }

    [Fact]
    public void Only_the_tapped_colour_folds_never_nothing_or_an_obstacle()
    {
        // With no colour tapped, a swipe changes nothing.
        Scene s = Start("play", "swipe right");
        Assert.Equal("2.\n2.", s.Board());
        Run(s, WinLevel1);
        Run(s, "tap 0 1", "swipe up");
        Assert.Equal(Level2, s.Board());
        Run(s, "tap 2 1", "swipe down");
        Assert.Equal("1.5\n2.5", s.Board());
    }

    [Fact]
    public void Fold_mirrors_the_colour_and_a_fold_off_the_board_or_onto_a_taken_cell_is_refused()
    {
        // After the win, "tap 0 0" picks the bottom-left 2 of Level2, so taps give the column
        // first and count rows from the bottom; folding it up would land on the 1 above and
        // folding left leaves the board, so both are refused and no fold block stays behind.
        Scene s = Start("play", "tap 0 0", "swipe right", "tap 0 0", "swipe up", "swipe left");
        Assert.Equal(Level2, s.Board());
        Assert.Empty(s.game._blockFold.GetComponentsInChildren<Block>());
        // The tapped colour stays selected, so a swipe alone now mirrors it into the empty cell
        // beside it.
        Run(s, "swipe right");
        Assert.Equal("1.5\n22.", s.Board());
    }

    [Fact]
    public void Winning_a_level_moves_the_bar_and_starts_the_next_level_of_the_part()
    {
        Scene s = Start("play", "tap 0 0", "swipe right");
        // One of the two levels in part 1 is done, so the bar is half full while the label still
        // shows part 1.
        Assert.Equal(0.5f, s.lyGame.bar_Level.power.fillAmount, 3);
        Assert.Equal(Level2, s.Board());
        Assert.Equal("1", s.lyGame.tx_currentLevel.text);
    }

    [Fact]
    public void Completing_a_part_shows_the_over_panel_and_its_picture_then_next_starts_the_next_part()
    {
        // Winning both levels of part 1 ends the part.
        Scene s = Start(new[] { "play" }.Concat(WinLevel1).Concat(WinLevel2).ToArray());
        Assert.Equal("2", s.lyGame.tx_overNextLevel.text);
        Assert.Equal(1, s.lyGame.bar_Level.power.fillAmount);
        Assert.Equal("part1", s.game.sp_boardBgImage.sprite.name);
        Assert.True(s.game._effect._effects[2].isPlaying);
        Assert.Empty(s.Blocks());
        Assert.Empty(GameObject.FindGameObjectsWithTag("howToPlay"));
        Run(s, "next");
        Assert.Equal(new[] { "2", "3" }, Texts(s).Take(2));
        Assert.Equal(".6\n..\n3.", s.Board());
        Assert.Null(s.game.sp_boardBgImage.sprite);
    }

    [Fact]
    public void Replay_keeps_only_the_first_blocks_and_forgets_the_folds()
    {
        Scene s = Run(Start(Level2RedDown), "replay");
        Assert.Equal(Level2, s.Board());
        Assert.False(s.game.IsCanUndo());
    }

    [Fact]
    public void Undo_costs_its_price_and_takes_back_the_last_fold()
    {
        // 30 coins less the undo price of 10 leaves 20.
        Scene s = Run(Start(Level2RedDown), "undo");
        Assert.Equal(Level2, s.Board());
        Assert.Equal("20", s.lyGame.tx_coinCount.text);
    }

    [Fact]
    public void Hint_costs_its_price_replays_and_shows_where_a_colour_goes()
    {
        // 30 less the hint price of 20 leaves 10; the hint replays the level and marks the four
        // cells red belongs in.
        Scene s = Run(Start(Level2RedDown), "hint");
        Assert.Equal("10", s.lyGame.tx_coinCount.text);
        Assert.Equal(Level2, s.Board());
        Assert.Equal(new[] { "block_red 1 0", "block_red 1 1", "block_red 2 0", "block_red 2 1" }, s.Hints().OrderBy(h => h));
    }

    [Fact]
    public void A_hint_with_nothing_left_to_show_costs_nothing()
    {
        // The first hint costs 20 (30 to 10) and the video adds 50 (60); the second hint shows the
        // same four cells and leaves the count at 60.
        Scene s = Start("play", "hint", "video", "hint");
        Assert.Equal("60", s.lyGame.tx_coinCount.text);
        Assert.Equal(4, s.Hints().Length);
    }

    [Fact]
    public void Skip_runs_the_video_fills_the_empty_cells_and_wins_the_level()
    {
        Scene s = Start("play");
        s.lyGame.OnClickSkip();
        Assert.False(s.lyLoad.activeSelf);
        // The skip takes effect over 0.8 seconds of frames; Settle then lets the win carry on to
        // level 2, index 1.
        PlayerLoop.Run(0.8f);
        Assert.Equal("21\n21", s.Board());
        Scene.Settle();
        Assert.Equal(Level2, s.Board());
        Assert.Equal(1, Data.CurrentPartIndex);
    }

    [Fact]
    public void A_video_gives_coins_in_the_game_and_in_the_offer_which_then_closes()
    {
        // The second hint finds 10 coins, below the price of 20, and opens the offer; watching
        // adds 50 for 60 and closes it, and the in-game video adds 50 more for 110.
        Scene s = Start("play", "hint", "hint");
        Assert.True(s.lyVideo.gameObject.activeSelf);
        Run(s, "watch");
        Assert.Equal("60", s.lyGame.tx_coinCount.text);
        Assert.False(s.lyVideo.gameObject.activeSelf);
        Run(s, "video");
        Assert.Equal("110", s.lyGame.tx_coinCount.text);
    }

    [Fact]
    public void Without_enough_coins_undo_and_hint_open_the_offer_and_no_swipe_is_taken_until_it_closes()
    {
        // Undo takes 30 to 20 and the hint takes 20 to 0, so the second undo cannot pay and opens
        // the offer.
        Scene s = Run(Start(Level2RedDown), "undo", "hint", "undo");
        Assert.Equal("0", s.lyGame.tx_coinCount.text);
        Assert.True(s.lyVideo.gameObject.activeSelf);
        Run(s, "close", "hint");
        Assert.True(s.lyVideo.gameObject.activeSelf);
        // While the offer is open the fold is not taken, so the board stays at Level2.
        Run(s, "tap 2 1", "swipe down");
        Assert.Equal(Level2, s.Board());
        // Once the offer is closed, a swipe alone folds red down with no new tap.
        Run(s, "close", "swipe down");
        Assert.Equal("1.5\n2.5", s.Board());
    }

    [Fact]
    public void Share_hands_the_text_to_the_plugin_bridge()
    {
        Scene s = Start("play");
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // The plugin bridge writes its call to the console, so output is captured here; the real
        // writer is put back before the assertion.
        Console.SetOut(log);
        Run(s, "share");
        Console.SetOut(console);
        Assert.Contains("PluginMgr.Invoke(4, I just found a cool puzzle, try this!", log.ToString());
    }

    [Fact]
    public void A_new_start_goes_on_at_the_same_part_level_and_coins()
    {
        // Leaves part 1, level 2 and 20 coins saved; the new Scene below skips Start, so it reads
        // them back.
        Start(Level2RedDown.Append("undo").ToArray());
        Scene s = Run(new Scene(), "play");
        Assert.Equal(Level2, s.Board());
        Assert.Equal("20", s.lyGame.tx_coinCount.text);
    }

    [Fact]
    public void GameSuccess_moves_on_within_a_part_then_to_the_next_part_and_round_after_the_last()
    {
        // Data is the shared singleton, and GameSuccess returns true only when a win finishes a
        // part.
        Start();
        Assert.False(Data.GameSuccess());
        Assert.Equal(1, Data.CurrentPartIndex);
        Assert.True(Data.GameSuccess());
        // Moving to part 2 resets the index to 0, and its level is three rows high.
        Assert.Equal((2, 0, 1), (Data.CurrentPart, Data.CurrentPartIndex, Data.CurrentPartLevelCount));
        Assert.Equal(3, Data.CurrentLevelConfig.height);
        Assert.True(Data.GameSuccess());
        // Part 2 ends after a single win, so this call moves straight to part 3, whose picture
        // path ends in part2 and whose level is two rows high.
        Assert.Equal((3, 0, 2), (Data.CurrentPart, Data.CurrentPartIndex, Data.CurrentPartLevelCount));
        Assert.Equal("texture/part2", Data.CurrentPartImgUrl);
        Assert.Equal(2, Data.CurrentLevelConfig.height);
    }

    [Fact]
    public void CleanBlankBlock_drops_only_the_blank_cells()
    {
        // The types are 0, 1 and 0, and only the block with type 1 remains.
        var level = new LevelModel { blocks = new List<BlockModel> { new BlockModel(0, 0, 0), new BlockModel(1, 0, 1), new BlockModel(1, 1, 0) } };
        level.CleanBlankBlock();
        Assert.Equal(1, Assert.Single(level.blocks).type);
    }

    [Fact]
    public void TouchUtils_sends_one_arrow_a_swipe_by_the_larger_axis_after_the_move()
    {
        PlayerLoop.Clear();
        var touch = new GameObject("Touch").AddComponent<TouchUtils>();
        var seen = new List<string>();
        touch.RegistTouchFunc((index, type, point) => seen.Add(type.ToString()));
        touch.RegistArrowTapFunc((type, arrow, point) => seen.Add(arrow.ToString()));
        // Three gestures: a mostly vertical move followed by a wide horizontal one, a leftward
        // move, and a small rightward move.
        foreach (var moves in new[] { new[] { new Vector3(30, -80, 0), new Vector3(300, -80, 0) }, new[] { new Vector3(-90, 40, 0) }, new[] { new Vector3(20, 0, 0) } })
        {
            Input.Press(Vector3.zero);
            PlayerLoop.Run(Time.deltaTime);
            foreach (Vector3 move in moves)
            {
                Input.Move(move);
                PlayerLoop.Run(Time.deltaTime);
            }
            Input.Release();
            PlayerLoop.Run(Time.deltaTime);
        }
        // The first gesture gets Down from its larger y distance of 80, and its later wide move
        // adds no second arrow; the second gets Left; the small third move sends no arrow.
        Assert.Equal("TouchBegan TouchMoved Down TouchMoved TouchFinished TouchBegan TouchMoved Left TouchFinished TouchBegan TouchMoved TouchFinished", string.Join(" ", seen));
    }
}
