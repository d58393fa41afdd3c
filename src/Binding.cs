/// <summary>
/// The actions a key can be bound to in each level; each name must equal an action name in the
/// Player map. Escape is not bindable.
/// </summary>
public enum Binding
{
    MoveLeft,
    MoveRight,
    MoveUp,
    MoveDown,
    Jump,
    Interact,
    Pickup,
    Drop,
    Sneak
}
