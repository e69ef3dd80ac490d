/*
 * Animates box icons flying from a screen position to a fixed target point chosen by box type.
 * AddFly converts the screen position to coordinates centred on the panel, takes a pooled or newly
 * cloned item and queues it. Tick eases each queued item towards its target every frame. On
 * arrival the item is hidden and returned to the cache, where only a later fly of the same box
 * type can reuse it. OnUIResLoaded must run before AddFly, because cloning uses the Item template
 * it stores.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemFlyPanel : UI.UIScene
{
	public override string PrefabPath
	{
		get { return "UI/Panel/Common/ItemFlyPanel"; }
	}

	public override UI.SceneGroup Group
	{
		get { return UI.SceneGroup.MAIN; }
	}

	protected override void OnUIResLoaded()
	{
		itemClone = rootTransform.Find("Item").gameObject;
	}

	public void AddFly(int boxType, int num, Vector2 oldPos)
	{
		// Scales screen pixels to UI units, then moves the origin to the panel centre; e.g. with a
		// ratio of 1 and fullScreenSize (750, 1334), the point (375, 667) becomes (0, 0).
		oldPos *= Singleton<UI.UIManager>.Instance.ratioWithScreen;
		oldPos -= Singleton<UI.UIManager>.Instance.fullScreenSize * 0.5f;
		var item = GetFlyItem(boxType);
		item.trans.localPosition = oldPos;
		item.trans.gameObject.SetActive(true);
		item.txtNum.text = string.Empty;
		item.boxType = boxType;
		item.num = num;
		item.pos = oldPos;
		item.targetPos = GetTargetPos(boxType);
		listFlyItem.Add(item);
	}

	/// <summary>
	/// A cached item is reused only when its boxType matches, so its sprite is already right;
	/// otherwise the template is cloned and the sprite is loaded from ActorImg/Box plus the type
	/// number.
	/// </summary>
	private FlyItem GetFlyItem(int boxType)
	{
		FlyItem item = null;
		for (int i = 0; i < listFlyItemCache.Count; i++)
		{
			if (listFlyItemCache[i].boxType == boxType)
			{
				item = listFlyItemCache[i];
				listFlyItemCache.RemoveAt(i);
				break;
			}
		}
		if (item == null)
		{
			var trans = Instantiate(itemClone).transform;
			trans.SetParent(rootTransform);
			trans.localScale = Vector3.one;
			item = new FlyItem(trans);
			item.img.overrideSprite = Resources.Load("ActorImg/Box" + boxType, typeof(Sprite)) as Sprite;
		}
		return item;
	}

	private Vector2 GetTargetPos(int boxType)
	{
		// Targets are measured from the panel centre: types 1 and 2 go near the top-right, e.g.
		// (305, 637) on a 750x1334 screen; all others go 50 in from the right and 140 above the
		// bottom edge, e.g. (325, -527).
		var result = Singleton<UI.UIManager>.Instance.fullScreenSize * 0.5f;
		switch (boxType)
		{
			case 1:
			case 2:
				result.x -= 70;
				result.y -= 30;
				break;
			default:
				result.x -= 50;
				result.y = -result.y + 140;
				break;
		}
		return result;
	}

	public override void Tick(float delta)
	{
		for (int i = 0; i < listFlyItem.Count; i++)
		{
			var item = listFlyItem[i];
			// At most one arrived item is recycled per Tick, because removing it shifts the list;
			// the break also leaves the remaining items unmoved for that frame.
			if (item.pos == item.targetPos)
			{
				listFlyItem.Remove(item);
				item.trans.gameObject.SetActive(false);
				listFlyItemCache.Add(item);
				break;
			}
			// Each tick covers 15% of the remaining distance, and the item snaps to the target
			// once within 1 unit, so the exact equality test above can pass on the next tick.
			if (Vector2.Distance(item.pos, item.targetPos) > 1)
			{
				item.pos = Vector2.Lerp(item.pos, item.targetPos, 0.15f);
			}
			else
			{
				item.pos = item.targetPos;
			}
			item.trans.localPosition = item.pos;
		}
	}

	#region private class FlyItem
	private class FlyItem
	{
		public FlyItem(Transform itemClone)
		{
			trans = itemClone;
			img = trans.GetComponent<Image>();
			txtNum = trans.Find("TxtInfo").GetComponent<Text>();
		}
		public int boxType;
		public int num;
		public Vector2 pos;
		public Vector2 targetPos;
		public Transform trans;
		public Image img;
		public Text txtNum;
	}
	private List<FlyItem> listFlyItem = new List<FlyItem>();
	private List<FlyItem> listFlyItemCache = new List<FlyItem>();
	#endregion
	private GameObject itemClone;
}
