/*
 * Pool objects that are written to the global objects file.
 */
using UnityEngine;

public class SaveGameObjectPoolGlobal : SaveGameObjectPool
{
}
