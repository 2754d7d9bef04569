// Stand-in for Unity's LayerMask: a bit mask of layers (bit n = layer n), interchangeable with int, and the
// fixed table of layer names: Unity's built-in ones and those the game asks for by name.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        static readonly string[] Nombres = CrearNombres();

        static string[] CrearNombres()
        {
            var n = new string[32];
            n[0] = "Default";
            n[1] = "TransparentFX";
            n[2] = "Ignore Raycast";
            n[4] = "Water";
            n[5] = "UI";
            n[8] = "NeutralNoChocante";
            return n;
        }

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        // The layer index of a name, -1 if no layer has it.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < Nombres.Length; i++)
                if (Nombres[i] != null && Nombres[i] == layerName)
                    return i;
            return -1;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    }
}
