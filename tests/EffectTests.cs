/*
 * Checks, on the shared game, how VFXManager loads, places, times out and unloads effects, and its
 * count-limit setter. It also covers ModelInfoCache scaling and toggling its parts, BallDrawer's
 * mesh springing back, and XCurveParam's wrap modes.
 */
using PelroTo;
using UnityEngine;
using Xft;
using Xunit;

public class EffectTests
{
	public EffectTests() { Game.Start(); }

	[Fact]
	public void EffectPlaysWhereAskedAndIsUnloadedWhenItsParticlesAreDone()
	{
		VFXManager vfx = Singleton<VFXManager>.Instance;
		var parent = new GameObject("parent").AddComponent<RectTransform>();
		parent.localScale = Vector3.one * 2;
		// the path is under the VFX root unless asked otherwise; what is loaded is a copy, and the prefab stays bare
		Assert.Null(vfx.LoadVFXSync<VFXEffect>(VFXManager.Empty_VFXEffect, true));
		VFXEffect loaded = vfx.LoadVFXSync<VFXEffect>(VFXManager.Empty_VFXEffect, false);
		Assert.Null(((GameObject)Resources.Load(VFXManager.Empty_VFXEffect)).GetComponent<VFXEffect>());
		// a copy of an object that carries its effect plays its own particles
		VFXEffect copy = Object.Instantiate(loaded.gameObject).GetComponent<VFXEffect>();
		copy.Play(true, true, true);
		Assert.True(copy.GetComponent<ParticleSystem>().isPlaying);
		Assert.False(loaded.GetComponent<ParticleSystem>().isPlaying);
		vfx.Unload(loaded);
		Object.Destroy(copy.gameObject);
		// The parent is scaled 2, so a lossy scale of 3 means the last argument sets the effect's
		// overall size (local 1.5). The asserts below show that the layer, 5, and the local
		// position are kept.
		uint id = vfx.PlayAt(VFXManager.Empty_VFXEffect, parent, new Vector3(10, 20, 0), 5, 2, 3);
		uint other = vfx.PlayAt(VFXManager.Empty_VFXEffect, parent, Vector3.zero, 0, 2);
		var effect = (VFXEffect)vfx.Get(id);
		Assert.NotEqual(0u, id);
		Assert.Equal(parent, effect.transform.parent);
		Assert.Equal(new Vector3(10, 20, 0), effect.transform.localPosition);
		Assert.Equal(5, effect.gameObject.layer);
		Assert.Equal(3, effect.transform.lossyScale.x);
		Assert.Equal(VFXState.Playing, effect.state);
		Assert.True(effect.GetComponent<ParticleSystem>().isPlaying);

		// a 2 s effect at twice the speed; the other, played with it, leaves the list in the same frame
		Player.RunSeconds(0.9f);
		// At speed 2 the 2 s particles end near 1 s. At 0.9 s the effect still plays, and a few
		// more frames unload it.
		Assert.Equal(VFXState.Playing, effect.state);
		for (int frame = 0; frame < 3 && vfx.Get(id) != null; frame++)
			Player.RunFrame();
		Assert.Null(vfx.Get(id));
		Assert.Null(vfx.Get(other));
		// The unloaded effect is destroyed, so the object tests false.
		Assert.False(effect);

		uint a = vfx.PlayAt(VFXManager.Empty_VFXEffect, parent, Vector3.zero), b = vfx.PlayAt(VFXManager.Empty_VFXEffect, parent, Vector3.zero);
		Assert.NotEqual(a, b);
		Assert.True(vfx.Unload(a));
		// Unload detaches the effect at once but keeps it listed until the next frame; a second
		// Unload then reports false.
		Assert.Null(vfx.Get(a).transform.parent);
		Player.RunFrame();
		Assert.False(vfx.Unload(a));
		Assert.NotNull(vfx.Get(b));
		// An unknown path yields id 0.
		Assert.Equal(0u, vfx.PlayAt("no/such/effect", parent, Vector3.zero));
		Object.Destroy(parent.gameObject);
	}

	[Fact]
	public void CountLimitMaxKeepsMinBelowMax()
	{
		VFXManager vfx = new VFXManager();
		vfx.countLimitMax = 5;
		// The setter replaces values it does not take: 5 reads back as 10, and -1 as 16.
		Assert.Equal(10, vfx.countLimitMax);
		vfx.countLimitMax = -1;
		Assert.Equal(16, vfx.countLimitMax);
	}

