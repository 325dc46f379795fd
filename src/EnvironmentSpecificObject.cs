/*
 * Base for objects that react to environment initialization and changes.
 */
using UnityEngine;

public abstract class EnvironmentSpecificObject : MonoBehaviour {
  public abstract void Initialze(bool isGameStart);
  public abstract void OnChanged();
}
