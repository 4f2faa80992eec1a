/*
 * Draws meshes through one command buffer that the main camera runs right after the skybox. The
 * helper creates and attaches the buffer in Start and clears it every Update; each part then
 * records, in LateUpdate, its model-view-projection matrix followed by a draw of its mesh. The
 * view uses the camera's current rotation but the camera position captured when the helper
 * started, so moving the camera does not move the parts. Parts read the helper's buffer in their
 * Start, so it must already exist.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ShadowIslandPart : MonoBehaviour {
	
	CommandBuffer bufferRef;
	int matrixHandle;
	Vector3 initialPosition;
	MeshFilter filterRef;
	Material materialRef;

	public void Start() {
		ShadowIslandRenderHelper sirh = GetComponentInParent<ShadowIslandRenderHelper>();
		bufferRef = sirh.Parts;
		matrixHandle = sirh.MatrixHandle;
		initialPosition = sirh.InitialPosition;
		filterRef = GetComponent<MeshFilter>();
		materialRef = sirh.Mat;
	}

	public void LateUpdate() {
		// The z scale turns the camera-facing view into the negative-z-forward view space that the
		// projection expects; true asks for the render-into-texture variant.
		Matrix4x4 projection = GL.GetGPUProjectionMatrix(Camera.main.projectionMatrix, true) * Matrix4x4.Scale(new Vector3(1, 1, -1));
		Matrix4x4 view = Matrix4x4.TRS(initialPosition, Camera.main.transform.rotation, Vector3.one).inverse;
		Matrix4x4 model = transform.localToWorldMatrix;
		Matrix4x4 mvp = projection * view * model;
		// Set just before this part's own DrawMesh, so each recorded draw sees its own matrix.
		bufferRef.SetGlobalMatrix(matrixHandle, mvp);
		bufferRef.DrawMesh(filterRef.mesh, transform.localToWorldMatrix, materialRef);
	}
}

public class ShadowIslandRenderHelper : MonoBehaviour {
	int matrixHandle;
	Vector3 initialPosition;
	CommandBuffer parts;
	public Material mat;

	public void Start() {
		matrixHandle = Shader.PropertyToID("ShadowIslandMVP");
		parts = new CommandBuffer();
		initialPosition = Camera.main.transform.position;
		Camera.main.AddCommandBuffer(CameraEvent.AfterSkybox, parts);
	}

	public void Update() {
		// Parts record their draws again every LateUpdate, so the last frame's are dropped first.
		parts.Clear();
	}

	/// <summary>
	/// The buffer is always released, but it is detached only while a main camera still exists.
	/// </summary>
	public void OnDestroy() {
		if (Camera.main != null) {
			Camera.main.RemoveCommandBuffer(CameraEvent.AfterSkybox, parts);
		}
		parts.Release();
	}
	
	public int MatrixHandle {
		get {
			return matrixHandle;
		}
	}
	
	public Vector3 InitialPosition {
		get {
			return initialPosition;
		}
	}

	public CommandBuffer Parts {
		get {
			return parts;
		}
	}


	public Material Mat {
		get {
			return mat;
		}
	}
}
