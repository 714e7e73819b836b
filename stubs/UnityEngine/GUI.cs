// Stand-in for UnityEngine.GUI, GUIContent, GUIStyle and GUIStyleState (Unity engine): immediate-mode GUI that draws nothing.
using System;

namespace UnityEngine
{
    public static class GUI
    {
        public static void Box(Rect position, GUIContent content, GUIStyle style) { }

        // Never clicked.
        public static bool Button(Rect position, string text) { return false; }
    }

    public class GUIContent
    {
        public static GUIContent none = new GUIContent();
    }

    public class GUIStyle
    {
        public GUIStyle() { normal = new GUIStyleState(); }

        public GUIStyleState normal { get; set; }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
    }
}
