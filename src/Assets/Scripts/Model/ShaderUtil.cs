/*
 * Swaps the shader on the first renderer found under a transform for one loaded from Resources.
 * Each method returns true only when such a renderer exists.
 */
using UnityEngine;

public class ShaderUtil
{
	public static bool FixDragonModel(Transform trans)
	{
		bool result = false;
		if (trans != null)
		{
			Shader shader = Resources.Load<Shader>("Shader/Dragon-shader/sam-Dragon-meterials05");
			SkinnedMeshRenderer componentInChildren = trans.GetComponentInChildren<SkinnedMeshRenderer>();
			if (componentInChildren != null)
			{
				// Assigning through sharedMaterial changes the material asset, so every renderer
				// that shares it gets the new shader.
				componentInChildren.sharedMaterial.shader = shader;
				result = true;
			}
		}
		return result;
	}

	public static bool FixDragonFence(Transform trans)
	{
		bool result = false;
		if (trans != null)
		{
			// Takes the same path as FixDragonModel, but targets a MeshRenderer and uses a
			// different shader asset.
			Shader shader = Resources.Load<Shader>("Shader/Dragon-shader/sam-Dragon-scene01");
			MeshRenderer componentInChildren = trans.GetComponentInChildren<MeshRenderer>();
			if (componentInChildren != null)
			{
				componentInChildren.sharedMaterial.shader = shader;
				result = true;
			}
		}
		return result;
	}
}
