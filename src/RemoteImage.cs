/*
 * Fills a UI Image with the first source available: a PNG cached under persistentDataPath at
 * imageLocal, then a download from imageURL, then a Resources sprite named by imageDefault. A
 * successful download becomes the sprite and is written to the cache path, so later starts read it
 * from disk instead.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;

public class RemoteImage : MonoBehaviour
{
	public const int imageWidth = 360;
	public const int imageHeight = 240;

    public string imageDefault;
	public string imageLocal;
    public string imageURL;

	Image image;

	void Awake ()
	{
		if (image == null)
			image = GetComponent<Image>();
	}

	void Start ()
	{
		// Resources names lose a leading slash, while imageLocal gains one because it is appended
		// directly to persistentDataPath.
		if(imageDefault.StartsWith("/"))
			imageDefault = imageDefault.Substring(1);
		
		if(!imageLocal.Equals(string.Empty) && !imageLocal.StartsWith("/"))
			imageLocal = "/" + imageLocal;
		
		if(IsCached())
		{
			LoadFromCache();
		}
		else if (!imageURL.Equals(string.Empty))
		{
			StartCoroutine(LoadFromURL());
		}
		else
		{
			LoadDefaultImage();
		}
	}

	void Update ()
	{

	}

	public void Load ()
	{
	}

	public Image GetImage ()
	{
		return image;
	}

	public Sprite GetSprite ()
	{
		if (image)
			return image.sprite;
		else
			return null;
	}

	bool IsCached ()
	{
		return File.Exists(Application.persistentDataPath + imageLocal + ".png");
	}

	void SaveLocalImage (Texture2D texture)
	{
		if (!imageLocal.Equals(string.Empty) && texture != null)
		{
			string path = Application.persistentDataPath + imageLocal;
			Directory.CreateDirectory( Path.GetDirectoryName(path) );

			byte[] bytes = texture.EncodeToPNG();
			// IsCached and LoadFromCache add the same .png suffix, so all three name one file.
			File.WriteAllBytes(path + ".png", bytes);
		}
	}

	void LoadDefaultImage ()
	{
		if( !imageDefault.Equals(string.Empty) && !IsCached() )
		{
			Sprite sprite = Resources.Load<Sprite>(imageDefault);
			image.sprite = sprite;

		}
	}

	void LoadFromCache ()
	{
		string path = Application.persistentDataPath + imageLocal + ".png";
		byte[] fileContent = System.IO.File.ReadAllBytes(path);
		// LoadImage resizes the texture to the stored image, so this starting size is replaced.
		Texture2D texture = new Texture2D(imageWidth, imageHeight, TextureFormat.ARGB32, false);
		texture.LoadImage(fileContent);
		Rect texRect = new Rect(0, 0, texture.width, texture.height);
		Sprite sprite = Sprite.Create(texture, texRect, new Vector2(0.5f, 0.5f), 100.0f);
		image.sprite = sprite;
	}

	IEnumerator LoadFromURL ()
	{
		WWW www = new WWW(imageURL);

		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			LoadDefaultImage();
		}
		else if (www.isDone && www.texture is Texture2D downloaded)
		{
			// The pixels are copied into a new ARGB32 texture of the same size, and the downloaded
			// one is destroyed.
			Texture2D texture = new Texture2D(downloaded.width, downloaded.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(texture);
			Destroy(downloaded);

			Rect texRect = new Rect(0, 0, texture.width, texture.height);
			Sprite sprite = Sprite.Create(texture, texRect, new Vector2(0.5f, 0.5f), 100.0f);
			image.sprite = sprite;
			
			SaveLocalImage(texture);		
		}
		www.Dispose();
	}
}
