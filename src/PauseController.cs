/*
 * Pauses by setting Time.timeScale to 0 and showing the pause panel; the escape input toggles
 * between pause and resume. Restart, RestartSkipBindings and GoToMenu restore timeScale to 1
 * before loading.
 */
using UnityEngine;

public class PauseController : MonoBehaviour
{
    [SerializeField] private GameObject _pausePanel;

    private bool _isPaused;
    private InputHandler _inputHandler;
    private SceneController _sceneController;

    private void Start()
    {
        _inputHandler = InputHandler.Instance;
        _sceneController = SceneController.Instance;
            
        _pausePanel.SetActive(false);
        // timeScale is global and survives scene loads, so a scene reached while paused starts
        // running again here.
        Time.timeScale = 1f;
        
        _inputHandler.EscapeTriggered += TogglePause;
    }
    private void OnDestroy()
    {
        // Unsubscribing stops the input handler from calling TogglePause on this destroyed object.
        _inputHandler.EscapeTriggered -= TogglePause;
    }
    public void TogglePause()
    {
        if (_isPaused) Resume();
        else Pause();
    }
    public void Pause()
    {
        _isPaused = true;
        _pausePanel.SetActive(true);
        Time.timeScale = 0f;
    }
    public void Resume()
    {
        _isPaused = false;
        _pausePanel.SetActive(false);
        Time.timeScale = 1f;
    }
    public void Restart()
    {
        Time.timeScale = 1f;
        _sceneController.RestartScene(LevelStartMode.ConfigureBindings);
    }
    public void RestartSkipBindings()
    {
        Time.timeScale = 1f;
        // UseSavedBindings lets the restarted level begin without the binding setup.
        _sceneController.RestartScene(LevelStartMode.UseSavedBindings);
    }
    public void GoToMenu()
    {
        Time.timeScale = 1f;
        _sceneController.LoadScene("Menu");
    }
}
