using UnityEngine;

/// <summary>
/// Marker component for female eyes; its Start and Update are empty.
/// </summary>
public class SheepPartEyesFemale : MonoBehaviour 
{	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
