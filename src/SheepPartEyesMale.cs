using UnityEngine;

/// <summary>
/// Marker component for male eyes; its Start and Update are empty.
/// </summary>
public class SheepPartEyesMale : MonoBehaviour 
{	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
