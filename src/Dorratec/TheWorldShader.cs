using UnityEngine;

namespace Dorratec
{
	/// <summary>
	/// ザ・ワールド中のメインカメラの画面効果。GameSceneがenabledを切り替える。
	/// Added at run time, so it finds its own shader when no material is given.
	/// </summary>
	public class TheWorldShader : MonoBehaviour
	{
		public Material material;

		void Awake()
		{
			if (!material)
				material = new Material(Shader.Find("Custom/Dorratec/TheWorld"));
		}

		void OnRenderImage(RenderTexture src, RenderTexture dst)
		{
			Graphics.Blit(src, dst, material);
		}
	}
}	// namespace Dorratec
