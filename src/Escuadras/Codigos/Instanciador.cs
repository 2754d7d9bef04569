/*
 * Static Instantiate overloads for VfxBasico, each forwarding to VfxBasico.Generar with a
 * position, rotation, scale and optional parent, color or flipX. Any value a caller leaves out
 * comes from the prototype's own local transform. Overloads that take a parent fall back to a
 * parentless overload when that Transform tests false.
 */
using UnityEngine;

/** @ingroup Escuadra
	Oraganiza los pool de objetos pooleados para no tener que usar la herramienta generica para instanciar Object
 */
public class Instanciador : Object {
    //Acá se definen las instanciaciones que se usan en el proyecto para que las diferentes herramientas lo puedan usar
    public static VfxBasico Instantiate(VfxBasico orig) {
        // The prototype's local position, rotation and scale become world values, with no parent.
        return VfxBasico.Generar(orig, orig.transform.localPosition, orig.transform.localRotation, orig.transform.localScale,null);
    }
    public static VfxBasico Instantiate(VfxBasico orig, Vector3 pos, Quaternion rot) {
        return VfxBasico.Generar(orig, pos, rot, orig.transform.localScale, null);
    }
    public static VfxBasico Instantiate(VfxBasico orig, Vector3 pos, Quaternion rot, Vector3 localScale) {
        return VfxBasico.Generar(orig, pos, rot, localScale, null);
    }
    public static VfxBasico Instantiate(VfxBasico orig, Transform transform) {
        if (transform) {
            // Applies the prototype's local offset under the parent: TransformPoint maps the
            // position to world space, and the parent rotation is applied first. For example, an
            // unrotated, unscaled parent at (5,0,0) with a local position of (1,0,0) gives a world
            // position of (6,0,0).
            return VfxBasico.Generar(orig, transform.TransformPoint(orig.transform.localPosition), transform.rotation * orig.transform.localRotation, orig.transform.localScale, transform);
        }
        else {
            // Unity's Transform bool check is false for null or destroyed objects, so the copy is
            // made without a parent.
            return Instantiate(orig);
        }
    }
    public static VfxBasico Instantiate(VfxBasico orig, Vector3 pos, Quaternion rot, Transform transform) {
        if (transform) {
            // pos and rot are used as given, not transformed by the parent as in the (orig,
            // transform) overload.
            return VfxBasico.Generar(orig, pos, rot, orig.transform.localScale, transform);
        }
        else {
            return Instantiate(orig, pos, rot);
        }
    }
    public static VfxBasico Instantiate(VfxBasico orig, Vector3 pos, Quaternion rot, Color col) {
        return VfxBasico.Generar(orig, pos, rot, orig.transform.localScale, null, col);
    }
    public static VfxBasico Instantiate(VfxBasico orig, Vector3 pos, Quaternion rot, Transform transform, Color col) {
        return VfxBasico.Generar(orig, pos, rot, orig.transform.localScale, transform, col);
    }
    public static VfxBasico Instantiate(VfxBasico orig, Vector3 pos, Quaternion rot, Vector3 localScale, Color col) {
        return VfxBasico.Generar(orig, pos, rot, localScale, null, col);
    }
    public static VfxBasico Instantiate(VfxBasico orig, Transform transform, Color col) {
        if (transform) {
            return VfxBasico.Generar(orig, transform.TransformPoint(orig.transform.localPosition), transform.rotation * orig.transform.localRotation, orig.transform.localScale, transform, col);
        }
        else {
            // With no parent, the local position and rotation are used as world values, and the
            // color is kept.
            return Instantiate(orig, orig.transform.localPosition, orig.transform.localRotation, col);
        }
    }
    public static VfxBasico Instantiate(VfxBasico orig, Vector3 pos, Quaternion rot, bool flipX) {
        return VfxBasico.Generar(orig, pos, rot, orig.transform.localScale, null, flipX);
    }


}
