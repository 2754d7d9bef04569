/*
 * Empty subclass of MenuGenerico that adds no members or behavior.
 */
using UnityEngine;

public class MenuEspecificoDeModo : MenuGenerico
{
}
