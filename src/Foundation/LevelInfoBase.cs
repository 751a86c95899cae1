/*
 * Holds serialized level data and exposes it read-only through ILevelInfo. In Awake it registers
 * itself with Injector, applies the current localization once, and subscribes so that later
 * LocalizationService messages relocalize it. When IsLocalized is set, the serialized name and
 * tags are overwritten by lookups.
 */
using System;
using UnityEngine;

using Mvvm;

namespace Foundation
{
    [AddComponentMenu("Foundation/Services/LevelInfoBase")]
    public class LevelInfoBase : MonoBehaviour, ILevelInfo
    {
        public string Id { get { return _id; } }
        [SerializeField]
        private string _id;

        public string SceneId { get { return _sceneId; } }
        [SerializeField]
        private string _sceneId;

        public int Index { get { return _index; } }
        [SerializeField]
        private int _index;

        public bool IsMain { get { return _isMain; } }
        [SerializeField]
        private bool _isMain;

        public string Name { get { return _name; } }
        [SerializeField]
        private string _name;

        public string Tags { get { return _tags; } }
        [SerializeField]
        private string _tags;

        /// <summary>
        /// Each read calls Resources.Load again, building the path from the key, so "Atoll" loads
        /// "Textures/Maps/Atoll".
        /// </summary>
        public Texture2D Image { get { return Resources.Load<Texture2D>("Textures/Maps/" + _imageResourceKey); } }
        [SerializeField]
        private string _imageResourceKey;
        private Texture2D _image;

        public Color Color { get { return _color; } }
        [SerializeField]
        private Color _color;

        public bool Enabled { get { return _enabled; } }
        [SerializeField]
        private bool _enabled;

        public bool IsLocalized;
        public string NameKey;
        public string DescriptionKey;

        private void Awake()
        {
            Injector.AddExport(this);
            // The direct call localizes immediately, before any message arrives, and the
            // subscription then handles later changes.
            OnLocalize(LocalizationService.Instance);
            Messenger<LocalizationService>.Subscribe(OnLocalize);
        }

        private void OnLocalize(LocalizationService localization)
        {
            if (IsLocalized)
            {
                _name = localization.Get(NameKey);
                // Tags receives the text looked up by DescriptionKey, replacing the serialized
                // tags.
                _tags = localization.Get(DescriptionKey);
            }
        }
    }
}
