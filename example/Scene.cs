// The host's part, not the game's: builds the objects the game's scene would hold, runs the player loop, delivers typed commands and prints the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    public Game game;
    public LySplash lySplash;
    public LyMain lyMain;
    public LyGame lyGame;
    public LyVideo lyVideo;
    public GameObject lyLoad;
    /// <summary>
    /// Parent of the blocks on the board; the pool's balls parent is this same transform, and
    /// Blocks() counts only direct children of it.
    /// </summary>
    public Transform balls;

    /// <summary>
    /// Maps a command word to the layer that must be active in the hierarchy and the action a click
    /// on that button runs; while the layer is hidden, the word counts as unknown.
    /// </summary>
    readonly Dictionary<string, (XLayer layer, Action click)> _buttons;

    /// <summary>
    /// Unit screen directions for swipe; Command scales them by 200 pixels.
    /// </summary>
    static readonly Dictionary<string, Vector3> _directions = new Dictionary<string, Vector3>
    {
        { "left", new Vector3(-1, 0, 0) }, { "right", new Vector3(1, 0, 0) }, { "up", new Vector3(0, 1, 0) }, { "down", new Vector3(0, -1, 0) },
    };

    /// <summary>
    /// Builds the whole object tree and wires every reference by hand. It then shows the splash and
    /// moves on to the main layer, settling the loop after each step so their enter events have
    /// run.
    /// </summary>
    public Scene()
    {
        // Empties the world, the timed calls and the pending animation events first, so a new
        // scene never inherits objects or callbacks from an earlier one.
        PlayerLoop.Clear();
        Transform root = Make("Scene", null).transform;
        // The root stays inactive until the end of the constructor, so no object in the tree is
        // active while its references are still unset.
        root.gameObject.SetActive(false);
        Transform prefabs = Make("Prefabs", root).transform;
        // Prefabs stays inactive even after the root is switched on, so the templates below never
        // count as active objects.
        prefabs.gameObject.SetActive(false);

        GameObject blockPrefab = Make("Block", prefabs);
        Block block = blockPrefab.AddComponent<Block>();
        Clips(blockPrefab, "in:OnBlockInAnimFinished");
        blockPrefab.AddComponent<BlockCollider>()._block = block;
        block._model = Make("Model", blockPrefab.transform);
        block._model.AddComponent<MeshRenderer>();
        GameObject hintPrefab = Make("Hint", prefabs, "hint");
        hintPrefab.AddComponent<SpriteRenderer>();

        var uiCamera = Make("UICamera", root).AddComponent<Camera>();
        // Half the screen height, 960, so the UI camera maps one world unit to one pixel: 1920 /
        // (2 * 960) = 1.
        uiCamera.orthographicSize = Screen.height / 2;
        var gameCamera = Make("GameCamera", root).AddComponent<Camera>();
        // With a size of 10, the game camera gives 1920 / 20 = 96 pixels per world unit.
        gameCamera.orthographicSize = 10;
        RectTransform canvas = Rect("Canvas", root, 1080, 1920);
        var adaptation = Make("GameFrameAdaptation", root).AddComponent<GameFrameAdaptation>();
        adaptation._uiCamera = uiCamera;
        adaptation._gameCamera = gameCamera;
        adaptation._uiCanvas = canvas;
        adaptation._gameFrame = Rect("GameFrame", canvas, 1000, 800);
        adaptation._gameFrame.localPosition = new Vector3(0, 100, 0);
        adaptation._adpTrans = Make("AdpTrans", adaptation.transform).transform;
        adaptation._adpTrans.localPosition = new Vector3(10, 0, 0);

        GameObject gameObject = Make("Game", root);
        // Each entry is trigger:events; all four OnShark triggers end in the same OnAnimEnd event.
        Clips(gameObject, "OnStartNewGame:OnStartNewGameAnimFinished", "OnSmallSuccess:OnSmallSuccessAnimFinished",
            "OnShark1:OnAnimEnd", "OnShark2:OnAnimEnd", "OnShark3:OnAnimEnd", "OnShark4:OnAnimEnd");
        gameObject.AddComponent<TouchUtils>();
        game = gameObject.AddComponent<Game>();
        game._boardTrans = Make("Board", gameObject.transform).transform;
        game.sp_boardBg = Make("BoardBg", game._boardTrans).AddComponent<SpriteRenderer>();
        game.sp_boardBgImage = Make("BoardBgImage", game._boardTrans).AddComponent<SpriteRenderer>();
        game.sp_boardFrame = Make("BoardFrame", game._boardTrans).AddComponent<SpriteRenderer>();
        balls = Make("Balls", game._boardTrans).transform;
        GameObject fold = Make("Fold", game._boardTrans);
        game._blockFold = fold.AddComponent<BlockFold>();
        // Triggers 1 to 4 send EventChangeDir and then EventFoldFinished; triggers 5 to 8 send
        // only EventFoldErrorFinished.
        game._blockFold._animator = Clips(fold, "1:EventChangeDir,EventFoldFinished", "2:EventChangeDir,EventFoldFinished", "3:EventChangeDir,EventFoldFinished",
            "4:EventChangeDir,EventFoldFinished", "5:EventFoldErrorFinished", "6:EventFoldErrorFinished", "7:EventFoldErrorFinished", "8:EventFoldErrorFinished");
        game._blockHint = gameObject.AddComponent<BlockHint>();
        game._blockHint._Obj_hint = hintPrefab;
        game._blockHint._parent_hint = Make("Hints", game._boardTrans).transform;
        game._blocksPool = gameObject.AddComponent<BlockBufferPool>();
        game._blocksPool._poolSize = 20;
        game._blocksPool._prefeb = block;
        // Skip(1) leaves the first texture path without a material; each other path becomes a
        // Material named after it.
        game._blocksPool._meterial = resource.c_path_blockTexture.Skip(1).Select(t => new Material { name = t }).ToArray();
        game._blocksPool._defaultParent = Make("Pool", gameObject.transform).transform;
        game._blocksPool._ballsParent = balls;
        game._blocksPool._foldParent = fold.transform;
        game._effect = gameObject.AddComponent<Effect>();
        // Three particle systems, so Effect.PlayEffect accepts 1 to 3.
        game._effect._effects = new[] { gameObject.AddComponent<ParticleSystem>(), gameObject.AddComponent<ParticleSystem>(), gameObject.AddComponent<ParticleSystem>() };

        lySplash = Layer<LySplash>("LySplash", canvas);
        lyMain = Layer<LyMain>("LyMain", canvas);
        lyMain._lvText = Text(lyMain.transform);
        // Layer adds the enter clip itself; LyGame also gets its over and overOut events.
        lyGame = Layer<LyGame>("LyGame", canvas, "over:OnOverInAnimFinished", "overOut:OnOverOutAnimFinished");
        game._ui = lyGame;
        lyGame.tx_currentLevel = Text(lyGame.transform);
        lyGame.tx_nextLevel = Text(lyGame.transform);
        lyGame.tx_coinCount = Text(lyGame.transform);
        lyGame.tx_pUndo = Text(lyGame.transform);
        lyGame.tx_pHint = Text(lyGame.transform);
        lyGame.tx_overCurrentLevel = Text(lyGame.transform);
        lyGame.tx_overNextLevel = Text(lyGame.transform);
        lyGame._obj_howToPlay = Rect("HowToPlay", prefabs, 600, 600).gameObject;
        // Print finds this object by the howToPlay tag to show +how-to-play.
        lyGame._obj_howToPlay.tag = "howToPlay";
        lyGame.bar_Level = Rect("BarLevel", lyGame.transform, 600, 20).gameObject.AddComponent<BarLevel>();
        lyGame.bar_Level.pfb = Rect("BarLine", prefabs, 2, 20).gameObject;
        lyGame.bar_Level.pfb.tag = "barLine";
        lyGame.bar_Level.power = Make("Power", lyGame.bar_Level.transform).AddComponent<Image>();
        lyVideo = Layer<LyVideo>("LyVideo", canvas);
        lyLoad = Make("LyLoad", canvas);
        lyLoad.AddComponent<LyLoad>();
        // The loading layer starts hidden; the next lines give LyGame and LyVideo this same
        // object.
        lyLoad.SetActive(false);
        lyGame._lyvideo = lyVideo;
        lyGame._lyLoad = lyVideo._lyLoad = lyLoad;
        lyVideo._gameUI = lyGame;

        // play closes the main layer and enters LyGame; every other entry calls a click handler of
        // its own layer.
        _buttons = new Dictionary<string, (XLayer, Action)>
        {
            { "play", (lyMain, () => lyMain.EventCloseLayer(lyGame)) },
            { "undo", (lyGame, lyGame.OnClickUndo) },
            { "hint", (lyGame, lyGame.OnClickHint) },
            { "replay", (lyGame, lyGame.OnClickReplay) },
            { "skip", (lyGame, lyGame.OnClickSkip) },
            { "video", (lyGame, lyGame.OnClickVideo) },
            { "share", (lyGame, lyGame.OnClickShare) },
            { "next", (lyGame, lyGame.OnClickNextLevel) },
            { "watch", (lyVideo, lyVideo.OnClickVideo) },
            { "close", (lyVideo, lyVideo.OnClickClose) },
        };

        // Activation comes last. The splash enters, and the loop settles so its enter event
        // reaches OnAnimEnterFinish; only then does the splash close into the main layer.
        root.gameObject.SetActive(true);
        lySplash.EventEnterLayer();
        Settle();
        lySplash.EventCloseLayer(lyMain);
        Settle();
    }

    static GameObject Make(string name, Transform parent, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        g.transform.SetParent(parent);
        return g;
    }

    static RectTransform Rect(string name, Transform parent, float width, float height)
    {
        // Passing typeof(RectTransform) makes the transform a RectTransform, which the cast below
        // relies on.
        var g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent);
        var rt = (RectTransform)g.transform;
        rt.sizeDelta = new Vector2(width, height);
        return rt;
    }

    static Text Text(Transform parent) => Make("Text", parent).AddComponent<Text>();

    // The animation events of the scene's clips: "trigger:Event1,Event2".
    static Animator Clips(GameObject g, params string[] clips)
    {
        var animator = g.AddComponent<Animator>();
        // Each string is split at ':' into a trigger and comma-separated events, so
        // "over:OnOverInAnimFinished" maps over to a one-event array. A later string with the same
        // trigger replaces the earlier one, and a string without ':' throws.
        foreach (string[] clip in clips.Select(c => c.Split(':')))
        {
            animator.events[clip[0]] = clip[1].Split(',');
        }
        return animator;
    }

    static T Layer<T>(string name, Transform canvas, params string[] clips) where T : XLayer
    {
        GameObject g = Make(name, canvas);
        g.SetActive(false);
        // Every layer gets enter:OnAnimEnterFinish, the trigger that XLayer.EventEnterLayer fires
        // and the event that ends it. The object is made inactive before the component is added,
        // so each layer starts hidden.
        Clips(g, clips.Append("enter:OnAnimEnterFinish").ToArray());
        return g.AddComponent<T>();
    }

    // Runs the loop until its animations and timed calls are over.
    public static void Settle()
    {
        // One second runs first, 50 frames at 0.02 s. Then come 0.1 s steps of 5 frames while
        // anything waits, at most 100 of them, so a loop that keeps scheduling stops after 11
        // seconds in all.
        PlayerLoop.Run(1f);
        for (int i = 0; i < 100 && !PlayerLoop.Idle; i++)
        {
            PlayerLoop.Run(0.1f);
        }
    }

    public string Command(string line)
    {
        // Empty entries are dropped, so "tap  2 3" with two spaces still parses as tap, 2, 3.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 3 && w[0] == "tap" && int.TryParse(w[1], out int x) && int.TryParse(w[2], out int y))
        {
            // Only live blocks on the board count; a cell with none gives an error line and no
            // screen.
            Block block = Blocks().FirstOrDefault(b => b.Info.x == x && b.Info.y == y);
            if (block == null)
            {
                return "no block at " + x + " " + y + "\n";
            }
            // Sends OnMouseDown straight to the block's object, as a mouse click on its collider
            // would.
            block.gameObject.SendMessage("OnMouseDown");
        }
        else if (w.Length == 2 && w[0] == "swipe" && _directions.TryGetValue(w[1], out Vector3 direction))
        {
            // Swipes from the screen centre (540, 960). Each Run(Time.deltaTime) is exactly one
            // frame: one with the press down, then one after moving 200 pixels, past TouchUtils'
            // 50-pixel threshold. The release is seen on Settle's first frame.
            var centre = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            Input.Press(centre);
            PlayerLoop.Run(Time.deltaTime);
            Input.Move(centre + direction * 200);
            PlayerLoop.Run(Time.deltaTime);
            Input.Release();
        }
        else if (w.Length == 1 && _buttons.TryGetValue(w[0], out var button) && button.layer.gameObject.activeInHierarchy)
        {
            button.click();
        }
        else
        {
            // Unknown input neither settles the loop nor prints the screen.
            return "unknown command here: " + line + "\n";
        }
        Settle();
        return Print();
    }

    /// <summary>
    /// Blocks that are removed or sit under any other parent, such as the pool or the fold, are
    /// left out.
    /// </summary>
    public IEnumerable<Block> Blocks() => UnityEngine.Object.FindObjectsOfType(typeof(Block)).Cast<Block>().Where(b => !b._isRemove && b.transform.parent == balls);

    // The level's width and height in cells, read from the board's size.
    Vector2 Cells => game.sp_boardBg.size / Block._modelWidth;

    // Rows from the top, block types by cell, '.' for an empty cell.
    public string Board()
    {
        // Rounding absorbs float error from the size division. Rows are built bottom first and
        // indexed by y, then reversed on output so the top row prints first; a block of type 3
        // prints as '3'.
        char[][] rows = Enumerable.Range(0, (int)Math.Round(Cells.y)).Select(i => new string('.', (int)Math.Round(Cells.x)).ToCharArray()).ToArray();
        foreach (Block b in Blocks())
        {
            rows[b.Info.y][b.Info.x] = (char)('0' + b.Info.type);
        }
        return string.Join("\n", rows.Reverse().Select(r => new string(r)));
    }

    // The hint pictures, each with its cell.
    public string[] Hints()
    {
        // Hint positions are relative to the board centre, so adding (cells - 1) / 2 turns them
        // into cell numbers: on a 5-wide board, x = 0 gives column 2 and x = -2 model widths gives
        // column 0.
        return GameObject.FindGameObjectsWithTag("hint").Select(h => h.GetComponent<SpriteRenderer>().sprite.name + " " + (int)Math.Round(h.transform.localPosition.x / Block._modelWidth + (Cells.x - 1) / 2)
            + " " + (int)Math.Round(h.transform.localPosition.y / Block._modelWidth + (Cells.y - 1) / 2)).ToArray();
    }

    public string Print()
    {
        var s = new StringBuilder("open:");
        // Active layers are listed in this fixed order; lyLoad is a plain GameObject, so its
        // transform stands in as the component.
        foreach (Component layer in new Component[] { lySplash, lyMain, lyGame, lyVideo, lyLoad.transform }.Where(l => l.gameObject.activeInHierarchy))
        {
            s.Append(" " + layer.gameObject.name);
        }
        // AppendLine of an empty string still ends the open line.
        s.AppendLine(GameObject.FindGameObjectsWithTag("howToPlay").Length > 0 ? " +how-to-play" : "");
        if (lyMain.gameObject.activeInHierarchy)
        {
            s.AppendLine("part " + lyMain._lvText.text);
        }
        if (lyGame.gameObject.activeInHierarchy)
        {
            s.AppendLine($"part {lyGame.tx_currentLevel.text} next {lyGame.tx_nextLevel.text} coins {lyGame.tx_coinCount.text} undo {lyGame.tx_pUndo.text} hint {lyGame.tx_pHint.text}"
                + $" over {lyGame.tx_overCurrentLevel.text}->{lyGame.tx_overNextLevel.text}");
            s.AppendLine($"bar {lyGame.bar_Level.power.fillAmount:0.00}");
            s.AppendLine(Board());
            s.AppendLine("hints: " + string.Join(", ", Hints()));
            // The ?. prints an empty name while the picture has no sprite.
            s.AppendLine("picture: " + game.sp_boardBgImage.sprite?.name);
        }
        return s.ToString();
    }
}
