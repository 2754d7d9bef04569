/*
 * Base MonoBehaviour whose empty virtual Unity message methods let subclasses override them and
 * call base.
 */
using UnityEngine;

public class Criaturas : MonoBehaviour {
    protected virtual void Start() { }
    protected virtual void Update() { }
    protected virtual void Awake() { }
    protected virtual void OnDestroy() { }
    protected virtual void OnEnable() { }
    protected virtual void OnDisable() { }
}
