// Stand-in of the Unity engine (not the engine itself): the host's loop that the engine would run.
// It loads a new scene, runs frames, sets the input devices, sends pointer events the way the event
// system does, and runs the console host's typed commands (see the README).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using Unity.Netcode;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static MainThreadContext context = new MainThreadContext();

        // Unloads the current scene, as loading another scene does, so that a new one can be built.
        public static void NewScene()
        {
            NetworkManager.Singleton?.Shutdown();
            NetworkManager.Singleton = null;
            Transform.roots.ToList().ForEach(root => Object.DestroyImmediate(root.gameObject));
            coroutines.Clear();
            destroyQueue.Clear();
            context = new MainThreadContext();
            Physics2D.Clear();
            Input.EndFrame();
            Input.axes = Vector2.zero;
            Time.frameCount = 0;
        }

        // Sets a serialized field, private ones too, as the engine's loader does from the scene's data.
        public static void SetField(Object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

        public static GameObject Find(string path)
        {
            var names = path.Split('/');
            var found = Transform.roots.FirstOrDefault(root => root.name == names[0]);
            foreach (var name in names.Skip(1))
            {
                found = found?.Find(name);
            }
            return found?.gameObject ?? throw new ArgumentException("Nothing at " + path);
        }

        public static void Frame(Action events = null)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.frameCount++;
            NetworkManager.Singleton?.Poll();
            if (events != null)
            {
                Safely(events);
            }
            // Exactly one fixed step runs per frame here, whatever time has passed; the engine
            // runs as many FixedUpdate steps as its fixed timestep fits into the frame, which can
            // be none or several.
            Each("FixedUpdate");
            Physics2D.Step();
            Each("Update");
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.owner == null || !coroutine.owner.gameObject.activeInHierarchy || coroutine.Ready && !coroutine.Step())
                {
                    coroutines.Remove(coroutine);
                }
            }
            context.Run();
            Each("LateUpdate");
            foreach (var obj in destroyQueue.ToList())
            {
                Object.DestroyImmediate(obj);
            }
            destroyQueue.Clear();
            Input.EndFrame();
        }

        // Runs one typed command of the console host.
        public static void Run(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            try
            {
                switch (words.FirstOrDefault())
                {
                    case null:
                        break;
                    case "frames":
                        for (int i = 0; i < Number(1); i++)
                        {
                            Frame();
                        }
                        break;
                    case "key":
                        var key = Enum.Parse<KeyCode>(words[1]);
                        Input.held.Add(key);
                        Input.pressed.Add(key);
                        Frame();
                        break;
                    case "move":
                        Input.axes = new Vector2(Number(1), Number(2));
                        for (int i = 0; i < Number(3); i++)
                        {
                            Frame();
                        }
                        Input.axes = Vector2.zero;
                        break;
                    case "mouse":
                        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(Number(1), Number(2)));
                        Frame();
                        break;
                    case "lmb":
                        Input.buttons.Add(0);
                        Frame();
                        break;
                    case "scroll":
                        Input.mouseScrollDelta = new Vector2(0, Number(1));
                        Frame();
                        break;
                    case "click":
                        var clicked = Find(words[1]);
                        if (words.Contains("shift"))
                        {
                            Input.held.Add(KeyCode.LeftShift);
                        }
                        var button = words.Contains("right") ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left;
                        Frame(() => Handler<IPointerClickHandler>(Hit(clicked))?.OnPointerClick(new PointerEventData { button = button }));
                        break;
                    case "drag":
                        var (from, to) = (Find(words[1]), Find(words[2]));
                        Frame(() => Drag(from, to));
                        break;
                    case "hover":
                        var hovered = Find(words[1]);
                        Frame(() => Handler<IPointerMoveHandler>(Hit(hovered))?.OnPointerMove(new PointerEventData()));
                        break;
                    case "leave":
                        var left = Find(words[1]);
                        Frame(() => Handler<IPointerExitHandler>(Hit(left))?.OnPointerExit(new PointerEventData()));
                        break;
                    case "type":
                        Find(words[1]).GetComponent<TMP_InputField>().text = string.Join(" ", words.Skip(2));
                        break;
                    case "pick":
                        Find(words[1]).GetComponent<TMP_Dropdown>().value = (int)Number(2);
                        break;
                    case "show":
                        Transform.roots.ToList().ForEach(root => Show(root, root.name));
                        break;
                    default:
                        Console.WriteLine("Unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("Cannot run '" + line + "': " + e.Message);
            }
        }

        internal static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // The components of type T on active objects of the scene; behaviours only while enabled.
        internal static List<T> Live<T>()
        {
            var found = new List<T>();
            Transform.roots.ToList().ForEach(root => GameObject.Collect(root, found, false, true));
            return found;
        }

        // Calls Start on the behaviours that have not started, then the message on all of them.
        static void Each(string message)
        {
            var behaviours = Live<MonoBehaviour>();
            foreach (var behaviour in behaviours.Where(b => b.live && !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.live))
            {
                behaviour.Send(message);
            }
        }

        /// <summary>
        /// Begin, one drag, drop and end all run inside a single frame here, and with no drag
        /// threshold; the engine sends them over several frames as the pointer moves.
        /// </summary>
        static void Drag(GameObject from, GameObject to)
        {
            var dragged = Handler<IBeginDragHandler>(Hit(from));
            if (dragged == null)
            {
                return;
            }
            var data = new PointerEventData { pointerDrag = ((Component)dragged).gameObject };
            dragged.OnBeginDrag(data);
            (dragged as IDragHandler)?.OnDrag(data);
            Safely(() => Handler<IDropHandler>(Hit(to))?.OnDrop(data));
            (dragged as IEndDragHandler)?.OnEndDrag(data);
        }

        // The topmost object at go that takes raycasts: its last active child, recursively, skipping what lies
        // under a CanvasGroup that does not block raycasts.
        static GameObject Hit(GameObject go)
        {
            while (go != null && !BlocksRaycasts(go.transform))
            {
                go = go.transform.parent?.gameObject;
            }
            // The target is chosen only by hierarchy order and CanvasGroup settings; the pointer's
            // position and each Graphic's raycast target, which the engine's raycasters check,
            // play no part.
            var top = go?.transform.children.LastOrDefault(child => child.gameObject.activeSelf && BlocksRaycasts(child));
            return top == null ? go : Hit(top.gameObject);
        }

        static bool BlocksRaycasts(Transform t) => t == null || t.GetComponent<CanvasGroup>() is not { blocksRaycasts: false } && BlocksRaycasts(t.parent);

        // The first enabled handler from the hit object upwards, as the event system finds it.
        static T Handler<T>(GameObject hit) where T : class
        {
            for (var t = hit?.transform; t != null; t = t.parent)
            {
                var handler = t.gameObject.components.OfType<T>().FirstOrDefault(c => (c as Behaviour)?.live ?? true);
                if (handler != null)
                {
                    return handler;
                }
            }
            return null;
        }

        static void Show(Transform t, string path)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            var parts = t.gameObject.components.Select(c => c.Describe()).Where(d => d != null)
                .Concat(t.gameObject.components.OfType<Behaviour>().Where(b => !b.enabled).Select(b => b.GetType().Name + " disabled"));
            Console.WriteLine(string.Join("  ", parts.Prepend(((Vector2)t.position).ToString()).Prepend(path)));
            t.children.ForEach(child => Show(child, path + "/" + child.name));
        }

        // Runs the await continuations queued on the main thread once a frame, as the engine does.
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            internal void Run()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
                {
                    Safely(() => item.Item1(item.Item2));
                }
            }
        }
    }
}
