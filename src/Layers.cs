/*
 * Layer numbers as constants, plus helpers that build 32-bit layer masks and test or edit a
 * LayerMask. Some helpers apply & 31 to the layer before shifting and some do not. C# already uses
 * only the low five bits of an int shift count, so both kinds set the same bit; for example, layer
 * 33 maps to bit 1.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public static class Layers
{
    public const int Default = 0;
    public const int TransparentFX = 1;
    public const int IgnoreRaycast = 2;
    public const int Water = 4;
    public const int UI = 5;
    public const int Moon = 8;
    public const int Gravity = 9;
    public const int Planet = 12;
    public const int Wall = 13;
    public const int Moonshard = 15;
    public const int Collectable = 20;
    public const int Touch = 25;
    public const int Background = 30;
    /// <summary>
    /// Example has the same value as Default, so both name layer 0.
    /// </summary>
    public const int Example = 0;

    public static int GetMultipleLayers(params int[] layers)
    {
        // Layers 8 and 12 give 256 | 4096 = 4352.
        int layerBits = 0;
        for (int i = 0; i < layers.Length; ++i)
        {
            // Layers are masked to 0–31; OR leaves a repeated layer harmless.
            layerBits |= 1 << (layers[i] & 31);
        }

        return layerBits;
    }

    public static LayerMask ToLayerMask(params int[] layers)
    {
        // LayerMask converts implicitly from int, so the mask starts empty and the loop sets one
        // bit per layer.
        LayerMask mask = 0;

        for (int i = 0; i < layers.Length; ++i)
        {
            // OR leaves duplicates harmless, as in GetMultipleLayers.
            mask.value |= 1 << (layers[i] & 31);
        }

        return mask;
    }

    public static LayerMask ToLayerMask(int layer)
    {
        // Uses the implicit int-to-LayerMask conversion; layer 12 gives a value of 4096.
        return 1 << layer;
    }

    public static void AddLayerToMask(ref LayerMask mask, int layer)
    {
        mask.value |= 1 << (layer & 31);
    }

    public static void AddLayerToMask(ref LayerMask mask, params int[] layers)
    {
        for (int i = 0; i < layers.Length; ++i)
        {
            mask.value |= 1 << (layers[i] & 31);
        }
    }

    public static void RemoveLayerFromMask(ref LayerMask mask, int layer)
    {
        // Clears just that bit. Removing a layer the mask does not hold leaves it unchanged.
        mask.value &= ~(1 << (layer & 31));
    }

    public static void RemoveLayerFromMask(ref LayerMask mask, params int[] layers)
    {
        for (int i = 0; i < layers.Length; ++i)
        {
            mask.value &= ~(1 << (layers[i] & 31));
        }
    }

    public static bool ContainsNothing(this LayerMask mask)
    {
        return mask.value == 0;
    }

    public static bool Contains(this LayerMask mask, int layer)
    {
        return (mask.value & (1 << layer)) != 0;
    }

    public static bool ContainsAny(this LayerMask mask, params int[] layers)
    {
        for (int i = 0; i < layers.Length; ++i)
        {
            // Returns on the first match, so an empty layers array gives false.
            if ((mask.value & (1 << layers[i])) != 0)
            {
                return true;
            }
        }

        return false;
    }

    public static bool ContainsAll(this LayerMask mask, params int[] layers)
    {
        for (int i = 0; i < layers.Length; ++i)
        {
            // Fails on the first missing layer, so an empty layers array gives true.
            if ((mask.value & (1 << layers[i])) == 0)
            {
                return false;
            }
        }

        return true;
    }

    public static bool ContainsOnly(this LayerMask mask, int layer)
    {
        // The XOR is zero only when the mask equals that single bit, so any extra layer makes this
        // false.
        return ((1 << (layer & 31)) ^ mask.value) == 0;
    }

    public static bool ContainsOnly(this LayerMask mask, params int[] layers)
    {
        int layerBits = 0;

        for (int i = 0; i < layers.Length; ++i)
        {
            layerBits |= 1 << (layers[i] & 31);
        }

        // Requires an exact match: every given layer and nothing else. An empty list matches only
        // an empty mask.
        return (layerBits ^ mask.value) == 0;
    }

    public static string[] ValueToNames(this LayerMask mask)
    {
        List<string> output = new List<string>();

        // Tests all 32 bit positions and adds the name LayerMask.LayerToName gives for each set
        // bit.
        for (int i = 0; i < 32; ++i)
        {
            if (mask.ContainsAny(i))
            {
                output.Add(LayerMask.LayerToName(i));
            }
        }

        // An empty mask yields a single "Nothing" entry rather than an empty array.
        if (output.Count == 0)
        {
            output.Add("Nothing");
        }

        return output.ToArray();
    }
}
