/*
 * Builds a UI root that is kept across scene loads: a camera that renders only the UI layer and
 * clears depth only, and a screen-space canvas scaled from a 750×1334 reference, with one child
 * root per SceneGroup. Screens are UIScene subclasses opened by type. FindOrOpenScene either
 * brings an open instance to the front, or creates the component, parents it under its group's
 * root, registers it with a new id and instantiates its prefab from Resources. Tick forwards the
 * frame delta to the open scenes and records the screen size once the canvas width settles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
	/*
	 * UI场景总的管理器
	 */ 
	public class UIManager : Singleton<UIManager>
	{
		/// <summary>
		/// Reference resolution; with matchWidthOrHeight 0 the scaler fits width, so the canvas
		/// width settles at 750.
		/// </summary>
		private static readonly Vector2 DEF_UI_SIZE = new Vector2 (750, 1334);
		/* 自动给UIScene生成Id */
		private static int soleSceneId = 0;

		/* 用于屏蔽UI射线检测的Layer */
		private static int uiLayer = LayerMask.NameToLayer ("UI");

		/* 各个UI场景分组的根节点 */
		private Transform[] arrSceneGroupRoot;
		
		/* 当前打开的所有UI场景 */
		private List<UIScene> listOpenedScene = new List<UIScene> ();

		private RectTransform rootTrans;
		/// <summary>
		/// Set once Tick sees the width settle; fullScreenSize and ratioWithScreen are not updated
		/// after that.
		/// </summary>
		private bool hasSetSizeDelta = false;

		public Vector2 fullScreenSize { get; private set; }

		public float ratioWithScreen { get; private set; }
		/**创建整个UI框架，包括一些必要的组件
		 * 层级关系：
		 * UICamera
		 * Canvas(ScreenSpace--Camera)
		 * 		|--CanvasScaler
		 * 		|--RectTransform(750*1334)
		 *				|-SceneGroup.1
		 *				|-SceneGroup.2
		 *				|-(...) 
		 *				|-SceneGroup.FIRST
		 * */
		public UIManager()
		{
			CreateUIRootStructure ();
		}

		private void CreateUIRootStructure()
		{
			GameObject rootGameObject = new GameObject ("[UICamera]");
			rootGameObject.layer = uiLayer;
			GameObject.DontDestroyOnLoad (rootGameObject);
			Camera cam = rootGameObject.AddComponent<Camera> ();
			cam.cullingMask = 1 << uiLayer;//指定Camera只会渲染名为UI的Layer
			cam.clearFlags = CameraClearFlags.Depth;//只清除深度

			rootGameObject = new GameObject ("[UIRoot]");
			rootGameObject.layer = uiLayer;
			GameObject.DontDestroyOnLoad (rootGameObject);
			
			//创建EventSystem
			rootGameObject.AddComponent<EventSystem> ();
			rootGameObject.AddComponent<StandaloneInputModule> ();

			//创建Canvas
			Canvas canvas = rootGameObject.AddComponent<Canvas> ();
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = cam;
			
			//GraphicRaycaster才会检测UI的点击
			rootGameObject.AddComponent<GraphicRaycaster>();
			
			//根据屏幕宽高比改变UI缩放
			CanvasScaler scaler = rootGameObject.AddComponent<CanvasScaler> ();
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			scaler.referenceResolution = DEF_UI_SIZE;
			scaler.matchWidthOrHeight = 0;
			rootTrans = rootGameObject.transform as RectTransform;

			// Seven roots, indexed by SceneGroup's integer value, so every Group a scene returns
			// must cast to 0 through 6. Later siblings draw over earlier ones, so higher groups
			// appear on top.
			int len = 7;
			arrSceneGroupRoot = new Transform[len];
			for(int i=0; i<len; ++i)
			{
				rootGameObject = new GameObject (((SceneGroup)i).ToString ());
				rootGameObject.layer = uiLayer;
				//设置新分组的RectTransform
				RectTransform rt = rootGameObject.AddComponent<RectTransform>();
				rt.SetParent(rootTrans);
				rt.localPosition = Vector3.zero;
				rt.localScale = Vector3.one;
				rt.anchorMin = Vector2.zero;
				rt.anchorMax = Vector2.one;
				rt.sizeDelta = Vector2.zero;
				rt.anchoredPosition3D = Vector3.zero;
				rt.offsetMax = rt.offsetMin = Vector2.zero;
				arrSceneGroupRoot[i] = rootGameObject.transform;
			}
		}

		public void Tick(float delta)
		{

			if(!hasSetSizeDelta && rootTrans != null)
			{
				// Waits until the scaler has given the root a width within 0.1 of 750. On a
				// 1080-pixel-wide screen ratioWithScreen becomes 750/1080, about 0.694 UI units
				// per pixel.
				if(Mathf.Abs(rootTrans.sizeDelta.x - DEF_UI_SIZE.x) < 0.1f)
				{
					hasSetSizeDelta = true;
					fullScreenSize = rootTrans.sizeDelta;//确定的分辨率
					ratioWithScreen = DEF_UI_SIZE.x / Screen.width;
				}
			}

			for (int i = 0; i < listOpenedScene.Count; ++i)
			{
				listOpenedScene[i].Tick(delta);
			}
		}

		/**检测当前UI触点是否在UI上**/
		public bool isPointerOverUI
		{
			get {return EventSystem.current.IsPointerOverGameObject ();}
		}
		private PointerEventData eventData;
		private List<RaycastResult> list;
		/**
		 * 返回某屏幕位置下射线检测到的UI数量
		 * */
		public int GetOverUICount(Vector2 pos)
		{
			// Depends on GetOverUITargets filling the shared list.
			GetOverUITargets (pos);
			return list.Count;
		}
		
		public List<RaycastResult> GetOverUITargets(Vector2 pos)
		{
			// One PointerEventData and one result list are reused, so the returned list is
			// overwritten by the next call; copy it to keep it.
			if (eventData == null)
				eventData = new PointerEventData (EventSystem.current);
			
			eventData.pressPosition = pos;
			eventData.position = pos;
			
			if (list == null)
				list = new List<RaycastResult> ();
			list.Clear ();
			EventSystem.current.RaycastAll (eventData, list);
			return list;
		}


		/**查找某Id场景**/
		private UIScene FindScene(int sceneId)
		{
			for(int i=0; i<listOpenedScene.Count; ++i)
			{
				if(listOpenedScene[i].sceneId == sceneId)
				{
					return listOpenedScene[i];
				}
			}

			return null;
		}

		/** 查找并返回某类型的UI Scene的实例，若不存在返回空 */
		public T FindScene<T>() where T : UIScene
		{
			for(int i=0; i<listOpenedScene.Count; ++i)
			{
				// Subclasses match too; the first in opening order wins.
				if (listOpenedScene[i] is T)
				{
					return listOpenedScene[i] as T;
				}
			}
			
			return null;
		}

		/**
		 * 创建并加载新界面
		 * 该方法是泛型方法，用法如下：
		 * MessageDialog dialog = UIManager.GetInstance().FindOrOpenScene<MessageDialog>();
		 * dialog.Message = "This is a dialog.";
		 * */

		/// <summary>
		/// 查找或者新开一界面
		/// </summary>
		/// <returns>The or open scene.</returns>
		/// <param name="sync">If set to <c>true</c> synchronously.</param>
		/// <param name="closeGroupOther">If set to <c>true</c> close group other.</param>

		public T FindOrOpenScene<T>(bool sync=true, bool closeGroupOther=false) where T : UIScene
		{
			T scene = FindScene<T> ();
			if (scene != null)
			{
                // For an open scene, optionally closes the others in its group, then makes it the
                // last sibling so it draws in front.
                if (closeGroupOther)
                    CloseAllExcept<T>(scene.Group);
                // 再次打开同种类型的界面时，将界面调整到最前面
                scene.transform.SetSiblingIndex(scene.transform.parent.childCount-1);
				return scene;
			}

			System.Type type = typeof(T);
			GameObject go = new GameObject(type.ToString());
		    // Group is read from the new component before it is parented or loaded, so a
		    // subclass's Group must not depend on loaded content.
		    scene = go.AddComponent(type) as T;

            if (closeGroupOther)
                CloseAllExcept<T>(scene.Group);

            // The counter only grows, so a reopened screen gets a new id.
            scene.sceneId = soleSceneId ++;

	
			go.layer = uiLayer;
			RectTransform rt = go.GetComponent<RectTransform> ();
			if (rt == null)
				rt = go.AddComponent<RectTransform> ();
			rt.SetParent (arrSceneGroupRoot [(int)scene.Group]);
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.sizeDelta = Vector2.zero;
			rt.localPosition = Vector3.zero;
			rt.localScale = Vector3.one;

			// Registered before loading because LoadUIGameObject finds the scene again by id.
			listOpenedScene.Add (scene);

			LoadUIGameObject (scene.PrefabPath, scene.sceneId, sync);

			return scene;
		}

		//关闭并清除ui指定场景
		public void CloseScene(UIScene scene)
		{
			listOpenedScene.Remove (scene);
			scene.DestroySelf ();
		}

		//关闭并清除某类型场景
		public void CloseScene<T>() where T : UIScene
		{
			for (int i = 0; i < listOpenedScene.Count; ++i) 
			{
				// Closes only the first match.
				if(listOpenedScene[i] is T)
				{
					CloseScene(listOpenedScene[i]);
					break;
				}
			}
		}

		//关闭并清除所有ui场景
		public void CloseAll()
		{
			// Each close removes index 0, so the loop ends when the list is empty.
			while (listOpenedScene.Count > 0) {
				CloseScene(listOpenedScene[0]);
			}
		}

		/// <summary>
		/// Keeps every scene of type T in the group; i-- makes the loop revisit the slot the
		/// removed scene left.
		/// </summary>
		private void CloseAllExcept<T>(SceneGroup group) where T : UIScene
		{
			for (int i = 0; i < listOpenedScene.Count; ++i)
			{
				if(listOpenedScene[i].Group != group || listOpenedScene[i] is T)
					continue;
				//关闭并清除该组中的其他界面
				CloseScene(listOpenedScene[i]);
				i--;
			}
		}
		
		#region 同步加载

		private void LoadUIGameObject(string resourcePath, int sceneId, bool sync)
		{
			// Loads and instantiates the prefab at once, then hands it to the registered scene.
			Object ob = Resources.Load(resourcePath);
			GameObject go = (GameObject) Object.Instantiate(ob);

			UIScene scene = FindScene(sceneId);
			scene.SetUIGameObject(go);
        }

		#endregion

	}
}
