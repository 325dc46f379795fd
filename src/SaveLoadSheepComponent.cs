using UnityEngine;
using System.Collections;

/// <summary>
/// Adult sheep additionally save their wool size.
/// </summary>
public class SaveLoadSheepComponent : SaveLoadBabySheepComponent
{

    [SaveGameValue] public WoolSizeController.WoolSize WoolSize { get { WoolSizeController wsc = GetComponent<WoolSizeController>();  return wsc.GetWoolSize(); } set { StartCoroutine(SetWoolSizeDelayed(value)); } }
    
    /* IMPORTANT We have to wait a frame here before we call the ProfileManager to reinitialise all textures, because
   * the EnvironmentsManager is always setting the WoolType _after_ we serialize!!
   */ 
    IEnumerator SetWoolSizeDelayed(WoolSizeController.WoolSize ws)
   {
     // One frame delay, as for the hat, so the wool type is set first.
     yield return null;
     WoolSizeController wsc = GetComponent<WoolSizeController>();
     wsc.SetWoolSize(ws, false);
   }
}
