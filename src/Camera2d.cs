using Microsoft.Xna.Framework;

namespace TheDeepCave2
{
    /// <summary>
    /// The zoom of the level view, changed by the G and H debug keys.
    /// </summary>
    class Camera2d
    {
        private const float MinZoom = 0.1f;

        public float Zoom { get; private set; } = 1.0f;

        public void IncrementZoom(float amount)
        {
            Zoom = MathHelper.Max(MinZoom, Zoom + amount);
        }
    }
}
