using System;
using UnityEngine;
using VoxelBusters.EssentialKit;

namespace CasinoGames
{
    /// <summary>
    /// The phone's services through the native-services plug-in: the share sheet and the gallery.
    /// </summary>
    public class NativeFunctionalityIntegration
    {
        public static readonly NativeFunctionalityIntegration SharedInstance = new NativeFunctionalityIntegration();

        public void ShareText(string text)
        {
            ShareSheet shareSheet = ShareSheet.CreateInstance();
            shareSheet.AddText(text);
            shareSheet.Show();
        }

        /// <summary>
        /// Calls back with the picked picture as a Sprite, or with null when none was picked.
        /// </summary>
        public void ChoosePhotoFromGallary(Action<Sprite> callBack)
        {
            MediaServices.SelectImageFromGallery(texture =>
            {
                if (texture == null)
                {
                    callBack?.Invoke(null);
                    return;
                }
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                callBack?.Invoke(sprite);
            });
        }
    }
}
