// The host example: it does the engine's part, which Unity does for the game. It registers the scene
// builders (Scenes.cs), loads Intro and reads commands from standard input, one a line, until the input
// ends:
//   frames N                      run N frames of 0.02 s
//   press PATH / release PATH     hold or let go a control: press <Keyboard>/d, press <Mouse>/leftButton
//   drag FROM TO                  drag the UI object FROM and drop it on the object TO
//   call OBJECT METHOD [ARG...]   call METHOD, public or not, on the first component of OBJECT that has it
//   show OBJECT                   print the object and the state of each component
// A line starting with # is a comment.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public static class Host
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Main()
    {
        Start();
        for (string line; (line = Console.ReadLine()) != null;) Run(line);
        // Unity writes PlayerPrefs when the application quits.
        PlayerPrefs.Save();
    }

    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene("Intro");
        Engine.Frame();
    }

    public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(go => go.name == name);

    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        try
        {
            switch (words[0])
            {
                case "frames":
                    for (int i = int.Parse(words[1]); i > 0; i--) Engine.Frame();
                    break;
                case "press":
                    InputState.Press(words[1]);
                    break;
                case "release":
                    InputState.Release(words[1]);
                    break;
                case "drag":
                    Drag(Object(words[1]), Object(words[2]));
                    break;
                case "call":
                    Call(Object(words[1]), words[2], words.Skip(3).ToArray());
                    break;
                case "show":
                    Show(Object(words[1]));
                    break;
                default:
                    Console.WriteLine($"Unknown command '{words[0]}'");
                    break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
        {
            Console.WriteLine(e.Message);
        }
        catch (Exception e)
        {
            // Printed as Unity's console does; the run goes on.
            Console.WriteLine(e);
        }
    }

    static GameObject Object(string name) => Find(name) ?? throw new ArgumentException($"No object named '{name}'");

    // As the EventSystem does: begin drag, drag over a few frames, drop, end drag.
    static void Drag(GameObject from, GameObject to)
    {
        var eventData = new PointerEventData { pointerDrag = from, position = to.transform.position };
        from.GetComponent<IBeginDragHandler>()?.OnBeginDrag(eventData);
        from.GetComponent<IDragHandler>()?.OnDrag(eventData);
        for (int i = 0; i < 10; i++) Engine.Frame();
        to.GetComponent<IDropHandler>()?.OnDrop(eventData);
        from.GetComponent<IEndDragHandler>()?.OnEndDrag(eventData);
    }

    static void Call(GameObject target, string methodName, string[] args)
    {
        foreach (Component component in target.GetComponents<Component>())
        {
            foreach (MethodInfo method in component.GetType().GetMethods(Members).Where(m => m.Name == methodName))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (args.Length > parameters.Length || parameters.Skip(args.Length).Any(p => !p.HasDefaultValue)) continue;
                object[] values;
                try
                {
                    values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
                }
                catch (FormatException)
                {
                    continue;
                }
                try
                {
                    method.Invoke(component, values);
                }
                catch (TargetInvocationException e)
                {
                    Console.WriteLine(e.InnerException);
                }
                return;
            }
        }
        Console.WriteLine($"No method '{methodName}' on '{target.name}' takes those arguments");
    }

    static object Convert(string text, Type type)
    {
        if (type.IsEnum) return Enum.TryParse(type, text, out object value) ? value : throw new FormatException();
        if (type == typeof(string)) return text;
        if (type == typeof(bool)) return bool.Parse(text);
        float[] n = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        if (type == typeof(Vector2) && n.Length == 2) return new Vector2(n[0], n[1]);
        if (type == typeof(Vector3) && n.Length == 3) return new Vector3(n[0], n[1], n[2]);
        if (type == typeof(Color) && n.Length == 4) return new Color(n[0], n[1], n[2], n[3]);
        if (type.IsPrimitive && n.Length == 1) return System.Convert.ChangeType(n[0], type);
        throw new FormatException();
    }

    static void Show(GameObject go)
    {
        Transform t = go.transform;
        Console.WriteLine($"{go.name}: active {go.activeSelf}, in hierarchy {go.activeInHierarchy}, position {t.position}, rotation {t.eulerAngles}, scale {t.localScale}");
        foreach (Component component in go.GetComponents<Component>().Where(c => c is not Transform))
        {
            var members = component.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => Own(p.DeclaringType) && p.GetIndexParameters().Length == 0)
                .Select(p => $"{p.Name} {Format(p.GetValue(component))}")
                .Concat(component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
                    .Where(f => Own(f.DeclaringType)).Select(f => $"{f.Name} {Format(f.GetValue(component))}"));
            string enabled = component is Behaviour behaviour && !behaviour.enabled ? " (disabled)" : "";
            Console.WriteLine($"  {component.GetType().Name}{enabled}: {string.Join(", ", members)}");
        }
    }

    static bool Own(Type type) => type != typeof(UnityEngine.Object) && type != typeof(Component) && type != typeof(Behaviour);

    static string Format(object value) => value switch
    {
        null => "null",
        UnityEngine.Object o => o == null ? "null" : o.name,
        string s => $"\"{s}\"",
        IEnumerable items => "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]",
        _ => value.ToString()
    };
}
