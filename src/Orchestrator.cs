/*
 * Runs a level: restores saved key bindings into the binding slots, tracks which slots have been
 * applied, and starts play either at once or from the start panel. Starting saves the bindings,
 * spawns the player and points the Cinemachine camera at it. A death zooms the camera onto the
 * death point and restarts the scene. The completion trigger records progress and loads the next
 * level after a second.
 */
using Unity.Cinemachine;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Orchestrator : MonoBehaviour
{
    [Header("All Bindings")]
    [SerializeField] private BindingSlot[] _allBindings;

    [Header("UI")]
    [Space(8)]
    [SerializeField] private GameObject _gameStartPanel;
    [SerializeField] private GameObject _forceGameStartPopup;

    [Header("Prefabs")]
    [Space(10)]
    [SerializeField] private GameObject _player;

    [Header("Objects Links")]
    [Space(10)]
    [SerializeField] private LevelCompletedTrigger _levelCompletedTrigger;

    [Header("Parameters")]
    [Space(10)]
    [SerializeField] private Vector2 _playerSpawnPos;

    [Header("Camera")]
    [Space(10)]
    [SerializeField] private CinemachineCamera _cinemachineCamera;

    [Header("Events")]
    [Space(10)]
    [SerializeField] private UnityEvent _onLevelCompleted;

    [Header("Death")]
    [Space(10)]
    [SerializeField] private float _deathDuration = 1.5f;

    private GameObject _cachedPlayer;
    private bool[] _bindingsApplied;
    private bool _allSet;
    private SceneController _sceneController;
    private bool _gameEnded;

    private void Awake()
    {
        for (int i = 0; i < _allBindings.Length; i++)
        {
            // The for loop's variable is shared across iterations, so each listener captures its
            // own copy of the index.
            int idCopy = i;
            _allBindings[i].OnBindingApplied.AddListener(() => BindingApplied(idCopy));
        }
    }
    private void Start()
    {
        _levelCompletedTrigger.OnLevelCompleted.AddListener(CompleteLevel);
        // Inactive death triggers are included so that they still report once enabled.
        foreach (DeathTrigger deathTrigger in FindObjectsByType<DeathTrigger>(FindObjectsInactive.Include))
        {
            deathTrigger.OnDeath.AddListener(Die);
        }
        // The camera stays off until StartGame gives it the spawned player to follow.
        _cinemachineCamera.enabled = false;
        // Allocated before LoadSavedBindings, so any BindingApplied raised during the restore has
        // a flag array to write to.
        _bindingsApplied = new bool[_allBindings.Length];
        _sceneController = SceneController.Instance;

        LoadSavedBindings();

        if (_sceneController.NextLevelStartMode == LevelStartMode.UseSavedBindings)
        {
            StartGame();
        }
        else
        {
            _gameStartPanel.SetActive(true);
            _forceGameStartPopup.SetActive(false);
        }
    }
    private void LoadSavedBindings()
    {
        // Scene names are expected to be "Level" plus a number, so "Level7" gives 7; any other
        // name makes int.Parse throw.
        int level = int.Parse(_sceneController.CurrentSceneName.Replace("Level", ""));
        if (!BindingSaveManager.Instance.HasSavedBindings(level)) return;

        var keyButtons = FindObjectsByType<KeyButton>(FindObjectsInactive.Exclude);
        foreach (var bindingSlot in _allBindings)
        {
            // Each slot takes the first active KeyButton whose BindingPath equals its saved path;
            // an empty saved path leaves the slot untouched.
            var savedPath = BindingSaveManager.Instance.LoadBinding(level, bindingSlot.Action);
            if (!string.IsNullOrEmpty(savedPath))
            {
                foreach (var kb in keyButtons)
                {
                    if (kb.BindingPath == savedPath)
                    {
                        bindingSlot.SetBinding(kb);
                        break;
                    }
                }
            }
        }
    }
    [HideInInspector]
    public void SetBindingSlots(BindingSlot[] bindingSlots)
    {
        _allBindings = bindingSlots;
    }
    private void BindingApplied(int id)
    {
        _bindingsApplied[id] = true;

        bool allSet = true;

        // _allSet becomes true only when every flag is true, so [true, false, true] leaves it
        // unset; only ClearBindings sets it back to false.
        foreach(bool check in _bindingsApplied)
        {
            allSet = check;
            if (!allSet) break;
        }

        if (allSet) _allSet = true;
    }
    private void StartGame()
    {
        SaveCurrentBindings();
        
        _gameStartPanel.SetActive(false);
        _forceGameStartPopup.SetActive(false);

        _cachedPlayer = Instantiate(_player, _playerSpawnPos, Quaternion.identity);
        
        _cinemachineCamera.enabled = true;
        // Follows the spawned player's child named CameraTarget.
        _cinemachineCamera.Target.TrackingTarget = _cachedPlayer.transform.Find("CameraTarget");

        _onLevelCompleted.AddListener(_cachedPlayer.GetComponent<PlayerMovementController>().LevelCompleted);
    }
    private void SaveCurrentBindings()
    {
        int level = int.Parse(_sceneController.CurrentSceneName.Replace("Level", ""));
        foreach (var bindingSlot in _allBindings)
        {
            BindingSaveManager.Instance.SaveBinding(level, bindingSlot.Action, bindingSlot.BindingPath);
        }
    }
    public void TryStart()
    {
        // If any slot is still unapplied, shows the popup instead; ForceGameStart starts
        // regardless.
        if (_allSet) StartGame();
        else _forceGameStartPopup.SetActive(true);
    }
    public void CancelGameStart()
    {
        _forceGameStartPopup.SetActive(false);
    }
    public void ForceGameStart()
    {
        StartGame();
    }
    public void Die()
    {
        // Guards against several death triggers firing; every call after the first is ignored.
        if (_gameEnded) return;
        _gameEnded = true;
        
        _cinemachineCamera.gameObject.GetComponent<CinemachinePositionComposer>().TargetOffset = Vector3.zero;
        
        StartCoroutine(DeathSequence());
    }
    private IEnumerator DeathSequence()
    {
        // The player's Die supplies the transform that the camera follows during the death view.
        Transform deathPos = _cachedPlayer.GetComponent<PlayerMovementController>().Die();
        
        SetDeathCameraTarget(deathPos);
        
        // After _deathDuration seconds of scaled time, the scene restarts in the
        // binding-configuration mode.
        yield return new WaitForSeconds(_deathDuration);
        SceneController.Instance.RestartScene(LevelStartMode.ConfigureBindings);
    }
    private void SetDeathCameraTarget(Transform target)
    {
        _cinemachineCamera.Target.TrackingTarget = target;

        var composer = _cinemachineCamera.GetComponent<CinemachinePositionComposer>();

        IEnumerator Adjust()
        {
            float startDamping = composer.Damping.x;
            float startZoom = _cinemachineCamera.Lens.OrthographicSize;
            // timer drops by 2 per second, so the blend lasts about half a second. At a timer of
            // 0.5, damping is halved and the orthographic size sits midway between its start value
            // and 1.5.
            float timer = 1f;

            while(timer > 0f)
            {
                timer -= Time.deltaTime * 2f;
                yield return null;
                composer.Damping = Vector3.one * Mathf.Lerp(0f, startDamping, timer);
                _cinemachineCamera.Lens.OrthographicSize = Mathf.Lerp(1.5f, startZoom, timer);
            }

            // Ends with damping exactly zero, whatever value the last lerp step left.
            composer.Damping = Vector3.zero;
        }

        StartCoroutine(Adjust());
    }
    public void ClearBindings()
    {
        foreach (BindingSlot bindingSlot in _allBindings)
        {
            bindingSlot.ClearBinding();
        }

        InputHandler.Instance.ClearBindings();
        _bindingsApplied = new bool[_allBindings.Length];
        _allSet = false;
        // Saving after clearing writes the slots' current paths, so the cleared state is what gets
        // stored.
        SaveCurrentBindings();
    }
    private void CompleteLevel()
    {
        int level = int.Parse(SceneController.Instance.CurrentSceneName.Replace("Level", ""));
        // Marks this level as completed under the key CompletedLevel_ followed by its number.
        PlayerPrefs.SetInt("CompletedLevel_" + level, 1);
        PlayerPrefs.Save();
        
        _onLevelCompleted?.Invoke();
        StartCoroutine(LoadNextLevel());
    }
    private IEnumerator LoadNextLevel()
    {
        yield return new WaitForSeconds(1f);
        var level = int.Parse(_sceneController.CurrentSceneName.Replace("Level", ""));
        // Level numbers below 13 advance CurrentLevel and load the next Level scene. From 13 on,
        // CurrentLevel resets to 1 and the completion screen loads.
        if (level < 13)
        {
            PlayerPrefs.SetInt("CurrentLevel", level + 1);
            _sceneController.LoadScene($"Level{level + 1}");
        }
        else
        {
            PlayerPrefs.SetInt("CurrentLevel", 1);
            _sceneController.LoadScene("GameCompleteScreen");
        }
    }
}
