/*
 * Defines a menu-creatable asset that pairs a background name with its sprite. Inker looks it up
 * by that name.
 */
using UnityEngine;

namespace Backgrounds
{
    [CreateAssetMenu(fileName = "Background", menuName = "Backgrounds/Background", order = 2)]
    public class Backgrounds : ScriptableObject
    {
        public string backgroundName;
        public Sprite backgroundSprite;
    }
}