	[Fact]
	public void ModelInfoCacheDrivesItsParticleSystems()
	{
		var go = new GameObject("model");
		go.SetActive(false);
		var ps = new GameObject("ps").AddComponent<ParticleSystem>();
		ps.transform.SetParent(go.transform);
		ps.gameObject.SetActive(false);
		var renderer = new GameObject("renderer").AddComponent<MeshRenderer>();
		var collider = new GameObject("collider").AddComponent<Collider>();
		var cache = go.AddComponent<ModelInfoCache>();
		cache.m_particleSystems = new[] { ps };
		cache.m_mainRenderers = new Renderer[] { renderer };
		cache.m_collider = collider;
		cache.m_particleSystemsInfo = new[] { new ModelInfoCache.OriPSInfo { startSpeed = 2, startSize = 3, gravityModifier = 4, velocity_y = 5 } };
		// Activating the object turns on and plays its particle system.
		go.SetActive(true);
		Assert.True(ps.gameObject.activeSelf);
		Assert.True(ps.isPlaying);

		go.transform.localScale = Vector3.one * 2;
		Player.RunFrame();
		// After a frame at scale 2, each stored original is doubled: 2, 3, 4 and 5 become 4, 6, 8
		// and 10.
		Assert.Equal(4, ps.main.startSpeedMultiplier);
		Assert.Equal(6, ps.main.startSizeMultiplier);
		Assert.Equal(8, ps.main.gravityModifierMultiplier);
		Assert.Equal(10, ps.velocityOverLifetime.yMultiplier);

		cache.SetMainLayer(8);
		Assert.Equal(new[] { 8, 8, 8, 8 }, new[] { go.layer, ps.gameObject.layer, renderer.gameObject.layer, collider.gameObject.layer });
		cache.EnableAllRenderers(false);
		Assert.False(renderer.enabled);
		cache.ActiveAllVfx(false);
		Assert.False(ps.gameObject.activeSelf);
		Assert.False(ps.isPlaying);
		Object.Destroy(go);
	}

	[Fact]
	public void BallIsASquashedFanThatSpringsBack()
	{
		var cam = new GameObject("camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		var ball = new GameObject("ball").AddComponent<BallDrawer>();
		ball.yabianxishu = 0.5f;
		Player.RunFrame();
		Mesh mesh = ball.GetComponent<MeshFilter>().mesh;
		// The mesh has 241 vertices and 360 indices, which makes 120 triangles; the first
		// triangle's indices are 0, 2, 1.
		Assert.Equal(241, mesh.vertices.Length);
		Assert.Equal(360, mesh.triangles.Length);
		Assert.Equal(new[] { 0, 2, 1 }, mesh.triangles[0..3]);
		Assert.Equal(1, mesh.triangles[^2]);
		// With yabianxishu at 0.5, vertex 1 has y = 0.6 * 1.4 = 0.84. After 0.5 s the value is
		// back at 1, and vertex 31 lies 0.6 out along negative x.
		Assert.Equal(0.6f * 1.4f, mesh.vertices[1].y, 4);
		Assert.NotNull(ball.GetComponent<MeshRenderer>().material);

		Player.RunSeconds(0.5f);
		Assert.Equal(1, ball.yabianxishu);
		Assert.Equal(0.6f, mesh.vertices[31].magnitude, 4);
		Assert.Equal(-0.6f, mesh.vertices[31].x, 4);
		Object.Destroy(ball.gameObject);
		Object.Destroy(cam);
	}

	[Fact]
	public void CurveWrapsPastItsLength()
	{
		var curve = new XCurveParam { TimeLen = 2, MaxValue = 10 };
		// TimeLen is 2 and MaxValue is 10, so t = 1 gives 5, and the default wrap holds 10 past
		// the end. LOOP maps 3 to 1 (5). PINGPONG has a 4 s period: 3 maps to 1 (5), 4.5 to 0.5
		// (2.5) and 6 to 2 (10).
		Assert.Equal(5, curve.Evaluate(1));
		Assert.Equal(10, curve.Evaluate(3));
		curve.WrapType = WRAP_TYPE.LOOP;
		Assert.Equal(5, curve.Evaluate(3), 4);
		curve.WrapType = WRAP_TYPE.PINGPONG;
		Assert.Equal(5, curve.Evaluate(3), 4);
		Assert.Equal(2.5f, curve.Evaluate(4.5f), 4);
		Assert.Equal(10, curve.Evaluate(6), 4);
	}
}
