/*
 * Holds a gallery slot's image and hides its no-image placeholder when GalleryImageExists is set
 * to true.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ImageItem : MonoBehaviour
{
	[SerializeField]
	public Image GalleryImage;

	[SerializeField]
	private GameObject _noImage;

	public bool GalleryImageExists
	{
		set
		{
			_noImage.SetActive(!value);
		}
	}
}
