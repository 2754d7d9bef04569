/*
 * Reads one gamepad's sticks and buttons through Unity's legacy Input Manager. Each axis or button
 * name is built from "J", the pad number and a configurable suffix, so pad 2 with "Cruz" reads
 * "J2Cruz". Assigning Index picks the pad and decides whether it is admitted, and every getter
 * returns a neutral value while it is not. The suffix fields are saved to and restored from
 * PlayerPrefs as JSON under one key.
 */
using UnityEngine;

public class InputUnityMapper : ControlGenerico
{
    const string keyInput = "InputUnityMapper";
    public string AxisVertical = "LVertical", AxisHorizontal = "LHorizontal",
            BotonPausa = "Start", BotonAceptar = "Cruz", BotonSaltar = "Cruz", BotonAtacar = "Cuadrado", BotonEscudar = "Circulo", BotonDashear = "L1", BotonCamuflar = "R1",
        BotonStart = "Start", BotonVolver = "Select", BotonBailar = "Triangulo", BotonConfig = "Triangulo", BotonAceptarAlt = "Cruz", BotonPausaAlt = "Start", BotonVolverAlt = "Select";
    /// <summary>
    /// One-based pad number: Index 1 reads joystick name 0 and axes prefixed "J1". Being private
    /// and unmarked, it is left out of the saved JSON.
    /// </summary>
    private int index = 1;
    /// <summary>
    /// Logs the detected pad name and rejects a pad whose reported name is exactly 33 characters
    /// long, while an index beyond the connected pads is admitted. Until this setter runs, admitido
    /// keeps its default false and all input reads neutral.
    /// </summary>
    public int Index { get => index; set { index = value; var joys = Input.GetJoystickNames(); Debug.Log("<color=red>Joy " + index + " - " + (((index - 1) < joys.Length) ? joys[index - 1] : "no detectado") + "</color>"); if ((joys.Length > (index - 1) && joys[index - 1].Length == 33)) { admitido = false; } else admitido = true; } }
    private Vector2 xy;
    public float Umbral = 0.15f;
    private bool admitido;

    public override Traductor.String Nombre { get { return "controles/gamepad"; } }

    /// <summary>
    /// Overwrites the public suffix fields from the saved JSON, and with no saved key the current
    /// values stay.
    /// </summary>
    public override void CargarConfiguracion()
    {
        if (PlayerPrefs.HasKey(keyInput))
            JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(keyInput), this);
    }

    public override void GuardarConfiguracion()
    {
        PlayerPrefs.SetString(keyInput, JsonUtility.ToJson(this));
    }

    /// <summary>
    /// Restores defaults by serializing a freshly added component, whose fields hold their
    /// initializer values, over this one, then destroying the temporary component.
    /// </summary>
    public override void OlvidarConfiguracion()
    {
        PlayerPrefs.DeleteKey(keyInput);
        var d = gameObject.AddComponent<InputUnityMapper>();
        JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(d), this);
        UnityEngine.Object.Destroy(d);
    }



    /// <summary>
    /// Dead zone: with Umbral 0.15, a raw 0.1 returns 0 while -0.4 is returned unchanged, and
    /// exactly ±0.15 also returns 0.
    /// </summary>
    public override float X
    {
        get
        {
            if (admitido)
                return (Input.GetAxisRaw("J" + Index + AxisHorizontal) > Umbral || Input.GetAxisRaw("J" + Index + AxisHorizontal) < -Umbral) ? Input.GetAxisRaw("J" + Index + AxisHorizontal) : 0;
            else
                return 0;
        }
    }
    public override float Y
    {
        get
        {
            if (admitido)
                return (Input.GetAxisRaw("J" + Index + AxisVertical) > Umbral || Input.GetAxisRaw("J" + Index + AxisVertical) < -Umbral) ? Input.GetAxisRaw("J" + Index + AxisVertical) : 0;
            else
                return 0;
        }
    }

    /// <summary>
    /// These buttons report only the frame they go down. The Released variants are true whenever
    /// the button is not held, and also when the pad is not admitted.
    /// </summary>
    public override bool Saltar { get { if (admitido) return Input.GetButtonDown("J" + Index + BotonSaltar); return false; } }
    /// <summary>
    /// The alternate binding is checked only when it is non-empty, so clearing it turns off the
    /// second button.
    /// </summary>
    public override bool Aceptar { get { if (admitido) return Input.GetButtonDown("J" + Index + BotonAceptar) || (!string.IsNullOrEmpty(BotonAceptarAlt) && Input.GetButtonDown("J" + Index + BotonAceptarAlt)); return false; } }
    public override bool Pausa { get { if (admitido) return Input.GetButtonDown("J" + Index + BotonPausa) || (!string.IsNullOrEmpty(BotonPausaAlt) && Input.GetButtonDown("J" + Index + BotonPausaAlt)); return false; } }
    public override bool SaltarReleased { get { if (admitido) return !Input.GetButton("J" + Index + BotonSaltar); return true; } }
    public override bool Camuflar { get { if (admitido) return Input.GetButtonDown("J" + Index + BotonCamuflar); return false; } }
    public override bool CamuflarReleased { get { if (admitido) return !Input.GetButton("J" + Index + BotonCamuflar); return true; } }
    public override bool Dashear { get { if (admitido) return Input.GetButtonDown("J" + Index + BotonDashear); return false; } }
    public override bool DashearReleased { get { if (admitido) return !Input.GetButton("J" + Index + BotonDashear); return true; } }
    public override bool Atacar { get { if (admitido) return Input.GetButtonDown("J" + Index + BotonAtacar); return false; } }
    public override bool AtacarReleased { get { if (admitido) return !Input.GetButton("J" + Index + BotonAtacar); return true; } }
    public override bool Escudar { get { if (admitido) return Input.GetButtonDown("J" + Index + BotonEscudar); return false; } }
    public override bool Start { get { if (admitido) return Input.GetButtonDown("J" + Index + BotonStart); return false; } }
    /// <summary>
    /// Reads the held state, true every frame the button stays down.
    /// </summary>
    public override bool Bailar { get { if (admitido) return Input.GetButton("J" + Index + BotonBailar); return false; } }
    public override bool Volver { get { if (admitido) return Input.GetButtonDown("J" + Index + BotonVolver) || (!string.IsNullOrEmpty(BotonVolverAlt) && Input.GetButtonDown("J" + Index + BotonVolverAlt)); return false; } }
    public override bool Config { get { if (admitido) return Input.GetButtonDown("J" + Index + BotonConfig); return false; } }
}
