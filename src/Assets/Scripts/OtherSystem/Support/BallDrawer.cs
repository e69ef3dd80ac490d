/*
 * Draws an ellipse as a triangle fan of 120 sectors on this object's mesh and rebuilds it every
 * frame. Start finds or adds a MeshFilter and MeshRenderer, creates a dynamic mesh with the Ball
 * material, and fills the fixed triangle indices and circular UVs once. Update eases yabianxishu
 * back toward 1, recomputes the rim vertices with it and xuanzhuan, and reloads the mesh. Vertex 0
 * is never written, so it stays at the origin as the fan centre.
 */
using UnityEngine;

public class BallDrawer : MonoBehaviour
{
    private const int SECTOR_NUM = 120;
    private const int SECTOR_HALF_NUM = 60;
    private const int SECTOR_HALF_PIA_NUM = 60;
    private const int SECTOR_ANGLE = 3;

    private Mesh mesh;
    private MeshFilter meshFilter;
    private Renderer meshRenderer;

    private Vector3[] meshVerts;
    private Vector2[] meshUVs;
    private int[] meshIndices;

    public float xuanzhuan;

    public float radius = 0.6f;

    public float yabianxishu = 1;

    private float ballWorldZ;
    // Use this for initialization
    void Start ()
    {
	    ballWorldZ = Camera.main.nearClipPlane + 1;

	    InitMeshComponent();
	    InitMeshData();
    }

    private void InitMeshComponent()
    {
	    if (meshFilter == null)
		    meshFilter = GetComponent<MeshFilter>();

	    if (meshFilter == null)
		    meshFilter = gameObject.AddComponent<MeshFilter>();

	    if(meshRenderer == null)
		    meshRenderer = gameObject.GetComponent<MeshRenderer>();

	    if (meshRenderer == null)
		    meshRenderer = gameObject.AddComponent<MeshRenderer>();

			mesh = new Mesh();
	    mesh.name = "Ball Mesh";
	    mesh.MarkDynamic();
	    mesh.hideFlags = HideFlags.None;
	    meshFilter.mesh = mesh;

			meshRenderer.material = Resources.Load("Material/Ball") as Material;

    }

    private void InitMeshData()
    {
	    if(meshVerts != null)
	    {
		    return;
	    }
	    meshVerts = new Vector3[SECTOR_NUM * 2 + 1];
	    meshIndices = new int[SECTOR_NUM * 3];
	    meshUVs = new Vector2[meshVerts.Length];
		int _triangleStart = 0;
	    for (int i = 0; i < SECTOR_HALF_NUM * 2; i++)
	    {
		    _triangleStart = i * 3;
		    meshIndices[_triangleStart] = 0;
		    // Each triangle joins the centre with rim vertices i+1 and i+2, and the last one wraps
		    // back to vertex 1 to close the fan; e.g. i = 119 gives (0, 1, 120).
		    meshIndices[_triangleStart + 1] = i == SECTOR_HALF_NUM * 2 - 1 ? 1 : i + 2;
		    meshIndices[_triangleStart + 2] = i + 1;
	    }

	    Vector3 _center = Vector3.one * 0.5f;
	    meshUVs[0] = _center;
		// Rim UV i+1 lies at i*3 degrees on a circle of radius 0.5 around (0.5, 0.5), and UV i+61
		// mirrors it through the centre, so the 120 UVs together cover the full circle.
		for (int i = 0; i < SECTOR_HALF_PIA_NUM; i++)
		{
			Vector3 _uvDir = MathUtil.RotateRound(Vector3.up, i * SECTOR_ANGLE);
			_uvDir = _uvDir.normalized * 0.5f;
			meshUVs[i + 1] = _uvDir + _center;
			meshUVs[i + SECTOR_HALF_PIA_NUM + 1] = -_uvDir + _center;
	    }
    }

    private void CalculateVerts()
    {
	    for (int i = 0; i < SECTOR_NUM; i++)
	    {
		    // Rim point i starts at i*3 degrees plus xuanzhuan and is scaled by yabianxishu on x
		    // and 2 - yabianxishu on y, then rotated via MathUtil.RotateRound again. E.g. a factor
		    // of 1.2 with radius 0.6 gives semi-axes of 0.72 and 0.48.
		    var _angle = i * SECTOR_ANGLE + xuanzhuan;

		    Vector3 _dir = MathUtil.RotateRound(Vector3.up, _angle);
		    _dir.x *= yabianxishu * radius;
		    _dir.y *= (2 - yabianxishu) * radius;
		    _dir = MathUtil.RotateRound(_dir, xuanzhuan);

		    var _vertIndex = i + 1;
		    if (_vertIndex > SECTOR_NUM)
		    {
			    _vertIndex -= SECTOR_NUM;
		    }
		    meshVerts[_vertIndex] = _dir;
	    }
    }

    // Update is called once per frame
    void Update ()
    {
	    // Moves the factor 0.1 toward 1 each frame and snaps once within 0.1; e.g. 1.35 goes to
	    // 1.25, 1.15, 1.05 and then 1.
	    if(yabianxishu < 0.9f)
	    {
		    yabianxishu += 0.1f;
		}
	    else if (yabianxishu > 1.1f)
	    {
		    yabianxishu -= 0.1f;
	    }
	    else
	    {
		    yabianxishu = 1;
	    }
	    CalculateVerts();
	    ResetMesh();
	}

    private void ResetMesh()
    {
	    // Clearing first lets the arrays be reassigned in any order; bounds are recalculated
	    // because the rim changes every frame.
	    mesh.Clear(true);
	    mesh.vertices = meshVerts;
	    mesh.uv = meshUVs;
	    mesh.triangles = meshIndices;
	    mesh.RecalculateBounds();
    }


}
