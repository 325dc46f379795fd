using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public static class Extensions {

	#region Vector3

	/// <summary>
    /// Clamps all axis of the a vector to within min and max inclusively
    /// </summary>
    /// <param name="target">Target Vector3 object to be clamped, normally done in the form Vector3.Clamp(transform.position, -1, 1,-1,1, 0, 1)</param>
    /// <param name="xMin">The minimum value for the 'X' axis</param>
    /// <param name="xMax">The maximum value for the 'X' axis</param>
    /// <param name="yMin">The minimum value for the 'Y' axis</param>
    /// <param name="yMax">The maximum value for the 'Y' axis</param>
    /// <param name="zMin">The minimum value for the 'Z' axis</param>
    /// <param name="zMax">The maximnum value for the 'Z' axis</param>
    /// <returns>The Vector3 now between the xyz minimum and maximum values</returns>
    public static Vector3 Clamp(this Vector3 target, float xMin, float xMax, float yMin, float yMax, float zMin, float zMax)
    {
        // Mathf.Clamp with min above max returns min for that axis.
        return new Vector3(Mathf.Clamp(target.x, xMin, xMax), Mathf.Clamp(target.y, yMin, yMax), Mathf.Clamp(target.z, zMin, zMax));
    }


     /// <summary>
     /// Clamps all axis of a vector to match Vector3 min and max inclusively
     /// </summary>
     /// <param name="target">Target Vector3 object to be clamped, normally in the form Vector3.Clamp(transform.position, new Vector3(-1,-1,0), new Vector3(1,1,1))</param>
     /// <param name="min">Vector3's xyz values represent the minimum values</param>
     /// <param name="max">Vector3's xyz values represent the maximum values</param>
     /// <returns>The Vector3 now between the Vector3 minimum and maximum values</returns>
     public static Vector3 Clamp(this Vector3 target, Vector3 min, Vector3 max)
     {

         return Clamp(target, min.x, max.x, min.y, max.y, min.z, max.z);
     }
     #endregion


	 #region Vector2
    /// <summary>
    /// Clamps all axis of the a vector to within min and max inclusively
    /// </summary>
    /// <param name="target">Target Vector2 object to be clamped, normally done in the form Vector2.Clamp(transform.position, -1, 1,-1,1)</param>
    /// <param name="xMin">The minimum value for the 'X' axis</param>
    /// <param name="xMax">The maximum value for the 'X' axis</param>
    /// <param name="yMin">The minimum value for the 'Y' axis</param>
    /// <param name="yMax">The maximum value for the 'Y' axis</param>
    /// <returns>The Vector2 now between the xy minimum and maximum values</returns>
    public static Vector2 Clamp(this Vector2 target, float xMin, float xMax, float yMin, float yMax)
    {
        return new Vector2(Mathf.Clamp(target.x, xMin, xMax), Mathf.Clamp(target.y, yMin, yMax));
    }
    
     /// <summary>
     /// Clamps all axis of a vector to match Vector2 min and max inclusively
     /// </summary>
     /// <param name="target">Target Vector2 object to be clamped, normally in the form Vector2.Clamp(transform.position, new Vector2(-1,-1), new Vector2(1,1))</param>
     /// <param name="min">Vector2's xy values represent the minimum values</param>
     /// <param name="max">Vector2's xy values represent the maximum values</param>
     /// <returns>The Vector2 now between the Vector3 minimum and maximum values</returns>
     public static Vector2 Clamp(this Vector2 target, Vector2 min, Vector2 max)
     {
     		return Clamp(target, min.x, max.x, min.y, max.y);
     }


     /// <summary>
     /// Rotates Vector2 by x degrees
     /// http://unity3d.com/support/documentation/ScriptReference/Vector3.Rotate.html
     /// </summary>
     /// <param name="v">Target Vector2</param>
     /// <param name="angle">Degrees to be rotated</param>
     /// <returns>Newly rotated Vector2</returns>
    public static Vector2 Rotate(this Vector2 v, float angle)
    {
        var sin = Mathf.Sin(angle * Mathf.Deg2Rad);
        var cos = Mathf.Cos(angle * Mathf.Deg2Rad);
        
        var tx = v.x;
        var ty = v.y;
        // Standard 2D rotation, counter-clockwise for positive angles; e.g. (1,0) by 90 gives
        // about (0,1).
        v.x = (cos * tx) - (sin * ty);
        v.y = (sin * tx) + (cos * ty);

        return v;
    }

    /// <summary>
    /// Each vector is normalized first so long ones do not dominate.
    /// </summary>
    public static Vector3 AverageNormal(this Vector3[] vectorArray) {
    	Vector3 averageNormal = Vector3.zero;
    	foreach(Vector3 vector in vectorArray) {
    		averageNormal += vector.normalized;
    	}

    	// An empty array divides by zero; with normalize, the result is zero rather than an
    	// exception.
    	return (averageNormal / vectorArray.Length).normalized;
    }

	public static Vector3 RotateVectorAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles) {
    	Vector3 dir = point - pivot; // get point direction relative to pivot
    	dir = Quaternion.Euler(angles) * dir; // rotate it
    	point = dir + pivot; // calculate rotated point
    	return point; // return it
	}
    

    #endregion
    #region Debug

    /// <summary>
    /// Log to Unity's Output Log, a preformated message with class info and a timestamp.
    /// Usage is myObject.Log(false, "message");
    /// 
    /// CNS2 PlayerController: Hello world! [2343.7]
    /// </summary>
    /// <typeparam name="T">Automagically uses the current instance type</typeparam>
    /// <param name="target">Automagically grabs this. (The current instance of this class)</param>
    /// <param name="error">Logs as an error if true</param>
    /// <param name="message">String that you want to log, can include string.format type layout</param>
    /// <param name="messageObjects">A params list of objects for use in string.format. Not required.</param>
    public static void Log<T>(this T target, bool error, string message, params object[] messageObjects)
    {
        string typeInfo = target.GetType().ToString();
        string eye = "CNS2";
        // Time.time is 0 for the whole first frame, which is logged as "Startup".
        string timeSteamp = (Time.time == 0) ? "Startup" : Time.time.ToString();
        
        if (error) {
            // The message is a format string, so literal braces must be doubled even with no
            // messageObjects.
            Debug.LogError(string.Format(eye + " " + typeInfo + ": " + message + " [" + timeSteamp + "]", messageObjects));
        } else {
            Debug.Log(string.Format(eye + " " + typeInfo + ": " + message + " [" + timeSteamp + "]", messageObjects));
        }
    }

    #endregion

    #region GameObject
    public static void SetEulerRotation(this GameObject gameObj, float x, float y, float z) {
    	gameObj.transform.localRotation = Quaternion.Euler(new Vector3(x, y, z));
    }

	public static bool HasCustomAttribute<T>(this Type type) where T : Attribute {
		// Inherited attributes count too.
		return type.GetCustomAttributes(true).Any(x => x is T);
	}

    public static void GenerateMesh(this Sprite newSprite, int QuadsX, int QuadsY, ref CachedMesh mesh) {
        // Grid of (QuadsX+1)×(QuadsY+1) vertices; e.g. 2×3 quads gives 12 vertices. Both counts
        // must be above zero or the divisions below give NaN.
        int numberOfVertices = (QuadsX + 1) * (QuadsY + 1);
        mesh.UpdateVertexAmount(numberOfVertices);
        Vector3[] vertices = mesh.vertices;
        Vector2[] uvs = mesh.uv;
        Color[] colors = mesh.colors;

        float spriteWidth = newSprite.textureRect.width;
        float spriteXOffset = newSprite.textureRect.xMin;
        int textureWidth = newSprite.texture.width;
        float spriteHeight = newSprite.textureRect.height;
        float spriteYOffset = newSprite.textureRect.yMin;
        int textureHeight = newSprite.texture.height;
        float spriteWorldHeight = newSprite.bounds.size.y;
        float spriteWorldWidth = newSprite.bounds.size.x;

        for (int j = 0; j < QuadsY + 1; j++) {
            for (int i = 0; i < QuadsX + 1; i++) {
                int index = j * (QuadsX + 1) + i;
                float xProcess = (float) i / QuadsX;
                float yProcess = (float) j / QuadsY;
                Vector3 vertexCoord = new Vector3(spriteWorldWidth * xProcess - spriteWorldWidth / 2, spriteWorldHeight * yProcess - spriteWorldHeight / 2);
                // UVs follow the sprite's sub-rectangle within its texture, in 0–1 texture space.
                Vector2 uv = new Vector2((spriteXOffset + spriteWidth * xProcess) / textureWidth, (spriteYOffset + spriteHeight * yProcess) / textureHeight);
                vertices[index] = vertexCoord;
                uvs[index] = uv;
                colors[index] = Color.white;
            }
        }

        // Two triangles, 6 indices, per quad.
        int numberOfTriangles = QuadsX * QuadsY * 6;
        mesh.UpdateTriangleAmount(numberOfTriangles);
        int[] triangles = mesh.triangles;
        int index1 = 0;
        int index2 = 0;

        for (int i = 0; i < numberOfTriangles; i += 6) {
            // Each quad uses corners index1, index1+1, and the two directly above them in the next
            // row.
            triangles[i] = index1 + 2 + QuadsX;
            triangles[i + 1] = index1 + 1;
            triangles[i + 2] = index1;
            triangles[i + 3] = index1 + QuadsX + 1;
            triangles[i + 4] = index1 + QuadsX + 2;
            triangles[i + 5] = index1;
            index1++;
            index2++;
            // After the last quad in a row, skips the row's end vertex so the next quad begins at
            // the next row's first vertex.
            if (index2 == QuadsX) {
                index1++;
                index2 = 0;
            }
        }

        // Arrays are assigned back so the cached mesh receives the edits.
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.colors = colors;
        mesh.triangles = triangles;
    }

    public static Transform GetChildWithTag(this Transform transform, string tag) {
    	Transform child = null;
    	// Depth-first, parent before children; returns the first match or null.
    	if (transform.CompareTag(tag)) {
    		return transform;
    	}

    	for (int i = 0; i < transform.childCount; i++) {
    		if (child == null) {
    			child = transform.GetChild(i).GetChildWithTag(tag);			
    		} else {
    			break;
    		}
    	}

    	return child;
    }

    // to simply wait for some frames:
	// yield return this.WaitForFrames(10);
	public static Coroutine WaitForFrames(this MonoBehaviour behaviour, int amount) {
		return behaviour.StartCoroutine(waitForFrames(amount));
	}

	static IEnumerator waitForFrames(int amount) {
		for (int i = 0; i < amount; i++) {
			// Waits for the end of each of amount frames; zero or negative waits one yield only.
			yield return new WaitForEndOfFrame();
		}

		yield return null;
	}
    #endregion

	#region Arrays
	public static void Populate<T>(this T[] arr, T value ) {
		for ( int i = 0; i < arr.Length; i++) {
			arr[i] = value;
		}
	}
	#endregion

	#region random

	public static T GetRandomElement<T>(this T[] arr) {
		// Int Range excludes the maximum, so every index can be picked; an empty array throws.
		return arr[UnityEngine.Random.Range(0, arr.Length)];
	}

	public static T GetRandomElement<T>(this List<T> list) {
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	#endregion

	#region Color
	public static Color Grayscale(this Color color) {
		// Weighted luminance, e.g. pure red becomes 0.3 gray; alpha is kept.
		float gray = Vector3.Dot(new Vector3(color.r, color.g, color.b), new Vector3(.3f, .59f, .11f));
		return new Color(gray, gray, gray, color.a);
	}
	#endregion

	#region ParticleSystem
	public static void SetEmissionRate(this ParticleSystem particleSystem, float emissionRate) {
		var emission = particleSystem.emission;
		emission.rate = new ParticleSystem.MinMaxCurve(emissionRate);
	}

	public static float GetEmissionRate(this ParticleSystem particleSystem) {
		// Reads constantMax, which holds the value set by SetEmissionRate's constant curve.
		return particleSystem.emission.rate.constantMax;
	}
	#endregion

	#region XmlDocument

	public static XmlNode GetNodeWithAttribute(this XmlDocument xmlDocument, string node, string attribute) {
		XmlNodeList nodes = xmlDocument.SelectNodes(node);
		for (int i = 0; i < nodes.Count; i++) {
			for (int j = 0; j < nodes[i].Attributes.Count; j++) {
				// Matches any attribute whose value equals the given string, whatever the
				// attribute's name, and returns the first such node in document order.
				if (nodes[i].Attributes[j].Value == attribute) {
					return nodes[i];
				}
			}
		}
		return null;
	}

	public static bool HasNodeWithAttribute(this XmlDocument xmlDocument, string node, string attribute) {
		return (GetNodeWithAttribute(xmlDocument, node, attribute) != null);
	}

	public static void RemoveNodeWithAttribute(this XmlDocument xmlDocument, string node, string attribute) {
		XmlNode nodeWithAttribute = xmlDocument.GetNodeWithAttribute(node, attribute);
		if (nodeWithAttribute != null) {
			// Only the first match is removed.
			nodeWithAttribute.ParentNode.RemoveChild(nodeWithAttribute);
		}
	}

	public static void CreateNodeWithAttributes(this XmlDocument xmlDocument, string parentNode, string prefix, string name, string namespaceURI, params XmlAttribute[] attributes) {
		XmlElement node = xmlDocument.CreateElement(prefix, name, namespaceURI);

		if (attributes != null) {
			for (int i = 0; i < attributes.Length; i++) {
				node.Attributes.Append(attributes[i]);
			}
		}

		// Throws if parentNode selects nothing.
		xmlDocument.SelectSingleNode(parentNode).AppendChild(node);
	}

	public static XmlAttribute CreateAttributeWithValue(this XmlDocument xmlDocument, string prefix, string name, string namespaceURI, string value) {
		XmlAttribute attribute = xmlDocument.CreateAttribute(prefix, name, namespaceURI);
		attribute.Value = value;

		return attribute;
	}
	#endregion

	#region Linked List Helper Functions

	public static LinkedListNode<T> NextOrFirst<T>(this LinkedListNode<T> current) {
	    // Wraps around, treating the list as circular.
	    return current.Next ?? current.List.First;
	}

	public static LinkedListNode<T> PreviousOrLast<T>(this LinkedListNode<T> current) {
	    return current.Previous ?? current.List.Last;
	}

	#endregion

    #region Nullable Unity Object

    /// <summary>
    /// An extended object isNull method that, when implementing the INullableUnityObject marker interface, will also return true if the Unity object has been destroyed but not yet garbage collected.
    /// </summary>
    /// <param name="receiver">The extended object instance.</param>
    /// <returns>True if the object is null or already destroyed, false otherwise.</returns>
    public static bool IsNull(this INullableUnityObject receiver)
    {
        // Make sure we return true if the object is null (Object's == operator can be overriden but will still properly check for null)
        bool isNull = receiver == null;

        if (!isNull)
        {
            // Make sure we return true if the object has been destroyed but not yet garbage collected.
            UnityEngine.Object asUnityObject = receiver as UnityEngine.Object;
            // UnityEngine.Object's overloaded == also reports destroyed objects as null.
            isNull |= asUnityObject == null;

            if (!isNull)
            {
                // Unity also uses the .Equals() method combined with the UnityEngine.Object's implicit cast to bool operator to determine if its non-null Object instances point to native c++ objects or not
                isNull |= asUnityObject.Equals(null);                
            }
        }

        return isNull;
    }

    #endregion
}
