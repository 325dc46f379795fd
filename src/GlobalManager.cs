using UnityEngine;

/// <summary>
/// Root object of the game's managers. Each child is a manager object carrying a
/// SaveGameObjectManager; a save names it by its object name, and SaveGameDeserializer finds it
/// again as a child of this object when the save is loaded.
/// </summary>
public class GlobalManager : MonoBehaviour
{
}
