/*
 * UI drop target that assigns a dragged KeyButton to one Binding. A drop plays a sound, pushes the
 * key's binding path into InputHandler, swaps the slot icon, raises OnBindingApplied and plays the
 * apply animation. ClearBinding resets only the stored path and the icon, and does not touch
 * InputHandler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class BindingSlot : MonoBehaviour, IDropHandler
{
    [SerializeField]
    private Binding _action;
    [SerializeField]
    private Image _attachedImage;

    [HideInInspector]
    public UnityEvent OnBindingApplied;

    [HideInInspector]
    public Binding Action { get { return _action; } }
    public string BindingPath { get; private set; }

    private Animator _animator;
    private Sprite _emptyIcon;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        // The sprite set in the scene is kept as the empty-state icon that ClearBinding restores.
        _emptyIcon = _attachedImage.sprite;
    }

    public void OnDrop(PointerEventData eventData)
    {
        // Drops of anything that has no KeyButton component are ignored.
        if(eventData.pointerDrag.TryGetComponent(out KeyButton keyButton))
        {
            SoundsController.Instance.PlaySound(Sound.BindingApply);

            SetBinding(keyButton);
        }
    }

    public void SetBinding(KeyButton keyButton)
    {
        SetBinding(keyButton.BindingPath, keyButton.BindingIcon);
    }

    public void SetBinding(string bindingPath, Sprite bindingIcon)
    {
        BindingPath = bindingPath;

        InputHandler.Instance.SetBinding(_action, bindingPath);
        _attachedImage.sprite = bindingIcon;

        OnBindingApplied?.Invoke();

        // Resetting before setting clears any trigger still pending from an earlier apply, so each
        // apply sets one fresh trigger.
        _animator.ResetTrigger("ApplyBinding");
        _animator.SetTrigger("ApplyBinding");
    }

    public void ClearBinding()
    {
        BindingPath = null;
        _attachedImage.sprite = _emptyIcon;
    }
}
