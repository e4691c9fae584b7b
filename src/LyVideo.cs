/*
 * Offers a coin video. Enabling the layer pauses game input and closing it resumes input. The
 * video button uses the same PluginMgr callback route as LyGame, with the Windows editor answered
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class LyVideo : XLayer
{
    public LyGame _gameUI;
    public GameObject _lyLoad;

    public void OnEnable()
    {
        XMonoSingleton<Game>.Instance.OnPause();
    }

    public void OnClickClose()
    {
        // The layer closes before input resumes.
        EventCloseLayer(null);
        XMonoSingleton<Game>.Instance.OnResume();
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

        // Coins are granted only for a type 2 callback with "true". The layer still closes, input
        // resumes and the loading overlay hides on every callback.
        if (type == 2)
        {
            if (msg == "true")
            {
                XMonoSingleton<AudioMgr>.Instance.SoundPlay("getCoin", 1f);
                XMonoSingleton<DataMgr>.Instance.CoinCount = XMonoSingleton<DataMgr>.Instance.CoinCount + XMonoSingleton<DataMgr>.Instance.GetCoin_video;
                _gameUI.OnRefreshCoin();
            }
        }

        EventCloseLayer(null);
        XMonoSingleton<Game>.Instance.OnResume();
        _lyLoad.SetActive(false);
    }
}
