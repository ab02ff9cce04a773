/*
 * Bundles the text, position, layout, size, color and lifetime for one piece of debug text. The
 * constructor fills in centered, white, size 18 defaults.
 */
using UnityEngine;

public struct DebugTextParameters {
    public string text;
    public Vector3 Position;
    public TextAlignment alignment;
    public TextAnchor anchor;
    public int lifetime;
    public int fontSize;
    public float characterSize;
    public Color colr;

    public DebugTextParameters(string txt) {
        text = txt;
        Position = Vector3.zero;
        alignment = TextAlignment.Center;
        anchor = TextAnchor.MiddleCenter;
        lifetime = 1;
        fontSize = 18;
        characterSize = 0;
        colr = Color.white;
    }
}
