/*
 * Caches a model's renderers, collider, particle systems and each system's original particle
 * values. It rescales particle speed, size and gravity whenever the object's world x-scale
 * changes, and checks this every Update while enabled. Two static settings, a LOD level and a
 * particle density, decide which systems ReflushSelfLOD activates and how many particles each may
 * hold. The component enables itself only when m_particleSystemsInfo has entries and otherwise
 * turns itself off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PelroTo
{
	/// <summary>
	/// ExecuteInEditMode makes Awake, OnEnable and Update run in the editor too, so scale tracking
	/// also happens while editing a scene.
	/// </summary>
	[ExecuteInEditMode]
	public class ModelInfoCache : MonoBehaviour
	{
		/// <summary>
		/// psIndex is an index into m_particleSystems. The remaining fields are the unscaled values
		/// that SetScale multiplies and the LOD threshold that ReflushSelfLOD compares against.
		/// </summary>
		[Serializable]
		public struct OriPSInfo
		{
			public int psIndex;
			public int lod;
			public float startSpeed; //粒子发射的速度  
			public float startSize; //粒子大小
			public float gravityModifier; //自身受重力系数  
			public int maxParticle; //粒子系统内最大粒子数量
			public float velocity_y; // 粒子Y方向速度
		}


		protected SortedList<int, Transform> m_subSlotsLut;
		/// <summary>
		/// On a non-restart rescale, only systems whose start lifetime is above this many seconds,
		/// and which are emitting and not stopped, are cleared.
		/// </summary>
		const float _MaxStartLifetimeToClear = 2;
		/// <summary>
		/// Shared by every instance and kept in the range 1 to 3 by the property.
		/// </summary>
		private static int _modelVfxLOD = 2;
		static float m_particleDensity = 1f;
		static int m_maxParticles = 0;
		public Renderer[] m_mainRenderers;
		public Renderer[] m_otherRenderers;
		public ParticleSystem[] m_particleSystems;
		public OriPSInfo[] m_particleSystemsInfo;
		public Transform[] m_subSlots;
		public Collider m_collider;
		public Animation m_animation;
		/// <summary>
		/// Starts at 0, so the first ReflushSelfLOD call with any level from 1 to 3 applies the
		/// settings even without force.
		/// </summary>
		protected int m_curLod;

		/// <summary>
		/// The world x-scale last applied to the particle systems. UpdateScale compares the current
		/// scale against it.
		/// </summary>
		protected float m_curScale = 1;
		protected Transform m_transform;

		/// <summary>
		/// Kept between 0 and 1. Setting it changes no particle system directly; ReflushSelfLOD
		/// reads it the next time it recomputes.
		/// </summary>
		public static float particleDensity
		{
			get { return m_particleDensity; }
			set
			{
				float newDensity = Mathf.Clamp01(value);
				if (newDensity != m_particleDensity)
				{
					m_particleDensity = newDensity;
				}
			}
		}

		/// <summary>
		/// Clamped to 1 to 3, so setting it to 5 stores 3. Instances apply the new level only when
		/// ReflushSelfLOD runs.
		/// </summary>
		public static int modelVfxLOD
		{
			get { return _modelVfxLOD; }
			set
			{
				int newModelVfxLOD = Mathf.Clamp(value, 1, 3);
				if (newModelVfxLOD != _modelVfxLOD)
				{
					_modelVfxLOD = newModelVfxLOD;
				}
			}
		}

		/// <summary>
		/// Calls ReflushSelfLOD on a cache with the given force flag and skips null entries.
		/// </summary>
		static Action<bool, ModelInfoCache> _ModelsWithVFX_It = (force, c) =>
		{
			if(c != null)
				c.ReflushSelfLOD(force);
		};

		/// <summary>
		/// Uses only the x component of the world scale, so a non-uniform scale of (2, 1, 1) counts
		/// as 2.
		/// </summary>
		public float curScale
		{
			get {
				return m_transform.lossyScale.x;
			}
		}

		/// <summary>
		/// Hides Component.transform with the reference cached in Awake. It is null until Awake
		/// runs.
		/// </summary>
		public Transform transform
		{
			get { return m_transform; }
		}

		void Awake()
		{
			m_transform = base.transform;
			ActiveAllVfx(true);
		}

		/// <summary>
		/// Skips null entries. Passing false pauses each system instead of stopping it, so the live
		/// particles stay in place.
		/// </summary>
		public void ActiveAllVfx(bool active)
		{
			if (m_particleSystems == null)
				return;
			for (int i = 0; i < m_particleSystems.Length; i++)
			{
				if (m_particleSystems[i] != null)
				{
					m_particleSystems[i].gameObject.SetActive(active);
					if (active)
					{
						m_particleSystems[i].Play();
					}
					else
						m_particleSystems[i].Pause();
				}
			}
		}

		// 播放时
		internal void OnSpawned()
		{
			// Without force, particles are rescaled and cleared only if the scale changed since
			// the last call. The component is then re-enabled so Update keeps tracking the scale.
			OriPSInfo[] psInfo = m_particleSystemsInfo;
			UpdateScale(force: false, restart: true);

			// 如果包含特效, 则开启enable update， 使之自动更新特效的大小
			if (psInfo != null && psInfo.Length > 0 && !enabled)
				enabled = true;
		}

		// 回收时
		internal void OnDespawned()
		{
			// Turns back on any renderers switched off with EnableAllRenderers(false).
			EnableAllRenderers(true);
		}

		void OnDestroy()
		{
		}

		/// <summary>
		/// Sets the layer for all renderers.
		/// </summary>
		/// <param name="layer">Layer.</param>
		public void SetRenderersLayer(int layer)
		{
			// Sets the layer on this object and on the object of every cached renderer and
			// particle system, but not on the collider. SetMainLayer covers the collider.
			gameObject.layer = layer;

			if (m_mainRenderers != null && m_mainRenderers.Length > 0)
			{
				for (int i = 0; i < m_mainRenderers.Length; i++)
					m_mainRenderers[i].gameObject.layer = layer;
			}

			if (m_otherRenderers != null && m_otherRenderers.Length > 0)
			{
				for (int i = 0; i < m_otherRenderers.Length; i++)
					m_otherRenderers[i].gameObject.layer = layer;
			}

			if (m_particleSystems != null && m_particleSystems.Length > 0)
			{
				for (int i = 0; i < m_particleSystems.Length; i++)
					m_particleSystems[i].gameObject.layer = layer;
			}
		}

		/// <summary>
		/// Enables all renderers.
		/// </summary>
		/// <param name="enable">Enable.</param>
		public void EnableAllRenderers(bool enable = true)
		{
			if (m_mainRenderers != null && m_mainRenderers.Length > 0)
			{
				for (int i = 0; i < m_mainRenderers.Length; i++)
				{
					m_mainRenderers[i].enabled = enable;
				}
			}

			if (m_otherRenderers != null && m_otherRenderers.Length > 0)
			{
				for (int i = 0; i < m_otherRenderers.Length; i++)
					m_otherRenderers[i].enabled = enable;
			}
		}

		/// <summary>
		/// Sets the main layer. The main layer refers to the layer of the collider
		/// and the game object to which this behaviour is attached.
		/// </summary>
		/// <param name="layer">Layer.</param>
		public void SetMainLayer(int layer)
		{
			gameObject.layer = layer;

			if (m_collider != null)
				m_collider.gameObject.layer = layer;

			SetRenderersLayer(layer);
		}

		/// <summary>
		/// Gets the main layer. The main layer refers to the layer of the collider
		/// and the game object to which this behaviour is attached.
		/// </summary>
		/// <returns>The main layer.</returns>
		public int GetMainLayer()
		{
			return gameObject.layer;
		}

		public void Reset()
		{
			// Unity also calls this message in the editor when the component is added or reset.
			// Force makes SetScale run even when the scale is unchanged, and restart clears
			// existing particles.
			UpdateScale(true, true);
		}

		/// <summary>
		/// Applies the scale only when it differs from the last applied value by more than 0.0001.
		/// Going from 1 to 1.00005 does nothing, while going from 1 to 1.5 rescales. It returns
		/// true whenever particle info exists, even if nothing changed. With no info it disables
		/// the component so Update stops.
		/// </summary>
		bool UpdateScale(bool force = false, bool restart = false)
		{
			if (m_particleSystemsInfo != null && m_particleSystemsInfo.Length > 0)
			{
				float curScale = this.curScale;
				if (force || Mathf.Abs(m_curScale - curScale) > 0.0001f)
				{
					m_curScale = curScale;
					SetScale(m_curScale, restart);
				}
				return true;
			}
			else
				enabled = false;
			return false;
		}

		// 设置特效缩放值，缩放粒子的速度、大小和重力
		bool SetScale(float scaleFactor, bool restart = false)
		{
			// Each value is the stored original times scaleFactor, so repeated calls don't
			// compound. A startSize of 0.5 at scale 2 always becomes 1.0. Null systems and
			// inactive objects are skipped.
			if (m_particleSystemsInfo != null && m_particleSystemsInfo.Length > 0)
			{
				for (int i = 0; i < m_particleSystemsInfo.Length; i++)
				{
					var ps = m_particleSystems[m_particleSystemsInfo[i].psIndex];
					if (ps != null && ps.gameObject.activeSelf)
					{
						ParticleSystem.VelocityOverLifetimeModule velocityOverLifetime = ps.velocityOverLifetime;
						velocityOverLifetime.yMultiplier = m_particleSystemsInfo[i].velocity_y * scaleFactor;
						ParticleSystem.MainModule mainModule = ps.main;
						mainModule.startSpeedMultiplier = m_particleSystemsInfo[i].startSpeed * scaleFactor;
						
						// Example: an original startSpeed of 1 at scale 0.001 would give 0.001 and
						// is raised to 0.01. Originals below 0.01, including 0, are left as
						// scaled.
						if(m_particleSystemsInfo[i].startSpeed >= 0.01f) // 起始值至少为0.01
							mainModule.startSpeedMultiplier = Math.Max(mainModule.startSpeedMultiplier, 0.01f);
						
						mainModule.startSizeMultiplier = m_particleSystemsInfo[i].startSize * scaleFactor;
						mainModule.gravityModifierMultiplier = m_particleSystemsInfo[i].gravityModifier * scaleFactor;
						// Restart clears this system and its children. Otherwise only long-lived,
						// emitting, running systems clear themselves, without their children.
						if (restart)
						{
							ps.Clear(true);
						}
						else if (mainModule.startLifetimeMultiplier > _MaxStartLifetimeToClear && ps.enableEmission && !ps.isStopped)
						{
							ps.Clear(false);
						}
					}
				}
				// Whenever particle info exists, any call here turns the component on, which also
				// starts per-frame scale checks.
				if (!enabled)
					enabled = true;
			}
			else
				enabled = false;
			return enabled;
		}

		/// <summary>
		/// Enabling the component, as OnSpawned and SetScale do, checks the scale immediately
		/// instead of waiting for the next Update.
		/// </summary>
		void OnEnable()
		{
			UpdateScale(false, false);
		}

		/// <summary>
		/// Example: density 0.5 and max 50 give 25. Density 0 gives 1, and density 1 gives 50. A
		/// max of 1 or less, including 0, is returned as it is.
		/// </summary>
		int FixMaxParticle(float density, int maxParticles)
		{
			if (maxParticles > 1) // 大于1则表示取概率
			{
				return Mathf.Clamp((int)(density * maxParticles), 1, maxParticles);
			}
			else
				return maxParticles; // 小于等于1则直接返回
		}

		// 刷新LOD
		int ReflushSelfLOD(bool force = false)
		{
			// Recomputes only when forced or when the global LOD differs from m_curLod. Otherwise
			// it returns 0 and changes nothing. A system stays active when the current LOD is at
			// least its lod. At LOD 2, systems with lod 1 or 2 are shown and lod 3 is hidden.
			int particleNum = 0; // 预计粒子数量
			if (m_particleSystems != null && m_particleSystems.Length > 0)
			{
				if (force || m_curLod != _modelVfxLOD)
				{
					m_curLod = _modelVfxLOD;
					OriPSInfo[] psInfo = m_particleSystemsInfo;
					if (psInfo != null && psInfo.Length > 0)
					{
						for (int i = 0; i < psInfo.Length; i++)
						{
							ParticleSystem ps = m_particleSystems[psInfo[i].psIndex];
							if (ps == null)
								continue;
							if (m_curLod >= psInfo[i].lod)
							{
								ps.gameObject.SetActive(true);
								// Uses the current static density, so a density change reaches
								// systems only through a forced refresh or a LOD change.
								ps.maxParticles = FixMaxParticle(m_particleDensity, psInfo[i].maxParticle);
								particleNum += ps.maxParticles; // 记录粒子数量
							}
							else
							{
								ps.gameObject.SetActive(false);
							}
						}
					}
				}
			}
			return particleNum;
		}

		/// <summary>
		/// Per-frame check so particles follow changes to the scale of this object or its parents.
		/// </summary>
		void Update()
		{
			UpdateScale(false, false);
		}
	}
}
