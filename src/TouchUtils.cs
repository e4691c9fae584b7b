/*
 * Turns the left mouse button into touch events by polling it each Update. A press reports
 * TouchBegan, each frame the pointer moves while held reports TouchMoved, and a release reports
 * TouchFinished. During one press, the first move that takes the pointer _arrowDistance pixels
 * from the start on either axis also reports one arrow. Both handlers must be registered before
 * input arrives, since Update calls them directly.
 */
using System;
using UnityEngine;

public class TouchUtils : MonoBehaviour
{
    public enum TouchBaseType
    {
        TouchBegan,
        TouchMoved,
        TouchFinished
    }

    //1:left 2:right 3:up 4:down
    public enum ArrowType
    {
        Left = 1,
        Right = 2,
        Up = 3,
        Down = 4
    }

    //滑动多少像素算一次手势
    public float _arrowDistance = 50;

    protected Action<int, TouchBaseType, Vector3> _touchFunc;
    protected Action<TouchBaseType, ArrowType, Vector3> _arrowTapFunc;

    protected Vector3 _beganPos;
    protected Vector3 _lastPos;
    protected bool _isArrowSent;

    public void RegistTouchFunc(Action<int, TouchBaseType, Vector3> func)
    {
        _touchFunc = func;
    }

    public void RegistArrowTapFunc(Action<TouchBaseType, ArrowType, Vector3> func)
    {
        _arrowTapFunc = func;
    }

    void Update()
    {
        Vector3 pos = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            _beganPos = pos;
            _lastPos = pos;
            _isArrowSent = false;
            _touchFunc(0, TouchBaseType.TouchBegan, pos);
        }
        else if (Input.GetMouseButton(0) && pos != _lastPos)
        {
            _lastPos = pos;
            _touchFunc(0, TouchBaseType.TouchMoved, pos);

            //每次滑动只发一次
            Vector3 d = pos - _beganPos;
            if (!_isArrowSent && (Mathf.Abs(d.x) >= _arrowDistance || Mathf.Abs(d.y) >= _arrowDistance))
            {
                _isArrowSent = true;
                ArrowType arrow;
                // The longer axis wins and a tie goes vertical: d = (200, 0) gives Right, d = (50,
                // 50) gives Up.
                if (Mathf.Abs(d.x) > Mathf.Abs(d.y))
                {
                    arrow = d.x < 0 ? ArrowType.Left : ArrowType.Right;
                }
                else
                {
                    arrow = d.y < 0 ? ArrowType.Down : ArrowType.Up;
                }
                _arrowTapFunc(TouchBaseType.TouchMoved, arrow, pos);
            }
        }

        // Checked apart from the branches above, so a release is reported even in the frame the
        // press began.
        if (Input.GetMouseButtonUp(0))
        {
            _touchFunc(0, TouchBaseType.TouchFinished, pos);
        }
    }
}
