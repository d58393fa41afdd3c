/*
 * Persistent singleton that reads the Player action map of an Input System asset and turns its
 * actions into game state. It provides a MoveInput vector built from four direction actions, an
 * IsSneaking flag, and events for jump, jump release, interact, pickup, drop and escape. Awake
 * looks up every action by its configured name and subscribes once, while OnEnable and OnDisable
 * switch the actions on and off with the component. SetBinding and ClearBindings place and remove
 * runtime binding overrides on those same actions.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;

public class InputHandler : SingletonBehaviour<InputHandler>
{
    [Header("Input Action Asset")]
    [SerializeField] private InputActionAsset _playerControls;

    [Space(10)]

    [Header("Action Map Names")]
    [SerializeField] private string _player = "Player";

    [Space(10)]

    [Header("Action Names")]
    [SerializeField] private string _moveLeft = "MoveLeft";
    [SerializeField] private string _moveRight = "MoveRight";
    [SerializeField] private string _moveUp = "MoveUp";
    [SerializeField] private string _moveDown = "MoveDown";
    [SerializeField] private string _jump = "Jump";
    [SerializeField] private string _interact = "Interact";
    [SerializeField] private string _pickup = "Pickup";
    [SerializeField] private string _drop = "Drop";
    [SerializeField] private string _sneak = "Sneak";
    [SerializeField] private string _escape = "Escape";

    /// <summary>
    /// Private UnityEvents back the public event accessors below, so outside code can only
    /// subscribe and unsubscribe while invoking stays inside this class.
    /// </summary>
    private UnityEvent _jumpTriggered = new UnityEvent();
    private UnityEvent _jumpCanceled = new UnityEvent();
    private UnityEvent _interactTriggered = new UnityEvent();
    private UnityEvent _pickupTriggered = new UnityEvent();
    private UnityEvent _dropTriggered = new UnityEvent();
    private UnityEvent _escapeTriggered = new UnityEvent();

    private InputAction _moveLeftAction;
    private InputAction _moveRightAction;
    private InputAction _moveUpAction;
    private InputAction _moveDownAction;
    private InputAction _jumpAction;
    private InputAction _interactAction;
    private InputAction _pickupAction;
    private InputAction _dropAction;
    private InputAction _sneakAction;
    private InputAction _escapeAction;

    /// <summary>
    /// Each half-axis is held separately so opposite keys cancel: holding left and right gives -1 +
    /// 1 = 0 instead of whichever key was pressed last.
    /// </summary>
    private float _moveXPositive;
    private float _moveXNegative;
    private float _moveYPositive;
    private float _moveYNegative;

    public Vector2 MoveInput
    {
        get
        {
            // Each axis is -1, 0 or 1; diagonal input gives (1, 1) and is not normalized.
            return new Vector2(_moveXNegative + _moveXPositive, _moveYNegative + _moveYPositive);
        }
    }

    public event UnityAction JumpTriggered
    {
        add => _jumpTriggered.AddListener(value);
        remove => _jumpTriggered.RemoveListener(value);
    }

    public event UnityAction JumpCanceled
    {
        add => _jumpCanceled.AddListener(value);
        remove => _jumpCanceled.RemoveListener(value);
    }

    public event UnityAction InteractTriggered
    {
        add => _interactTriggered.AddListener(value);
        remove => _interactTriggered.RemoveListener(value);
    }

    public event UnityAction PickupTriggered
    {
        add => _pickupTriggered.AddListener(value);
        remove => _pickupTriggered.RemoveListener(value);
    }

    public event UnityAction DropTriggered
    {
        add => _dropTriggered.AddListener(value);
        remove => _dropTriggered.RemoveListener(value);
    }

    public bool IsSneaking { get; private set; }

    public event UnityAction EscapeTriggered
    {
        add => _escapeTriggered.AddListener(value);
        remove => _escapeTriggered.RemoveListener(value);
    }

    protected override void Awake()
    {
        base.Awake();

        // A duplicate is being destroyed: it must not subscribe to, enable or disable the shared
        // actions of the instance that is kept.
        if (Instance != this)
        {
            enabled = false;
            return;
        }

        // Names come from serialized strings, so renaming in the asset must be matched in the
        // Inspector. A missing map throws here, and a missing action leaves a null field that
        // fails in RegisterActions.
        _moveLeftAction = _playerControls.FindActionMap(_player).FindAction(_moveLeft);
        _moveRightAction = _playerControls.FindActionMap(_player).FindAction(_moveRight);
        _moveUpAction = _playerControls.FindActionMap(_player).FindAction(_moveUp);
        _moveDownAction = _playerControls.FindActionMap(_player).FindAction(_moveDown);
        _jumpAction = _playerControls.FindActionMap(_player).FindAction(_jump);
        _interactAction = _playerControls.FindActionMap(_player).FindAction(_interact);
        _pickupAction = _playerControls.FindActionMap(_player).FindAction(_pickup);
        _dropAction = _playerControls.FindActionMap(_player).FindAction(_drop);
        _sneakAction = _playerControls.FindActionMap(_player).FindAction(_sneak);
        _escapeAction = _playerControls.FindActionMap(_player).FindAction(_escape);

        // Subscribing here rather than in OnEnable means disabling and re-enabling adds no
        // duplicate handlers.
        RegisterActions();
    }

    private void RegisterActions()
    {
        // Performed and canceled set each half-axis to its full value or back to 0, so analog
        // strength is ignored.
        _moveLeftAction.performed += context => _moveXNegative = -1;
        _moveLeftAction.canceled += context => _moveXNegative = 0;
        _moveRightAction.performed += context => _moveXPositive = 1;
        _moveRightAction.canceled += context => _moveXPositive = 0;
        _moveDownAction.performed += context => _moveYNegative = -1;
        _moveDownAction.canceled += context => _moveYNegative = 0;
        _moveUpAction.performed += context => _moveYPositive = 1;
        _moveUpAction.canceled += context => _moveYPositive = 0;

        _jumpAction.performed += context => _jumpTriggered?.Invoke();
        _jumpAction.canceled += context => _jumpCanceled?.Invoke();
        _interactAction.performed += context => _interactTriggered?.Invoke();
        _pickupAction.performed += context => _pickupTriggered?.Invoke();
        _dropAction.performed += context => _dropTriggered?.Invoke();

        // IsSneaking follows the hold: true from performed until canceled.
        _sneakAction.performed += context => IsSneaking = true;
        _sneakAction.canceled += context => IsSneaking = false;

        _escapeAction.performed += context => _escapeTriggered?.Invoke();
    }

    public void SetBinding(Binding actionName, string bindingPath)
    {
        // Looks the action up by the enum member's name, so Binding members must match action
        // names in the map exactly; unknown names return without change.
        InputAction action = _playerControls.FindActionMap(_player).FindAction(actionName.ToString());

        if (action == null)
        {
            return;
        }

        // Earlier overrides are removed first, so the action carries only the newest one.
        action.RemoveAllBindingOverrides();
        action.ApplyBindingOverride(bindingPath);

        Debug.Log("Applied binding " + bindingPath);
    }

    /// <summary>
    /// Drops overrides on nine stored actions, returning them to the asset's bindings; the escape
    /// action is not reset here.
    /// </summary>
    public void ClearBindings()
    {
        _moveLeftAction.RemoveAllBindingOverrides();
        _moveRightAction.RemoveAllBindingOverrides();
        _moveUpAction.RemoveAllBindingOverrides();
        _moveDownAction.RemoveAllBindingOverrides();
        _jumpAction.RemoveAllBindingOverrides();
        _interactAction.RemoveAllBindingOverrides();
        _pickupAction.RemoveAllBindingOverrides();
        _dropAction.RemoveAllBindingOverrides();
        _sneakAction.RemoveAllBindingOverrides();
    }

    private void OnEnable()
    {
        // Enabling actions one by one leaves any other actions in the map untouched.
        _moveLeftAction.Enable();
        _moveRightAction.Enable();
        _moveDownAction.Enable();
        _moveUpAction.Enable();
        _jumpAction.Enable();
        _interactAction.Enable();
        _pickupAction.Enable();
        _dropAction.Enable();
        _sneakAction.Enable();
        _escapeAction.Enable();
    }

    private void OnDisable()
    {
        _moveLeftAction.Disable();
        _moveRightAction.Disable();
        _moveDownAction.Disable();
        _moveUpAction.Disable();
        _jumpAction.Disable();
        _interactAction.Disable();
        _pickupAction.Disable();
        _dropAction.Disable();
        _sneakAction.Disable();
        _escapeAction.Disable();
    }
}
