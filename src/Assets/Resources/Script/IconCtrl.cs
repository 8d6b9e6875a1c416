/*
 * Puts icon textures on UI objects and shares them through a fixed-size texture pool keyed by
 * texture name. LoadIcon looks for a texture in the pool, then in a downloaded asset bundle or
 * under Resources. It records the object in s_tran_list under that texture's name and assigns the
 * texture to the object's UITexture. If the bundle isn't downloaded yet, it attaches
 * DynamicLoadIcon, which calls LoadIcon again later. The pool consults CanRemoveIconTexture and
 * RemoveIconTexture, and both use s_tran_list so that textures on active objects stay loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IconCtrl : MonoBehaviour
{
	public static string TEXTURE_PATH = "texture/";

	/// <summary>
	/// Created on the first LoadIcon call with room for s_icon_pool_size textures; null until then.
	/// </summary>
	private static ObjectPool<string, Texture> s_texture_pool;

	private static int s_icon_pool_size = 70;

	private static List<BetterList<Transform>> s_free_list = new List<BetterList<Transform>>();

	/// <summary>
	/// Maps a texture name to the BetterList&lt;Transform&gt; of objects currently showing that
	/// texture.
	/// </summary>
	private static Hashtable s_tran_list = new Hashtable();

	/// <summary>
	/// Prefix added to the names of bundle-loaded textures, so they are keyed apart from Resources
	/// textures with the same name.
	/// </summary>
	public static string s_dyn_prefix = "dyn_";

	/// <summary>
	/// Shared slot that pool lookups fill by reference; LoadIcon resets it at the start of every
	/// call.
	/// </summary>
	private static Texture texture = null;

	private static Hashtable s_param = new Hashtable();

	public static void Init()
	{
		// Init only clears any previous state.
		IconCtrl.UnInit();
	}

	public static void UnInit()
	{
		foreach (DictionaryEntry dictionaryEntry in IconCtrl.s_tran_list)
		{
			BetterList<Transform> list = (BetterList<Transform>)dictionaryEntry.Value;
			IconCtrl.DelBetterList(list);
		}
		IconCtrl.s_tran_list.Clear();
		if (IconCtrl.s_texture_pool != null)
		{
			// Unloads each pooled texture before clearing the pool, so the assets leave memory and
			// not just the pool.
			using (Dictionary<string, Texture>.Enumerator enumerator2 = IconCtrl.s_texture_pool.GetObjectHash().GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					KeyValuePair<string, Texture> keyValuePair = enumerator2.Current;
					Resources.UnloadAsset(keyValuePair.Value);
				}
			}
			IconCtrl.s_texture_pool.Clear();
		}
	}

	public static bool LoadIcon(Transform obj, string sp_name, bool is_default = false)
	{
		if (IconCtrl.s_texture_pool == null)
		{
			IconCtrl.s_texture_pool = new ObjectPool<string, Texture>(IconCtrl.s_icon_pool_size);
			IconCtrl.s_texture_pool.HandleRemove = new ObjectPool<string, Texture>.HandleFunc(IconCtrl.RemoveIconTexture);
			IconCtrl.s_texture_pool.CanRemove = new ObjectPool<string, Texture>.MatchFunc(IconCtrl.CanRemoveIconTexture);
		}
		if (obj == null)
		{
			Debuger.LogError("[Load Icon obj null]: " + sp_name);
			return false;
		}
		BetterList<Transform> list = null;
		IconCtrl.texture = null;
		UITexture uITexture = obj.gameObject.GetComponent<UITexture>();
		if (uITexture == null)
		{
			uITexture = obj.gameObject.AddComponent<UITexture>();
		}
		bool flag = true;
		DynamicLoadIcon dynamicLoadIcon = obj.GetComponent<DynamicLoadIcon>();
		// Bundle textures are pooled under the prefixed name ("dyn_" + "sword" gives "dyn_sword"),
		// so the first lookup uses that key.
		if (!IconCtrl.s_texture_pool.GetObject(IconCtrl.GetDynTextureName(sp_name), ref IconCtrl.texture))
		{
			IconCtrl.s_param.Clear();
			IconCtrl.s_param.Add("sp_name", sp_name);
			// flag stays true when the name is a downloadable asset. False means the Resources
			// lookup below is used.
			bool flag2 = AssetUpdateManager.HasAssetKey(sp_name);
			if (flag2)
			{
				if (AssetUpdateManager.IsAssetDownloaded("dyn_resource_icon", sp_name + ".assetbundle", true, 10))
				{
					AssetBundle assetBundle = ResourceManager.LoadAssetBundleFormLocal("dyn_resource_icon", sp_name + ".assetbundle");
					if (dynamicLoadIcon != null && !is_default)
					{
						dynamicLoadIcon.StopSetIcon();
					}
					if (assetBundle == null)
					{
						BuglyAgent.ReportException("Asset Error", "IconCtl:" + sp_name + " is null", string.Empty);
						// A missing bundle file is reported and queued for download again. texture
						// stays null, so the call returns false.
						AssetUpdateManager.AssetReDownload("dyn_resource_icon", sp_name + ".assetbundle");
					}
					else
					{
						IconCtrl.texture = assetBundle.LoadAsset<Texture>(sp_name);
						if (IconCtrl.texture == null)
						{
							string text = "[LoadIcon]assetbundle error:" + sp_name;
							Debug.LogError(text);
							UDPSender.sendMessageOnlyDeviceid(text);
						}
						else
						{
							// Renaming the texture to the prefixed name makes it pooled and
							// tracked under that key once sp_name is taken from it below.
							IconCtrl.texture.name = IconCtrl.GetDynTextureName(sp_name);
						}
						// Unload(false) drops the bundle but keeps the texture already loaded from
						// it.
						assetBundle.Unload(false);
					}
				}
				else
				{
					if (dynamicLoadIcon == null)
					{
						dynamicLoadIcon = obj.gameObject.AddComponent<DynamicLoadIcon>();
					}
					// Not downloaded yet: the component checks again and retries. This call
					// returns false because texture is still null.
					dynamicLoadIcon.SetIcon(sp_name);
				}
			}
			else
			{
				flag = false;
				if (dynamicLoadIcon != null && !is_default)
				{
					dynamicLoadIcon.StopSetIcon();
				}
			}
		}
		if (!flag && !IconCtrl.s_texture_pool.GetObject(sp_name, ref IconCtrl.texture))
		{
			IconCtrl.texture = IconCtrl.LoadTexture(sp_name);
		}
		if (!flag && IconCtrl.texture == null)
		{
			Debuger.Log("[LoadIcon not exist]: " + sp_name);
		}
		if (IconCtrl.texture == null)
		{
			return false;
		}
		// From here on the texture's own name is the key, prefixed for bundle textures.
		sp_name = IconCtrl.texture.name;
		if (dynamicLoadIcon != null && !is_default)
		{
			dynamicLoadIcon.StopSetIcon();
		}
		// If the object already shows a tracked texture, there are two cases. A different texture
		// means the object is dropped from that texture's list, and the list is recycled once it
		// is empty. The same texture means nothing needs reassigning.
		if (uITexture == null)
		{
			uITexture = obj.gameObject.AddComponent<UITexture>();
		}
		else if (uITexture.mainTexture != null && IconCtrl.s_tran_list.ContainsKey(uITexture.mainTexture.name))
		{
			if (uITexture.mainTexture.name != sp_name)
			{
				list = (BetterList<Transform>)IconCtrl.s_tran_list[uITexture.mainTexture.name];
				if (list.Contains(obj))
				{
					list.Remove(obj);
					if (list.size == 0)
					{
						IconCtrl.s_tran_list.Remove(uITexture.mainTexture.name);
						IconCtrl.DelBetterList(list);
					}
				}
			}
			else
			{
				list = (BetterList<Transform>)IconCtrl.s_tran_list[sp_name];
				if (!list.Contains(obj))
				{
					list.Add(obj);
				}
				IconCtrl.s_texture_pool.GetObject(sp_name, ref IconCtrl.texture);
				// Returns early and leaves the current mainTexture in place.
				return true;
			}
		}
		uITexture.mainTexture = null;
		list = (BetterList<Transform>)IconCtrl.s_tran_list[sp_name];
		if (list != null)
		{
			if (!list.Contains(obj))
			{
				list.Add(obj);
			}
		}
		else
		{
			list = IconCtrl.GetBetterList();
			list.Add(obj);
			IconCtrl.s_tran_list.Add(sp_name, list);
		}
		// Adds the texture to the pool only when it is absent, so repeat loads don't create
		// duplicate entries.
		if (!IconCtrl.s_texture_pool.GetObject(sp_name, ref IconCtrl.texture))
		{
			IconCtrl.s_texture_pool.AddObject(sp_name, IconCtrl.texture);
		}
		// A UISprite on the object is replaced. Its depth, size and color are copied to the
		// texture before the sprite is destroyed.
		UISprite oneWidget = Util.GetOneWidget<UISprite>(obj);
		if (oneWidget != null)
		{
			uITexture.depth = oneWidget.depth;
			uITexture.width = oneWidget.width;
			uITexture.height = oneWidget.height;
			uITexture.color = oneWidget.color;
			UnityEngine.Object.DestroyImmediate(oneWidget);
		}
		uITexture.mainTexture = IconCtrl.texture;
		return true;
	}

	public static string GetDynTextureName(string sp_name)
	{
		return IconCtrl.s_dyn_prefix + sp_name;
	}

	public static void SetTexture(object tex)
	{
		IconCtrl.texture = (Texture)tex;
	}

	/// <summary>
	/// Loads from Resources under TEXTURE_PATH, such as "texture/" + name.
	/// </summary>
	public static Texture LoadTexture(string sp_name)
	{
		return (Texture)Resources.Load(IconCtrl.TEXTURE_PATH + sp_name, typeof(Texture));
	}

	/// <summary>
	/// Eviction check that walks the objects showing this texture. Destroyed entries are dropped.
	/// Inactive entries have their mainTexture cleared and are dropped. Any active entry blocks
	/// removal. For example, the list [active, inactive] returns false and leaves only the active
	/// object.
	/// </summary>
	private static bool CanRemoveIconTexture(string cur_key, Texture obj)
	{
		if (obj == null)
		{
			Debuger.LogError("error, remove obj is null");
			return false;
		}
		// These two keys are never evicted.
		if (cur_key == "1001-31" || cur_key == "1001-32")
		{
			return false;
		}
		BetterList<Transform> list = (BetterList<Transform>)IconCtrl.s_tran_list[obj.name];
		bool result = true;
		if (list != null)
		{
			for (int i = 0; i < list.size; i++)
			{
				if (list[i] == null)
				{
					list.RemoveAt(i);
					i--;
				}
				else if (list[i].gameObject.activeSelf)
				{
					result = false;
				}
				else
				{
					UITexture component = list[i].GetComponent<UITexture>();
					if (component != null)
					{
						component.mainTexture = null;
					}
					list.RemoveAt(i);
					i--;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Removal handler. When CanRemoveIconTexture allows it, this unloads the texture and recycles
	/// its list; otherwise it puts the texture back in the pool under the same key.
	/// </summary>
	private static void RemoveIconTexture(string cur_key, Texture obj)
	{
		if (obj == null)
		{
			return;
		}
		bool flag = IconCtrl.CanRemoveIconTexture(cur_key, obj);
		if (flag)
		{
			BetterList<Transform> list = (BetterList<Transform>)IconCtrl.s_tran_list[obj.name];
			if (list != null)
			{
				IconCtrl.s_tran_list.Remove(obj.name);
				IconCtrl.DelBetterList(list);
			}
			Resources.UnloadAsset(obj);
		}
		else
		{
			IconCtrl.s_texture_pool.AddObject(cur_key, obj);
		}
	}

	/// <summary>
	/// Reuses a cleared list from s_free_list when one exists; otherwise it allocates a new one.
	/// </summary>
	private static BetterList<Transform> GetBetterList()
	{
		BetterList<Transform> betterList = null;
		if (IconCtrl.s_free_list.Count > 0)
		{
			betterList = IconCtrl.s_free_list[0];
			IconCtrl.s_free_list.RemoveAt(0);
		}
		else
		{
			betterList = new BetterList<Transform>();
		}
		return betterList;
	}

	/// <summary>
	/// Lists are cleared before they go back, so a reused list starts empty.
	/// </summary>
	private static void DelBetterList(BetterList<Transform> list)
	{
		list.Clear();
		IconCtrl.s_free_list.Add(list);
	}
}
