/*
 * Collects the helpers the game calls from many places: random and maths utilities, array and list
 * copying, resizing and shuffling, string and clock formatting, NavMesh sampling, mesh and UI
 * building, and short coroutine animations. Coroutines need a running MonoBehaviour, so static
 * callers reach one scene instance through I(), which finds or creates it on demand. The item-get
 * effects chain together: a mesh is built by the MakeMesh family, scaled and spun above a head by
 * MeshItemGet_Routine, bounced through the shared bouncer Animation, then shrunk and destroyed.
 * Most array helpers return new arrays, while ResizeList, RemoveAllOfString and the shuffle
 * methods change the collection they are given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;
using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.UI;
using TMPro;
/// <summary>
/// Script full of helper miscellaneous methods and functions for game writing convenience
/// </summary>

public class HelperMonkey : MonoBehaviour
{
    /// <summary>
    /// Stopwatch on unscaled time, so slowing or pausing the game through Time.timeScale does not
    /// slow or pause it.
    /// </summary>
    public class Timeout
    {
        float began;

        public Timeout()
        {
            began = Time.unscaledTime;
        }

        /// <summary>
        /// True only once strictly more than time seconds have passed since construction; for
        /// example, created at 10.0, TimedOut(2) is false at 12.0 and true at 12.01.
        /// </summary>
        public bool TimedOut(float time)
        {
            return (Time.unscaledTime - began > time);
        }
    }

    /// <summary>
	/// Return current instance of the Helper Monkey
    /// spawn new one if none exists
	/// </summary>
    public static HelperMonkey instance;
    /// <summary>
    /// Lazy singleton: uses the cached instance, else searches the scene, else creates a new
    /// GameObject named HelperMonkey with the component, so a call never returns null.
    /// </summary>
    public static HelperMonkey I()
    {
        if (!instance)
        {
            instance = GameObject.FindObjectOfType<HelperMonkey>();
        }
        if (!instance)
        {
            instance = new GameObject().AddComponent<HelperMonkey>();
            instance.gameObject.name = "HelperMonkey";
        }
        return instance;
    }

    /* 
    * These are all methods and simple functions I found myself typing a lot, or I found 
    * a need for a convenient bit of code I could re-use hugely. Most of this stuff will make 
    * writing scripts a bit easier, and also make my code a bit more readable.
    */
    // SYSTEM
    public static string Clipboard
    {
        // Reads and writes the operating system clipboard through Unity's GUIUtility copy buffer.
        get
        {
            return GUIUtility.systemCopyBuffer;
        }
        set
        {
            GUIUtility.systemCopyBuffer = value;
        }

    }

    // COLLECTIONS
    public List<CollectableItem> loggedList;
    /// <summary>
    /// List.Remove drops only the first match per call, so the loop repeats until none is left; a
    /// list holding n copies is scanned n + 1 times by Contains.
    /// </summary>
    public static void RemoveAllOfString(List<string> list, string str)
    {
        while(list.Contains(str))
        {
            list.Remove(str);
        }
    }

    // MATHS
    public static bool PercentBasedChance(float percentChance, float outOf = 100)
    {
        // The float Random.Range includes both ends, so the chance is about percentChance / outOf;
        // with 25 out of 100 it returns true when the roll lands in [0, 25]. A percentChance of
        // outOf or more always returns true.
        float target = UnityEngine.Random.Range(0, outOf);
        if (target <= percentChance) return true;
        return false;
    }
    /// <summary>
    /// Wraps any integer into [0, length). C# % keeps the sign of i, so -1 % 5 is -1 and the
    /// adjustment makes it 4; 7 with length 5 gives 2. length must not be zero.
    /// </summary>
    public static int CycleNumber(int i, int length)
    {
        int val = i % length;
        if (val < 0) val += length;
        return val;
    }

    // GUI ITEM SHOTTING
    public static void GummyExchange(CollectableItem itm, Vector3 worldPosition)
    {
        // Static entry point that runs the routine on the singleton, because a static method has
        // no MonoBehaviour of its own to start a coroutine on.
        HelperMonkey.I().StartCoroutine(HelperMonkey.I().GummyExchangeRoutine(itm, worldPosition));
    }

    /// <summary>
    /// Sends three gummy icons using the player position (one unit above the feet) as the first
    /// position and worldPosition as the second, then one icon of the item with the two positions
    /// in the opposite order.
    /// </summary>
    IEnumerator GummyExchangeRoutine(CollectableItem itm, Vector3 worldPosition)
    {
        // for equal instances of payment amount, shoot that payment icon at me
        for(int i = 0; i < 3; i ++)
        {
            // Each shot is a freshly instantiated icon prefab that is set up here and then started
            // with Go_New.
            InventoryIconShooter shot = ShootInventoryItem();
            shot.SetPositions(Player.instance.transform.position + Vector3.up, true, worldPosition, true);
            shot.Go_New(FullItemLibrary.Get().GetItem("GummiesItem").Sprite, false);
            // The gaps between gummy icons use scaled time, while the pause before the item icon
            // uses real time, so a zero timeScale stalls this loop.
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSecondsRealtime(0.1f);
        // for 1 instance of item for sale, shoot the item at the npc
        InventoryIconShooter shot2 = ShootInventoryItem();
        shot2.SetPositions(worldPosition, true, Player.instance.transform.position + Vector3.up, true);
        shot2.Go_New(itm.Sprite, false);
    }

    // STRING/TEXT PROCESSING
    public static string DiscardRichText(string src)
    {
        // Quick return for text that holds no tag at all.
        if(!src.Contains("<"))
        {
            return src;
        }

        // Every '<' and '>' becomes a separator, so even-numbered parts lie outside tags and
        // odd-numbered parts are tag bodies; "a<b>c</b>d" splits into a, b, c, /b, d and gives
        // "acd".
        string[] parts = src.Replace("<", "@").Replace(">", "@").Split("@"[0]);
        string final = "";
        for (int i = 0; i < parts.Length; i++)
        {
            if (i % 2 == 0)
            {
                final += parts[i];
            }
        }
        return final;
    }
    /// <summary>
    /// Replaces every character that is not a letter or digit with a space, keeping the length;
    /// "Hi, you!" becomes "Hi  you ".
    /// </summary>
    public static string RemovePunctuation(string str)
    {
        char[] arr = str.ToCharArray();

        for (int i = 0; i < arr.Length; i += 1)
        {
            if(!char.IsLetterOrDigit(arr[i]))
            {
                arr[i] = " "[0];
            }
        }
        return new string(arr);
    }

    // EXCHANGING
    public static Color HexToColor_Alpha(uint x, float alpha)
    {
        // alpha is in Unity's 0 to 1 range and replaces the opaque alpha set by HexToColor.
        Color output = HexToColor(x);
        output.a = alpha;
        return output;
    }
    public static Color HexToColor(uint x)
    {
        // Reads the low 24 bits as RRGGBB and ignores the top byte; 0xFF8800 gives (255, 136, 0,
        // 255), which Color32 converts implicitly to a Color with channels from 0 to 1.
        Color32 color = new Color32(
            (byte)((x >> 16) & 0xFF),   // R
            (byte)((x >> 8) & 0xFF),    // G
            (byte)(x & 0xFF),           // B 
            255
            );
        return color;
    }

    // ARRAYS — recreating these methods from scratch for arrays varies
    // between good practice and simply fun practice. 
    public static bool OutOfRange(int i, int length)
    {
        // Valid indices are 0 to length - 1, so with length 0 every index is out of range.
        if (i > length - 1) return true;
        if (i < 0) return true;
        return false;
    }
    /// <summary>
    /// Returns fallback instead of throwing for a null array or a bad index.
    /// </summary>
    public static T SafeFetch<T>(int i, T[] arr, T fallback)
    {
        if (arr == null) return fallback;
        if (OutOfRange(i, arr.Length)) return fallback;
        return arr[i];
    }
    /// <summary>
    /// Same as the overload above, with default(T) (null for reference types, zero for numbers) as
    /// the fallback.
    /// </summary>
    public static T SafeFetch<T>(int i, T[] arr)
    {
        if (arr == null) return default(T);
        if (OutOfRange(i, arr.Length)) return default(T);
        return arr[i];
    }
    /// <summary>
    /// List version of SafeFetch, checking against Count.
    /// </summary>
    public static T SafeFetch_List<T>(int i, List<T> arr)
    {
        if (arr == null) return default(T);
        if (OutOfRange(i, arr.Count)) return default(T);
        return arr[i];
    }

    /// <summary>
    /// Builds a new list of a's items followed by b's; a null list counts as empty, so two nulls
    /// give an empty list. Elements are added as they are, not cloned.
    /// </summary>
    public static List<T> MergeLists<T>(List<T> a, List<T> b)
    {
        List<T> output = new List<T>();
        if(a != null)
        {
            for (int i = 0; i < a.Count; i++)
            {
                output.Add(a[i]);
            }
        }
        if(b != null)
        {
            for (int i = 0; i < b.Count; i++)
            {
                output.Add(b[i]);
            }
        }
        return output;
    }

    /// <summary>
    /// Resets the transform relative to its parent only; world placement still follows the parent.
    /// </summary>
    public static void ZeroTransform(Transform t)
    {
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }

	/// <summary>
	/// Squish and unsquish a thing
	/// </summary>
	public void PopThis(Transform t, bool hardSetSize = false, float hardSetSizeTo=1f, bool punch = true)
	{
		// Pulls the per-axis curves pop[0], pop[1], pop[2] and the size and duration from
		// GraphicsLibrary, and runs the routine on this instance.
		StartCoroutine(PopThisRoutine(t, 
										GraphicsLibrary.Get().pop[0],
										GraphicsLibrary.Get().pop[1],
										GraphicsLibrary.Get().pop[2],
										GraphicsLibrary.Get().popSize, 
										GraphicsLibrary.Get().popDuration,
										hardSetSize,
										hardSetSizeTo));
	}
	IEnumerator PopThisRoutine(Transform t, 
								AnimationCurve x, 
								AnimationCurve y, 
								AnimationCurve z, 
								float size, 
								float duration, 
								bool overrideOriginalSize, 
								float overrideOriginalSizeTo)
	{
		// The scale at call time is the rest scale, unless the caller forces a uniform one, which
		// also keeps repeated pops from building on a half-squished scale.
		Vector3 originalScale = t.localScale;

        if(overrideOriginalSize)
        {
            originalScale = Vector3.one * overrideOriginalSizeTo;
        }

		float timeStarted = Time.unscaledTime;

		while(Time.unscaledTime<timeStarted+duration)
		{
			// Runs from 0 towards 1 over the duration, in unscaled time so the pop plays during a
			// pause.
			float normalisedTime = (Time.unscaledTime - timeStarted) / duration;

			// Each axis adds its own share; with original scale 1, a curve value of 0.5 and size
			// 0.3, that axis becomes 1 + 0.15 = 1.15 for this frame.
			Vector3 adder = new Vector3(originalScale.x * x.Evaluate(normalisedTime), originalScale.y * y.Evaluate(normalisedTime), originalScale.z * z.Evaluate(normalisedTime));

			adder *= size;

			t.localScale = originalScale + adder;
            yield return null;
		}
		// The last frame inside the loop lands a little before the end of the curve, so the scale
		// is set back exactly here.
		t.localScale = originalScale;
	}

    /// <summary>
    /// Like pop, but applies animations to a specific animation clip
    /// </summary>
	public void Bounce(AnimationClip clip, Animation bouncer, Transform target)
	{
        // Ignored while the shared Animation is still playing, so only one bounce runs at a time
        // per bouncer.
        if (bouncer.isPlaying) return; 
		bouncer.clip = clip;
		// The target's y scale is passed as the rest scale, and the coroutine runs on this
		// instance.
		StartCoroutine(BounceRoutine(target.transform.localScale.y, bouncer, target));
	}	
	IEnumerator BounceRoutine(float normalScale, Animation bouncer, Transform target)
	{
        bouncer.Play();
        Vector3 originalScale;
		// Stops when the clip ends or the target is destroyed, using Unity's null check for
		// destroyed objects.
		while(bouncer.isPlaying && target != null)
		{
            originalScale = (bouncer.transform.localScale * normalScale);
			// The bouncer's animated local scale works as a multiplier on the rest scale; an
			// animated 1.2 with a rest scale of 0.5 sets 0.6 on that axis.
			target.localScale = (bouncer.transform.localScale * normalScale);
			yield return null;
		}

        // if we're still around after all this, restore that little bit of original scale
        if (target != null) target.localScale = Vector3.one * normalScale;
	}

    // Self explanatory
    public static void DestroyAnyChildrenNamed(string name, Transform parent)
    {
        // Gathers matches first into an array indexed by child position, leaving nulls for
        // non-matches, then destroys them in a second pass so the loop over children is not mixed
        // with destruction.
        Transform[] tarray = new Transform[parent.childCount];
        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i).gameObject.name == name)
            {
                tarray[i] = parent.GetChild(i);
            }
        }
        for (var i = 0; i < tarray.Length; i++)
        {
            if (tarray[i] != null)
            {
                Destroy(tarray[i].gameObject);
            }
        }
    }
    /// <summary>
    /// Same two-pass pattern as above, but takes every child whatever its name.
    /// </summary>
    public static void DestroyAnyChildren(Transform parent)
    {
        Transform[] tarray = new Transform[parent.childCount];
        for (int i = 0; i < parent.childCount; i++)
        {
            tarray[i] = parent.GetChild(i);
        }
        for (var i = 0; i < tarray.Length; i++)
        {
            if (tarray[i] != null)
            {
                Destroy(tarray[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Uses Unity's == for UnityEngine.Object, so a destroyed object compares equal to null; a null
    /// array gives false.
    /// </summary>
    public static bool ArrayContains<T>(T[] arr, T obj) where T : UnityEngine.Object
    {
        for (int i = 0; i < (arr == null ? 0 : arr.Length); i++)
        {
            if (arr[i] == obj)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// String == compares contents, not references; arr must not be null.
    /// </summary>
    public static bool ArrayContains(string[] arr, string item)
    {
        for (int i = 0; i < arr.Length; i++)
        {
            if (arr[i] == item)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Linear search; arr must not be null.
    /// </summary>
    public static bool ArrayContains(int[] arr, int item)
    {
        for (int i = 0; i < arr.Length; i++)
        {
            if (arr[i] == item)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Keeps the direction and limits the length to maximumMagnitude; a zero vector normalises to
    /// zero and stays zero.
    /// </summary>
    public static Vector3 ClampMagnitude(Vector3 src, float maximumMagnitude)
    {
        // normalized direction of the vector
        Vector3 direction = src.normalized;
        // magnitude value I want
        float magnitude = Mathf.Clamp(src.magnitude, 0, maximumMagnitude);
        return direction * magnitude;
    }
    /// <summary>
    /// Clamps the length into [min, max]; a vector of length 0.5 with min 1 grows to length 1 in
    /// the same direction, but a zero vector has no direction and stays zero.
    /// </summary>
    public static Vector3 ClampMagnitude(Vector3 src, float min, float max)
    {
        // normalized direction of the vector
        Vector3 direction = src.normalized;
        // magnitude value I want
        float magnitude = Mathf.Clamp(src.magnitude, min, max);
        return direction * magnitude;
    }

    /// <summary>
    /// Queues one pickup animation per unit; number 3 queues three animations, each with the money
    /// plop sound.
    /// </summary>
    public void PlayerAnimateGet(Mesh m, int number, float speed)
    {
        for (int i = 0; i < number; i++)
        {
            Player.instance.animateItemGet.QueueAnimateItem(m, speed, AudioLibrary.Get().playerGetMoneyPlop);
        }
    }
    /// <summary>
    /// Plays each cell's template mesh as many times as the cell's amount.
    /// </summary>
    public void PlayerAnimateGet(InventoryCell[] c, float speed)
    {
        for(int i = 0; i < c.Length; i++)
        {
            PlayerAnimateGet(c[i].template.mesh, c[i].amt, speed);
        }
    }

    // CONSOLE COMMANDS
    public void LogList(List<CollectableItem> list)
    {
        // Keeps a reference to the last list handed in so it can be inspected later.
        loggedList = list;
    }

    // CURSED
    public static void DestroyComponentInChildren<T>(GameObject g) where T : UnityEngine.Component
    {
        // Destroys only the first match; GetComponentInChildren also checks g itself.
        T t = g.GetComponentInChildren<T>();
        if (t != null) Destroy(t);
    }

    public static void DestroyComponentsInChildren<T>(GameObject g) where T : UnityEngine.Component
    {
        // Destroys every match on g and its descendants.
        T[] t = g.GetComponentsInChildren<T>();
        foreach (T c in t)
        {
            Destroy(c);
        }
    }

    public void CollectableItemGetAnimateOn(NPCController npc, Mesh m)
    {
        // Reuses an existing animator on the NPC; otherwise creates one under its hips, half a
        // unit up and forward, at 0.4 scale.
        InventoryItemGetAnimatey a = npc.GetComponentInChildren<InventoryItemGetAnimatey>();
        if (a == null)
        {
            GameObject animatey = new GameObject("animatey");
            animatey.transform.SetParent(npc.hips, false);
            animatey.transform.localPosition = new Vector3(0, 0.5f, 0.5f);
            animatey.transform.localScale = Vector3.one * 0.4f;
            animatey.transform.localRotation = Quaternion.identity;
            a = animatey.AddComponent<InventoryItemGetAnimatey>();
        }
        a.QueueAnimateItem(m, 1f, AudioLibrary.Get().npcGetItemPlop);
    }


    public Transform FindTransform(string n)
    {
        // Searches the scene by name through GameObject.Find, which only finds active objects, and
        // logs the lookup.
        Debug.Log("looking for transfrom " + n);
        GameObject z = GameObject.Find(n);
        if (z == null)
        {
            Debug.LogWarning("could not find " + n);
        }
        return z.transform;
    }

    /// <summary>
    /// Samples the NavMesh within rayWidth of pos, and on a miss moves the sample point down by 0.9
    /// × rayWidth so that neighbouring samples overlap; with y = 5 and width 0.1 it tries 5, 4.91,
    /// 4.82 and so on. After maxIterations misses it returns false with hitPos left at zero.
    /// </summary>
    public bool FindDownwardPositionOnPath(Vector3 pos, int maxIterations, out Vector3 hitPos, float rayWidth = 0.1f)
    {
        float tempRayWidth = rayWidth;
        float downY = pos.y;
        NavMeshHit hit;
        hitPos = Vector3.zero;
        for (int i = 0; i < maxIterations; i++)
        {
            // tempRayWidth never changes, so the search radius stays fixed while the height steps
            // down.
            if (NavMesh.SamplePosition(new Vector3(pos.x, downY, pos.z), out hit, tempRayWidth, NavMesh.AllAreas))
            {
                hitPos = hit.position;
                return true;
            }
            else
            {
                // optionally make this scale upwards instead of the opposite way
                downY -= rayWidth * 0.9f;
            }
        }
        return false;
    }

    /// <summary>
    /// Widens the search radius by one unit per miss (1, 2, 3 and so on) around the same point, and
    /// returns the first hit, or Vector3.zero when no sample succeeds within maxIterations.
    /// </summary>
    public Vector3 GetClosestPathablePosition(Vector3 pos, int maxIterations)
    {
        NavMeshHit hit;
        Vector3 hitPos = Vector3.zero;
        float tempRayWidth = 1f;
        for (int i = 0; i < maxIterations; i++)
        {
            if (NavMesh.SamplePosition(pos, out hit, tempRayWidth, NavMesh.AllAreas))
            {
                hitPos = hit.position;
                break;
            }
            else
            {
                tempRayWidth += 1;
            }
        }
        return hitPos;
    }

    /// <summary>
    /// Creates a new root GameObject and copies world position and rotation but local scale, each
    /// only when its flag is set.
    /// </summary>
    public static Transform CopyTransform(Transform from, bool pos = true, bool rot = true, bool scale = true)
    {
        Transform nt = new GameObject("copyOfTransform_" + from.gameObject.name).transform;
        if (pos) nt.position = from.position;
        if (rot) nt.rotation = from.rotation;
        if (scale) nt.localScale = from.localScale;
        return nt;
    }

    /// <summary>
    /// Appends every renderer found on rootObject and its descendants to the given list and returns
    /// that same list.
    /// </summary>
    public static List<Renderer> AddRenderers(List<Renderer> list, GameObject rootObject)
    {
        Renderer[] r = rootObject.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < r.Length; i++)
        {
            list.Add(r[i]);
        }
        return list;
    }

    // solution to center a pivot in meshrender 
    public static void FakeCenterPivot(MeshRenderer r)
    {
        // The parent is placed at the bounds centre, the renderer is re-parented under it, then
        // the parent is moved to the renderer's old position, which shifts the mesh so its visual
        // centre sits on the old pivot. The renderer loses its previous parent.
        Vector3 pos = r.transform.position;
        Transform fake = new GameObject().transform;
        fake.position = r.bounds.center;
        r.transform.parent = fake;
        fake.position = pos;
    }

    /// <summary>
    /// Always returns a new GameObject; when the mesh is null the object is left empty and unnamed.
    /// </summary>
    public static GameObject MakeMesh_CustomMaterial(Mesh mesh, Material mat)
    {
        GameObject meshObject = new GameObject();

        // something is wrong with your asset import, it's not a big deal
        if (mesh == null)
        {
            return meshObject;
        }

        meshObject.name = mesh.name;
        MeshFilter mf = meshObject.AddComponent<MeshFilter>();
        MeshRenderer rend = meshObject.AddComponent<MeshRenderer>();
        // Shared mesh and material are assigned by reference, so edits to them affect every object
        // that uses them.
        mf.sharedMesh = mesh;
        rend.sharedMaterial = mat;

        return meshObject;
    }

    public static GameObject MakeMesh(Mesh mesh)
    {
        // The default material for item meshes is the bigger swatch.
        Material source = GraphicsLibrary.Get().biggerSwatch;
        return MakeMesh_CustomMaterial(mesh, source);
    }

    public static GameObject MakeMesh_OldSwatch(Mesh mesh)
    {
        // Same as MakeMesh but with the standard swatch material.
        Material source = GraphicsLibrary.Get().standardSwatch;
        return MakeMesh_CustomMaterial(mesh, source);
    }

    /// <summary>
    /// A replacement texture goes through the texture overload, which builds its own material copy.
    /// </summary>
    public static GameObject MakeForSaleMesh(CollectableItem item)
    {
        if(!item.useReplacementTexture)
        {
            return MakeMesh(item.forSaleMesh);
        }
        else
        {
            return MakeMesh(item.forSaleMesh, item.replacementTexture);
        }
    }

    /// <summary>
    /// Same choice as MakeForSaleMesh, applied to the item's normal mesh.
    /// </summary>
    public static GameObject MakeItemMesh(CollectableItem item)
    {
        if (!item.useReplacementTexture)
        {
            return MakeMesh(item.mesh);
        }
        else
        {
            return MakeMesh(item.mesh, item.replacementTexture);
        }
    }

    public static GameObject MakeMesh(Mesh mesh, Texture2D tex)
    {
        Material source = GraphicsLibrary.Get().standardSwatch;
        // A copy of the swatch is made on each call, so setting the texture does not change the
        // shared swatch for other objects.
        Material mat = Material.Instantiate<Material>(source);
        mat.mainTexture = tex;
        return MakeMesh_CustomMaterial(mesh, mat);
    }

    public void SpriteSizeClamped(Image img, int size)
    {
        // Starts from the sprite's native pixel size, then caps each axis on its own, so the
        // aspect ratio can change: 200 × 100 with a size of 64 becomes 64 × 64.
        img.SetNativeSize();
        RectTransform s = img.rectTransform;
        Vector2 extents = s.sizeDelta;
        if (extents.x > size)
        {
            extents.x = size;
        }
        if (extents.y > size)
        {
            extents.y = size;
        }
        s.sizeDelta = extents;
    }
    public void RenderItemAndQuantity(CollectableItem itm, int amt, Transform root, int spriteSize)
    {
        // Expects children named sprite, amt and itemName under root; an amount of 3 is shown as
        // "3x".
        Image img = root.Find("sprite").GetComponent<Image>();
        root.Find("amt").GetComponent<TMP_Text>().text = amt + "x";
        root.Find("itemName").GetComponent<TMP_Text>().text = itm.DisplayName(false).ToString();
        img.sprite = itm.Sprite;
        SpriteSizeClamped(img , spriteSize);
    }

    public static float FlattenedDistance(Vector3 a, Vector3 b)
    {
        // Distance on the ground plane only, with height dropped from both points.
        return Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z));
    }

    public static void SetText(string n, Transform root, string txt)
    {
        TMP_Text txtImg = null;
        // Tries Transform.Find first, then falls back to searching all descendant texts by object
        // name and taking the first match.
        Transform f = root.Find(n);
        if(f == null)
        {
            TMP_Text[] txts = root.GetComponentsInChildren<TMP_Text>();
            for (int i = 0; i < txts.Length; i++)
            {
                if (txts[i].gameObject.name == n)
                {
                    txtImg = txts[i];
                    break;
                }
            }
        }
        else
        {
            txtImg = f.GetComponent<TMP_Text>();
        }
        
        // Logs and returns without a change when no text by that name exists.
        if (txtImg == null)
        {
            Debug.Log("could not find " + n);
            return;
        }
        txtImg.text = txt;
    }

    public static void SetSprite(string n, Transform root, Sprite sprite, int size)
    {
        UnityEngine.UI.Image img = null;
        // Same lookup order as SetText, for a UI Image.
        Transform f = root.Find(n);
        if (f == null)
        {
            UnityEngine.UI.Image[] imgs = root.GetComponentsInChildren<UnityEngine.UI.Image>();
            for (int i = 0; i < imgs.Length; i++)
            {
                if (imgs[i].gameObject.name == n)
                {
                    img = imgs[i];
                    break;
                }
            }
        }
        else
        {
            img = f.GetComponent<UnityEngine.UI.Image>();
        }

        img.sprite = sprite;
        // SpriteSizeClamped is an instance method, so the static caller goes through the
        // singleton.
        I().SpriteSizeClamped(img, size);
    }

    public void RepeatTimedInstantiate(GameObject obj, int repetitions, float time)
    {
        StartCoroutine(RepeatTimedInstantiateRoutine(obj, repetitions, time));
    }
    /// <summary>
    /// Spawns repetitions copies of obj, each 0.2 units higher than the one before (copy 2 sits at
    /// +0.4), and waits time seconds of scaled time after each spawn.
    /// </summary>
    public IEnumerator RepeatTimedInstantiateRoutine(GameObject obj, int repetitions, float time)
    {
        for (int i = 0; i < repetitions; i++)
        {
            Instantiate(obj, obj.transform.position + (Vector3.up * 0.2f * i), obj.transform.rotation);
            yield return new WaitForSeconds(time);
        }
    }

    // randomisers
    public static Quaternion GetRandomRotation(bool x, bool y = true, bool z = false)
    {
        // Euler angles in degrees; axes left off stay at 0.
        Vector3 rot = new Vector3();
        if (x) rot.x = UnityEngine.Random.Range(0f, 360f);
        if (y) rot.y = UnityEngine.Random.Range(0f, 360f);
        if (z) rot.z = UnityEngine.Random.Range(0f, 360f);
        return Quaternion.Euler(rot);
    }
    public static Vector3 GetRandomVector3(bool x, bool y, bool z)
    {
        Vector3 rot = new Vector3();
        // Each chosen axis gets a value in [-1, 1]; the result is not normalised.
        if (x) rot.x = UnityEngine.Random.Range(-1f, 1f);
        if (y) rot.y = UnityEngine.Random.Range(-1f, 1f);
        if (z) rot.z = UnityEngine.Random.Range(-1f, 1f);
        return rot;
    }
    public static int RandomIndexFromArray<T>(T[] array)
    {
        // -1 marks an empty array; otherwise the integer Random.Range excludes its maximum, giving
        // 0 to Length - 1.
        if (array.Length == 0)
        {
            return -1;
        }
        return UnityEngine.Random.Range(0, array.Length);
    }

    /// <summary>
    /// With copyFirst the caller's array is left in its order and a shuffled shallow copy is
    /// returned; otherwise the same array is shuffled and returned.
    /// </summary>
    public static T[] RandomizeBuiltinArray<T>(T[] arr, bool copyFirst)
	{
        if(copyFirst)
        {
            T[] copy = DuplicateArray(arr);
            RandomizeBuiltinArray(copy);
            return copy;
        }
        else
        {
            RandomizeBuiltinArray(arr);
            return arr;
        }
    }

    /// <summary>
    /// Shuffles in place. With two elements it returns at once half the time; otherwise the loop
    /// runs only with i = 1, Random.Range(0, 1) is always 0, and the pair is swapped, giving an
    /// even split between both orders.
    /// </summary>
    public static void RandomizeBuiltinArray<T>(T[] arr)
    {
        // One element, or no elements, communist arrays
        if (arr.Length <= 1)
            return;

        // 2 element arrays have a 50% chance of returning before shuffle, to make it equal
        if (arr.Length == 2)
        {
            if (PercentBasedChance(50))
                return;
        }

        // Otherwise, we shuffle

        for (int i = arr.Length - 1; i > 0; i--)
        {
            // For three or more elements, r falls in 0 to i inclusive, a Fisher–Yates shuffle in
            // which every order is equally likely.
            int r = UnityEngine.Random.Range(0, arr.Length == 2 ? i : i + 1);
            T tmp = arr[i];
            arr[i] = arr[r];
            arr[r] = tmp;
        }
    }

    /// <summary>
    /// Same shuffle as RandomizeBuiltinArray, in place on a List.
    /// </summary>
    public static void RandomizeList<T>(List<T> list)
    {
        // One element, or no elements, communist arrays
        if (list.Count <= 1)
            return;

        // 2 element arrays have a 50% chance of returning before shuffle, to make it equal
        if (list.Count == 2)
        {
            if (PercentBasedChance(50))
                return;
        }

        // Otherwise, we shuffle

        for (int i = list.Count - 1; i > 0; i--)
        {
            int r = UnityEngine.Random.Range(0, list.Count == 2 ? i : i + 1);
            T tmp = list[i];
            list[i] = list[r];
            list[r] = tmp;
        }
    }

    // ARRAY TOOLS

    /// <summary>
    /// Try not to use if you can help it
    /// </summary>
    public static T[] DuplicateArray<T>(T[] arr)
    {
        // Shallow copy: a new array whose elements are the same references or values.
        T[] nItems = new T[arr.Length];
        for (int i = 0; i < arr.Length; i++)
        {
            nItems[i] = arr[i];
        }
        return nItems;
    }

    /// <summary>
    /// Pushes an item onto an array, generics
    /// </summary>
    public static T[] NewPushToArray<T>(T[] arr, T item)
    {
        // Returns a new array one element longer with item last; the input array is not changed.
        T[] nItems = new T[arr.Length+1];
        for (int i = 0; i < arr.Length; i++)
        {
            nItems[i] = arr[i];
        }
        nItems[nItems.Length - 1] = item;
        return nItems;
    }

    /// <summary>
    /// Removes an item at a specific index, generics
    /// </summary>
    public static T[] RemoveFromArray<T>(T[] arr, int index)
    {
        // Builds a new array one shorter, copying every element except the one at index, with
        // order kept.
        T[] nItems = new T[arr.Length - 1];
        int n = 0;
        for (int i = 0; i < arr.Length; i++)
        {
            if(i != index)
            {
                nItems[n] = arr[i];
                n += 1;
            }
        }
        return nItems;
    }

    /// <summary>
    /// A null or empty source gives a new list of desiredLength default values; otherwise the same
    /// list is trimmed from the end or padded with defaults and returned.
    /// </summary>
    public static List<T> ResizeList<T>(List<T> srcList, int desiredLength)
    {
        if (srcList == null || srcList.Count == 0)
        {
            return ArrayToList(new T[desiredLength]);
        }

        if (srcList.Count == desiredLength)
        {
            return srcList;
        }

        int difference = desiredLength - srcList.Count;
        if (difference < 0)
        {
            difference = 0 - difference;
            for (int i = 0; i < difference; i++)
            {
                srcList.RemoveAt(srcList.Count - 1);
            }
            return srcList;
        }
        else
        {
            for (int i = 0; i < difference; i++)
            {
                srcList.Add(default(T));
            }
            return srcList;
        }
    }

    /// <summary>
    /// Unlike ResizeList, this returns a new array except when the length already matches; trimming
    /// drops elements from the end and growing pads with default(T).
    /// </summary>
    public static T[] ResizeArray<T>(T[] arr, int desiredLength)
    {
        if (arr == null || arr.Length == 0)
        {
            return new T[desiredLength];
        }

        if (arr.Length == desiredLength)
        {
            return arr;
        }

        List<T> list = ArrayToList(arr);


        int difference = desiredLength - arr.Length;
        if (difference < 0)
        {
            difference = 0 - difference;
            for (int i = 0; i < difference; i++)
            {
                list.RemoveAt(list.Count -1);
            }
            return list.ToArray();
        }
        else
        {
            for (int i = 0; i < difference; i++)
            {
                list.Add(default(T));
            }
            return list.ToArray();
        }
    }

    /// <summary>
    /// Removes the first instance of an item from an array of generics <T>
    /// </summary>
    public static T[] RemoveFromArray<T>(T[] arr, T obj) where T : UnityEngine.Object
    {
        // Removes only the first match, compared with Unity's ==, and returns null when nothing
        // matches, so callers must handle a null result.
        for (int i = 0; i < arr.Length; i++)
        {
            if(arr[i] == obj)
            {
                Debug.Log("found index:" + i);
                return RemoveFromArray(arr, i);
            }
        }
        Debug.Log("returned null");
        return null;
    }

    /// <summary>
    /// Counts list entries that are the same Unity object as item; entries that are not
    /// UnityEngine.Object become null through as.
    /// </summary>
    public static int CountInstancesOfItemInList<T>(UnityEngine.Object item, List<T> list)
    {
        int count = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (item == list[i] as UnityEngine.Object)
            {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Keeps the first occurrence of each value in its original order; Contains makes this
    /// quadratic in the list length.
    /// </summary>
    public static List<T> ClearDuplicates<T>(List<T> list)
    {
        List<T> nlist = new List<T>();
        for (int i = 0; i < list.Count; i++)
        {
            if (!nlist.Contains(list[i]))
            {
                nlist.Add(list[i]);
            }
        }
        return nlist;
    }

    /// <summary>
    /// Array version, going through a list and back.
    /// </summary>
    public static T[] ClearDuplicates<T>(T[] array)
    {
        return ClearDuplicates(HelperMonkey.ArrayToList(array)).ToArray();
    }

    /// <summary>
    /// Returns null for a null array instead of an empty list.
    /// </summary>
    public static List<T> ArrayToList<T>(T[] array)
    {
        if (array == null) return null;
        List<T> newList = new List<T>();
        for (int i = 0; i < array.Length; i++)
        {
            newList.Add(array[i]);
        }
        return newList;
    }

    /// <summary>
    /// Returns a new reversed array; the input keeps its order.
    /// </summary>
    public static T[] GetReverse<T>(T[] array)
    {
        List<T> ta = ArrayToList(array);
        ta.Reverse();
        return ta.ToArray();
    }

    /// <summary>
    /// Unity's == treats destroyed objects as null, so they are dropped as well; a new list is
    /// returned and the input is not changed.
    /// </summary>
    public static List<T> ClearNulls<T>(List<T> list) where T : UnityEngine.Object
    {
        if (list == null) return null;

        List<T> temp = new List<T>();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null)
            {
                temp.Add(list[i]);
            }
        }
        return temp;
    }

    /// <summary>
    /// Allows to get random vec3 with set magnitude. Useful for effects and particle approaches over a sphere
    /// </summary>
    public static Vector3 GetRandomVector3OfMagnitude(float radius)
    {
        // Only x and z are randomised, so the result lies on a horizontal circle of the given
        // radius, with y at 0.
        Vector3 nVec = Vector3.zero;
        nVec.x = UnityEngine.Random.Range(-1f, 1f);
        nVec.z = UnityEngine.Random.Range(-1f, 1f);
        nVec = Vector3.Normalize(nVec);
        nVec *= radius;
        return nVec;
    }
    /// <summary>
    /// Picks a horizontal direction and a distance from 0 to radius; if the random direction is
    /// zero it normalises to zero and the centre itself is returned.
    /// </summary>
    public static Vector3 GetRandomPositionInsideRadius(Vector3 center, float radius)
    {
        Vector3 dir = GetRandomVector3(true, false, true);
        dir.Normalize();

        return center + (dir * UnityEngine.Random.Range(0f, radius));
    }

    public static Vector3 GetRandomPositionInsideRadii(Transform root)
    {
        // Picks a random child, treating half its world x scale as the radius, so a child with
        // scale 4 gives a radius of 2; root must have at least one child.
        Transform z = root.GetChild(UnityEngine.Random.Range(0, root.childCount));

        return GetRandomPositionInsideRadius(z.position, (z.lossyScale.x * 0.5f));
    }

    public static Vector3 GetRandomPositionInsideRadii(NumberLibrary.Radius[] radii)
    {
        // Picks one radius entry at random with equal weight and samples inside it.
        NumberLibrary.Radius z = radii[UnityEngine.Random.Range(0, radii.Length)];

        return GetRandomPositionInsideRadius(z.position, z.radius);
    }

    public static bool PositionIsInsideRadii(NumberLibrary.Radius[] radii, Vector3 position)
    {
        // True as soon as any entry contains the position.
        for (int i = 0; i < radii.Length; i++)
        {
            if (radii[i].PositionIsContained(position)) return true;
        }

        return false;
    }

    static GameObject DrawPrimitive(PrimitiveType prim, Vector3 position, Color col, float size = 1f, float autoDestroyIn = -1f)
    {
        // Creates an empty GameObject at the position with a uniform scale of size.
        GameObject shape = new GameObject();
        shape.transform.position = position;
        shape.transform.localScale = Vector3.one * size;
        // A positive autoDestroyIn schedules destruction through the singleton; the default of -1
        // keeps the object.
        if(autoDestroyIn > 0)
        {
            I().DestroyThisIn(shape, autoDestroyIn);
        }
        
        return shape;
    }

    /// <summary>
    /// Thin wrapper passing the sphere type to DrawPrimitive.
    /// </summary>
    public static GameObject DrawSphere(Vector3 position, Color col, float size = 1f, float autoDestroyIn = -1f)
    {
        return DrawPrimitive(PrimitiveType.Sphere, position, col, size, autoDestroyIn);
    }

    /// <summary>
    /// Thin wrapper passing the cube type to DrawPrimitive.
    /// </summary>
    public static GameObject DrawCube(Vector3 position, Color col, float size = 1f, float autoDestroyIn = -1f)
    {
        return DrawPrimitive(PrimitiveType.Cube, position, col, size, autoDestroyIn);
    }

    /// <summary>
    /// Starts the delay on this instance, so the object is not destroyed if this instance goes away
    /// first.
    /// </summary>
    public void DestroyThisIn(GameObject go, float seconds)
    {
        StartCoroutine(DestroyRoutine(go, seconds));
    }

    IEnumerator DestroyRoutine(GameObject go, float wait)
    {
        // Scaled-time wait, so a paused game delays the destruction.
        yield return new WaitForSeconds(wait);
        Destroy(go);
    }

    public static bool PositionIsOnScreen(Vector3 position)
    {
        
        // Uses the main camera's screen point; the edges count as on screen.
        Vector3 SP = Camera.main.WorldToScreenPoint(position);
        if (SP.x > Screen.width || SP.x < 0) return false;
        if (SP.y > Screen.height || SP.y < 0) return false;
        return true;
    }

    public static string DayToString(int day)
    {
        // Day 0 is Monday and the cycle repeats every 7, so day 9 is "wed"; a negative day leaves
        // a negative remainder that matches no case and gives "err".
        int daySimple = day % 7;
        switch (daySimple)
        {
            case 0:
                return "mon";
            case 1:
                return "tue";
            case 2:
                return "wed";
            case 3:
                return "thu";
            case 4:
                return "fri";
            case 5:
                return "sat";
            case 6:
                return "sun";
        }
        return "err";
    }

    public static string DayToString_Long(int day)
    {
        // Same mapping as DayToString, with full day names.
        int daySimple = day % 7;
        switch (daySimple)
        {
            case 0:
                return "monday";
            case 1:
                return "tuesday";
            case 2:
                return "wednesday";
            case 3:
                return "thursday";
            case 4:
                return "friday";
            case 5:
                return "saturday";
            case 6:
                return "sunday";
        }
        return "err";
    }

    static int ToNext10(int value2)
    {
        // Rounds up to the next multiple of ten: 43 gives 50, while 40 stays 40.
        return Mathf.CeilToInt(value2 / 10f) * 10;
    }

    /// <summary>
    /// It's very sloppy, but does convert ticks to human readable time: 01:00 pm. Doesn't do days.
    /// </summary>
    public static string ConvertTicksToReadableTime(int gameTime, bool round = false)
    {
        // Ticks are minutes in a 1440-minute day; values above 1440 are reduced once, so 1500
        // gives 60, shown as "01:00 am".
        int tempTicks = gameTime;
        if (tempTicks > 1440)
        {
            tempTicks = tempTicks - 1440;
        }
        
        if (round == true)
        {
            // Rounding up happens before the wrap at 1440, so 1435 rounds to 1440 and then becomes
            // 0, shown as "00:00 am".
            tempTicks = ToNext10(tempTicks);
        }
        
        if (tempTicks == 1440)
        {
            tempTicks = 0;
        }

        // Integer division already floors; 810 gives 13 hours and 30 minutes.
        int hours = Mathf.FloorToInt(tempTicks / 60);
        int minut = tempTicks % 60;

        string post = " am";
        // Noon and later are pm, and hours over 12 drop by 12, so 810 reads "01:30 pm" while 725
        // rounded to 730 reads "12:10 pm".
        if (hours>=12)
        {
            post = " pm";
        }

        if (hours > 12)
        {
            hours = hours - 12;
        }

        string _hours = hours.ToString("00") + ":";
        string _minutes = minut.ToString("00");

        return _hours + _minutes + post;
    }

    public static void ShootInventoryItem(bool reverse, Sprite img, Vector3 worldPosition)
    {
        // Fixed speeds, with the flag false and Vector3.zero as the screen position.
        InventoryIconShooter c = ShootInventoryItem();
        c.SetSpeed(1000, 300);
        c.GoWorldPosition(img, worldPosition, false, Vector3.zero, reverse);
    }

    public static void ShootInventoryItem(bool reverse, Sprite img, Vector3 worldPosition, Vector3 screenPosition)
    {
        // Passes an explicit screen position with the flag set, leaving the prefab's own speeds as
        // they are.
        GameObject shooter = Instantiate(DataLibrary.Get().inventoryIconForShooting);
        shooter.GetComponent<InventoryIconShooter>().GoWorldPosition(img, worldPosition, true, screenPosition, reverse);
    }

    public static InventoryIconShooter ShootInventoryItem()
    {
        // Only instantiates the icon prefab and returns its shooter; the caller sets positions and
        // starts it.
        GameObject shooter = Instantiate(DataLibrary.Get().inventoryIconForShooting);
        return shooter.GetComponent<InventoryIconShooter>();
    }

    // I know there is a better way to do this:
    public static NeighbourAwareProperties[] PushToArray(NeighbourAwareProperties[] arr, NeighbourAwareProperties item)
    {
        // Same pattern as NewPushToArray, typed for NeighbourAwareProperties; arr must not be
        // null.
        NeighbourAwareProperties[] nItems = new NeighbourAwareProperties[arr.Length + 1];
        for (int i = 0; i < arr.Length; i++)
        {
            nItems[i] = arr[i];
        }
        nItems[nItems.Length - 1] = item;
        return nItems;
    }
    // I know there is a better way to do this:
    public static GameObject[] PushToArray(GameObject[] arr, GameObject item)
    {
        // GameObject version of the same push; arr must not be null.
        GameObject[] nItems = new GameObject[arr.Length + 1];
        for (int i = 0; i < arr.Length; i++)
        {
            nItems[i] = arr[i];
        }
        nItems[nItems.Length - 1] = item;
        return nItems;
    }
    // I know there is a better way to do this:
    public static OobletStats[] PushToArray(OobletStats[] arr, OobletStats item)
    {
        // This version accepts a null array and starts a new one-element array.
        if (arr == null)
        {
            return new OobletStats[] { item };
        }

        OobletStats[] nItems = new OobletStats[arr.Length + 1];
        for (int i = 0; i < arr.Length; i++)
        {
            nItems[i] = arr[i];
        }
        nItems[nItems.Length - 1] = item;
        return nItems;
    }
    // I know there is a better way to do this:
    public static int[] PushToArray(int[] arr, int item)
    {
        // int version of the same push; arr must not be null.
        int[] nItems = new int[arr.Length + 1];
        for (int i = 0; i < arr.Length; i++)
        {
            nItems[i] = arr[i];
        }
        nItems[nItems.Length - 1] = item;
        return nItems;
    }

    // SHOOTING THINGS AROUND
    public void GummiesGet_Player()
    {
        // Builds the gummies mesh with its dedicated material and plays the shared pickup sequence
        // above the player's head.
        GameObject meshObj = MakeMesh_CustomMaterial(GraphicsLibrary.Get().gummiesMesh, GraphicsLibrary.Get().justForGummies);
        StartCoroutine(MeshItemGet_Routine(meshObj, Player.instance.head));
    }

    public void NewItemGet_Player(OobletsItem itm, int variation = 0)
    {
        // Same sequence for an item, with the mesh variation chosen by variation.
        StartCoroutine(NewItemGet_Routine(itm, Player.instance.head, variation));
    }

    public void NewItemGet_NPC(OobletsItem itm, NPCController npc, int variationIfApplicable = 0)
    {
        // Uses the NPC's head as the follow target.
        StartCoroutine(NewItemGet_Routine(itm, npc.head, variation: variationIfApplicable));
    }
    public void NewItemGet_Ooblet(OobletsItem itm, OobletController ooblet)
    {
        // Uses the transform returned by the ooblet's FindTop as the follow target.
        StartCoroutine(NewItemGet_Routine(itm, ooblet.FindTop(), variation: 0));
    }

    /* 
     * Generator methods that are useful for quickly accessing useful things
     */

    /// <summary>
    /// Maximises a mesh to fit within a bounding space (max units).
    /// </summary>
    public void MaxBoundsMesh(GameObject mesh, float max)
    {
        // Scales uniformly so the world-space bounds diagonal becomes max; a diagonal of 2 with
        // max 0.5 sets scale 0.25. The bounds reflect the current scale, so the result is relative
        // to the scale at call time.
        Bounds b = mesh.GetComponent<MeshRenderer>().bounds;
        float mult = b.size.magnitude;
        mesh.transform.localScale = Vector3.one * (1f / mult) * max;
    }
    /// <summary>
    /// Eases towards one unit above the target each frame, closing about deltaTime × 10 of the gap,
    /// and ends once the mesh is destroyed.
    /// </summary>
    IEnumerator FollowCharacterHead(GameObject mesh, Transform target)
    {
        while (mesh != null)
        {
            mesh.transform.position = Vector3.Lerp(mesh.transform.position,
                                                    target.position + Vector3.up, Time.deltaTime * 10);
            yield return null;
        }
    }

    public GameObject DrawItemMesh(OobletsItem itm, int variation, bool allowSparkle = false)
    {
        GameObject meshObj = null;

        // The replacement texture path builds its own material copy; otherwise the bigger swatch
        // material is used.
        if (itm.useReplacementTexture)
        {
            meshObj = MakeMesh(itm.GetMesh(variation), itm.GetTexture());
        }
        else
        {
            meshObj = MakeMesh(itm.GetMesh(variation));
        }
        // The single & evaluates both sides, so PreciousOrRare runs even when allowSparkle is
        // false; sparkle is added only when both are true.
        if ((itm.PreciousOrRare() & allowSparkle))
        {
            StaticPickup.SparkleItem(meshObj, itm);
        }

        return meshObj;
    }

    /* 
      * Animations and events-related methods
      */

    IEnumerator MeshItemGet_Routine(GameObject msh, Transform target)
    {
        // The follow coroutine runs alongside this one and stops by itself when the mesh is
        // destroyed at the end.
        StartCoroutine(FollowCharacterHead(msh, target));
        // Sizing happens first so originalScale holds the head-sized scale that the tween grows
        // back to.
        MaxBoundsMesh(msh, NumberLibrary.Get().headItemScale);
        Vector3 originalScale = msh.transform.localScale;
        msh.AddComponent<SpinAThing>().speed = -120;
        msh.transform.position = target.position + Vector3.up;
        // Starts at 40% size and grows to full size over 0.25 s with an overshooting ease.
        msh.transform.localScale = originalScale * 0.4f;
        ITween<Vector3> scaleTween = msh.transform.ZKlocalScaleTo(originalScale, 0.25f).setEaseType(EaseType.BackOut);
        scaleTween.start();
        while (scaleTween.isRunning())
        {
            yield return null;
        }
        // Bounce clip index 2 plays, then after 0.6 s a poof spawns and the mesh shrinks to zero
        // over 0.15 s before it is destroyed.
        BounceObject(2, msh.transform);
        yield return new WaitForSeconds(0.6f);
        Instantiate(GraphicsLibrary.Get().getPoof, msh.transform.position, Quaternion.identity);
        scaleTween = msh.transform.ZKlocalScaleTo(Vector3.zero, 0.15f).setEaseType(EaseType.SineIn);
        scaleTween.start();
        while (scaleTween.isRunning())
        {
            yield return null;
        }
        Destroy(msh);
    }

    IEnumerator NewItemGet_Routine(OobletsItem itm, Transform target, int variation)
    {
        GameObject meshObj = DrawItemMesh(itm, variation);
        // Waits for the whole pickup sequence to finish before this routine ends.
        yield return StartCoroutine(MeshItemGet_Routine(meshObj, target));
    }


    /// <summary>
    /// One Animation is shared by every BounceObject call; Bounce ignores requests while it is
    /// still playing.
    /// </summary>
    Animation bouncer;
    public void BounceObject(int clip, Transform bouncethis)
    {
        // Created lazily from the library's bouncer prefab on first use and reused after that.
        if (bouncer == null)
        {
            bouncer = Instantiate(OobletLibrary.Get().rootBouncer).GetComponent<Animation>();
        }

        I().Bounce(OobletLibrary.Get().clips[clip], bouncer, bouncethis);
    }


    /// <summary>
    /// Transforms the eight corners of a box centred at center in tr's local space, rectangleSize.x
    /// wide, height tall and rectangleSize.y deep, into world space and grows an axis-aligned box
    /// around them, so the result covers the rotated box.
    /// </summary>
    public static Bounds GetRotatedBounds(Transform tr, Vector3 center, Vector2 rectangleSize, float height)
    {
        Bounds bounds;
        Matrix4x4 m = tr.localToWorldMatrix;
        // Starts as a zero-size box at the first corner, so only the corners define the final
        // extent.
        bounds = new Bounds(m.MultiplyPoint3x4(center + new Vector3(-rectangleSize.x, -height, -rectangleSize.y) * 0.5f), Vector3.zero);
        bounds.Encapsulate(m.MultiplyPoint3x4(center + new Vector3(rectangleSize.x, -height, -rectangleSize.y) * 0.5f));
        bounds.Encapsulate(m.MultiplyPoint3x4(center + new Vector3(rectangleSize.x, -height, rectangleSize.y) * 0.5f));
        bounds.Encapsulate(m.MultiplyPoint3x4(center + new Vector3(-rectangleSize.x, -height, rectangleSize.y) * 0.5f));
        bounds.Encapsulate(m.MultiplyPoint3x4(center + new Vector3(-rectangleSize.x, height, -rectangleSize.y) * 0.5f));
        bounds.Encapsulate(m.MultiplyPoint3x4(center + new Vector3(rectangleSize.x, height, -rectangleSize.y) * 0.5f));
        bounds.Encapsulate(m.MultiplyPoint3x4(center + new Vector3(rectangleSize.x, height, rectangleSize.y) * 0.5f));
        bounds.Encapsulate(m.MultiplyPoint3x4(center + new Vector3(-rectangleSize.x, height, rectangleSize.y) * 0.5f));
        return bounds;
    }


}
