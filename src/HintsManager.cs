/*
 * Shows hints in a scene and hides each one permanently once its condition is met. The hidden
 * state is saved in PlayerPrefs under a key made of the current scene name and the hint Id. Awake
 * builds the key prefix and sets each hint's starting visibility, then Update checks every
 * still-visible hint each frame. State hints are met when any listed component member, read by
 * reflection, holds a set value; Coordinates hints are met when their collider overlaps an object
 * with the given tag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Collections;
using UnityEngine;

public class HintsManager : MonoBehaviour
{
    /// <summary>
    /// Selects which of the two per-frame checks can hide a hint.
    /// </summary>
    public enum ActionType
    {
        State,
        Coordinates
    }

    [System.Serializable]
    private struct StateCondition
    {
        public GameObject StateObject;
        /// <summary>
        /// Written as two parts split by one slash: a component type name, then a field or property
        /// name on it. Any other number of parts never matches.
        /// </summary>
        public string StateParameter;
    }

    [System.Serializable]
    private struct Hint
    {
        /// <summary>
        /// Hints sharing an Id within a scene share one saved hidden flag.
        /// </summary>
        public string Id;
        public GameObject AttachedHint;
        public ActionType ActionType;
        public List<StateCondition> StateConditions;
        public Collider2D Collider;
        public string Tag;
    }

    [SerializeField]
    private List<Hint> _hints = new List<Hint>();

    private string _playerPrefsPrefix;

    private void Awake()
    {
        // SceneController.Instance must already exist when this runs. The prefix scopes keys per
        // scene, so the same Id in two scenes is tracked separately.
        _playerPrefsPrefix = $"Hint_{SceneController.Instance.CurrentSceneName}_";
        InitializeHints();
    }

    private void Update()
    {
        CheckStates();
        CheckCoordinates();
    }

    private void InitializeHints()
    {
        for (int i = 0; i < _hints.Count; i++)
        {
            Hint hint = _hints[i];

            if (IsHintHidden(hint))
            {
                hint.AttachedHint.SetActive(false);
            }
            else
            {
                hint.AttachedHint.SetActive(true);
            }
        }
    }

    private void CheckStates()
    {
        for (int i = 0; i < _hints.Count; i++)
        {
            Hint hint = _hints[i];
            // Hints already hidden are skipped after one PlayerPrefs lookup per frame.
            if (hint.ActionType != ActionType.State || IsHintHidden(hint))
            {
                continue;
            }

            if (hint.StateConditions == null || hint.StateConditions.Count == 0)
            {
                continue;
            }

            foreach (StateCondition condition in hint.StateConditions)
            {
                if (condition.StateObject == null || string.IsNullOrEmpty(condition.StateParameter))
                {
                    continue;
                }

                // Any one satisfied condition is enough; break stops checking the rest.
                if (GetState(condition.StateObject, condition.StateParameter))
                {
                    HideHint(i);
                    break;
                }
            }
        }
    }

    private void CheckCoordinates()
    {
        for (int i = 0; i < _hints.Count; i++)
        {
            Hint hint = _hints[i];
            if (hint.ActionType != ActionType.Coordinates || IsHintHidden(hint))
            {
                continue;
            }

            if (hint.Collider == null || string.IsNullOrEmpty(hint.Tag))
            {
                continue;
            }

            // Trigger colliders are included, so overlapping a trigger also counts.
            ContactFilter2D filter = ContactFilter2D.noFilter;
            filter.useTriggers = true;

            Collider2D[] overlaps = Physics2D.OverlapCollider(hint.Collider, filter, Allocator.Temp).ToArray();

            foreach (Collider2D overlap in overlaps)
            {
                if (overlap.gameObject.CompareTag(hint.Tag))
                {
                    HideHint(i);
                    break;
                }
            }
        }
    }

    private bool GetState(GameObject target, string stateParameter)
    {
        // Example: "Rigidbody2D/simulated" gets the Rigidbody2D component and reads its simulated
        // property.
        string[] pathParts = stateParameter.Split('/');
        if (pathParts.Length != 2)
        {
            return false;
        }

        Component component = target.GetComponent(pathParts[0]);
        if (component == null)
        {
            return false;
        }

        System.Type componentType = component.GetType();
        // Fields are tried first, public or private instance members alike; a property is read
        // only when no field of that name exists.
        FieldInfo field = componentType.GetField(pathParts[1], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (field != null)
        {
            return IsValueSet(field.GetValue(component));
        }

        PropertyInfo property = componentType.GetProperty(pathParts[1], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (property != null && property.CanRead)
        {
            return IsValueSet(property.GetValue(component));
        }

        return false;
    }

    /// <summary>
    /// Null, empty strings and false count as unset; other value types such as 0 count as set.
    /// </summary>
    private bool IsValueSet(object value)
    {
        if (value == null)
        {
            return false;
        }

        if (value is string stringValue && string.IsNullOrEmpty(stringValue))
        {
            return false;
        }

        if (value is bool boolValue)
        {
            return boolValue;
        }

        return true;
    }

    private void HideHint(int index)
    {
        Hint hint = _hints[index];

        // Returns early once the flag is saved, so the Hide trigger is set only once.
        if (IsHintHidden(hint))
        {
            return;
        }

        // The flag is saved before the hide plays, so the hint stays hidden on the next load even
        // if the animation never finishes.
        SaveHintState(hint);

        // With an Animator, deactivating the object is left to its Hide animation; without one,
        // the object is switched off at once.
        Animator animator = hint.AttachedHint.GetComponent<Animator>();
        if (animator != null)
        {
            animator.ResetTrigger("Hide");
            animator.SetTrigger("Hide");
        }
        else
        {
            hint.AttachedHint.SetActive(false);
        }
    }

    private bool IsHintHidden(Hint hint)
    {
        return PlayerPrefs.GetInt(GetHintKey(hint), 0) == 1;
    }

    private void SaveHintState(Hint hint)
    {
        PlayerPrefs.SetInt(GetHintKey(hint), 1);
        PlayerPrefs.Save();
    }

    private string GetHintKey(Hint hint)
    {
        return _playerPrefsPrefix + hint.Id;
    }
}
