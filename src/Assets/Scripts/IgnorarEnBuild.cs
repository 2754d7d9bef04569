/*
 * Carries a single flag and has no behavior of its own.
 */
using UnityEngine;

public class IgnorarEnBuild : MonoBehaviour
{
    public bool ignorarNotEarly = false;
}
