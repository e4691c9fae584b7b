/*
 * Forwards a native "type,msg" string to PluginMgr.CallBack, splitting at the first comma only.
 */
using UnityEngine;

public class app : XMonoSingleton<app>
{
    //原生端的回调 "type,msg"
    public void PlatformCallBack(string msg)
    {
        string[] args = msg.Split(',', 2);
        PluginMgr.CallBack(int.Parse(args[0]), args[1]);
    }
}
