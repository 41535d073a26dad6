using UnityEngine;

namespace SerializeTypes
{
    /// <summary>
    /// A grid point of a YAML stage map.
    /// </summary>
    public class SVector2
    {
        public int x;
        public int y;

        public static implicit operator Vector3(SVector2 value)
        {
            return new Vector3(value.x, value.y, 0);
        }

        public static implicit operator Vector2(SVector2 value)
        {
            return new Vector2(value.x, value.y);
        }
    }
}
