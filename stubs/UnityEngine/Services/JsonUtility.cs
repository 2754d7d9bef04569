// Stand-in for Unity's JsonUtility: writes and reads the serialized fields of an object as JSON (public or
// [SerializeField]; not static, readonly or [NonSerialized]): numbers, bools, strings, enums (as numbers),
// [Serializable] classes and structs, the engine's value types (Vector2, Color, ...: their public fields),
// and lists and arrays of these. References to UnityEngine.Object are neither written nor read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly Assembly motor = typeof(JsonUtility).Assembly;

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            using (var flujo = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(flujo))
                    EscribirObjeto(w, obj);
                return Encoding.UTF8.GetString(flujo.ToArray());
            }
        }

        /// <summary>
        /// Text that is not JSON throws the JsonException of System.Text.Json, where Unity throws
        /// an ArgumentException; a type deriving from UnityEngine.Object is not refused here
        /// either, while Unity's FromJson throws for it.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            return (T)Leer(Parsear(json), typeof(T), null);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (var doc = JsonDocument.Parse(json))
                LeerCampos(doc.RootElement, objectToOverwrite);
        }

        static JsonElement Parsear(string json)
        {
            using (var doc = JsonDocument.Parse(json))
                return doc.RootElement.Clone();
        }

        // The serialized fields of a type, base classes first; the engine's own classes add none.
        static List<FieldInfo> Campos(Type t)
        {
            var lista = new List<FieldInfo>();
            for (var tipo = t; tipo != null && tipo != typeof(object); tipo = tipo.BaseType)
            {
                if (tipo.Assembly == motor && !tipo.IsValueType) break;
                var propios = new List<FieldInfo>();
                foreach (var f in tipo.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool visible = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (tipo.Assembly == motor) visible = f.IsPublic;
                    if (visible && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serializable(f.FieldType)) propios.Add(f);
                }
                lista.InsertRange(0, propios);
            }
            return lista;
        }

        static Type Elemento(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            var el = Elemento(t);
            if (el != null) return Elemento(el) == null && Serializable(el);
            if (typeof(UnityEngine.Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType && t.Assembly == motor) return true;
            if (t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        static void EscribirObjeto(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (var f in Campos(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                EscribirValor(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void EscribirValor(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) EscribirReal(w, (float)v);
            else if (t == typeof(double)) EscribirReal(w, (double)v);
            else if (t.IsEnum || t.IsPrimitive)
            {
                if ((t.IsEnum ? Enum.GetUnderlyingType(t) : t) == typeof(ulong)) w.WriteNumberValue(Convert.ToUInt64(v));
                else w.WriteNumberValue(Convert.ToInt64(v));
            }
            else if (Elemento(t) is Type el)
            {
                w.WriteStartArray();
                if (v != null)
                    foreach (var x in (IEnumerable)v) EscribirValor(w, x, el);
                w.WriteEndArray();
            }
            else EscribirObjeto(w, v ?? Activator.CreateInstance(t, true));
        }

        // Non-finite numbers are not valid JSON: they go as text and are read back from it.
        static void EscribirReal(Utf8JsonWriter w, double d)
        {
            if (double.IsFinite(d)) w.WriteNumberValue(d);
            else w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
        }

        static void EscribirReal(Utf8JsonWriter w, float f)
        {
            if (float.IsFinite(f)) w.WriteNumberValue(f);
            else w.WriteStringValue(f.ToString(CultureInfo.InvariantCulture));
        }

        static void LeerCampos(JsonElement e, object obj)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Campos(obj.GetType()))
                if (e.TryGetProperty(f.Name, out var v))
                    f.SetValue(obj, Leer(v, f.FieldType, f.GetValue(obj)));
        }

        // The value of e as type t; a class already there is filled in place. A value of the wrong kind keeps the old one.
        static object Leer(JsonElement e, Type t, object previo)
        {
            if (t == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : previo;
            if (t == typeof(bool))
                return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False ? e.GetBoolean() : previo;
            if (t.IsPrimitive || t.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String && (t == typeof(float) || t == typeof(double)))
                    return Convert.ChangeType(double.Parse(e.GetString(), CultureInfo.InvariantCulture), t);
                if (e.ValueKind != JsonValueKind.Number) return previo;
                if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(e.GetDouble(), t);
                if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
                if (t == typeof(char)) return (char)e.GetInt32();
                return e.TryGetInt64(out var n) ? Convert.ChangeType(n, t) : Convert.ChangeType(e.GetDouble(), t);
            }
            if (Elemento(t) is Type el)
            {
                if (e.ValueKind != JsonValueKind.Array) return previo;
                var lista = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(el));
                foreach (var x in e.EnumerateArray()) lista.Add(Leer(x, el, null));
                if (!t.IsArray) return lista;
                var arr = Array.CreateInstance(el, lista.Count);
                lista.CopyTo(arr, 0);
                return arr;
            }
            if (e.ValueKind != JsonValueKind.Object) return previo;
            // A class without a parameterless constructor is made without one, as Unity's serializer does.
            var obj = previo ?? (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t));
            LeerCampos(e, obj);
            return obj;
        }
    }
}
