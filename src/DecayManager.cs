/*
 * Creates the decay ProgressBar with a fixed size, offset, non-inverted direction and horizontal
 * set to false. The range is 0 to 1, using the sprites and material assigned on this component,
 * and the start value is the handler's current decay.
 */
using UnityEngine;

public class DecayManager : MonoBehaviour
{
    public Material decayBarMaterial;
    public Sprite decayBarFrontA;
    public Sprite decayBarFrontB;
    public Sprite decayBarBack;
	
	public ProgressBar CreateDecayBar (float decayValue)
	{
        Vector3 offset = new Vector3(0,0.0045f, 0);
        Vector3 pos = Vector3.zero;
        Vector3 barSize = new Vector3(0.48f,0.075f);
        Sprite barBackSprite = decayBarBack;
        Sprite barFrontSpriteA = decayBarFrontA;
        Sprite barFrontSpriteB = decayBarFrontB;
        float progressMin = 0f;
        float progressMax = 1f;
        float progressStart = decayValue;
        Material barFrontMaterial = decayBarMaterial;
        bool invertDirection = false;
        bool horizontal = false;

        return ProgressBar.Create(pos,barSize, 
			barBackSprite, barFrontSpriteA, barFrontSpriteB, 
			progressMin, progressMax, progressStart, 
			barFrontMaterial, invertDirection, horizontal, 
            offset);
	}
}
