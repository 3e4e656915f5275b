using System;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// How a roulette number is shown: its colour, its alignment and which colour it is.
    /// </summary>
    [Serializable]
    public class TextProperties
    {
        public enum ColorType
        {
            Red,
            Black,
            Green
        }

        public Color color;
        public TextAnchor textAnchor;
        public ColorType colorType;

        public TextProperties(Color m_color, TextAnchor m_textAnchor, ColorType m_colorType)
        {
            color = m_color;
            textAnchor = m_textAnchor;
            colorType = m_colorType;
        }
    }
}
