/*
 * Adds to SheepSprite a field naming which wool part this sprite shows.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/SheepWoolPart")]
public class SheepWoolPart : SheepSprite
{
    public WoolSizeController.WoolPart woolPart;
}
