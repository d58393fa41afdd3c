// Stand-in for Unity's components and packages (animation, audio, particles, camera, UI, events,
// video, Cinemachine), not Unity's code: only the members the project's scripts and the host example
// call. No clip, sound or picture is rendered: what would be seen or heard is printed, a line each,
// and the art and audio are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>Records triggers and bools; no clips run, so animation events are called by the host.</summary>
    public class Animator : Behaviour
    {
        public readonly HashSet<string> Triggers = new HashSet<string>();
        public readonly Dictionary<string, bool> Bools = new Dictionary<string, bool>();

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
            Console.WriteLine($"{this.name} animator: trigger {name}");
        }

        public void ResetTrigger(string name) => Triggers.Remove(name);

        public void SetBool(string name, bool value)
        {
            Bools[name] = value;
            Console.WriteLine($"{this.name} animator: {name} = {value}");
        }
    }

    public class AudioClip : Object
    {
        public readonly float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;

        public void Play() => Console.WriteLine($"{name} plays {clip.name}");
        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"{name} plays {clip.name} at pitch {pitch:F2}");
    }

    public class ParticleSystem : Component
    {
        public Color startColor = new Color(1f, 1f, 1f);

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public Color startColor { get => _system.startColor; set => _system.startColor = value; }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public static class RectTransformUtility
    {
        // UI is drawn straight onto the screen here, so screen and world positions are the same.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (rect == null ? Vector2.zero : (Vector2)rect.position);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public bool raycastTarget = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public GameObject pointerDrag;
        public Vector2 position;
        public Camera pressEventCamera;
    }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);

        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public readonly double length;

        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>Plays its clip from when it is enabled, for the clip's length, then raises loopPointReached.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public VideoClip clip;
        public double time { get; private set; }
        public bool isPlaying { get; private set; }

        public event EventHandler loopPointReached;

        void OnEnable()
        {
            time = 0;
            isPlaying = true;
            Console.WriteLine($"{name} video {clip.name} starts");
        }

        void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time < clip.length - 1e-6) return;
            isPlaying = false;
            Console.WriteLine($"{name} video {clip.name} ends");
            loopPointReached?.Invoke(this);
        }
    }
}

namespace Unity.Cinemachine
{
    public struct CameraTarget
    {
        public Transform TrackingTarget;
    }

    public struct LensSettings
    {
        public float OrthographicSize;
    }

    /// <summary>While enabled, puts Camera.main on its target plus the composer's offset, without damping.</summary>
    public class CinemachineCamera : Behaviour
    {
        public CameraTarget Target;
        public LensSettings Lens;

        void LateUpdate()
        {
            Camera camera = Camera.main;
            if (Target.TrackingTarget == null || camera == null) return;
            Vector3 offset = GetComponent<CinemachinePositionComposer>()?.TargetOffset ?? Vector3.zero;
            Vector3 position = Target.TrackingTarget.position + offset;
            camera.transform.position = new Vector3(position.x, position.y, camera.transform.position.z);
            camera.orthographicSize = Lens.OrthographicSize;
        }
    }

    public class CinemachinePositionComposer : Behaviour
    {
        public Vector3 TargetOffset;
        public Vector3 Damping;
    }

    public class CinemachineBasicMultiChannelPerlin : Behaviour
    {
        public float AmplitudeGain;

        // No noise is rendered, so there is no pattern to reseed.
        public void ReSeed() { }
    }
}
