/*
 * A lever that the player toggles with the interact input while standing in its trigger. Each
 * toggle flips IsOn, sets the animator's Active bool and computes new targets for the attached
 * transforms. Update then moves, rotates or scales those transforms at each entry's Speed. A new
 * toggle is refused until the transforms have arrived and AnimationFinished has been called.
 */
using UnityEngine;

public class LeverController : MonoBehaviour
{
    private Animator _animator;

    [Space(5)]
    [SerializeField] private GameObject _highlight;
    
    [Header("Transforms")]
    [SerializeField] private LeverTransform[] _attachedTransforms;
    
    /// <summary>
    /// The start and target arrays run parallel to _attachedTransforms and use the same indices.
    /// </summary>
    private Vector3[] _startPositions;
    private Vector3[] _startRotations;
    private Vector3[] _startScales;

    private Vector3[] _targetPositions;
    private Vector3[] _targetRotations;
    private Vector3[] _targetScales;

    private InputHandler _inputHandler;

    private bool _isAnimating = false;
    private bool _animationFinished;
    private bool _transformsFinished;

    public bool IsOn { get; private set; }

    void Start()
    {
        _highlight.SetActive(false);
        
        _animator = GetComponent<Animator>();
        _inputHandler = InputHandler.Instance;

        // Targets begin equal to the start values, so nothing moves before the first toggle.
        // Entries without a Target keep default zeros and are skipped everywhere.
        int count = _attachedTransforms.Length;
        _startPositions = new Vector3[count];
        _startRotations = new Vector3[count];
        _startScales = new Vector3[count];

        _targetPositions = new Vector3[count];
        _targetRotations = new Vector3[count];
        _targetScales = new Vector3[count];

        for (int i = 0; i < count; i++)
        {
            Transform target = _attachedTransforms[i].Target;
            if (target == null) continue;

            _startPositions[i] = target.position;
            _startRotations[i] = target.eulerAngles;
            _startScales[i] = target.localScale;

            _targetPositions[i] = target.position;
            _targetRotations[i] = target.eulerAngles;
            _targetScales[i] = target.localScale;
        }
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.TryGetComponent(out PlayerMovementController _))
        {
            // Toggle is subscribed only while the player is inside, so the interact input works
            // only within reach.
            _inputHandler.InteractTriggered += Toggle;
            _highlight.SetActive(true);
        }
    }
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.TryGetComponent(out PlayerMovementController _))
        {
            _inputHandler.InteractTriggered -= Toggle;
            _highlight.SetActive(false);
        }
    }
    private void Update()
    {
        if (!_isAnimating) return;
        UpdateTransforms();
        
        // Both flags must be set: the animator reports through AnimationFinished, and the
        // transforms report through UpdateTransforms.
        if(_animationFinished && _transformsFinished) _isAnimating = false;
    }
    private void Toggle()
    {
        if (_isAnimating) return;

        _isAnimating = true;
        
        _animationFinished = false; 
        _transformsFinished = false;
        
        SoundsController.Instance.PlaySound(Sound.Lever, true, 0.9f, 1.1f);

        IsOn = !IsOn;
        SetTargets();
        _animator.SetBool("Active", IsOn);
    }
    private void SetTargets()
    {
        for (int i = 0; i < _attachedTransforms.Length; i++)
        {
            LeverTransform lever = _attachedTransforms[i];
            if (lever.Target == null) continue;

            // Targets are always measured from the start values, so toggling off returns each
            // transform to where it began.
            float toggle = IsOn ? 1f : 0f;

            switch (lever.TransformType)
            {
            case TransformType.Move:
                _targetPositions[i] = _startPositions[i] + (Vector3)(lever.Move * toggle);
                break;

            case TransformType.Rotate:
                // Only z changes: with a start of 0 and Rotate at 90, on gives z 90 and off gives
                // 0.
                _targetRotations[i] = _startRotations[i] + new Vector3(0, 0, lever.Rotate * toggle);
                break;

            case TransformType.Scale:
                // On multiplies the start scale by Scale; off restores it with a factor of 1.
                float scaleFactor = IsOn ? lever.Scale : 1f;
                _targetScales[i] = _startScales[i] * scaleFactor;
                break;
            }
        }
    }
    private void UpdateTransforms()
    {
        _transformsFinished = true;

        for (int i = 0; i < _attachedTransforms.Length; i++)
        {
            LeverTransform lever = _attachedTransforms[i];
            if (lever.Target == null) continue;

            Transform t = lever.Target;
            float speed = lever.Speed;

            switch (lever.TransformType)
            {
            case TransformType.Move:
                t.position = Vector3.MoveTowards(t.position, _targetPositions[i], speed * Time.deltaTime);
                // Unity's Vector3 equality allows a tiny tolerance, and MoveTowards lands exactly
                // on the target on the final step.
                if (t.position != _targetPositions[i]) _transformsFinished = false;
                break;

            case TransformType.Rotate:
                Vector3 euler = t.eulerAngles;
                // MoveTowardsAngle takes the shorter way round; at Speed 180, a 90-degree turn
                // takes half a second.
                euler.z = Mathf.MoveTowardsAngle(euler.z, _targetRotations[i].z, speed * Time.deltaTime);
                t.eulerAngles = euler;
                // DeltaAngle compares wrapped angles, so 359 and -1 count as equal; anything
                // within 0.01 degrees counts as arrived.
                if (Mathf.Abs(Mathf.DeltaAngle(euler.z, _targetRotations[i].z)) > 0.01f) _transformsFinished = false;
                break;

            case TransformType.Scale:
                t.localScale = Vector3.MoveTowards(t.localScale, _targetScales[i], speed * Time.deltaTime);
                if (t.localScale != _targetScales[i]) _transformsFinished = false;
                break;
            }
        }
    }
    public void AnimationFinished()
    {
        // Ends the animation at once if the transforms have already arrived; otherwise Update ends
        // it when they do.
        _animationFinished = true;
        if(_transformsFinished) _isAnimating = false;
    }
}
