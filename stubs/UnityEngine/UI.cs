// Stand-in for Unity's UI (UnityEngine.UI) and event system (UnityEngine.EventSystems): graphics,
// buttons, the canvas scaler, and taps raycast to the topmost graphic under a screen point.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour
	{
		public bool raycastTarget = true;
		public Color color = Color.white;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		public virtual void SetMaterialDirty() { }
		public virtual void SetVerticesDirty() { }
		protected virtual void OnPopulateMesh(VertexHelper vh) { }
		protected virtual void Start() { }

		internal bool Contains(Vector2 point)
		{
			RectTransform rt = rectTransform;
			Vector2 half = Vector2.Scale(rt.size, rt.lossyScale) * 0.5f, d = point - (Vector2)rt.position;
			return Math.Abs(d.x) <= half.x && Math.Abs(d.y) <= half.y;
		}
	}

	public class Image : Graphic
	{
		public Sprite overrideSprite;
	}

	public class Text : Graphic
	{
		public string text;
	}

	public class VertexHelper
	{
		public void Clear() { }
	}

	public class Button : MonoBehaviour
	{
		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			event Action listeners;
			public void AddListener(Action call) { listeners += call; }
			public void Invoke() { listeners?.Invoke(); }
		}

		// listeners added at run time are not copied
		internal override Component Clone()
		{
			var copy = (Button)base.Clone();
			copy.onClick = new ButtonClickedEvent();
			return copy;
		}
	}

	public class GraphicRaycaster : Behaviour { }

	// sizes its canvas to the screen: centred on it, scaled so the canvas is referenceResolution
	// wide (matchWidthOrHeight 0) or high (1)
	public class CanvasScaler : MonoBehaviour
	{
		public enum ScaleMode { ScaleWithScreenSize = 1 }
		public ScaleMode uiScaleMode;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float matchWidthOrHeight;

		void Update()
		{
			double w = Math.Log2(Screen.width / referenceResolution.x), h = Math.Log2(Screen.height / referenceResolution.y);
			float scale = (float)Math.Pow(2, w + (h - w) * matchWidthOrHeight);
			var rt = (RectTransform)transform;
			rt.localScale = new Vector3(scale, scale, scale);
			rt.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
			rt.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class PointerEventData
	{
		public Vector2 position, pressPosition;
		public PointerEventData(EventSystem eventSystem) { }
	}

	public class StandaloneInputModule : Behaviour { }

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; private set; }

		void OnEnable() { current = this; }

		public bool IsPointerOverGameObject()
		{
			var hits = new List<RaycastResult>();
			RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, hits);
			return hits.Count > 0;
		}

		// the raycast targets under the point on every canvas, topmost (drawn last) first
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			var hits = new List<RaycastResult>();
			foreach (GraphicRaycaster r in FindObjectsOfType(typeof(GraphicRaycaster)))
				Collect(r.transform, eventData.position, hits);
			hits.Reverse();
			raycastResults.AddRange(hits);
		}

		static void Collect(Transform t, Vector2 point, List<RaycastResult> hits)
		{
			if (!t.gameObject.activeSelf)
				return;
			Graphic g = t.GetComponent<Graphic>();
			if (g && g.enabled && g.raycastTarget && g.Contains(point))
				hits.Add(new RaycastResult { gameObject = t.gameObject });
			foreach (Transform child in t.children)
				Collect(child, point, hits);
		}

		// a touch pressed and released at one screen point: clicks the Button on the topmost graphic
		// there, or on its nearest parent that has one
		public void Tap(Vector2 position)
		{
			Input.mousePosition = position;
			var hits = new List<RaycastResult>();
			RaycastAll(new PointerEventData(this) { position = position }, hits);
			for (Transform t = hits.Count > 0 ? hits[0].gameObject.transform : null; !(t is null); t = t.parent)
			{
				Button b = t.GetComponent<Button>();
				if (b && b.enabled)
				{
					if (b.interactable)
						b.onClick.Invoke();
					return;
				}
			}
		}
	}
}
