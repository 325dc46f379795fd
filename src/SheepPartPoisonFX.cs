/*
 * Subclass of SheepPart that declares no members of its own.
 */
using UnityEngine;

public class SheepPartPoisonFX : SheepPart 
{	
}
