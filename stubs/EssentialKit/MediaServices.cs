// Part of the stand-in of the native-services plug-in (VoxelBusters.EssentialKit): the gallery
// picker. It hands over the picture named by the host's `gallery FILE` command (PNG or JPEG),
// once, on the next frame; with no picture set, or one that cannot be read, it hands over null.
using System;
using System.IO;
using UnityEngine;

namespace VoxelBusters.EssentialKit
{
    public static class MediaServices
    {
        public static void SelectImageFromGallery(Action<Texture2D> callback)
        {
            string file = StandInHost.GalleryFile;
            StandInHost.GalleryFile = null;
            Texture2D picture = Load(file);

            int askedInFrame = Time.frameCount;
            int session = StandInHost.ResetCount;
            Action handOver = null;
            handOver = () =>
            {
                if (session == StandInHost.ResetCount && Time.frameCount <= askedInFrame)
                    return;
                StandInHost.FrameUpdate -= handOver;
                if (session == StandInHost.ResetCount)
                    callback?.Invoke(picture);
            };
            StandInHost.FrameUpdate += handOver;
        }

        private static Texture2D Load(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return null;
            var texture = new Texture2D(2, 2);
            return texture.LoadImage(File.ReadAllBytes(file)) ? texture : null;
        }
    }
}
