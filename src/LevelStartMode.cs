/// <summary>
/// How a level starts: with key selection, or at once with the bindings saved for it.
/// </summary>
public enum LevelStartMode
{
    ConfigureBindings,
    UseSavedBindings
}
