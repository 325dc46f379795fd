/*
 * IMessageType subclass adding only a public icon list, filled by MessageSystem.ShowMessage.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemMessage : IMessageType
{
    public List<GameObject> mIcons;
}
