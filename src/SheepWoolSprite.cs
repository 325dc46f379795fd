/*
 * Adds to SheepSprite the wool size and layout this sprite represents.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/SheepWoolSprite")]
public class SheepWoolSprite : SheepSprite {
    public WoolSizeController.WoolSize woolSize;
    public WoolSizeController.WoolLayout woolLayout;
}
