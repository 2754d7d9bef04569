/*
 * A named PlayerPrefs entry with default values. Reads fall back to those defaults while the key
 * is unset, writes go straight to PlayerPrefs, and Reset deletes the key. The key can be given
 * explicitly. Otherwise it is built from the calling file's name and member name, captured at
 * compile time through caller-info attributes.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Opcion guardada en PlayerPrefs con un valor por defecto.
/// Sin key explicita, la key es "Clase.campo" (archivo y campo donde se declara), que
/// ControlRonda.PrepararKeyParaTraducir convierte en "config/campo".
/// </summary>
[Serializable]
public class MivoroPlayerPrefsVariable
{
    [SerializeField] private string key;
    [SerializeField] private int valorInt;
    [SerializeField] private float valorFloat;

    /// <summary>
    /// Used as a field initializer, CallerMemberName yields the field name. A field musica declared
    /// in .../Config.cs therefore gets the key "Config.musica". The bool is stored as 1 or 0.
    /// </summary>
    public MivoroPlayerPrefsVariable(bool valor, [CallerMemberName] string campo = "", [CallerFilePath] string archivo = "")
        : this(valor ? 1 : 0, KeyDeCampo(archivo, campo))
    {
    }

    public MivoroPlayerPrefsVariable(int valor, [CallerMemberName] string campo = "", [CallerFilePath] string archivo = "")
        : this(valor, KeyDeCampo(archivo, campo))
    {
    }

    public MivoroPlayerPrefsVariable(float valor, [CallerMemberName] string campo = "", [CallerFilePath] string archivo = "")
        : this(valor, KeyDeCampo(archivo, campo))
    {
    }

    public MivoroPlayerPrefsVariable(int valor, string key)
    {
        // Both defaults are kept, so Int and Float each have one. 3 gives Int 3 and Float 3.
        this.key = key ?? "";
        valorInt = valor;
        valorFloat = valor;
    }

    public MivoroPlayerPrefsVariable(float valor, string key)
    {
        this.key = key ?? "";
        // The cast truncates toward zero. 2.7 gives an Int default of 2 and a Float default of
        // 2.7.
        valorInt = (int)valor;
        valorFloat = valor;
    }

    private static string KeyDeCampo(string archivo, string campo)
    {
        // Accepts both slash styles. With no separator barra is -1, and the whole string is taken
        // as the file name.
        int barra = Math.Max(archivo.LastIndexOf('/'), archivo.LastIndexOf('\\'));
        string clase = archivo.Substring(barra + 1);
        int punto = clase.LastIndexOf('.');
        // Requiring punto > 0 leaves a name such as ".cs" whole instead of emptying it.
        if (punto > 0)
        {
            clase = clase.Substring(0, punto);
        }
        return clase + "." + campo;
    }

    public string Key => key ?? "";

    public bool Bool
    {
        // The default comes from valorInt, and any nonzero stored int reads as true.
        get { return PlayerPrefs.GetInt(Key, valorInt) != 0; }
        set { PlayerPrefs.SetInt(Key, value ? 1 : 0); }
    }

    public int Int
    {
        get { return PlayerPrefs.GetInt(Key, valorInt); }
        set { PlayerPrefs.SetInt(Key, value); }
    }

    public float Float
    {
        get { return PlayerPrefs.GetFloat(Key, valorFloat); }
        set { PlayerPrefs.SetFloat(Key, value); }
    }

    // Vuelve al valor por defecto
    public void Reset()
    {
        // After this the getters return the constructor's defaults again.
        PlayerPrefs.DeleteKey(Key);
    }

    /// <summary>
    /// These conversions let the variable be used directly as a bool, int or float. The variable
    /// itself must not be null.
    /// </summary>
    public static implicit operator bool(MivoroPlayerPrefsVariable v) => v.Bool;

    public static implicit operator int(MivoroPlayerPrefsVariable v) => v.Int;

    public static implicit operator float(MivoroPlayerPrefsVariable v) => v.Float;
}
