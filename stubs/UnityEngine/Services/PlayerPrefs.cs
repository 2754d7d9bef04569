// Stand-in for Unity's PlayerPrefs: ints, floats and strings by key, kept in a JSON file in the working folder
// (PlayerPrefs.json, or the file named by SHADOWBRAWLERS_PREFS). Loaded on first use, written by Save and when the game quits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string archivo = Environment.GetEnvironmentVariable("SHADOWBRAWLERS_PREFS") is string e && e.Length > 0 ? e : "PlayerPrefs.json";
        static Dictionary<string, object> datos;

        static PlayerPrefs() { Application.quitting += Save; }

        static Dictionary<string, object> Datos
        {
            get
            {
                if (datos == null) Cargar();
                return datos;
            }
        }

        // Host/tests: use (and load) another file.
        public static void UsarArchivo(string path)
        {
            archivo = path;
            Cargar();
        }

        // Host: every key and its value (int, float or string).
        public static IReadOnlyDictionary<string, object> Valores { get { return Datos; } }

        static void Cargar()
        {
            datos = new Dictionary<string, object>();
            if (!File.Exists(archivo)) return;
            using (var doc = JsonDocument.Parse(File.ReadAllText(archivo)))
            {
                var raiz = doc.RootElement;
                // Each section only where the file has it (a file edited by hand may hold one).
                if (raiz.TryGetProperty("int", out var s)) foreach (var p in s.EnumerateObject()) datos[p.Name] = p.Value.GetInt32();
                if (raiz.TryGetProperty("float", out s)) foreach (var p in s.EnumerateObject()) datos[p.Name] = p.Value.GetSingle();
                if (raiz.TryGetProperty("string", out s)) foreach (var p in s.EnumerateObject()) datos[p.Name] = p.Value.GetString();
            }
        }

        public static void Save()
        {
            using (var flujo = File.Create(archivo))
            using (var w = new Utf8JsonWriter(flujo, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                Seccion<int>(w, "int", (k, v) => w.WriteNumber(k, v));
                Seccion<float>(w, "float", (k, v) => w.WriteNumber(k, v));
                Seccion<string>(w, "string", (k, v) => w.WriteString(k, v));
                w.WriteEndObject();
            }
        }

        static void Seccion<T>(Utf8JsonWriter w, string nombre, Action<string, T> escribir)
        {
            w.WriteStartObject(nombre);
            foreach (var kv in Datos)
                if (kv.Value is T v) escribir(kv.Key, v);
            w.WriteEndObject();
        }

        public static void SetInt(string key, int value) { Datos[key] = value; }
        public static void SetFloat(string key, float value) { Datos[key] = value; }
        public static void SetString(string key, string value) { Datos[key] = value; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Datos.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue) { return Datos.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return Datos.TryGetValue(key, out var v) && v is string s ? s : ""; }

        public static bool HasKey(string key) { return Datos.ContainsKey(key); }
        public static void DeleteKey(string key) { Datos.Remove(key); }
        public static void DeleteAll() { Datos.Clear(); }
    }
}
