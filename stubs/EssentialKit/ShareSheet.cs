// Part of the stand-in of the native-services plug-in (VoxelBusters.EssentialKit): the share
// sheet. Showing it prints what would be shared to the host's output and records it in
// StandInHost.SharedTexts.
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.EssentialKit
{
    public class ShareSheet
    {
        private readonly List<string> texts = new List<string>();

        public static ShareSheet CreateInstance()
        {
            return new ShareSheet();
        }

        public void AddText(string text)
        {
            texts.Add(text);
        }

        public void Show()
        {
            string shared = string.Join(" ", texts);
            StandInHost.SharedTexts.Add(shared);
            StandInHost.Output.WriteLine("share sheet: " + shared);
        }
    }
}
