/*
 * Persistent singleton that tracks the current and previous scene names and the LevelStartMode the
 * next level should use. It loads scenes by name after clearing input binding overrides.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : SingletonBehaviour<SceneController>
{
    public string CurrentSceneName { get; private set; }
    public string PreviousSceneName { get; private set; }
    public LevelStartMode NextLevelStartMode { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        // Runs in every Awake, including a duplicate's that is about to be destroyed, so each
        // scene that carries one resets the global time scale to 1.
        Time.timeScale = 1;

        CurrentSceneName = SceneManager.GetActiveScene().name;
        PreviousSceneName = SceneManager.GetActiveScene().name;
    }

    public void LoadScene(string sceneName)
    {
        // Loading the current scene by name is ignored; RestartScene reloads it instead.
        if (sceneName == CurrentSceneName)
        {
            return;
        }

        InputHandler.Instance.ClearBindings();

        PreviousSceneName = CurrentSceneName;
        CurrentSceneName = sceneName;
        // Only RestartScene can ask for a level to start with its saved bindings.
        NextLevelStartMode = LevelStartMode.ConfigureBindings;

        SceneManager.LoadScene(sceneName);
    }

    public void RestartScene(LevelStartMode startMode = LevelStartMode.ConfigureBindings)
    {
        NextLevelStartMode = startMode;
        InputHandler.Instance.ClearBindings();

        // CurrentSceneName is unchanged, so PreviousSceneName still names the scene before it.
        SceneManager.LoadScene(CurrentSceneName);
    }
}
