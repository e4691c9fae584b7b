/*
 * Fits the game world inside a UI frame rectangle. It measures screen pixels per game unit through
 * the game camera, then moves a game object onto the frame's screen position or scales a board to
 * fit the frame. The ratio is cached on first use, so the cameras and _adpTrans must be set before
 * then.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameFrameAdaptation : XMonoSingleton<GameFrameAdaptation>
{
    public Camera _uiCamera;
    public Camera _gameCamera;
    //画布大小
    public RectTransform _uiCanvas;
    //自适应框
    public RectTransform _gameFrame;
    //自适应框内的偏移位置
    public Transform _adpTrans;
    //---------------------------------
    //frame左上角在frame坐标系的坐标，这里frame坐标系视为世界坐标系
    //因此frame左上角的世界坐标为(0,0,0)在frame坐标系
    //----------------------------------------
    //--主要还是尺寸比值问题，如果展示框width固定则展示框height会变化，然后fram框也需要跟随变化，由于这个框子是UI框所以问题不大
    //-------------------在1和2中width是参考为1080，x尺寸保持一致
    //1最外边框_gameFrame，2渐变灰框，3鹅黄框
    protected float _gameScaleInScreen = -1.0f;

    protected float GameScaleInScreen
    {
        get
        {
            // -1 means "not computed yet". The ratio assumes _adpTrans lies 10 units to the right
            // of this object, so a 500-pixel gap gives 50 pixels per unit.
            if (_gameScaleInScreen == -1 )
            {
                //gameCamera中两点的尺寸
                Vector3 zero = _gameCamera.WorldToScreenPoint(transform.position);
                Vector3 one = _gameCamera.WorldToScreenPoint(_adpTrans.position);
                _gameScaleInScreen = (one.x - zero.x) / 10.0f;
            }
            return _gameScaleInScreen;
        }
    }

    public void GameOBJPosition2Frame(Transform tran)
    {

        //root到_adpTrans的向量，在屏幕坐标系中的长度值
        Vector3 rootInUIScreen =  _uiCamera.WorldToScreenPoint(_gameFrame.position);
       
        //修改_gameRoot移至frame左上角时的位置
        Vector3 srcInGameScreen = _gameCamera.WorldToScreenPoint(tran.position);
        // The screen offset between frame and object, divided by pixels per unit, gives a world
        // offset; only x and y are applied, and z is kept.
        Vector3 t = (rootInUIScreen - srcInGameScreen) / GameScaleInScreen;
        //把UI和3D的比例尺寸考虑进去
        tran.position = new Vector3(tran.position.x + t.x, tran.position.y + t.y, tran.position.z);

    }

    public void GameOBJScale2Frame(Transform trans,Vector2 currentSize)
    {
        //当前size基于全局单位而非UI坐标单位
        
        Vector2 UIScaleInScreen = new Vector2(Screen.width / _uiCanvas.rect.width, Screen.height / _uiCanvas.rect.height);
        Vector2 _gameFrameInScreen = new Vector2(_gameFrame.rect.width * UIScaleInScreen.x, _gameFrame.rect.height * UIScaleInScreen.y);

        //计算满足frame框的缩放比，currentSize转化为屏幕长度
        Vector2 _gameFrameSizeToGameUnit = _gameFrameInScreen / GameScaleInScreen;
        //计算满足framne框的缩放比
        Vector2 scaleToFrame = new Vector2(_gameFrameSizeToGameUnit.x / currentSize.x, _gameFrameSizeToGameUnit.y / currentSize.y);
        //修改尺子大小

        if (scaleToFrame.y > scaleToFrame.x)
        {
            trans.localScale = new Vector3(scaleToFrame.x, scaleToFrame.x, scaleToFrame.x);
        }
        else
        {
            trans.localScale = new Vector3(scaleToFrame.y, scaleToFrame.y, scaleToFrame.y);
        }

    }


}
