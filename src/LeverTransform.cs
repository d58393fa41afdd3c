using UnityEngine;

/// <summary>
/// A transform that a lever moves, turns or scales when it is toggled on, and puts back when it is
/// toggled off.
/// </summary>
[System.Serializable]
public class LeverTransform
{
    public Transform Target;
    public TransformType TransformType;

    [Header("Targets")]
    public Vector2 Move;
    // Degrees about z.
    public float Rotate;
    // Factor applied to the start scale.
    public float Scale = 1f;

    [Header("Movement")]
    public float Speed = 1f;
}
