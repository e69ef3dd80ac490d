/*
 * Rotates a vector about the z axis, keeping z as it is.
 */
using System;
using UnityEngine;

public static class MathUtil
{
	// 向量绕z轴旋转degrees度（逆时针为正）
	public static Vector3 RotateRound(Vector3 v, float degrees)
	{
		double rad = degrees * Math.PI / 180;
		float cos = (float)Math.Cos(rad);
		float sin = (float)Math.Sin(rad);
		// E.g. (1,0,z) rotated by 90 gives about (0,1,z).
		return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
	}
}
