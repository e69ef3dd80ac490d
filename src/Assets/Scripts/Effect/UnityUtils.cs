/*
 * Subtree layer setting and world-scale reset for transforms.
 */
using UnityEngine;

public static class UnityUtils
{
	// 设置所有子节点的层，includeSelf为true时连同自己
	public static void SetLayerRecursively(Transform trans, int layer, bool includeSelf)
	{
		if (includeSelf)
			trans.gameObject.layer = layer;
		// Children always get the layer, because the recursion passes true; includeSelf only
		// concerns the starting node.
		for (int i = 0; i < trans.childCount; i++)
			SetLayerRecursively(trans.GetChild(i), layer, true);
	}

	// 重设本地缩放，使世界缩放为1
	public static void ResetLossyScale(Transform trans)
	{
		// With local scale one, lossyScale is the parents' combined scale, so its inverse cancels
		// it.
		trans.localScale = Vector3.one;
		Vector3 s = trans.lossyScale;
		trans.localScale = new Vector3(1 / s.x, 1 / s.y, 1 / s.z);
	}
}
