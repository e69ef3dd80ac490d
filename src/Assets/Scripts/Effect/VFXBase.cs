/*
 * An effect moves from None to Playing when VFXEffect.Play starts its particle systems, and Tick
 * turns it Finished once every cached system has stopped; Finish can also end it early. Each
 * instance takes its id from a counter shared by every VFXBase.
 */
using UnityEngine;

namespace PelroTo
{
	public enum VFXState
	{
		None,
		Playing,
		Finished,
	}

	/**
	 * 特效基类：播放其下的粒子系统，全部播完即为Finished，由VFXManager卸载
	 * */
	public class VFXBase : MonoBehaviour
	{
		/// <summary>
		/// Shared by all effects; the pre-increment means the first id handed out is 1.
		/// </summary>
		private static uint lastId;

		public uint id { get; private set; }
		public VFXState state { get; protected set; }
		protected ParticleSystem[] particleSystems;

		public VFXBase()
		{
			ReGenInstId();
		}

		// 重新分配实例Id（复制出的特效与原件同Id时使用）
		public void ReGenInstId()
		{
			id = ++lastId;
		}

		void Awake()
		{
			CacheComponents();
		}

		public virtual void OnSpawned()
		{
			state = VFXState.None;
		}

		public virtual void CacheComponents()
		{
			// The true argument includes systems on inactive children, so hidden ones also count
			// toward Finished.
			particleSystems = GetComponentsInChildren<ParticleSystem>(true);
		}

		public virtual void Tick(float deltaTime)
		{
			if (state != VFXState.Playing)
				return;
			// With no cached systems the loop is empty, and the first Playing tick finishes at
			// once.
			for (int i = 0; i < particleSystems.Length; i++)
			{
				if (!particleSystems[i].isStopped)
					return;
			}
			Finish(false);
		}

		// 结束，immediate为true时立即隐藏
		public virtual void Finish(bool immediate)
		{
			state = VFXState.Finished;
			if (immediate)
				gameObject.SetActive(false);
		}
	}

	public class VFXEffect : VFXBase
	{
		public void SetScaleSize(float scaleSize)
		{
			transform.localScale = Vector3.one * scaleSize;
		}

		public void SetSpeedScale(float speedScale)
		{
			for (int i = 0; i < particleSystems.Length; i++)
			{
				ParticleSystem.MainModule main = particleSystems[i].main;
				main.simulationSpeed = speedScale;
			}
		}

		// activate：激活物体；clear：清掉旧粒子；withChildren：连同子节点的粒子系统
		public void Play(bool activate, bool clear, bool withChildren)
		{
			if (activate)
				gameObject.SetActive(true);
			ParticleSystem[] list = withChildren ? particleSystems : GetComponents<ParticleSystem>();
			for (int i = 0; i < list.Length; i++)
			{
				if (clear)
					list[i].Clear();
				list[i].Play();
			}
			state = VFXState.Playing;
		}
	}
}
