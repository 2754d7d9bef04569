/*
 * Concrete UnityEvent types for each argument type. Only the first two are Serializable, so only
 * those can be stored as serialized fields; the rest accept listeners added in code.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class UnityEventAtaque : UnityEvent<Ataque> { }
[System.Serializable]
public class UnityEventPersonaje : UnityEvent<ShadowBrawler> { }
public class UnityEventRondaSinglePlayer : UnityEvent<ControlRondaSinglePlayer> { }
public class UnityEventAtaquePersonaje : UnityEvent<Ataque, ShadowBrawler> { }
public class UnityEventVisible : UnityEvent<Visible> { }
public class UnityEventInstantReplay : UnityEvent<InstantReplay.InstantReplay> { }
