using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unloads the textures of the images below it, for a screen that is going away.
/// </summary>
public class ImageTextureUnloader : MonoBehaviour
{
	public void UnloadImages()
	{
		foreach (Image image in GetComponentsInChildren<Image>(true))
		{
			if (image.sprite != null && image.sprite.texture != null)
			{
				Resources.UnloadAsset(image.sprite.texture);
			}
		}
	}
}
