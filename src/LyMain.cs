/*
 * Shows DataMgr's current part number in the main layer's label at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class LyMain : XLayer {

    public Text _lvText;

    void Start()
    {
        _lvText.text = XMonoSingleton<DataMgr>.Instance.CurrentPart.ToString();
    }
}
