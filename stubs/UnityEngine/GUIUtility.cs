// Part of the stand-in of the Unity engine: GUIUtility.systemCopyBuffer, the clipboard, kept in
// memory.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
