using System;
using System.Collections.Generic;
using UnityEngine;

namespace calrivan.WeatherEngine
{
    /// <summary>
    /// Lays out module prefabs (FlexGridModule) in a grid of Rows x Columns cells inside a popup.
    /// The layout is centred on its transform; mLayoutSize is its whole size, padding the room
    /// kept free at its edges (e.g. for the title), and each module is scaled so that one grid
    /// unit of the module is one cell. Derived layouts build their frame in InternalInit and set
    /// up each module in InitModule.
    /// </summary>
    public class FlexGridLayout : MonoBehaviour
    {
        [Serializable]
        public class Padding
        {
            public float left;
            public float right;
            public float top;
            public float bottom;
        }

        public ModulePosition[] Modules = new ModulePosition[0];
        public int Rows = 1;
        public int Columns = 1;
        /// <summary>Share of the given width the layout may take at most.</summary>
        public float MaxWidthPercentage = 1.0f;
        /// <summary>Share of the given height the layout takes.</summary>
        public float HeightPercentage = 1.0f;
        public Padding padding = new Padding();

        public Material BackgroundMaterial;
        public Material TextBackgroundBig;
        public Material TextShadowBig;
        public Sprite StretchBoxBackground;
        public Sprite StretchBox;

        [HideInInspector]
        public Popup popup;
        [HideInInspector]
        public float borderSize;

        protected FlexGridLayoutData mData;
        protected Vector2 mLayoutSize = Vector2.zero;
        protected Vector2 mCellSize = Vector2.zero;
        private List<FlexGridModule> mModules = new List<FlexGridModule>();

        /// <summary>
        /// Places the layout at data.center, lets the derived layout build itself, then creates
        /// every module of Modules in its cell. The layout is the content of its popup object (its
        /// parent), so that object is moved there and the layout stays at its origin.
        /// </summary>
        public void Initialize(FlexGridLayoutData data)
        {
            mData = data;
            (transform.parent != null ? transform.parent : transform).position = data.center;

            CalculateSize();
            InternalInit(data);

            for (int i = 0; i < Modules.Length; i++)
            {
                if (Modules[i].ModulePrefab == null)
                {
                    continue;
                }

                GameObject moduleObject = (GameObject)Instantiate(Modules[i].ModulePrefab);
                moduleObject.name = Modules[i].ModulePrefab.name;
                moduleObject.transform.parent = transform;
                moduleObject.layer = gameObject.layer;

                FlexGridModule module = moduleObject.GetComponent<FlexGridModule>();
                if (module != null)
                {
                    module.X = Modules[i].X;
                    module.Y = Modules[i].Y;
                    mModules.Add(module);
                }
                InitModule(module);

                // Built only after the derived layout has set the module up in InitModule, and at
                // scale one, then scaled to the cell: what a module parents keeps its world scale
                // (Transform.parent), so scaling after the build keeps one module unit a cell.
                if (module != null)
                {
                    module.Init(this);
                    module.transform.localScale = new Vector3(mCellSize.x, mCellSize.y, 1f);
                }
            }
        }

        /// <summary>
        /// Size of the layout and of one cell, in the layout's own units (popups are scaled by the
        /// available screen height afterwards). The height is HeightPercentage of the given
        /// height; the width follows from square cells, at most MaxWidthPercentage of the given
        /// width.
        /// </summary>
        public void CalculateSize()
        {
            if (mData == null)
            {
                return;
            }

            float screenFactor = Config.GetAvailableScreenHeight(true);
            float availableWidth = mData.size.x * MaxWidthPercentage / screenFactor;
            float height = mData.size.y * HeightPercentage / screenFactor;

            int rows = Mathf.Max(Rows, 1);
            int columns = Mathf.Max(Columns, 1);

            float innerHeight = Mathf.Max(height - padding.top - padding.bottom, 0f);
            float cell = innerHeight / rows;
            float width = cell * columns + padding.left + padding.right;
            if (width > availableWidth)
            {
                width = availableWidth;
                cell = Mathf.Min(cell, Mathf.Max(width - padding.left - padding.right, 0f) / columns);
            }

            mCellSize = new Vector2(Mathf.Max(width - padding.left - padding.right, 0f) / columns, cell);
            mLayoutSize = new Vector2(width, height);
        }

        protected virtual void InternalInit(FlexGridLayoutData data)
        {
        }

        /// <summary>
        /// Puts the module's upper left corner on its cell. The module builds its content after
        /// this and is then scaled to the cell size.
        /// </summary>
        protected virtual void InitModule(FlexGridModule module)
        {
            if (module == null)
            {
                return;
            }

            float left = -mLayoutSize.x * 0.5f + padding.left;
            float top = mLayoutSize.y * 0.5f - padding.top;
            module.transform.localPosition = new Vector3(left + module.X * mCellSize.x, top - module.Y * mCellSize.y, -0.1f);
        }

        /// <summary>
        /// The module covering the cell in column x and row y, or null.
        /// </summary>
        public FlexGridModule GetModuleAtPosition(int x, int y)
        {
            for (int i = 0; i < mModules.Count; i++)
            {
                FlexGridModule module = mModules[i];
                if (module != null &&
                    x >= module.X && x < module.X + Mathf.Max(module.GridWidth, 1) &&
                    y >= module.Y && y < module.Y + Mathf.Max(module.GridHeight, 1))
                {
                    return module;
                }
            }
            return null;
        }

        /// <summary>
        /// Lets every module rebuild itself, e.g. after a purchase changed what they show.
        /// </summary>
        public void TriggerModuleUpdate()
        {
            for (int i = 0; i < mModules.Count; i++)
            {
                if (mModules[i] != null)
                {
                    mModules[i].UpdateModule();
                }
            }
        }

        public void ClosePopup()
        {
            if (popup != null)
            {
                popup.ClosePopup();
            }
        }
    }
}
