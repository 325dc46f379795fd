/*
 * Pool objects written to the current environment's specific file.
 */
using UnityEngine;

public class SaveGameObjectPoolSpecific : SaveGameObjectPool
{
}
