/// <summary>
/// Sound effects played through SoundsController.
/// </summary>
public enum Sound
{
    BindingApply,
    LevelComplete,
    Lever
}
