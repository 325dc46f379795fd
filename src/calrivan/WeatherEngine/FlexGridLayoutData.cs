using UnityEngine;

namespace calrivan.WeatherEngine
{
    /// <summary>
    /// Where a FlexGridLayout is placed (center, world position) and how much room it may take
    /// (size, world units). Layouts derive their own data from it to carry more.
    /// </summary>
    public class FlexGridLayoutData
    {
        public FlexGridLayoutData(Vector3 _center, Vector3 _size)
        {
            center = _center;
            size = _size;
        }

        public Vector3 center
        {
            get;
            private set;
        }

        public Vector3 size
        {
            get;
            private set;
        }
    }
}
