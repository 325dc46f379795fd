/*
 * Exposes the consumable's type name to the save system through a property backed by the public
 * field.
 */
using UnityEngine;
public abstract class SaveableConsumable : Consumable, ISavegameSerializeable
{
    public string consumableTypeName;

    [SaveGameValue] public string ConsumableTypeName
    {
        get { return consumableTypeName; }
        set { consumableTypeName = value; }
    }
}
