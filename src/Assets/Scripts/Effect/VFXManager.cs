/*
 * Loads effect prefabs from Resources, instantiates them, makes sure they carry the requested
 * VFXBase type and registers each with a unique id. Update must be called with the frame delta. It
 * ticks every registered effect, and destroys and unregisters those whose state is Finished. It
 * also measures fps about once a second and moves m_countLimit up or down by one within its min
 * and max.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PelroTo;
using Object = UnityEngine.Object;


public class VFXManager : Singleton<VFXManager>
{
	/// <summary>
	/// Prepended with a "/" by LoadPrefab when its root flag is set.
	/// </summary>
	public const string Root = "VFX"; // Root path before each prefab path
	public const string SecondaryRoot = "Prefab"; // Root path after each prefab path

	public const string Empty_VFXEffectTraction = "Default/PlaceHolder/PlaceHolder_VFXEffectTraction"; //占位特效路径
	public const string Empty_VFXEffect = "Default/PlaceHolder/PlaceHolder_VFXEffect"; //占位特效路径
	public const string Empty_VFXMissile = "Default/PlaceHolder/PlaceHolder_VFXMissile"; // 占位弹道特效路径

	public const int DefaultMaxVFXNum_Min = 10; //建立的默认最大粒子数量（超过的就淘汰掉）
	public const int DefaultMaxVFXNum_Max = 16; //建立的最大粒子数量
	public const float DefaultFPSInterval = 1f; //帧率的检查频率
	public const int DefaultVFXPoolCullAbove = 4;

	int m_frameCount = 0;
	int m_countLimitMin = DefaultMaxVFXNum_Min;
	int m_countLimitMax = DefaultMaxVFXNum_Max;
	/// <summary>
	/// Starts midway: (10 + 16) / 2 = 13.
	/// </summary>
	int m_countLimit = (DefaultMaxVFXNum_Min + DefaultMaxVFXNum_Max) / 2;

	// Check fps to control vfx spawn num.
	float m_fpsCheckInterval = DefaultFPSInterval;
	float m_fps = 30;

	List<VFXBase> listVFX = new List<VFXBase>();


	/// <summary>
	/// A negative value falls back to 16. min and max are then swapped if needed: with min 10,
	/// setting 5 leaves min 5 and max 10. m_countLimit is not re-clamped until the next fps check.
	/// </summary>
	public int countLimitMax
	{
		get { return m_countLimitMax; }
		set
		{
			m_countLimitMax = value >= 0 ? value : DefaultMaxVFXNum_Max;
			int min = Math.Min(m_countLimitMin, m_countLimitMax);
			int max = Math.Max(m_countLimitMin, m_countLimitMax);
			m_countLimitMin = min;
			m_countLimitMax = max;
		}
	}

	// Load VFX prefab synchronously
	public T LoadVFXSync<T>(string prefabPath, bool needAddRootPath = true)
	where T : VFXBase
	{
		Transform prefab = LoadPrefab(prefabPath, needAddRootPath, typeof(T));

		if (prefab != null)
		{
			T vfx = Require<T>(Object.Instantiate(prefab.gameObject));
			if(vfx != null)
			{
				EnCache(vfx);
				return vfx;
			}
		}
		return null;
	}

	// 加载预制体
	Transform LoadPrefab(string prefabPath, bool withPathRoot = true, Type type = null)
	{
		if (withPathRoot)
			prefabPath = Root + "/" + prefabPath;
		// Resources.Load returns null for a missing path, and so does a loaded asset that is not a
		// GameObject, so both end as null.
		var prefab = UnityEngine.Resources.Load(prefabPath) as GameObject;
		return prefab == null ? null : prefab.transform;
	}

	// 通过帧数和耗时来计算出入的特效个数
	void LODUpdate(float deltaTime)
	{
		// Counts frames until the one-second window runs out. spendTime adds the overshoot.
		// Example: 28 frames with a remaining time of -0.02 gives spendTime 1.02 and about 27.5
		// fps, so the limit drops by one and is clamped to min and max.
		if (m_fpsCheckInterval > 0)
		{
			m_frameCount++;
			m_fpsCheckInterval -= deltaTime;

			if (m_fpsCheckInterval <= 0)
			{
				float spendTime = 1 - m_fpsCheckInterval;
				m_fps = m_frameCount / spendTime;
				m_fpsCheckInterval = VFXManager.DefaultFPSInterval;
				m_frameCount = 0;

				if (m_fps > 30)
				{
					m_countLimit ++;
				}
				else
				{
					m_countLimit --;
				}

				m_countLimit = Mathf.Clamp(m_countLimit, m_countLimitMin, m_countLimitMax);

			}
		}
	}

	// Tick all active VFX and unload the finished ones.
	public void Update(float deltaTime)
	{
		LODUpdate(deltaTime);

		// Null entries, which include destroyed objects under Unity's overloaded ==, are removed
		// and the index steps back. A finished effect is checked after its Tick, so one that
		// finishes during Tick is removed in the same frame. Unload removes it from the list, and
		// the i-- keeps the next entry from being skipped.
		for(int i = 0 ; i < listVFX.Count ; ++ i)
		{
			var vfx = listVFX[i];
			if (vfx != null)
			{
				vfx.Tick(deltaTime);
			}
			else
			{
				listVFX.RemoveAt(i);
				i --;
			}
			// Recycle if VFX that finished playing.
			if (vfx != null && vfx.state == VFXState.Finished)
			{
				Unload(vfx);
				i --;
			}
		}
	}

	/// <summary>
	/// Linear search that returns the first effect with this id, or null.
	/// </summary>
	public VFXBase Get(uint id)
	{
		for(int i = 0; i < listVFX.Count; i ++)
		{
			if (listVFX[i].id == id)
			{
				return listVFX[i];
			}
		}
		return null;
	}

	/// <summary>
	/// An existing T is returned as it is. Otherwise, when T is a subtype, any VFXBase components
	/// already present are destroyed. Unity runs Destroy at the end of the frame. A new T is added
	/// and initialised with OnSpawned and then CacheComponents.
	/// </summary>
	static T Require<T>(GameObject go) where T : VFXBase
	{
		T vfx = go.GetComponent<T>();
		if(vfx == null)
		{
			if (typeof(T) != typeof(VFXBase))
			{
				VFXBase[] components = go.GetComponents<VFXBase>();
				Array.ForEach(components, (o) => Object.Destroy(o));
			}

			vfx = go.AddComponent<T>();
			vfx.OnSpawned();
			vfx.CacheComponents();
		}
		return vfx;
	}

	/// <summary>
	/// 在指定位置播放特效
	/// </summary>
	/// <param name="prefabPath">特效路径</param>
	/// <param name="parent">特效挂载的父物体</param>
	/// <param name="position">特效的坐标</param>
	/// <param name="layer">特效的层</param>
	/// <param name="speedScale">速度的缩放值,默认为1</param>
	/// <param name="scaleSize">大小的缩放值,默认为1</param>
	/// <returns></returns>
	public uint PlayAt(string prefabPath, Transform parent, Vector3 position, int layer = 0, float speedScale = 1f, float scaleSize = 1)
	{
		// Returns 0 when loading fails, or the effect's id otherwise.
		uint vfxId = 0;

		// With one argument this call binds to the overload that has no optional parameter. The
		// path is therefore loaded as given, without the "VFX/" prefix.
		VFXEffect vfx = this.LoadVFXSync<VFXEffect>(prefabPath); //同步加载

		if (vfx != null)
		{
			vfxId = vfx.id;
			if (vfx.gameObject.layer != layer)
			{
				UnityUtils.SetLayerRecursively(vfx.transform, layer, true);
			}
			vfx.transform.SetParent(parent);
			UnityUtils.ResetLossyScale(vfx.transform);
			((RectTransform)vfx.transform).anchoredPosition3D = position;
			// Multiplies by the local x-scale left after ResetLossyScale.
			vfx.SetScaleSize(scaleSize * vfx.transform.localScale.x);
			vfx.SetSpeedScale(speedScale);
			vfx.Play(true, true, true);
		}

		return vfxId;
	}

	/// <summary>
	/// 同步加载并实例化特效
	/// </summary>
	/// <param name="prefabPath"></param>
	/// <returns></returns>
	public T LoadVFXSync<T>(string prefabPath)
	where T : VFXBase
	{
		// Loads the path exactly as given, without the "VFX/" root.
		Object prefab = Resources.Load(prefabPath);
		GameObject go = prefab != null ? Object.Instantiate(prefab) as GameObject : null;

		if(go != null)
		{
			T vfx = Require<T>(go);
			if(vfx != null)
			{
				EnCache(vfx);
				return vfx;
			}
		}
		return null;
	}

	/// <summary>
	/// If the id is already registered, the new effect calls ReGenInstId once before it is added.
	/// The regenerated id is not checked again.
	/// </summary>
	void EnCache(VFXBase vfx)
	{
		if (Get(vfx.id) != null )
		{
			vfx.ReGenInstId();
		}
		listVFX.Add(vfx);
	}

	/// <summary>
	/// Finishes and detaches the effect but neither removes nor destroys it. Update does that for
	/// entries whose state is Finished. Returns false when no effect has this id.
	/// </summary>
	public bool Unload(uint vfxId)
	{
		VFXBase vfx = Get(vfxId);
		if (vfx != null)
		{
			vfx.Finish(true);
			if (vfx.transform != null)
			{
				vfx.transform.parent = null;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Also accepts effects that were never registered, and destroys the GameObject in either case.
	/// </summary>
	public void Unload(VFXBase vfx)
	{
		if (vfx != null)
		{
			if (listVFX.Contains(vfx))
			{
				listVFX.Remove(vfx);
			}
			Object.Destroy(vfx.gameObject);
		}
	}
}
