/*
 * ScriptableObject holding a background kind, a skybox material and a texture, and applying them
 * to a Skybox, a UI Image, or both.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Entity
{
	public class Background : ScriptableObject
	{
		public enum BackgroundType
		{
			Skybox, StaticImage, Both, None
		}

		public BackgroundType Type;
		public Material SkyboxMaterial;
		public Texture2D BackgroundTexture;

		/// <summary>
		/// Builds a new sprite that covers the whole texture, with its pivot at the centre.
		/// </summary>
		public void SetBackgroundTo(Image image)
		{
			image.sprite = Sprite.Create   // изображение нужно делать именно через sprite
			(
				BackgroundTexture,
				new Rect(0, 0, BackgroundTexture.width, BackgroundTexture.height),
				new Vector2(0.5f, 0.5f)
			);
		}

		public void SetBackgroundTo(Skybox skybox)
		{
			skybox.material = SkyboxMaterial;
		}

		public void SetBackgroundTo(Skybox skybox, Image image)
		{
			SetBackgroundTo(skybox);
			SetBackgroundTo(image);
		}
	}
}
