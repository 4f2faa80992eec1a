/*
 * Hides every mesh and skinned mesh renderer under this object, plus its low-poly water script, at
 * Start. MakeVisible turns them back on and removes this component.
 */
using UnityEngine;

public class StartInvisible : MonoBehaviour
{
  MeshRenderer[] mr;
  SkinnedMeshRenderer[] smr;
	LPWAsset.LowPolyWaterScript lpws;
    void Start()
    {
			mr = GetComponentsInChildren<MeshRenderer>();
			smr = GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (MeshRenderer a in mr) a.enabled = false;
			foreach (SkinnedMeshRenderer a in smr) a.enabled = false;
			lpws = GetComponentInChildren<LPWAsset.LowPolyWaterScript>();
			lpws.enabled = false;
    }

		public void MakeVisible() {
			// The null checks skip renderers destroyed since Start.
			foreach (MeshRenderer a in mr) if (a != null) a.enabled = true;
			foreach (SkinnedMeshRenderer a in smr) if (a != null) a.enabled = true;
			lpws.enabled = true;
			Destroy(this);
		}
		
}
