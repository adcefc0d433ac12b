/*
 * Defines a menu-creatable asset holding a character card's name, title, description, sprite and
 * animation clip. Inker indexes these assets by name.
 */
using UnityEngine;

namespace Characters
{
    [CreateAssetMenu(fileName = "Character", menuName = "Characters/Character", order = 1)]
    public class Characters : ScriptableObject
    {
       
        public string tileName;
        public string tileTitle;
        [TextArea]
        public string tileDescription;
        public Sprite tileSprite;
        public AnimationClip tileAnimation;
    }
}
