/*
 * Redraws the sprite of a SpriteRenderer every LateUpdate, in edit mode too, as a mesh with a
 * chosen material that follows the object's transform and the renderer's flips. The renderer is
 * looked up once and cached. When enabled at Awake, a listener on InstantReplay re-enables this
 * component whenever a replay starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CloneSpriteGrafic : MonoBehaviour, InstantReplay.IInstantReplayKeep
{
    public Material material;
    public bool buscarParaAbajo, buscarParaArriba, conColor;
    public bool instantReplayAutoEnabled = true;

    VfxBasico vfxBasico;

    VfxBasico VfxBasico
    {
        get
        {
            if (!vfxBasico)
                vfxBasico = GetComponent<VfxBasico>();
            return vfxBasico;
        }
    }

    /// <summary>
    /// Searched on this object first, then in children if buscarParaAbajo, then in parents if
    /// buscarParaArriba. Once found it is kept, and a null result is retried on the next access.
    /// </summary>
    SpriteRenderer spriteRenderer;

    SpriteRenderer SpriteRenderer
    {
        get
        {
            if (spriteRenderer == null)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
                if (spriteRenderer == null && buscarParaAbajo)
                    spriteRenderer = GetComponentInChildren<SpriteRenderer>();
                if (spriteRenderer == null && buscarParaArriba)
                    spriteRenderer = GetComponentInParent<SpriteRenderer>();
            }
            return spriteRenderer;
        }
    }

    private void Awake()
    {
        if (instantReplayAutoEnabled)
            InstantReplay.InstantReplay.AlIniciarReplay.AddListener(AlIniciarReplay);
    }

    private void AlIniciarReplay(InstantReplay.InstantReplay ir)
    {
        enabled = true;
    }

    /// <summary>
    /// Removes the listener even when Awake skipped adding it.
    /// </summary>
    private void OnDestroy()
    {
        InstantReplay.InstantReplay.AlIniciarReplay.RemoveListener(AlIniciarReplay);
    }

    void LateUpdate()
    {
        // Nothing is drawn without a renderer, material or sprite, or while the renderer is
        // disabled. Graphics.DrawMesh draws for one frame only, so the call repeats every frame.
        if (SpriteRenderer && material && SpriteRenderer.enabled && SpriteRenderer.sprite)
        {
            var mesh = Mivoro.MeshDeSprite(SpriteRenderer.sprite);

            if (conColor)
            {
                // Every vertex gets the same color, taken from VfxBasico when present, otherwise
                // from the renderer's tint.
                var c = new Color[mesh.vertexCount];
                var col = VfxBasico ? VfxBasico.Color : SpriteRenderer.color;
                for (int i = 0; i < c.Length; i++)
                {
                    c[i] = col;
                }
                mesh.colors = c;
            }

            var props = new MaterialPropertyBlock();
            // Binds the sprite texture to the material's first texture property.
            props.SetTexture(material.GetTexturePropertyNames()[0], SpriteRenderer.sprite.texture);

            Matrix4x4 m = transform.localToWorldMatrix;

            // A flip becomes a scale of -1 on that axis, applied in local space after the object's
            // transform.
            if (SpriteRenderer.flipX || SpriteRenderer.flipY)
            {
                m *= Matrix4x4.Scale(new Vector3(SpriteRenderer.flipX ? -1 : 1, SpriteRenderer.flipY ? -1 : 1, 1));
            }

            Graphics.DrawMesh(mesh, m, material, gameObject.layer, null, 0, props);
        }
    }

}
