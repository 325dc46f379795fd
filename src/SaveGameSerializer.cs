/*
 * Groups the scene's save objects by exact runtime type once, then writes the requested groups as
 * nested XML text. SaveGame walks the requested types in order and hands each object to
 * SaveGameObjectToXML. That method uses reflection to pick the component properties that carry any
 * of the given attributes, and converts each value with ToSaveGameValue. The grouping is a
 * snapshot taken in the constructor, so objects spawned later are not written by this instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class SaveGameSerializer
{

  /// <summary>
  /// Keyed by exact runtime type, so a subclass of another save object type gets its own list and
  /// is found only when that subclass itself is requested.
  /// </summary>
  private Dictionary<Type, List<SaveGameObject>> saveGameObjects;

  public SaveGameSerializer()
  {
    // Only objects whose SafeObject() returns true are kept.
    SaveGameObject[] gameObjects = UnityEngine.Object.FindObjectsOfType<SaveGameObject>().Where(x => x.SafeObject()).ToArray();

    saveGameObjects = new Dictionary<Type, List<SaveGameObject>>();
    for (int i = 0; i < gameObjects.Length; i++)
    {
      Type t = gameObjects[i].GetType();
      if (!saveGameObjects.ContainsKey(t))
      {
        saveGameObjects.Add(t, new List<SaveGameObject>());
      }
      saveGameObjects[t].Add(gameObjects[i]);
    }
  }

  /// <summary>
  /// saveTypes sets both which groups are written and their order. A requested type with no objects
  /// in the snapshot is skipped without writing an element.
  /// </summary>
  public string SaveGame(Type[] saveTypes, Type[] attributes)
  {
    XMLBuilder xb = new XMLBuilder();
    using (new XMLBuilderNode(xb, "cloudsandsheep2"))
    {
      for (int h = 0; h < saveTypes.Length; h++)
      {
        if (saveGameObjects.ContainsKey(saveTypes[h]))
        {
          List<SaveGameObject> list = saveGameObjects[saveTypes[h]];
          // A list is only created when an object is added to it, so list[0] always exists here.
          SaveGameObject.SaveType type = list[0].GetObjectType();

          using (new XMLBuilderNode(xb, type.ToString()))
            for (int i = 0; i < list.Count; i++)
              SaveGameObjectToXML(list[i], xb, attributes);
        }
      }
    }

    return xb.stringBuilder.ToString();
  }

  protected void SaveGameObjectToXML(SaveGameObject saveGameObject, XMLBuilder xb, Type[] attributes)
  {
    GameObject gameObject = saveGameObject.gameObject;
    MonoBehaviour[] components = gameObject.GetComponents<MonoBehaviour>().Where(x => x is ISavegameSerializeable).ToArray();
    if (components == null || components.Length == 0)
      return;

    //Filter components with one of the attributes
    List<PropertyInfo>[] propertiesP = new List<PropertyInfo>[components.Length];
    int propertyCount = 0;
    for (int i = 0; i < components.Length; i++)
    {
      propertiesP[i] = GetPropertiesWithAttributes(components[i].GetType(), attributes);
      propertyCount += propertiesP[i].Count;
    }
    // An object with no matching property on any component writes nothing, not even its own
    // element.
    if (propertyCount == 0)
      return;

    // Example: an object named "Big Sheep(Clone)" becomes the element BigSheep_GameObject.
    string name = gameObject.name.Replace(" ", string.Empty);
    name = name.Replace("(Clone)", string.Empty);
    using (new XMLBuilderNode(xb, string.Format("{0}_GameObject", name)))
    {
      XMLBuilderValue.Write(xb, "ObjectType", saveGameObject.GetObjectType().ToString());
      XMLBuilderValue.Write(xb, "ObjectIdentifier", saveGameObject.GetObjectIdentifier());
      XMLBuilderValue.Write(xb, "ObjectUniqueId", saveGameObject.uniqueId.ToSaveGameValue());

      for (int c = 0; c < components.Length; c++)
      {
        MonoBehaviour component = components[c];
        Type componentType = component.GetType();
        if (propertiesP[c].Count > 0)
        {
          using (new XMLBuilderNode(xb, String.Format("{0}_Component", componentType.Name)))
          {
            for (int i = 0; i < propertiesP[c].Count; i++)
            {
              PropertyInfo pi = propertiesP[c][i];
              try
              {
                // GetValue returns object, so ToSaveGameValue picks its branch from the value's
                // runtime type, and a null value becomes an empty string. A getter that throws is
                // logged and skipped, and the other properties are still written.
                string saveGameValue = pi.GetValue(component, null).ToSaveGameValue();
                XMLBuilderValue.Write(xb, pi.Name, saveGameValue);
              }
              catch (Exception e)
              {
                Debug.LogWarning("Error saving property: " + saveGameObject.name + " =>" + componentType + " => " + pi.Name + "\n" + e.Message);
              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Tests the attributes in the order given, including inherited ones, so a property carrying two
  /// of them is listed, and later written, once per attribute.
  /// </summary>
  private List<PropertyInfo> GetPropertiesWithAttributes(Type componentType, Type[] attributes)
  {
    List<PropertyInfo> list = new List<PropertyInfo>();
    for (int a = 0; a < attributes.Length; a++)
    {
      foreach (PropertyInfo info in componentType.GetProperties())
      {
        if (info.GetCustomAttributes(attributes[a], true).Length > 0)
        {
          list.Add(info);
        }
      }
    }
    return list;
  }
}
