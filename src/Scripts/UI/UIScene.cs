/*
 * Base for every screen: a Graphic that draws no mesh, so it acts only as a full-area raycast
 * target while the prefab under it draws the content. UIManager calls SetUIGameObject when the
 * prefab exists and DestroySelf when closing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	/**
	 * 界面场景，这是本UI框架的核心类型，
	 * 每个具体的UI界面，都应该定义为一个UIScene的子类，框架会自动处理加载、显示、关闭等逻辑
	 * */ 
	public class UIScene : Graphic
	{
		/** 每个scene都有一个唯一Id，用以在框架内使用，只在创建场景的时候才进行分配 */
		internal int sceneId;
		
		protected RectTransform rootTransform { get; private set;}
		/** UI主节点 */ 
		protected GameObject rootGameObject { get; private set;}
		
		/** 该场景中的UI资源是否已经加载到内存 */ 
		protected bool HasLoaded { get; private set; }
		
		/** 该场景是否已经被关闭 */
		public bool HasClosed { get; internal set; }

		public UIScene () 
		{
			
		}
		
		#region 可以被子类覆写的成员
		
		public virtual string PrefabPath { get { return string.Empty; } }
		
		/** 该场景属于哪个分组 */ 
		public virtual SceneGroup Group { get { return SceneGroup.FIRST; } }
		
		/// <summary>
		/// By default only FIRST-group scenes catch raycasts, blocking clicks to what lies behind
		/// them; Start applies this.
		/// </summary>
		public virtual bool MaskAble { get { return Group == SceneGroup.FIRST; } }
		
		/** 当UI资源加载到内存，则调用该方法初始化 */ 
		protected virtual void OnUIResLoaded()
		{
			
		}
		
		/** 当UI开始关闭的时候，调用该方法告知子类进行一些清理工作 */ 
		protected virtual void OnClose()
		{
			
		}
		#endregion
		
		#region 供UIManager使用
		/** 设置UI内容，供UIManager调用 */
		internal void SetUIGameObject(GameObject go)
		{
			this.rootGameObject = go;
			this.rootGameObject.SetActive(true);
			this.rootTransform = go.transform as RectTransform;
			this.rootTransform.SetParent (this.transform);
			this.rootTransform.localPosition = Vector3.zero;
			this.rootTransform.localScale = Vector3.one;
			this.rootTransform.anchoredPosition = Vector2.zero;
			// The scene's own rect, not the prefab's, is stretched to fill its group root.
			this.rectTransform.offsetMin = this.rectTransform.offsetMax = Vector2.zero;

			this.HasLoaded = true;
			this.HasClosed = false;
			
			OnUIResLoaded ();
		}
		
		/** 清理自己，供UIManager调用 */
		internal void DestroySelf()
		{
			// HasClosed is set before OnClose runs, so cleanup code already sees the scene as
			// closed.
			this.HasClosed = true;
			OnClose ();
			GameObject.DestroyImmediate (this.gameObject);
		}
		
		#endregion	

		protected override void Start()
		{
			base.raycastTarget = MaskAble;
		}

		public virtual void Tick(float delta)
		{
			
		}

		/// <summary>
		/// These keep the Graphic from building geometry; raycasting tests its rect, so it still
		/// catches clicks.
		/// </summary>
		public override void SetMaterialDirty(){}
		public override void SetVerticesDirty(){}
		protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
	}
	
}
