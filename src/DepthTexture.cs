/*
 * Makes the attached camera render with the assigned shader, if any, as a replacement.
 */
using UnityEngine; 

[RequireComponent(typeof(Camera))]
public class DepthTexture : MonoBehaviour
{ 
	public Shader shader;
	
	public void Awake()
	{
		if (shader)
		{
			transform.camera.SetReplacementShader(shader, null);
		} 
	} 
} 
