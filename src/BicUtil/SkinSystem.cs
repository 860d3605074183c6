using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BicUtil.SkinSystem
{
    public static class SkinManager
    {
        private static readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

        /// <summary>One skin per name, made on first use.</summary>
        public static Skin Get(string _name)
        {
            if (!skins.TryGetValue(_name, out var skin))
            {
                skins[_name] = skin = new Skin();
            }
            return skin;
        }
    }

    /// <summary>
    /// A named set of sprites ("Hand", "Table") read from Resources under its name + "s/" +
    /// ResourceName, e.g. Tables/Basic/.
    /// </summary>
    public class Skin
    {
        #region privateField
        private readonly List<SkinBase> parts = new List<SkinBase>();
        #endregion privateField

        #region serviceAccessor
        public string ResourceName { get; private set; }
        #endregion serviceAccessor

        #region publicMethod
        /// <summary>Points the skin at a resource and shows it on every part of the skin.</summary>
        public void Load(string _resourceName)
        {
            ResourceName = _resourceName;
            parts.RemoveAll(_part => _part == null);
            foreach (var part in parts.ToArray())
            {
                part.Apply();
            }
        }

        internal void Register(SkinBase _part)
        {
            parts.Add(_part);
        }
        #endregion publicMethod
    }

    /// <summary>
    /// Shows one part of a skin on the SpriteRenderer or Image of its object; nothing is shown
    /// until both the skin's resource and the part are known.
    /// </summary>
    public class SkinBase : MonoBehaviour
    {
        #region inspector
        [SerializeField] private string skinName;
        [SerializeField] private string partsName;
        #endregion inspector

        #region MonoBehaviourMethods
        private void Awake()
        {
            SkinManager.Get(skinName).Register(this);
            Apply();
        }
        #endregion MonoBehaviourMethods

        #region publicMethod
        public void SetPartsName(string _partsName)
        {
            partsName = _partsName;
            Apply();
        }

        internal void Apply()
        {
            var skin = SkinManager.Get(skinName);
            if (string.IsNullOrEmpty(skin.ResourceName) || string.IsNullOrEmpty(partsName))
            {
                return;
            }
            var sprite = Resources.Load<Sprite>(skinName + "s/" + skin.ResourceName + "/" + partsName);
            var spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = sprite;
            }
            var image = GetComponent<Image>();
            if (image != null)
            {
                image.sprite = sprite;
            }
        }
        #endregion publicMethod
    }
}
