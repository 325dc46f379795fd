/*
 * Declares an empty MonoBehaviour that adds no fields or behaviour.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class SheepPartLegLeftBack : MonoBehaviour
{	
}
