/*
 * Holds one sheep's persisted state as plain public fields: identity, age, gender, wool, revive
 * count and hat. It also keeps mood as a float and a separate value object for each need.
 */
using UnityEngine;

public class SheepSaveData
{
    public string name;
    public float sheepAge;
    public FlockSheep.SheepGender gender;
    public bool isBaby;
    public WoolSizeController.WoolSize woolSize;
    public SheepColor woolColor;
    public float wool;
    public int reviveCount;
    public HatSpriteProvider.Hat currentHat;
    public AnimatedSprite.HatType currentHatType;

    public float mood;
    public CriticalSheepValue foodValue;
    public CriticalSheepValue waterValue;
    public SheepValue healthValue;
    public SheepValue loveValue;
    public HeatSheepValue heatValue;
    public EnergySheepValue sleepValue;
    public PoisonSheepValue poisonValue;
    public PlaySheepValue playValue;
}
