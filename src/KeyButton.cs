/*
 * A draggable UI key that follows the pointer in its parent's local space while dragged and eases
 * back to the rest position taken in Start on release. Update moves it toward _targetPosition
 * every frame, so following and returning share one smoothing path.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class KeyButton : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] private string _bindingPath;
    [SerializeField] private Sprite _bindingIcon;

    private RectTransform _rectTransform;
    private RectTransform _parentRectTransform;
    private Vector2 _startPosition;
    private Image _targetImage;
    private Vector2 _targetPosition;

    [HideInInspector] public Sprite BindingIcon => _bindingIcon;
    [HideInInspector] public string BindingPath => _bindingPath;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _parentRectTransform = _rectTransform.parent as RectTransform;
        _targetImage = GetComponent<Image>();
    }
    private void Start()
    {
        _targetPosition = _rectTransform.anchoredPosition;
    }
    [HideInInspector]
    public void AutoSetIcon()
    {
        // Fills the icon from the Image sprite only when no icon is set.
        if (_bindingIcon == null) _bindingIcon = GetComponent<Image>().sprite;
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        // The target is the rest position unless a drag is under way, so a drag that starts while
        // the button is still easing back returns to the rest position too.
        _startPosition = _targetPosition;
        // Turning off raycasts while dragging lets pointer raycasts reach the UI beneath the
        // button.
        _targetImage.raycastTarget = false;
    }
    public void OnDrag(PointerEventData eventData)
    {
        // When the screen point can't be mapped into the parent rectangle, the previous target is
        // kept.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            _parentRectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out var localPoint))
        {
            _targetPosition = localPoint;
        }
    }
    private void Update()
    {
        Vector2 currentPosition = _rectTransform.anchoredPosition;
        float offset = Vector2.Distance(currentPosition, _targetPosition);

        // Speed rises with distance: 100 px away over a 0.016 s frame moves 0.016 × 115 × 25 = 46
        // px.
        _rectTransform.anchoredPosition = Vector2.MoveTowards(
            currentPosition,
            _targetPosition,
            Time.deltaTime * (15 + offset) * 25f);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        _targetPosition = _startPosition;
        _targetImage.raycastTarget = true;
    }
}
