using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    public static class CommonUtility
    {
        private static readonly string[] RED_NUMBERS = { "1", "3", "5", "7", "9", "12", "14", "16", "18", "19", "21", "23", "25", "27", "30", "32", "34", "36" };

        public static void SetActiveStatus(GameObject gameObject, bool isActive)
        {
            if (gameObject != null)
            {
                gameObject.SetActive(isActive);
            }
        }

        public static void Toggle(Image image, bool isEnabled)
        {
            if (image != null)
            {
                image.enabled = isEnabled;
            }
        }

        /// <summary>
        /// Destroys every child; as with any Destroy, they go at the end of the frame.
        /// </summary>
        public static void DeleteAllChild(Transform parent)
        {
            if (parent == null)
            {
                return;
            }
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Roulette colours: red numbers red and right-aligned, 0 and 37 (shown as 00) green and
        /// centred, every other number black and left-aligned.
        /// </summary>
        public static TextProperties GetTextProperties(string number)
        {
            if (number == "0" || number == "37" || number == "00")
            {
                return new TextProperties(Color.green, TextAnchor.MiddleCenter, TextProperties.ColorType.Green);
            }
            if (RED_NUMBERS.Contains(number))
            {
                return new TextProperties(Color.red, TextAnchor.MiddleRight, TextProperties.ColorType.Red);
            }
            return new TextProperties(Color.black, TextAnchor.MiddleLeft, TextProperties.ColorType.Black);
        }

        /// <summary>
        /// The number as the scene shows it: American Roulette shows 37 as "00".
        /// </summary>
        public static string ConvertWheelNumberIntoLocalValue(string number, Scenes scene)
        {
            if (scene == Scenes.AmericanRoulette && number == "37")
            {
                return "00";
            }
            return number;
        }

        /// <summary>
        /// True when Application.version is not older than latestVersion, compared part by part
        /// ("1.10" is newer than "1.9"). An empty latest version counts as up to date.
        /// </summary>
        public static bool IsAppUpToDate(string latestVersion)
        {
            if (string.IsNullOrEmpty(latestVersion))
            {
                return true;
            }
            int[] current = ParseVersion(Application.version);
            int[] latest = ParseVersion(latestVersion);
            for (int i = 0; i < Math.Max(current.Length, latest.Length); i++)
            {
                int currentPart = i < current.Length ? current[i] : 0;
                int latestPart = i < latest.Length ? latest[i] : 0;
                if (currentPart != latestPart)
                {
                    return currentPart > latestPart;
                }
            }
            return true;
        }

        private static int[] ParseVersion(string version)
        {
            return (version ?? "").Trim().Split('.').Select(part =>
            {
                int value;
                int.TryParse(part, out value);
                return value;
            }).ToArray();
        }
    }
}
