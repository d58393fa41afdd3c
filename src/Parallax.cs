/*
 * Shifts this object by the camera's movement since Start, scaled per axis, while keeping its own
 * z. A factor of 0.5 with the camera 10 units to the right moves it 5 units; 0 pins it in the
 * world, and 1 moves it with the camera.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    [Header("Parallax")]
    [SerializeField] private float _parallaxX = 0.5f;
    [SerializeField] private float _parallaxY = 0.5f;

    private Transform _camera;
    private Vector3 _startPosition;
    private Vector3 _cameraStartPosition;

    void Start()
    {
        _startPosition = transform.position;
        _camera = Camera.main.gameObject.transform;
        _cameraStartPosition = _camera.position;
    }

    void LateUpdate()
    {
        Vector3 cameraDelta = _camera.position - _cameraStartPosition;
        transform.position = new Vector3(
            _startPosition.x + cameraDelta.x * _parallaxX,
            _startPosition.y + cameraDelta.y * _parallaxY,
            _startPosition.z
        );
    }
}
