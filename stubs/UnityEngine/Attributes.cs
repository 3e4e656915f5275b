// Part of the stand-in of the Unity engine: the attributes scripts put on their fields. Only
// SerializeField changes anything here (Instantiate copies such fields); the others are the
// inspector's and are kept for the scripts to compile.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }
}
