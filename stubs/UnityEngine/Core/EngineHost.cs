// Not part of Unity: the stand-in engine's API for the host program and the tests, and the frame loop that Unity's
// player runs. A frame: the keyboard snapshot, the debug lines whose time is up taken away and the answers to the web
// requests sent before it, FixedUpdate steps (each followed by Physics2D.Step and
// WaitForFixedUpdate coroutines), Start, Update, Invoke timers, coroutines, engine components' TickMotor, LateUpdate,
// WaitForEndOfFrame coroutines, deferred destroys and a pending scene load.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static GameObject prefabHolder;

        static List<(MethodInfo m, RuntimeInitializeLoadType when)> afterLoad;

        // Runs the [RuntimeInitializeOnLoadMethod] methods of the game's assemblies (all loaded assemblies that use
        // UnityEngine when none is given): BeforeSceneLoad ones now, the others once the first scene has loaded
        // (primeraEscena, loaded at once, or else the first scene the host or the game loads).
        public static void Iniciar(string primeraEscena = null, params Assembly[] juego)
        {
            var methods = new List<(MethodInfo m, RuntimeInitializeLoadType when)>();
            foreach (var asm in juego.Length > 0 ? juego : GameAssemblies())
                foreach (var type in asm.GetTypes())
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute a)
                            methods.Add((m, a.loadType));
            RunInitializers(methods, RuntimeInitializeLoadType.BeforeSceneLoad);
            afterLoad = methods;
            if (primeraEscena != null) SceneManager.LoadNow(primeraEscena, LoadSceneMode.Single);
        }

        // Called by SceneManager after each load: the first one after Iniciar runs the AfterSceneLoad methods.
        internal static void SceneLoaded()
        {
            if (afterLoad is null) return;
            var methods = afterLoad;
            afterLoad = null;
            RunInitializers(methods, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        static IEnumerable<Assembly> GameAssemblies()
        {
            var engine = typeof(Object).Assembly;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var r in asm.GetReferencedAssemblies())
                    if (r.Name == engine.GetName().Name) { yield return asm; break; }
        }

        static void RunInitializers(List<(MethodInfo m, RuntimeInitializeLoadType when)> methods, RuntimeInitializeLoadType when)
        {
            foreach (var (m, w) in methods)
            {
                if (w != when) continue;
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Messages.Report(e); }
            }
        }

        // The builder makes the scene's objects when the game loads that path (or a path with the same scene name).
        public static void RegistrarEscena(string ruta, Action constructor) { SceneManager.builders[ruta] = constructor; }

        // Runs the host's building code with Awake/OnEnable (of objects and ScriptableObjects) held until it is done,
        // as Unity does for objects it loads with their serialized values.
        public static void Construir(Action constructor)
        {
            Lifecycle.BeginDefer();
            try { constructor(); }
            finally { Lifecycle.EndDefer(); }
        }

        // An inactive holder kept outside every scene: objects under it are prefabs (their Awake never runs and
        // their scene has no roots).
        public static GameObject ContenedorDePrefabs
        {
            get
            {
                if (prefabHolder is null)
                {
                    prefabHolder = new GameObject("Prefabs");
                    prefabHolder.active = false;
                    prefabHolder.sceneData = null;
                    prefabHolder.isAssetHolder = true;
                }
                return prefabHolder;
            }
        }

        // A new, empty prefab (a GameObject under the holder).
        public static GameObject NuevoPrefab(string nombre)
        {
            var go = new GameObject(nombre);
            go.transform.SetParentRaw(ContenedorDePrefabs.transform);
            return go;
        }

        // An animation event: when a state playing the clip passes that time, the method is called on its object.
        public static void EventoDeAnimacion(AnimationClip clip, float tiempo, string funcion) { clip.eventos.Add((tiempo, funcion)); }

        // A timeline of the given length whose activation track turns the objects on when the director plays it (left on after it stops).
        public static void PistaDeActivacion(Playables.PlayableDirector director, double duracion, params GameObject[] objetos)
        {
            director.duracion = duracion;
            director.activaciones = objetos;
        }

        // The clip a source is playing with PlayOneShot, while it sounds (Unity does not say; the host shows what is heard).
        public static AudioClip UltimoDisparo(AudioSource fuente) { return fuente.Disparo(); }

        public static bool Terminado { get { return Application.quitRequested; } }

        // How many debug lines (Debug.DrawLine) are shown now.
        public static int LineasDeDepuracion { get { return Debug.LineasMostradas; } }

        // Advances n frames of dt seconds each (stops early once the game quits).
        public static void AvanzarFrames(int n, float dt)
        {
            for (int i = 0; i < n && !Application.quitRequested; i++) Frame(dt);
        }

        static void Frame(float dt)
        {
            Input.AvanzarFrame();
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTimeD += dt;
            Time.realtime += dt;
            float scaled = dt * Time.timeScale;
            double end = Time.timeD + scaled;
            Time.timeD = end;
            Time.deltaTime = scaled;
            Debug.QuitarLineasVencidas();
            Networking.UnityWebRequest.Responder();

            RunStarts();
            while (Time.fixedDeltaTime > 0f && Time.fixedTimeD + Time.fixedDeltaTime <= end + 1e-7)
            {
                Time.fixedTimeD += Time.fixedDeltaTime;
                Time.timeD = Time.fixedTimeD;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Coroutines.Run(Coroutines.Phase.Fixed);
            }
            Time.timeD = end;
            Time.deltaTime = scaled;

            RunStarts();
            Call("Update");
            Lifecycle.RunInvokes();
            Coroutines.Run(Coroutines.Phase.Normal);
            TickMotors();
            Call("LateUpdate");
            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            Lifecycle.ProcessDestroys();
            SceneManager.ProcessPending();
            Lifecycle.Prune();
        }

        static void RunStarts()
        {
            foreach (var mb in Lifecycle.behaviours.ToArray())
            {
                if (mb.destroyed || !mb.running || mb.started) continue;
                mb.started = true;
                if (Messages.Send(mb, "Start") is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
            }
        }

        static void Call(string message)
        {
            foreach (var mb in Lifecycle.behaviours.ToArray())
                if (!mb.destroyed && mb.running && mb.started) Messages.Send(mb, message);
        }

        static void TickMotors()
        {
            foreach (var c in Object.Vivos<Component>())
            {
                if (c is MonoBehaviour || c.destroyed || !c.gameObject.activeInHierarchy || c is Behaviour b && !b.enabled) continue;
                try { c.TickMotor(); }
                catch (Exception e) { Messages.Report(e); }
            }
        }
    }
}
