/*
 * Persists per-level input bindings in PlayerPrefs under keys built from the level number and the
 * Binding value. It also stores a per-level flag recording that a binding was saved for that
 * level.
 */
using UnityEngine;

public class BindingSaveManager : SingletonBehaviour<BindingSaveManager>
{
    public bool HasSavedBindings(int level)
    {
        return PlayerPrefs.GetInt($"LevelBindings_{level}_Saved", 0) == 1;
    }

    public void SaveBinding(int level, Binding binding, string bindingPath)
    {
        string key = $"LevelBindings_{level}_{binding}";

        if (string.IsNullOrEmpty(bindingPath))
        {
            PlayerPrefs.DeleteKey(key);
        }
        else
        {
            PlayerPrefs.SetString(key, bindingPath);
        }

        // The saved flag is set even when the call only deleted a key, so HasSavedBindings stays
        // true for the level once any save has run.
        PlayerPrefs.SetInt($"LevelBindings_{level}_Saved", 1);
        PlayerPrefs.Save();
    }

    public string LoadBinding(int level, Binding binding)
    {
        string key = $"LevelBindings_{level}_{binding}";
        // Returns an empty string when nothing is stored for this level and binding.
        return PlayerPrefs.GetString(key, string.Empty);
    }

    [ContextMenu("Delete Binding")]
    void DeleteBinding()
    {
        Debug.Log(PlayerPrefs.GetString("LevelBindings_1_Jump"));
    }
}
