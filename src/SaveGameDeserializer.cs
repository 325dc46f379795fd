/*
 * Restores saved state into live scene objects from an XML save file. LoadGame first reads the
 * file through the shared decryption transform; if anything throws, it reads the same file again
 * as plain XML. The reader walks the document once. Each element ending in "_GameObject" is
 * resolved to a manager, item, pool or scene object by GetGameObject, and the child elements of
 * each nested "_Component" element are written into same-named properties by reflection. The
 * GlobalManager and ShopItemHolder lookups are cached on the instance the first time LoadGame runs
 * and reused for later files.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml;
using System.Collections.Generic;

using UnityEngine;

public class SaveGameDeserializer {

	GlobalManager mGlobalManager;
	ShopItemHolder mShopItemHolder;
		
	/// <summary>
	/// A missing file only logs a warning. Values already applied before an exception in the
	/// encrypted pass are kept, and the plain pass then reads the same file again from its start.
	/// </summary>
	public void LoadGame(string fileName)
	{
		if(mGlobalManager == null)
		{
			mGlobalManager = UnityEngine.Object.FindObjectOfType<GlobalManager>();
		}
		
		if(mShopItemHolder == null)
		{
			mShopItemHolder = UnityEngine.Object.FindObjectOfType<ShopItemHolder>();
		}
		
		if(!File.Exists(fileName))
		{
			Debug.LogWarning("Savegame file \"" + fileName + "\" does not exist.");
			return;
		}
		
		try { // Encrypted XML Reader
			using (FileStream fs = new FileStream(fileName, FileMode.Open)) {
				// File bytes pass through the decrypting CryptoStream straight into the XmlReader,
				// so no plain copy is written to disk; the nested usings close reader, crypto
				// stream and file in reverse order.
				using (CryptoStream cs = new CryptoStream(fs, SaveGameManager.GetDecryptionKey(), CryptoStreamMode.Read)) {
					using (XmlReader xr = XmlReader.Create(cs)) {
						LoadFromXmlReader(xr);
					}
				}
			}
		}
		catch (Exception e) { 
			Debug.LogWarning("Couldn't load encrypted savegame at path: " + fileName + "\n" + e.Message);
			try { // Unencrypted XML Reader
				// GetPath returns its argument unchanged, so this reopens the same file and parses
				// it as unencrypted XML.
				using (XmlReader xr = XmlReader.Create(GetPath(fileName))) {
					LoadFromXmlReader(xr);
				}
			}
			catch(Exception ex) { 			
				Debug.LogError("Error loading game at path: " + fileName + "\n" + ex.Message);
			}
		}
	}

	/// <summary>
	/// A "_GameObject" element hands the reader to LoadGameObject, which reads up to that element's
	/// end tag when the object is found, so scanning resumes after it.
	/// </summary>
	private void LoadFromXmlReader(XmlReader xr)
	{
		// Skip the root element
		xr.Read (); 
		while (xr.Read()) {
			if (xr.NodeType == XmlNodeType.Element && xr.Name.EndsWith("_GameObject")) {
				LoadGameObject (xr);
			}
		}
	}
	
	string GetPath (string fileName)
	{
		return fileName;
	}

	/// <summary>
	/// The reader starts on a "_GameObject" start tag. GetGameObject moves it past the ObjectType,
	/// ObjectIdentifier and ObjectUniqueId values, and components are then read until the matching
	/// end tag. When no object is found, the body is left unread and the outer loop keeps scanning
	/// from the current position, where nested "_Component" tags do not match and are skipped.
	/// </summary>
	void LoadGameObject (XmlReader xr)
	{
		string name = xr.Name;

		GameObject gameObject = GetGameObject(xr);
		if (gameObject != null) {
			while (xr.Read ()) {
				// Stop loading current gameObject
				if (xr.NodeType == XmlNodeType.EndElement && xr.Name.Equals (name)) {
					break;
				}
				// Load new component
				if (xr.NodeType == XmlNodeType.Element && xr.Name.EndsWith ("_Component")) {
					LoadComponent (xr, gameObject);
				}
			}
			// An object with PastureLimitCheck gets CheckInsideLimits after its values are
			// applied; otherwise a pool object is handed back to ObjectPool under its stored type.
			PastureLimitCheck plc = gameObject.GetComponent<PastureLimitCheck>();
			if(plc != null){
				plc.CheckInsideLimits();
			} else {
				SaveGameObjectPool sgop = gameObject.GetComponent<SaveGameObjectPool>();
				if(sgop != null){
					ObjectPool.GetInstance().AddObjectToObjectsInPasture(gameObject,sgop.type);
				}
			}
		}
	}

	/// <summary>
	/// The component is looked up by the element name minus "_Component", so Foo_Component finds a
	/// component named Foo. After each child element's start tag, one Read moves to its text node,
	/// whose Value is converted to the property's type. SaveGameValueBase attribute types found on
	/// the loaded properties are collected without duplicates and passed to OnLoad once the end tag
	/// is reached.
	/// </summary>
	void LoadComponent (XmlReader xr, GameObject gameObject)
	{
		string name = xr.Name;

		Component component = gameObject.GetComponent (name.Replace ("_Component", string.Empty));
		List<Type> attributes = new List<Type>();
		
		while (xr.Read ()) {
			// Stop loading current component
			if (xr.NodeType == XmlNodeType.EndElement && xr.Name.Equals (name)) {
				break;
			}
			// Load values of component
			if (component != null) {
				try{
					Type type = component.GetType ();
					if (xr.NodeType == XmlNodeType.Element) {
						string nameProperty = xr.Name;
						xr.Read (); // Because of closing tag
						string value = xr.Value;
						
						PropertyInfo pi = type.GetProperty (nameProperty);
						object[] attrs = pi.GetCustomAttributes(typeof(SaveGameValueBase), true);
						for(int i=0; i<attrs.Length; i++)
						{
							if(!attributes.Contains(attrs[i].GetType()))
							{
								attributes.Add(attrs[i].GetType());
							}
						}
						if (pi != null)
							pi.SetValue (component, SaveGameValueSerializer.FromSaveGameValue (value, pi.PropertyType), null);
					}
				}
				catch(Exception ex){
					Debug.Log(ex.GetType() + " " + ex.Message);
				}
			}
		}
		if (component != null) {
			(component as ISavegameSerializeable).OnLoad(attributes);
		}
	}

	/// <summary>
	/// Reads the three header values in a fixed order with ReadToFollowing, each followed by one
	/// Read to reach its text. Manager and item objects are named children of the cached
	/// GlobalManager or ShopItemHolder, kOther objects are found by a scene-wide name search, and
	/// pool objects are taken fresh from ObjectPool. Returns null for a missing item or an
	/// unmatched type.
	/// </summary>
	GameObject GetGameObject (XmlReader xr)
	{
		xr.ReadToFollowing ("ObjectType");
		xr.Read ();
		SaveGameObject.SaveType type = (SaveGameObject.SaveType)SaveGameValueSerializer.FromSaveGameValue (xr.Value, typeof(SaveGameObject.SaveType));
		
		xr.ReadToFollowing ("ObjectIdentifier");
		xr.Read ();
		string objectIdentifier = xr.Value;
		
		xr.ReadToFollowing ("ObjectUniqueId");
		xr.Read ();
		long uniqueId = (long)SaveGameValueSerializer.FromSaveGameValue (xr.Value, typeof(long));
		
		switch (type) {
		case SaveGameObject.SaveType.kManagerObject:
			return mGlobalManager.transform.Find (objectIdentifier).gameObject;
		case SaveGameObject.SaveType.kItemObject:
			Transform shopItemHolder = mShopItemHolder.transform.Find(objectIdentifier);
			if (shopItemHolder != null)
				return shopItemHolder.gameObject;
			else
				return null;
		case SaveGameObject.SaveType.kPoolObject:
			// The identifier has the form written by SaveGameObjectPool.GetObjectIdentifier: for
			// Name;2, Name is parsed as the ObjectPool.ObjectType member and 2 as the variation.
			string[] identifiers = objectIdentifier.Split (new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
			ObjectPool.ObjectType objectType = (ObjectPool.ObjectType)Enum.Parse (typeof(ObjectPool.ObjectType), identifiers [0]);
			int objectVariation = int.Parse (identifiers [1]);
			
			GameObject resObject = ObjectPool.GetInstance ().GetObject (objectType, objectVariation);
			// The saved unique id is copied onto the fresh pool object, so lookups by id such as
			// GetGameObjectByUniqueId resolve to it.
			resObject.GetComponent<SaveGameObject> ().uniqueId = uniqueId;
			return resObject;
		case SaveGameObject.SaveType.kOther:
			return GameObject.Find (objectIdentifier);
		}
		return null;
	}
}
