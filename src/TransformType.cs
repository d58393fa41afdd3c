/// <summary>
/// What a lever does to an attached transform.
/// </summary>
public enum TransformType
{
    Move,
    Rotate,
    Scale
}
