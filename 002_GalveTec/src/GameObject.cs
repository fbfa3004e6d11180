/*
 * Holds a model with position, rotation and a default scale of 1, and has no behavior.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GalveTec
{
    class GameObject
    {
        public  Model model;
       
        public Vector3 position = Vector3.Zero;
        public Vector3 rotation = Vector3.Zero;
        public float scale = 1.0f;
    }
}
