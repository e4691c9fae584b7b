/*
 * Game screen UI layer that shows level numbers, coins and prices, drives the progress bar and
 * forwards button presses to Game. Undo and hint spend DataMgr coins and open the video layer when
 * coins run short. Skip and coin videos go through PluginMgr with a registered callback; in the
 * Windows editor, the platform callback is fed directly. The level flow is ShowNewGame, then
 * ShowSmallSuccess or ShowBigSuccess from Game, then OnClickNextLevel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LyGame : XLayer
{
    public Text tx_currentLevel;
    public Text tx_nextLevel;
    public Text tx_coinCount;
    public Text tx_pUndo;
    public Text tx_pHint;
    public Text tx_overCurrentLevel;
    public Text tx_overNextLevel;

    public BarLevel bar_Level;
    public LyVideo _lyvideo;
    public GameObject _lyLoad;

    public GameObject _obj_howToPlay;
    protected GameObject _howToPlay;

    void Start()
    {
        // Prices and coins are read once here; later coin changes update the label through
        // OnRefreshCoin or directly after spending.
        tx_pUndo.text = XMonoSingleton<DataMgr>.Instance.UseCoin_p_undo.ToString();
        tx_pHint.text = XMonoSingleton<DataMgr>.Instance.UseCoin_p_hint.ToString();

        tx_coinCount.text = XMonoSingleton<DataMgr>.Instance.CoinCount.ToString();

        ShowNewGame();
    }

    public override void OnAnimEnterFinish()
    {
        MyAnimator.enabled = false;
        // The how-to-play panel is created only for part 1, and ShowBigSuccess destroys it.
        if (XMonoSingleton<DataMgr>.Instance.CurrentPart == 1)
        {
            _howToPlay = GameObject.Instantiate(_obj_howToPlay);
            _howToPlay.transform.SetParent(this.transform);
            _howToPlay.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
            _howToPlay.GetComponent<RectTransform>().localPosition = new Vector3(200, 0, 0);
        }  
    }

    public void ShowNewGame()
    {
        tx_currentLevel.text          = XMonoSingleton<DataMgr>.Instance.CurrentPart.ToString();
        tx_nextLevel.text             = (XMonoSingleton<DataMgr>.Instance.CurrentPart + 1).ToString();
        tx_overCurrentLevel.text      = tx_currentLevel.text;
        
        // The bar is rebuilt before Game starts the level, so its fill reflects the current part
        // index.
        bar_Level.AutoCreateLight();

        XMonoSingleton<Game>.Instance.OnStartNewGame();
    }

    public void ShowSmallSuccess()
    {
        bar_Level.OnLVSuccess(false);
       
    }

    public void ShowBigSuccess()
    {
        
        bar_Level.OnLVSuccess(true);
        // Reads CurrentPart after Game has already called DataMgr.GameSuccess;
        // OnOverOutAnimFinished later sets this label to CurrentPart + 1.
        tx_overNextLevel.text         = XMonoSingleton<DataMgr>.Instance.CurrentPart.ToString();

        PlayAnimation("over");

        if (_howToPlay != null)
        {
            Destroy(_howToPlay);
            _howToPlay = null;
        }
    }

    public void OnOverInAnimFinished()
    {
        XMonoSingleton<Game>.Instance.OnBigSuccessAnimFinished();
        //显示广告 好像没用
        this.Invoke("ShowAd",1.0f);
    }

    public void ShowAd()
    {
        
    }

    public void OnClickNextLevel()
    {
        tx_currentLevel.text = XMonoSingleton<DataMgr>.Instance.CurrentPart.ToString();
        tx_nextLevel.text = (XMonoSingleton<DataMgr>.Instance.CurrentPart + 1).ToString();
        // The labels and bar set here are set again by ShowNewGame below.
        bar_Level.AutoCreateLight();
        PlayAnimation("overOut");
        
        ShowNewGame();

    }

    public void OnOverOutAnimFinished()
    {
        tx_overNextLevel.text = (XMonoSingleton<DataMgr>.Instance.CurrentPart + 1).ToString();
    }

    public void OnClickReplay()
    {
        XMonoSingleton<Game>.Instance.OnReplay();
    }

    //跳过功能
    public void OnClickSkip()
    {        

        // When PluginMgr.Invoke(1, "") answers "true", the loading layer shows,
        // OnVideoSkipFinished is registered and command 2 is sent. Any other answer does nothing,
        // except in the Windows editor, where "2,true" goes straight to
        // app.Instance.PlatformCallBack.
        if (PluginMgr.Invoke(1, "") == "true")
        {
            _lyLoad.SetActive(true);
            PluginMgr.CallBack = OnVideoSkipFinished;
            PluginMgr.Invoke(2, "");
        }
        else
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                _lyLoad.SetActive(true);
                PluginMgr.CallBack = OnVideoSkipFinished;
                app.Instance.PlatformCallBack(2 + ",true");
            }
        }
        
    }

    public void OnVideoSkipFinished(int type, string msg)
    {
        _lyLoad.SetActive(false);

        // The loading layer hides on every callback, but only type 2 with message "true" schedules
        // the skip, 0.5 s later.
        if (type == 2)
        {
            if (msg == "true")
            {
                this.Invoke("OnSkip",0.5f);
            }
           
        }
        
    }

    public void OnSkip()
    {
        
        XMonoSingleton<Game>.Instance.OnSkip();
        
    }

    //撤回功能
    public void OnClickUndo()
    {      
        // Coins are checked before IsCanUndo. Coins are deducted only when the undo can run, and
        // short coins open the video layer whether or not undo is possible.
        if (XMonoSingleton<DataMgr>.Instance.CoinCount >= XMonoSingleton<DataMgr>.Instance.UseCoin_p_undo)
        {
            if (XMonoSingleton<Game>.Instance.IsCanUndo())
            {
                XMonoSingleton<DataMgr>.Instance.CoinCount =
                    XMonoSingleton<DataMgr>.Instance.CoinCount - XMonoSingleton<DataMgr>.Instance.UseCoin_p_undo;
                tx_coinCount.text = XMonoSingleton<DataMgr>.Instance.CoinCount.ToString();
                XMonoSingleton<Game>.Instance.OnUndo();
            }
            
        }
        else
        {
            //弹出广告提示
            _lyvideo.EventEnterLayer();
        }
        
    }

    //提示功能

    public void OnClickHint()
    {
        //显示下一个要拖动的是什么       

        if (XMonoSingleton<DataMgr>.Instance.CoinCount >= XMonoSingleton<DataMgr>.Instance.UseCoin_p_hint)
        {
            // Same order as undo: the coin check, then IsCanHint, then the deduction and the hint.
            if (XMonoSingleton<Game>.Instance.IsCanHint())
            {
                XMonoSingleton<DataMgr>.Instance.CoinCount =
                    XMonoSingleton<DataMgr>.Instance.CoinCount - XMonoSingleton<DataMgr>.Instance.UseCoin_p_hint;
                tx_coinCount.text = XMonoSingleton<DataMgr>.Instance.CoinCount.ToString();

                XMonoSingleton<Game>.Instance.OnHint();
            }
        }
        else
        {
            //弹出广告提示
            _lyvideo.EventEnterLayer();
        }        
    }

    public void OnRefreshCoin()
    {
        tx_coinCount.text = XMonoSingleton<DataMgr>.Instance.CoinCount.ToString();
    }

    public void OnClickShare()
    {
        PluginMgr.Invoke(4, "I just found a cool puzzle, try this! https://play.google.com/store/apps/details?id=com.example.foldpuzzle");
    }

    public void OnClickVideo()
    {
        if (PluginMgr.Invoke(1, "") == "true")
        {
            _lyLoad.SetActive(true);
            PluginMgr.CallBack = OnVideoFinished;
            PluginMgr.Invoke(2, "");
        }
        else
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                _lyLoad.SetActive(true);
                PluginMgr.CallBack = OnVideoFinished;
                app.Instance.PlatformCallBack(2 + ",true");
            }
        }

    }

    //看视频获得金币
    public void OnVideoFinished(int type, string msg)
    {
        _lyLoad.SetActive(false);

        if (type == 2)
        {
            if (msg == "true")
            {
                XMonoSingleton<AudioMgr>.Instance.SoundPlay("getCoin", 1f);
                // A finished video adds GetCoin_video to the balance and refreshes the label.
                XMonoSingleton<DataMgr>.Instance.CoinCount = XMonoSingleton<DataMgr>.Instance.CoinCount + XMonoSingleton<DataMgr>.Instance.GetCoin_video;
                OnRefreshCoin();
            }
           
        }


        
    }
} 
