using System;
using UnityEngine;

namespace calrivan.WeatherEngine
{
    /// <summary>
    /// One entry of a FlexGridLayout: the module prefab and the grid cell (column X, row Y, both
    /// counted from the upper left) where its upper left corner goes.
    /// </summary>
    [Serializable]
    public struct ModulePosition
    {
        public GameObject ModulePrefab;
        public int X;
        public int Y;
    }
}
