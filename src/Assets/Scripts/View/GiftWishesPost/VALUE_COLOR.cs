/*
 * Two readonly static colors, white and red, set once when the class loads.
 */
using UnityEngine;

// Colors of the values in the labels (UiUtil.InsertColorForString)
public static class VALUE_COLOR
{
    public static readonly Color WHITE = Color.white;
    public static readonly Color RED = Color.red;
}
