/*
 * A UI layer is shown and hidden by activating its GameObject. Entering enables the Animator and
 * fires the enter trigger, and OnAnimEnterFinish, sent when that clip ends, disables the Animator
 * again. Closing hides this layer before entering the next one. The Animator is looked up once and
 * cached.
 */
using UnityEngine;

public class XLayer : MonoBehaviour
{
    protected Animator _animator;

    protected Animator MyAnimator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }
    }

    public void PlayAnimation(string name)
    {
        MyAnimator.enabled = true;
        MyAnimator.SetTrigger(name);
    }

    public void EventEnterLayer()
    {
        gameObject.SetActive(true);
        PlayAnimation("enter");
    }

    //enter动画结束
    public virtual void OnAnimEnterFinish()
    {
        MyAnimator.enabled = false;
    }

    //关闭本层,nextLayer为接着显示的层
    public void EventCloseLayer(XLayer nextLayer)
    {
        gameObject.SetActive(false);
        if (nextLayer != null)
        {
            nextLayer.EventEnterLayer();
        }
    }
}
