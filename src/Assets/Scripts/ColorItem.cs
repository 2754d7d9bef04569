/*
 * Cycles the sibling SpriteRenderer's color through Gradient every Periodo seconds on unscaled
 * time, so the cycle keeps running when Time.timeScale is zero.
 */
using UnityEngine;

public class ColorItem : MonoBehaviour
{
    public float Periodo = 1f;
    public Gradient Gradient;
    private SpriteRenderer sr;
    private float t;
    /// <summary>
    /// The setter replaces the gradient with a single color key and alpha key, so the getter then
    /// returns that fixed color for any t.
    /// </summary>
    public Color Color { get { return Gradient.Evaluate(t / Periodo); } set { Gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(value, 1) }, new GradientAlphaKey[] { new GradientAlphaKey(value.a, 1) }); } }
    public bool Visible { get => sr != null && sr.enabled; set { if (sr) sr.enabled = value; } }
    private void OnEnable()
    {
        if (!sr)
            sr = GetComponent<SpriteRenderer>();
    }
    private void Update()
    {
        t += Time.unscaledDeltaTime;
        // Wraps t into [0, Periodo), so t / Periodo stays within the gradient's 0..1 range.
        t %= Periodo;
        if (sr)
            sr.color = Gradient.Evaluate(t / Periodo);
    }
}
