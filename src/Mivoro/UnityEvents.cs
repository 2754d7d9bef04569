/*
 * Non-generic, [Serializable] UnityEvent subclasses for int, bool and float, so events with these
 * arguments can be serialized and set up in the Inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class UnityEventInt : UnityEvent<int> { }
[System.Serializable]
public class UnityEventBool : UnityEvent<bool> { }
[System.Serializable]
public class UnityEventFloat : UnityEvent<float> { }
