/*
 * Draws a segmented progress bar for the current part. AutoCreateLight rebuilds the divider
 * markers and snaps the fill to the completed fraction. OnLVSuccess sets a new target fraction and
 * speed, and Update animates the fill toward that target.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarLevel : MonoBehaviour
{
    public GameObject pfb;
    public Image power;

    protected float aimAmount = 0;
    protected float _speed = 0;

    public void AutoCreateLight()
    {
        int _levelamount = XMonoSingleton<DataMgr>.Instance.CurrentPartLevelCount;
        int _levelIndex = XMonoSingleton<DataMgr>.Instance.CurrentPartIndex;
        GameObject[] objs = GameObject.FindGameObjectsWithTag("barLine");
        foreach (GameObject g in objs)
        {
            Destroy(g);
        }
        // The loop starts at 1, so only interior dividers are made: with 4 levels, markers sit at
        // 1/4, 2/4 and 3/4 of the bar width and none at the ends.
        for (int i = 1; i < _levelamount; i++)
        {
            GameObject g = Instantiate(pfb);
            RectTransform rt = g.GetComponent<RectTransform>();
            rt.SetParent(GetComponent<RectTransform>());
            rt.anchoredPosition3D = new Vector3((float)i/_levelamount*(GetComponent<RectTransform>().rect.width), 0, 0);
            rt.localScale = new Vector3(1, 1, 1);
        }
        aimAmount = (float)_levelIndex / _levelamount;
        power.fillAmount = aimAmount;
    }

    public void OnLVSuccess(bool isBig)
    {
        int _levelamount = XMonoSingleton<DataMgr>.Instance.CurrentPartLevelCount;
        int _levelIndex = XMonoSingleton<DataMgr>.Instance.CurrentPartIndex;
        aimAmount = (float)_levelIndex / _levelamount;
        if (isBig)
        {
            _speed = 10;
            // A big success fills the bar at once; Update then leaves it alone because the fill is
            // not below the target.
            power.fillAmount = 1;
        }
        else 
        {
            _speed = 2;
        }
    }
    void Update()
    {
        if (power.fillAmount < aimAmount)
        {
            // The step grows with the target itself: with target 0.5 and speed 2 the fill rises
            // 1.0 per second, and the clamp below stops any overshoot.
            power.fillAmount += aimAmount * _speed * Time.deltaTime;
            if (power.fillAmount > aimAmount)
            {
                power.fillAmount = aimAmount;
            }
        }
    }
}
