/*
 * Extension helpers for a Unity game, gathered in one static class and grouped by the type they
 * extend. They convert between Unity vectors and quaternions, the game's own vector and quaternion
 * types, and plain float arrays. They also cover component lookup up the hierarchy, array, list
 * and dictionary edits, clamped string parsing, item stack creation, NavMesh path length, and UI
 * and tween shortcuts. The methods are independent of each other apart from a few internal calls,
 * such as Get2DPoints using Move and TryAdd with a message using the plain TryAdd. The only shared
 * state is the System.Random used by Shuffle.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using System.Linq;

public static class ExtensionMethods
{
    #region Conversion

    public static SiegeVector3 ToSiegeVector3(this Vector3 vector3)
    {
        return new SiegeVector3(vector3.x, vector3.y, vector3.z);
    }

    public static Vector3 ToVector3(this SiegeVector3 siegeVector3)
    {
        return new Vector3(siegeVector3.x, siegeVector3.y, siegeVector3.z);
    }
    
    /// <summary>
    /// Builds a new array of the same length and converts element by element, so the source array
    /// is left as it was; a null array throws on the Length read.
    /// </summary>
    public static SiegeVector3[] ToSiegeVector3(this Vector3[] vectors3)
    {
        SiegeVector3[] array = new SiegeVector3[vectors3.Length];
        for (int i = 0; i < vectors3.Length; i++)
        {
            array[i] = vectors3[i].ToSiegeVector3();
        }
        return array;
    }
 
    public static Vector3[] ToVector3(this SiegeVector3[] siegeVectors3)
    {
        Vector3[] array = new Vector3[siegeVectors3.Length];
        for (int i = 0; i < siegeVectors3.Length; i++)
        {
            array[i] = siegeVectors3[i].ToVector3();
        }
        return array;
    }

    public static SiegeQuaternion ToSiegeQuatenion(this Quaternion quaternion)
    {
        return new SiegeQuaternion(quaternion.x, quaternion.y, quaternion.z, quaternion.w);
    }

    public static Quaternion ToQuaternion(this SiegeQuaternion siegeQuaternion)
    {
        return new Quaternion(siegeQuaternion.x, siegeQuaternion.y, siegeQuaternion.z, siegeQuaternion.w);
    }

    
    /// <summary>
    /// Reads indices 0, 1 and 2 as x, y and z; any further elements are ignored, and an array
    /// shorter than three throws IndexOutOfRangeException.
    /// </summary>
    public static Vector3 ToVector3(this float[] tab)
    {
        return new Vector3(tab[0], tab[1], tab[2]);
    }
    /// <summary>
    /// Reads indices 0 to 3 as x, y, z and w, the same order ToFloatArray writes, so a round trip
    /// keeps the components in place.
    /// </summary>
    public static Quaternion ToQuaternion(this float[] vals)
    {
        return new Quaternion(vals[0], vals[1], vals[2], vals[3]);
    }
    public static float[] ToFloatArray(this Vector3 v)
    {
        return new float[]{v.x, v.y, v.z};    
    }
    public static float[] ToFloatArray(this Quaternion quat)
    {
        return new float[] { quat.x, quat.y, quat.z, quat.w };
    }
    public static float[] ToFloatArray(this SiegeVector3 siegeVector3)
    {
        return new float[]{siegeVector3.x, siegeVector3.y, siegeVector3.z };
    }
    public static float[] ToFloatArray(this SiegeQuaternion siegeQuaternion)
    {
        return new float[] { siegeQuaternion.x, siegeQuaternion.y, siegeQuaternion.z, siegeQuaternion.w };
    }

    #endregion

    #region Transform

    /// <summary>
    /// Try get component, return true when component is not null
    /// </summary>
    public static bool TryGetComponent<T>(this Component gameobject, out T component)
    {
        component = gameobject.GetComponent<T>();
        return component != null;
    }

    public static SiegeQuaternion ToSiegeQuaternion(this float[] array)
    {
        return new SiegeQuaternion(array[0], array[1], array[2], array[3]);
    }

    /// <summary>
    /// Unity's GetComponentInParent also looks at the object itself before walking up its
    /// ancestors.
    /// </summary>
    public static bool TryGetComponentInParent<T>(this Component gameobject, out T component)
    {
        component = gameobject.GetComponentInParent<T>();
        return component != null;
    }

    /// <summary>
    /// Checks the object's own component first and falls back to the ancestor search only when that
    /// returns null.
    /// </summary>
    public static bool TryGetComponentInObjectAndParent<T>(this Component obj, out T component)
    {
        component = obj.GetComponent<T>();
        if (component == null)
            component = obj.GetComponentInParent<T>();

        return component != null;
    }

    /// <summary>
    /// Try find component in given object or its parent recursive.
    /// </summary>
    /// <param name="obj">Object to search a component</param>
    /// <param name="component">Found component or null</param>
    /// <param name="parentsToCheck">How many parents should be checked</param>
    /// <typeparam name="T">Type of Component</typeparam>
    public static bool TryGetComponentInObjectAndParentRecursive<T>(this Component obj, out T component, int parentsToCheck = 2)
    {
        component = obj.GetComponent<T>();

        if (component != null)
            return true;

        // With a value of 1, GetComponentInParent searches the object and the whole ancestor chain
        // rather than a single level; a value of 0 or less checks only the object itself.
        if (parentsToCheck == 1)
        {
            component = obj.GetComponentInParent<T>();
        }
        else if(parentsToCheck >= 2)
        {
            
            // For 2 or more, ancestors are walked one level at a time up to the given count. For
            // example, 2 checks the parent and then the grandparent, and stops early at the root.
            Transform parent = obj.transform.parent;
            
            for (int i = 0; i < parentsToCheck; i++)
            {
                if (parent == null)
                    break;

                component = parent.GetComponent<T>();
                if (component != null)
                    return true;

                parent = parent.parent;
            }
        }
        
        return component != null;
    }
    #endregion
    
    #region Actions

    
    /// <summary>
    /// Arrays cannot grow, so this copies into an array one slot longer and appends the new action
    /// there. Callers must store the returned array, because the original is unchanged.
    /// </summary>
    public static Action[] AddAction(this Action[] actions, Action newAction)
    {
        Action[] newActions = new Action[actions.Length + 1];
        for (int i = 0; i < actions.Length; i++)
        {
            newActions[i] = actions[i];
        }

        newActions[newActions.Length - 1] = newAction;
        
        return newActions;
    }

    public static SiegeVector3 ToSiegeVector3(this float[] array)
    {
        return new SiegeVector3(array[0], array[1], array[2]);
    }

    /// <summary>
    /// Invoke actions in array if is not null
    /// </summary>
    public static void Invoke(this Action[] actions)
    {
        // Null entries are skipped, so an array made with AddAction(null) or with empty slots can
        // still be invoked.
        for (int i = 0; i < actions.Length; i++)
        {
            var action = actions[i];

            if (action != null)
                action();
        }
    }
    #endregion
    #region inventory

    /// <summary>
    /// Merges each extra dictionary into startDict in place and returns that same instance. Amounts
    /// for existing keys are added, e.g. {5: 3} merged with {5: 2, 7: 1} gives {5: 5, 7: 1}.
    /// </summary>
    public static Dictionary<int, ItemInfo> AddItems(this Dictionary<int, ItemInfo> startDict, params Dictionary<int, ItemInfo>[] newDicts)
    {
        foreach (var newDict in newDicts)
        {
            foreach (var item in newDict)
            {
                if (startDict.ContainsKey(item.Key))
                {
                    // The += on the indexer result compiles only because ItemInfo is a class, so
                    // the existing entry object is changed in place and anyone else holding it
                    // sees the new Amount.
                    startDict[item.Key].Amount +=  item.Value.Amount;
                }
                else
                {
                    // New entries are copied, so later merges into startDict never change the
                    // caller's source dictionaries. The copy is keyed by its Id rather than by the
                    // source key.
                    var itemInfoCopy = new ItemInfo() {Id = item.Value.Id, Amount = item.Value.Amount};
                    startDict.Add(itemInfoCopy.Id, itemInfoCopy);
                }
            }

            
        }

        return startDict;
    }

    #endregion

    #region String

    /// <summary>
    /// Both null and the empty string return true, because the loop never runs for them.
    /// </summary>
    public static bool IsNullOrWhiteSpace(this string value)
    {
        if (value != null)
        {
            for (int i = 0; i < value.Length; i++)
            {
                if (!char.IsWhiteSpace(value[i])) return false;
            }
        }

        return true;
    }
    public static bool ContainsDigit(this string value)
    {
        if (value != null)
        {
            for (int i = 0; i < value.Length; i++)
            {
                // char.IsDigit accepts any Unicode decimal digit, not only 0 to 9.
                if (char.IsDigit(value[i])) return true;
            }
        }

        return false;
    }   
    
    #endregion
    
    #region List

    /// <summary>
    /// Linear search that returns the first entry with a matching Id, or null when none matches.
    /// </summary>
    public static CharacterData Get(this List<CharacterData> charactersData, int id)
    {
        for (int i = 0; i < charactersData.Count; i++)
        {
            if (charactersData[i].Id == id)
                return charactersData[i];
        }

        return null;
    }
    
    #endregion

    #region Inputs

    /// <summary>
    /// Out-of-range numbers are clamped rather than rejected and still return true, e.g. "150" with
    /// min 0 and max 100 gives 100. Only text that does not parse returns false.
    /// </summary>
    public static bool TryIntParse(this string s, out int result, int min = int.MinValue, int max = int.MaxValue)
    {
        if (int.TryParse(s, out result))
        {
            if (result >= min && result <= max)
            {
                return true;
            }
            else
            {
                result = Mathf.Clamp(result, min, max);
                return true;
            }
        }
        else
            return false;
    }
    public static bool TryFloatParse(this string s, out float result, float min = float.MinValue, float max = float.MaxValue)
    {
        if (float.TryParse(s, out result))
        {
            if (result >= min && result <= max)
            {
                return true;
            }
            else
            {
                result = Mathf.Clamp(result, min, max);
                return true;
            }
        }
        else
            return false;
    }
    
    /// <summary>
    /// Zero counts as accepted. On a negative number the method returns false but result still
    /// holds the parsed negative value.
    /// </summary>
    public static bool TryPositiveIntParse(this string s, out int result)
    {
        if (int.TryParse(s, out result))
        {
            return result >= 0;
        }
        else
            return false;
    }
    
    public static bool TryPositiveFloatParse(this string s, out float result)
    {
        if (float.TryParse(s, out result))
        {
            return result >= 0;
        }
        else
            return false;
    }

    #endregion

    #region Upgrades

    /// <summary>
    /// With splitStacks set, each entry's amount is drawn with Unity's integer Random.Range, so Max
    /// is exclusive and equal Min and Max give Min. That amount is then cut into items no larger
    /// than the item's MaxStack.
    /// </summary>
    public static List<Item> ToItems(this List<RandomValue> itemsData, ItemDatabase db, bool splitStacks = true)
    {
        if (splitStacks)
        {
            List<Item> items = new List<Item>();
            for (int i = 0; i < itemsData.Count; i++)
            {
                if (splitStacks)
                {
                    int maxStack = db.GetItemRefByItemID(itemsData[i].Id).MaxStack;
                    int remainingAmount = UnityEngine.Random.Range(itemsData[i].Min, itemsData[i].Max);

                    // The loop condition reduces to remainingAmount > 0. For example, 25 with
                    // MaxStack 10 gives items of 10, 10 and 5, and the body always runs once, even
                    // for a drawn amount of zero.
                    do
                    {
                        Item item = null;
                        if (remainingAmount > maxStack)
                        {
                            item = db.CreateNewItem(itemsData[i].Id, maxStack);
                        }
                        else
                        {
                            item = db.CreateNewItem(itemsData[i].Id, remainingAmount);
                        }
                    
                        items.Add(item);
                        remainingAmount -= maxStack;

                    } while (remainingAmount + maxStack > maxStack);

                }
            }

            return items;
        }
        else
        {
            // Without splitting, item creation is left entirely to the database's CreateItems.
            return db.CreateItems(itemsData);
        }
       
    }

    #endregion

    #region Transform
        
        /// <summary>
        /// Depth-first pre-order walk that appends to the caller's list without clearing it and
        /// leaves out the starting transform. For example, A with children B (holding C) and D
        /// gives B, C, D.
        /// </summary>
        public static void GetAllChilds(this Transform transform, ref List<Transform> childs)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
               
                childs.Add(child);
                GetAllChilds(child, ref childs);
            }
        }
        /// <summary>
        /// Only direct children are returned, in sibling order, in an array sized from childCount.
        /// </summary>
        public static Transform[] GetAllDirectChildsArray(this Transform transform)
        {
            Transform[] children = new Transform[transform.childCount];
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);

                children[i] = child;
            }
            return children;
        }
        
    #endregion
    
    #region Collections

    /// <summary>
    /// A single System.Random shared by all Shuffle calls, so shuffles do not depend on
    /// UnityEngine.Random's seed.
    /// </summary>
    private static System.Random rng = new System.Random();  

    /// <summary>
    /// Fisher-Yates shuffle that walks n down from the end and swaps each slot with a random index
    /// in 0..n. Lists with 0 or 1 element are left as they are.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)  
    {  
        int n = list.Count;  
        while (n > 1) {  
            n--;  
            int k = rng.Next(n + 1);  
            T value = list[k];  
            list[k] = list[n];  
            list[n] = value;  
        }  
    }

    #endregion

    #region NavMeshAgent

    /// <summary>
    /// Returns -1 when CalculatePath fails. Otherwise it returns the sum of the straight segments
    /// between consecutive path corners, which is 0 for an invalid status or a single corner.
    /// </summary>
    public static float GetNavmeshDistance(this UnityEngine.AI.NavMeshAgent meshAgent, Vector3 targetPosition)
    {
        var path = meshAgent.path;
        
        path.ClearCorners();
        if (!meshAgent.CalculatePath(targetPosition, path))
        {
            return -1;
        }
        
        float remainingDistance = 0;
        if (path.status != UnityEngine.AI.NavMeshPathStatus.PathInvalid)
        {
            for (int i = 1; i < path.corners.Length; ++i)
            {
                remainingDistance += Vector3.Distance(path.corners[i - 1], path.corners[i]);
            }
        }

        return remainingDistance;
    }

    #endregion

    #region StringBuilder

    /// <summary>
    /// Length is zeroed first because a Capacity smaller than the current Length throws
    /// ArgumentOutOfRangeException. Setting Capacity afterwards also shrinks the buffer.
    /// </summary>
    public static void Clear(this StringBuilder value)
    {
        value.Length = 0;
        value.Capacity = 0;
    }
    
    #endregion

    #region Backpack

    /// <summary>
    /// Sums Amount over all entries, so it counts individual items across stacks rather than the
    /// number of list entries.
    /// </summary>
    public static int CountItems(this List<Item> items)
    {
        int count = 0;
        for (int i = 0; i < items.Count; i++)
        {
            count += items[i].Amount;
        }

        return count;
    }
    
    public static int CountItemsWithComponent(this List<Item> items, ItemComponentType componentType)
    {
        int count = 0;
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].HasComponent(componentType))
                count += items[i].Amount;
        }

        return count;
    }
    
    
    /// <summary>
    /// Unity's integer Random.Range excludes its upper bound, so the index always falls within
    /// 0..Count-1. Null and empty lists throw instead of returning a default.
    /// </summary>
    public static T GetRandomObject<T>(this List<T> list)
    {
        if (list == null)
        {
            throw new NullReferenceException();
        }
        else if (list.Count == 0)
        {
            throw new Exception("list.Count == 0");
        }
        else
        {
            int randomIndex = Random.Range(0, list.Count);
            return list[randomIndex];    
        }
    }
    public static T GetRandomObject<T>(this List<T> list,out int index)
    {
        if (list == null)
        {
            throw new NullReferenceException();
        }
        else if (list.Count == 0)
        {
            throw new Exception("list.Count == 0");
        }
        else
        {
            index = Random.Range(0, list.Count);
            return list[index];    
        }
    }
    
    #endregion

    #region Utilites

    /// <summary>
    /// Enum members with no case here fall back to their enum name.
    /// </summary>
    public static string ToStringValue(this RelationshipOfOrder relationShipOfOrder)
    {
        switch (relationShipOfOrder)
        {
            case RelationshipOfOrder.HigherThanOrExactly:
                return ">=";
            case RelationshipOfOrder.LowerThan:
                return "<";
            case RelationshipOfOrder.Exactly:
                return "=";
            case RelationshipOfOrder.Any:
                return "any value";
            default:
                return relationShipOfOrder.ToString();
        }
    }

    #endregion

    #region AI

    public static string NormalizePolishCharacters(this string word)
	{
		// translation from polish characters to the normalized ones
		var polishCharacters = word.ToCharArray();
		var normalizedCharacters = new char[polishCharacters.Length];

		for (var i = 0; i < normalizedCharacters.Length; i++)
			normalizedCharacters[i] = polishCharacters[i].NormalizePolishChar();

		return new string(normalizedCharacters);
	}

	/// <summary>
	/// Only the lowercase Polish letters listed are mapped, and both ź and ż become z. Uppercase
	/// forms and every other character pass through unchanged.
	/// </summary>
	public static char NormalizePolishChar(this char c)
	{
		switch (c)
		{
			case 'ą':
				return 'a';
			case 'ć':
				return 'c';
			case 'ę':
				return 'e';
			case 'ł':
				return 'l';
			case 'ń':
				return 'n';
			case 'ó':
				return 'o';
			case 'ś':
				return 's';
			case 'ź':
			case 'ż':
				return 'z';
			default:
				return c;
		}
	}
	
	/// <summary>
	/// Returns the whole string when tailLength reaches its length, e.g. "abcdef" with 2 gives "ef"
	/// and with 10 gives "abcdef". A negative tailLength makes Substring throw.
	/// </summary>
	public static string GetLast(this string source, int tailLength)
	{
		if (tailLength >= source.Length)
			return source;
		return source.Substring(source.Length - tailLength);
	}
    #endregion
    
    #region RectTransform

    /// <summary>
    /// Anchors spanning 0 to 1 with a zero sizeDelta make the rect exactly fill its parent.
    /// SetParent with worldPositionStays false keeps these local values instead of recomputing them
    /// to preserve the world position.
    /// </summary>
    public static void SetAndStretchToParentSize(this RectTransform mRect, RectTransform parent)
    {
        mRect.anchoredPosition = Vector2.zero;
        mRect.anchorMin = new Vector2(0, 0);
        mRect.anchorMax = new Vector2(1, 1);
        mRect.pivot = new Vector2(0.5f,0.5f);
        mRect.sizeDelta = Vector2.zero;
        mRect.transform.SetParent(parent, false);
    }    

    #endregion
    
    #region Nodes
    
    /// <summary>
    /// An entry matches only when both its NodeId and its RootNodeId equal the given ones; null or
    /// empty lists return false.
    /// </summary>
    public static bool ContainsTrigger(this List<NodeObjectTriggerData> triggersData, int rootNodeId, int nodeId)
    {
        if (triggersData == null || triggersData.Count == 0)
        {
            return false;
        }

        for (int i = 0; i < triggersData.Count; i++)
        {
            var trigger = triggersData[i];
            if (nodeId == trigger.NodeId && trigger.RootNodeId == rootNodeId)
            {
                return true;
            }
        }

        return false;
    }
    
    #endregion
    
    #region Sprites

    /// <summary>
    /// When the sprite covers only part of its texture, as in an atlas, its pixels are copied into
    /// a new texture that the caller owns. Only the width is compared, and GetPixels needs a
    /// readable texture.
    /// </summary>
    public static Texture2D GetTextureFromSprite(this Sprite sprite)
    {
        if (sprite.rect.width != sprite.texture.width) 
        { 
            Texture2D newText = new Texture2D((int)sprite.rect.width,(int)sprite.rect.height);  
            Color[] newColors = sprite.texture.GetPixels((int)sprite.textureRect.x,  
                (int)sprite.textureRect.y,  
                (int)sprite.textureRect.width,  
                (int)sprite.textureRect.height );  

            newText.SetPixels( newColors );  
            newText.Apply();  
            return newText; 
        } 
        else 
            return sprite.texture;
    }

    #endregion
    
    #region ScrollRect

    public static void ScrollToTop(this ScrollRect scrollRect)
    {
        // A normalizedPosition of (0, 1) is the top-left of the scroll content, and (0, 0) below
        // is the bottom-left.
        scrollRect.normalizedPosition = new Vector2(0, 1);
    }

    public static void ScrollToBottom(this ScrollRect scrollRect)
    {
        scrollRect.normalizedPosition = new Vector2(0, 0);
    }
    
    #endregion
    
    #region List

    public static bool IsNullOrEmpty<T>(this List<T> list)
    {
        return list == null || list.Count == 0;
    }

    /// <summary>
    /// Move item to new index in a list
    /// </summary>
    public static void Move<T>(this List<T> list, int oldIndex, int newIndex)
    {
        // Same or out-of-range indices return without any change, so invalid moves are silently
        // ignored.
        if (oldIndex == newIndex) return;
        if (oldIndex < 0 || oldIndex >= list.Count) return;
        if (newIndex < 0 || newIndex >= list.Count) return;

        int i = 0;
        T tmp = list[oldIndex];
        // Elements in between shift one place toward oldIndex before the held item is written at
        // newIndex. For example, [A, B, C, D] with Move(0, 2) gives [B, C, A, D].
        if (oldIndex < newIndex)
        {
            for (i = oldIndex; i < newIndex; i++)
            {
                list[i] = list[i + 1];
            }
        }
        else
        {
            for (i = oldIndex; i > newIndex; i--)
            {
                list[i] = list[i - 1];
            }
        }

        list[newIndex] = tmp;
    }
    
    #endregion

    #region Strings
    /// <summary>
    /// Null, empty or unparsable text returns defaultValue, and so does a T that is not an enum,
    /// since that exception is caught too. Enum.Parse is case-sensitive here and also accepts
    /// numeric strings.
    /// </summary>
    public static T ToEnum<T>(this string value, T defaultValue)
    {
        if (string.IsNullOrEmpty(value))
            return defaultValue;
 
        try
        {
            return (T) Enum.Parse(typeof(T), value);
        }
        catch (Exception) 
        {
            return defaultValue;
        }
    }
    #endregion
    
    #region Vector3Int
    
    /// <summary>
    /// Formats as width, an x, then height, e.g. 1920x1080, which is the form GetResolutionVector
    /// reads back.
    /// </summary>
    public static string GetResolutionString(this Vector2Int vector2Int)
    {
        return string.Format("{0}x{1}", vector2Int.x,vector2Int.y);
    }

    /// <summary>
    /// Works on a copy so the caller's list is unchanged. It swaps the points at indices 1 and 2
    /// through Move, then projects each point onto the XZ plane. With fewer than three points Move
    /// does nothing.
    /// </summary>
    public static Vector2[] Get2DPoints(this List<Vector3> points)
    {
        List<Vector3> tmpPoints = new List<Vector3>(points);
        tmpPoints.Move(1, 2);
        
        Vector2[] edges = new Vector2[tmpPoints.Count];

        for (int i = 0; i < tmpPoints.Count; i++)
        {
            edges[i] = new Vector2(tmpPoints[i].x, tmpPoints[i].z);
        }

        return edges;
    }
    
    /// <summary>
    /// Only text with exactly one x separator is parsed, and non-numeric parts make int.Parse
    /// throw. Any other shape returns Vector2Int.zero.
    /// </summary>
    public static Vector2Int GetResolutionVector(this string resolution)
    {
        var splitted = resolution.Split('x');
        if (splitted.Length == 2)
        {
            return new Vector2Int(int.Parse(splitted[0]), int.Parse(splitted[1]));
        }

        return Vector2Int.zero;
    }
    
    #endregion

    #region Collider

    /// <summary>
    /// ClosestPoint returns the query point itself when that point is inside the collider. Unity's
    /// Vector3 == compares with a small tolerance rather than exact equality.
    /// </summary>
    public static bool IsInside(this Collider collider, Vector3 point)
    {
        Vector3 closestPoint = collider.ClosestPoint(point);
        return closestPoint == point;
    }
    
    #endregion
    
    #region Text

    /// <summary>
    /// Splits camel case into words, e.g. "helloWorldAgain" becomes "Hello world again". Null is
    /// returned as is, and strings under two characters are only upper-cased.
    /// </summary>
    public static string ToProperCase(this string the_string)
    {
        // If there are 0 or 1 characters, return the string upper-cased.
        if (the_string == null) return the_string;
        if (the_string.Length < 2) return the_string.ToUpper();

        // Start with the first character.
        string result = the_string.Substring(0, 1).ToUpper();

        // Add the remaining characters.
        for (int i = 1; i < the_string.Length; i++)
        {
            if (char.IsUpper(the_string[i]))
            {
                result += " ";
                result += the_string[i].ToString().ToLower();
            }
            else
            {
                result += the_string[i];
            }
        }

        return result;
    }
    
    #endregion

    #region GameObject

    public static void DestroyChildrenImmediate(this GameObject go)
    {
        // Children builds its whole array before any destroy runs, so the loop never walks the
        // hierarchy it is removing objects from.
        foreach (GameObject g in go.Children())
            UnityEngine.Object.DestroyImmediate(g);
    }
    
    public static GameObject[] Children(this GameObject g)
    {
        List<GameObject> gs = new List<GameObject>();
        foreach (Transform t in g.transform)
            gs.Add(t.gameObject);
        return gs.ToArray(); 
    }
    
    /// <summary>
    /// The closure captures a copy of the starting color and writes back only alpha, so any RGB
    /// change made to the text during the tween is overwritten. setIgnoreTimeScale lets the fade
    /// run even when Time.timeScale is zero.
    /// </summary>
    public static LTDescr LeanAlphaText(this TextMeshProUGUI textMesh, float to, float time)
    {
        Color _color = textMesh.color;

        var _lt = 
            LeanTween.value(textMesh.gameObject, _color.a, to, time).setOnUpdate(
            delegate (float _value)
            {
                _color.a = _value;
                textMesh.color = _color;
            }).setIgnoreTimeScale(true);
        return _lt;
    }    
    

    #endregion

    #region Dictionary

    /// <summary>
    /// Add item only when key is missing in dictionary
    /// </summary>
    public static bool TryAdd<TKey,TValue>(this Dictionary<TKey,TValue> dictionary,TKey key, TValue value)
    {
        if (!dictionary.ContainsKey(key))
        {
            dictionary.Add(key,value);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Add item only when key is missing in dictionary. Log error message if failed
    /// </summary>
    public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value, string message)
    {
        // Calls the two-argument TryAdd and logs the message only when the key already exists.
        var result = dictionary.TryAdd(key, value);
        if (!result)
        {
            Debug.LogError(message);
        }

        return result;
    }

    #endregion

    #region Mask

        /// <summary>
        /// Tests one bit of a layer mask, e.g. mask 5 with layer 2 is true (5 | 4 == 5) and with
        /// layer 1 is false. C# uses only the low five bits of the shift count, so layer 32 tests
        /// bit 0.
        /// </summary>
        public static bool Contains(this int mask, int layer)
        {
            return mask == (mask | (1 << layer));
        }

    #endregion
    
    #region Random

    /// <summary>
    /// Probability in percent
    /// </summary>
    public static bool NextBool(this System.Random r, int truePercentage = 50)
    {
        // NextDouble lies in [0, 1), so 0 is never true, 100 or more is always true, and 50 is an
        // even chance.
        return r.NextDouble() < truePercentage / 100d;
    }

    #endregion

    #region TextMesh

    /// <summary>
    /// Unlike the TextMeshProUGUI overload, this tween does not ignore time scale, so it pauses
    /// when Time.timeScale is zero.
    /// </summary>
    public static LTDescr LeanAlphaText(this TextMesh textMesh, float to, float time)
    {
        Color _color = textMesh.color;

        var _lt = 
            LeanTween.value(textMesh.gameObject, _color.a, to, time).setOnUpdate(
            delegate (float _value)
            {
                _color.a = _value;
                textMesh.color = _color;
            });
        return _lt;
    }

    #endregion

    #region Tooltip
    
    /// <summary>
    /// Reuses an existing tooltip component and adds one only when it is missing. It always
    /// re-enables the component, undoing DeactivateTextTooltipIfExist.
    /// </summary>
    public static UiTextTooltip AddOrSetTextTooltip(this GameObject go, string textToDisplayOnHover, bool isTextTag)
    {
        UiTextTooltip uiTextTooltip = go.GetComponent<UiTextTooltip>();
        if (uiTextTooltip == null)
        {
            uiTextTooltip = go.AddComponent<UiTextTooltip>();
        }

        uiTextTooltip.IsTooltipTranslationTag = isTextTag;
        uiTextTooltip.TooltipTranslationTag = textToDisplayOnHover;
        uiTextTooltip.enabled = true;

        return uiTextTooltip;
    }

    /// <summary>
    /// Only disables the tooltip and keeps the component, and returns whether one was found.
    /// </summary>
    public static bool DeactivateTextTooltipIfExist(this GameObject go)
    {
        UiTextTooltip uiTextTooltip = go.GetComponent<UiTextTooltip>();
        if (uiTextTooltip != null)
        {
            uiTextTooltip.enabled = false;
            return true;
        }

        return false;
    }
    
    #endregion
    
    #region UIImage

    /// <summary>
    /// Toggling enabled off and back within one call runs the component's disable and enable
    /// handling and leaves the enabled state as it was.
    /// </summary>
    public static void ForceRefresh(this UnityEngine.UI.Image image)
    {
        bool enabled = image.enabled;
        image.enabled = !enabled;
        image.enabled = enabled;
    }

    #endregion
}
