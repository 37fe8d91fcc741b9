using System;
using UnityEngine;

namespace DataScripts
{
    /// <summary>
    /// What an actor shows of itself: its name, character, shirt and finish dance.
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public string name;
        public int characterTypeId;
        public Texture skinTexture;
        public int finishAnimationId;
        public Color skinColor = Color.white;
    }
}
