/*
 * Gives a pooled grid block three visual behaviours: a delayed "in" animation when it is placed, a
 * delayed "happy" animation, and a removal fall. The removal fall is physics-like and runs in
 * FixedUpdate only after PlayRemoveAnim sets _isStartRotation. OnNewBlock clears that flag, so a
 * block reused from the pool stops falling and spinning.
 */
using UnityEngine;

public class Block : MonoBehaviour
{

    /// <summary>
    /// Edge length of one grid cell in world units, which is the spacing used when converting grid
    /// coordinates to local positions.
    /// </summary>
    public const float _modelWidth = 3.6f;

    protected Animator _animator;
    protected float _rotationSpeed = -600;

    protected BlockModel _blockInfo;

    protected float _gravitySpeed = -30;
    protected Vector3 _startSpeed;

    protected Vector2 _maxSpeed = new Vector2(6, 6);

    protected float _passedTime;

    protected bool _isStartRotation = false;

    /// <summary>
    /// Public so the pool can clear it directly when it hands the block out again.
    /// </summary>
    public bool _isRemove = false;

    public GameObject _model;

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

    public BlockModel Info
    {
        get
        {
            return _blockInfo;
        }
        set
        {
            _blockInfo = value;
        }
    }

    public void OnNewBlock(bool isPlayAnim)
    {
        // Stops any removal fall left over from this block's previous use in the pool.
        _isStartRotation = false;
        if (isPlayAnim)
        {
            // Hides the model before the randomly delayed trigger, so blocks placed together
            // appear at staggered times (0.001 to 0.35 s).
            _model.SetActive(false);
            Invoke("PlayInAnimLater", Random.Range(0.001f, 0.35f));
        }
    }

    public void PlayInAnimLater()
    {
        MyAnimator.enabled = true;
        MyAnimator.SetTrigger("in");
    }

    /// <summary>
    /// Returns the model child to its resting local transform and turns the Animator off, clearing
    /// anything the animation left on it.
    /// </summary>
    public void OnBlockInAnimFinished()
    {
        _isRemove = false;
        MyAnimator.enabled = false;
        _model.transform.localPosition = Vector3.zero;
        _model.transform.localScale = new Vector3(1, 1, 1);
        _model.transform.localEulerAngles = new Vector3(0, 0, 180);
    }

    public void PlayRemoveAnim()
    {
        _isRemove = true;
        _passedTime = 0;
        // Horizontal launch speed is drawn from -6 to 6 and vertical from 0 to 6, so a removed
        // block never starts moving downward.
        _startSpeed = new Vector3(Random.Range(-_maxSpeed.x, _maxSpeed.x), Random.Range(0, _maxSpeed.y), 0);
        _isStartRotation = true;
    }

    public void PlayHappyAnim()
    {
        Invoke("PlayHappyAnimLater", Random.Range(0.001f, 0.5f));
    }

    public void PlayHappyAnimLater()
    {
        MyAnimator.enabled = true;
        MyAnimator.SetTrigger("happy");
    }

    private void FixedUpdate()
    {
        if (!_isStartRotation)
        {
            return;
        }

        _passedTime += Time.fixedDeltaTime;
        // Vertical velocity is startY plus gravity times the time elapsed. For example, a start of
        // 6 gives 6 - 30*0.5 = -9 after 0.5 s, so the block rises briefly and then drops.
        float gravityDeltaY = _gravitySpeed * _passedTime;
        transform.position += (_startSpeed + new Vector3(0, gravityDeltaY, 0)) * Time.fixedDeltaTime;
        // Spins around Z at a constant -600 degrees per second for as long as the fall runs.
        transform.eulerAngles += new Vector3(0, 0, _rotationSpeed) * Time.fixedDeltaTime;
    }

}
