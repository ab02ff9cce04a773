using System;
using UnityEngine;

[Serializable]
public struct Quat_32b
{
    public const float ValueShift = 724.07733f;

    public static uint Convert(Quaternion source)
    {
        uint returnVal;
        float x, y, z;
        uint shiftRemainder;
        Quaternion t = source;
        t.x *= t.x;
        t.y *= t.y;
        t.z *= t.z;
        t.w *= t.w;


        if (t.x > t.y)
        {
            if (t.x > t.z)
            {
                if (t.x > t.w)
                    shiftRemainder = 0;
                else
                    shiftRemainder = 3;
            }
            else if (t.z > t.w)
                shiftRemainder = 2;
            else
                shiftRemainder = 3;
        }
        else if (t.y > t.z)
        {
            if (t.y > t.w)
                shiftRemainder = 1;
            else
                shiftRemainder = 3;
        }
        else if (t.z > t.w)
            shiftRemainder = 2;
        else
            shiftRemainder = 3;

        bool isLargestNeg;
        switch (shiftRemainder)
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

        uint ax = Math.Min(System.Convert.ToUInt32(x + 512.0f), 1023u);
        uint ay = Math.Min(System.Convert.ToUInt32(y + 512.0f), 1023u);
        uint az = Math.Min(System.Convert.ToUInt32(z + 512.0f), 1023u);

        returnVal = ax << 22;
        returnVal += ay << 12;
        returnVal += az << 2;
        returnVal += shiftRemainder;

        return returnVal;
    }

    public static Quaternion Convert(uint source)
    {
        uint mode = source % 4;
        source >>= 2;
        float x, y, z;

        z = (float)(source % 1024);
        z -= 512f;
        z /= ValueShift;
        source >>= 10;
            
        y = (float)(source % 1024);
        y -= 512f;
        y /= ValueShift;
        source >>= 10;

        x = (float)source;
        x -= 512f;
        x /= ValueShift;

        float w = Mathf.Sqrt(1 - (x * x + y * y + z * z));
        switch(mode)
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
