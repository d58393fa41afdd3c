/*
 * Plays the intro video and moves to the Menu scene when the video reaches its end or when any
 * keyboard key or mouse button is pressed. The _finished flag makes the scene load happen once
 * even if both triggers fire. OnDestroy unhooks the video callback, and a context-menu command
 * wipes all PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.InputSystem;

public class IntroInitialize : MonoBehaviour
{
    private VideoPlayer _videoPlayer;
    private bool _finished = false;

    private void Awake()
    {
        _videoPlayer = GetComponent<VideoPlayer>();
        _videoPlayer.loopPointReached += OnVideoFinished;
    }

    private void Update()
    {
        if (_finished)
        {
            return;
        }

        // Keyboard.current and Mouse.current are null when no such device is connected, so each is
        // checked before it is read.
        if ((Keyboard.current != null && Keyboard.current.anyKey.wasPressedThisFrame) ||
            (Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame) ||
            (Mouse.current != null && Mouse.current.rightButton.wasPressedThisFrame) ||
            (Mouse.current != null && Mouse.current.middleButton.wasPressedThisFrame))
        {
            LoadMenu();
        }
    }

    private void OnDestroy()
    {
        _videoPlayer.loopPointReached -= OnVideoFinished;
    }

    private void OnVideoFinished(VideoPlayer source)
    {
        LoadMenu();
    }

    private void LoadMenu()
    {
        if (_finished)
            return;

        _finished = true;
        SceneManager.LoadScene("Menu");
    }

    [ContextMenu("Clear PlayerPrefs")]
    void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }
}
