/*
 * Packs a rotation into 32 bits and back. Encoding finds the component with the largest magnitude,
 * drops it, and negates the rest if it was negative, since a quaternion and its negation give the
 * same rotation. The other three are scaled by ValueShift, offset by 512 and clamped to 10 bits
 * each, and the dropped index fills the low 2 bits. Decoding reverses the shifts and rebuilds the
 * dropped component from unit length.
 */
using System;
using UnityEngine;

[Serializable]
public struct Quat_32b
{
    /// <summary>
    /// The encoder multiplies by this and the decoder divides by it, so both directions must use
    /// the same value.
    /// </summary>
    public const float ValueShift = 724.07733f;

    public static uint Convert(Quaternion source)
    {
        uint returnVal;
        float x, y, z;
        uint largestIndex;
        Quaternion t = source;
        // Squares are compared so the largest magnitude wins regardless of sign.
        t.x *= t.x;
        t.y *= t.y;
        t.z *= t.z;
        t.w *= t.w;


        // Comparisons are strict, so ties go to the later component; the identity (0, 0, 0, 1)
        // picks index 3 and encodes the other three as 512 each.
        if (t.x > t.y)
        {
            if (t.x > t.z)
            {
                if (t.x > t.w)
                    largestIndex = 0;
                else
                    largestIndex = 3;
            }
            else if (t.z > t.w)
                largestIndex = 2;
            else
                largestIndex = 3;
        }
        else if (t.y > t.z)
        {
            if (t.y > t.w)
                largestIndex = 1;
            else
                largestIndex = 3;
        }
        else if (t.z > t.w)
            largestIndex = 2;
        else
            largestIndex = 3;

        bool isLargestNeg;
        switch (largestIndex)
        {
            case 0:
                isLargestNeg = source.x < 0;
                x = source.y;
                y = source.z;
                z = source.w;
                break;
            case 1:
                isLargestNeg = source.y < 0;
                x = source.x;
                y = source.z;
                z = source.w;
                break;
            case 2:
                isLargestNeg = source.z < 0;
                x = source.x;
                y = source.y;
                z = source.w;
                break;
            default:
                isLargestNeg = source.w < 0;
                x = source.x;
                y = source.y;
                z = source.z;
                break;
        }
        if(isLargestNeg)
        {
            x = -x;
            y = -y;
            z = -z;
        }

        x *= ValueShift;
        y *= ValueShift;
        z *= ValueShift;

        // Convert.ToUInt32 rounds to nearest, e.g. 0.5 * ValueShift + 512 = 874.04 becomes 874,
        // and Math.Min keeps each field within 10 bits.
        uint ax = Math.Min(System.Convert.ToUInt32(x + 512.0f), 1023u);
        uint ay = Math.Min(System.Convert.ToUInt32(y + 512.0f), 1023u);
        uint az = Math.Min(System.Convert.ToUInt32(z + 512.0f), 1023u);

        // Bits 22-31 hold x, 12-21 y, 2-11 z, and 0-1 the dropped index.
        returnVal = ax << 22;
        returnVal += ay << 12;
        returnVal += az << 2;
        returnVal += largestIndex;

        return returnVal;
    }

    public static Quaternion Convert(uint source)
    {
        uint largestIndex = source % 4;
        source >>= 2;
        float x, y, z;

        z = source % 1024;
        z -= 512f;
        z /= ValueShift;
        source >>= 10;
            
        y = source % 1024;
        y -= 512f;
        y /= ValueShift;
        source >>= 10;

        x = source;
        x -= 512f;
        x /= ValueShift;

        // The dropped component was made non-negative during encoding, so the positive root
        // restores it.
        float w = Mathf.Sqrt(1 - (x * x + y * y + z * z));
        switch(largestIndex)
        {
            case 0:
                return new Quaternion(w, x, y, z);
            case 1:
                return new Quaternion(x, w, y, z);
            case 2:
                return new Quaternion(x, y, w, z);
            case 3:
                return new Quaternion(x, y, z, w);
        }
        return new Quaternion(x, y, z, w);
    }
}
