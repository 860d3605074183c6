/*
 * Pairs a popup mode with the HandModel it displays, both set once by the constructor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NorraRo.HandShop
{
    public class QuestPopupParamerter
    {
        /// <summary>
        /// Chooses which popup variant opens.
        /// </summary>
        public enum OpenType
        {
            Discription,
            Quest,
            Success
        }

        public OpenType Type;
        public HandModel Data;

        public QuestPopupParamerter(OpenType _openType, HandModel _data)
        {
            Type = _openType;
            Data = _data;
        }
    }
}
