// Stand-in for the Unity engine's TextAsset (not the real engine): a named file of bytes from a bundle.
using System;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data = new byte[0];

        /// <summary>A blank asset, as the engine makes for a field the missing scene would have set.</summary>
        protected TextAsset()
        {
        }

        /// <summary>An asset read from a bundle entry.</summary>
        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            data = bytes ?? new byte[0];
        }

        public byte[] bytes
        {
            get { return (byte[])data.Clone(); }
        }

        public string text
        {
            get { return WWW.DecodeText(data); }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
