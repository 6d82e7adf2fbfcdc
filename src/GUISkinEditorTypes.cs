/*
 * Declares two enums: four kinds of GUI skin modification, and twenty-one GUI style slots numbered
 * from zero.
 */
using UnityEngine;

public enum GUISkinModification
{
    AddStyle,
    RemoveStyle,
    MoveStyle,
    RenameStyle
}

public enum GUIStyleSlot
{
    Box,
    Button,
    Toggle,
    Label,
    TextField,
    TextArea,
    Window,
    HorizontalSlider,
    HorizontalSliderThumb,
    VerticalSlider,
    VerticalSliderThumb,
    HorizontalScrollbar,
    HorizontalScrollbarThumb,
    HorizontalScrollbarLeftButton,
    HorizontalScrollbarRightButton,
    VerticalScrollbar,
    VerticalScrollbarThumb,
    VerticalScrollbarUpButton,
    VerticalScrollbarDownButton,
    ScrollView,
    /// <summary>
    /// Custom has value twenty and comes after the twenty fixed slots, Box through ScrollView.
    /// </summary>
    Custom
}
