// Stand-in for Unity: the engine's loop. It holds the scene's objects, sends the messages, runs the coroutines
// and loads the scenes. The host (the example and the tests) calls its public members to start a run, to
// step frames and to keep prefabs out of the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int holding, frame;
        internal static Scene activeScene;
        private static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<GameObject> doomed = new List<GameObject>();
        private static int? pendingScene;
        private static AsyncOperation loading;

        /// <summary>True once the game has called Application.Quit().</summary>
        public static bool Quit { get; internal set; }

        /// <summary>True while a LoadSceneAsync is still under way.</summary>
        public static bool Loading => loading != null;

        /// <summary>Drops everything left from a run before and loads the first of the scenes, given in build order.</summary>
        public static void Boot(params (string name, Action build)[] buildOrder)
        {
            foreach (var go in objects) Forget(go);
            objects.Clear();
            coroutines.Clear();
            doomed.Clear();
            InputActionMap.Reset();
            scenes.Clear();
            scenes.AddRange(buildOrder);
            pendingScene = null;
            loading = null;
            Quit = false;
            frame = 0;
            // A fixed seed makes every run draw the same numbers, whereas Unity seeds its Random
            // differently on each launch.
            Random.source = new System.Random(1);
            Time.timeScale = 1f;
            Time.time = Time.unscaledTime = 0f;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Load(0);
        }

        /// <summary>Keeps an object that the scene builder made out of the scene: it is a prefab and never goes live.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (var t in go.transform.Tree()) objects.Remove(t.gameObject);
            return go;
        }

        /// <summary>The stand-in's devices: sets a control by its path ("&lt;Keyboard&gt;/w", "&lt;Mouse&gt;/delta"); a button is 1 or 0 in x.</summary>
        public static void SetControl(string path, Vector2 value) => InputActionMap.Set(path, value);

        /// <summary>One frame of dt seconds.</summary>
        public static void Step(float dt = 1f / 60f)
        {
            if (pendingScene != null)
            {
                Load(pendingScene.Value);
                if (loading != null) { loading.progress = 1f; loading.isDone = true; loading = null; }
            }
            frame++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;

            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                if (!Running(behaviour.gameObject)) continue;
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in Behaviours().Where(b => b.started)) Send(behaviour, "Update");
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutines.Contains(coroutine) && frame >= coroutine.wakeFrame && Time.time >= coroutine.wakeTime && Running(coroutine.owner.gameObject))
                    Advance(coroutine);
            }
            foreach (var behaviour in Behaviours().Where(b => b.started)) Send(behaviour, "LateUpdate");

            if (loading != null && pendingScene == null)
            {
                // Progress is a fixed ramp here, not Unity's real load: it goes 0, 0.3, 0.6, 0.9
                // over three frames, the fourth frame sets pendingScene, and the fifth Step loads
                // the scene and marks the operation done.
                if (loading.progress >= 0.9f) pendingScene = loading.sceneIndex;
                else loading.progress = Mathf.Min(0.9f, loading.progress + 0.3f);
            }
            foreach (var root in doomed.ToList())
            {
                foreach (var t in root.transform.Tree().ToList()) Kill(t.gameObject);
                root.transform.SetParent(null, false);
            }
            doomed.Clear();
            objects.RemoveAll(go => go.destroyed);
        }

        internal static bool Running(GameObject go) => go.live && !go.doomed && !go.destroyed && go.activeInHierarchy;

        private static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(Running).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        // Calls a message by name, private ones too. Like Unity, an exception is logged and the frame goes on.
        internal static void Send(MonoBehaviour behaviour, string message, object argument = null)
        {
            if (behaviour.destroyed || (message != "OnDisable" && !Running(behaviour.gameObject))) return;
            var type = behaviour.GetType();
            if (!methods.TryGetValue((type, message), out var method))
                methods[(type, message)] = method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            Guard(() => method.Invoke(behaviour, argument == null ? null : new[] { argument }));
        }

        internal static void SendToAll(GameObject go, string message, object argument)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList()) Send(behaviour, message, argument);
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Console.Error.WriteLine(e is TargetInvocationException ? e.InnerException : e); }
        }

        internal static void Enable(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            Send(behaviour, "OnEnable");
        }

        internal static void Disable(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (behaviour.awoken) Send(behaviour, "OnDisable");
                coroutines.RemoveAll(c => c.owner == behaviour);
            }
        }

        // Runs a coroutine to its next yield: null waits a frame, WaitForSeconds waits scaled time, an IEnumerator runs first.
        internal static void Advance(Coroutine coroutine)
        {
            while (coroutine.stack.Count > 0)
            {
                var top = coroutine.stack.Peek();
                bool more = false;
                Guard(() => more = top.MoveNext());
                if (!more)
                {
                    coroutine.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator inner)
                {
                    coroutine.stack.Push(inner);
                    continue;
                }
                coroutine.wakeFrame = frame + 1;
                coroutine.wakeTime = top.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
                return;
            }
            coroutines.Remove(coroutine);
        }

        internal static void Destroy(Object obj)
        {
            if (!(obj is GameObject go))
            {
                // A destroyed component is only flagged: it stays in its object's list, gets no
                // OnDisable, and coroutines it started keep running, whereas Unity removes it at
                // frame end, sends OnDisable and OnDestroy and stops its coroutines.
                obj.destroyed = true;
                return;
            }
            foreach (var t in go.transform.Tree()) t.gameObject.doomed = true;
            doomed.Add(go);
        }

        /// <summary>
        /// No OnDestroy is sent to anything here, whereas Unity sends it to every behaviour of a
        /// destroyed object.
        /// </summary>
        private static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            if (go.live && go.activeInHierarchy) Disable(go);
            Forget(go);
        }

        private static void Forget(GameObject go)
        {
            go.destroyed = true;
            foreach (var component in go.components) component.destroyed = true;
            coroutines.RemoveAll(c => ReferenceEquals(c.owner.gameObject, go));
        }

        // The objects made since a mark go live together, once all their fields are set: Awake and OnEnable.
        private static void GoLive(int mark)
        {
            var made = objects.Skip(mark).ToList();
            foreach (var go in made) go.live = true;
            foreach (var go in made.Where(Running))
                foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList()) Enable(behaviour);
        }

        internal static GameObject Clone(GameObject original, Transform parent, (Vector3 position, Quaternion rotation)? place)
        {
            var map = new Dictionary<Object, Object>();
            int mark = objects.Count;
            holding++;
            var copy = Copy(original, map);
            holding--;
            foreach (var component in map.Values.OfType<MonoBehaviour>()) Remap(component, map);
            copy.transform.SetParent(parent, false);
            if (place != null)
            {
                copy.transform.position = place.Value.position;
                copy.transform.rotation = place.Value.rotation;
            }
            GoLive(mark);
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (var component in original.components.Where(c => !(c is Transform)))
            {
                // Cloning is shallow: a list or array field is shared by the original and the
                // clone, private non-serialized fields are copied too, and Remap only swaps fields
                // holding an Object directly, whereas Unity copies serialized collections, remaps
                // references inside them and resets non-serialized fields.
                var clone = component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in original.transform.children) Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        // Fields that point into the original hierarchy point at the clone's own parts.
        private static void Remap(Component component, Dictionary<Object, Object> map)
        {
            for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(component) is Object target && map.TryGetValue(target, out var mapped)) field.SetValue(component, mapped);
                }
            }
        }

        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        internal static void RequestScene(int index, AsyncOperation operation)
        {
            if (operation == null) pendingScene = index;
            else loading = operation;
        }

        private static void Load(int index)
        {
            pendingScene = null;
            foreach (var go in objects.ToList())
            {
                var root = go.transform;
                while (root.parent != null) root = root.parent;
                if (!root.gameObject.keep) Kill(go);
            }
            objects.RemoveAll(go => go.destroyed);
            activeScene = new Scene(scenes[index].name, index);
            int mark = objects.Count;
            holding++;
            scenes[index].build();
            holding--;
            GoLive(mark);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }

        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// A name not in the build order gives index -1, and the next Step throws when it indexes
        /// scenes, whereas Unity logs an error and loads nothing.
        /// </summary>
        public static void LoadScene(string sceneName) => LoadScene(StandIn.SceneIndex(sceneName));
        public static void LoadScene(int sceneBuildIndex) => StandIn.RequestScene(sceneBuildIndex, null);
        public static Scene GetActiveScene() => StandIn.activeScene;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation { sceneIndex = StandIn.SceneIndex(sceneName) };
            StandIn.RequestScene(operation.sceneIndex, operation);
            return operation;
        }
    }
}
