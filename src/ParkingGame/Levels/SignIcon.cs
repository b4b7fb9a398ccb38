using UnityEngine;

namespace ParkingGame.Levels
{
    /// <summary>
    /// One road sign's icon on the HUD: the sign it stands for, shown by its object's sprite.
    /// </summary>
    public class SignIcon : MonoBehaviour
    {
        public Signs sign;

        /// <summary>
        /// The exSprite of the icon's object.
        /// </summary>
        public exSprite icon
        {
            get { return GetComponent<exSprite>(); }
        }
    }
}
