/*
 * Logs each request and answers "false" to all of them; CallBack holds the handler that app
 * invokes.
 */
using System;
using UnityEngine;

//原生插件的桥
public class PluginMgr
{
    public static Action<int, string> CallBack;

    //1:视频是否准备好 2:播放视频 4:分享msg
    public static string Invoke(int type, string msg)
    {
        //编辑器中没有原生插件
        Debug.Log("PluginMgr.Invoke(" + type + ", " + msg + ")");
        return "false";
    }
}
