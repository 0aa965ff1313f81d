/*
 * A PNG image kept in the application's data folder: load reads it into contentImage, save writes
 * contentImage there, both by a path under Application.persistentDataPath.
 */
using System.IO;
using UnityEngine;

namespace SELSALIO.Common.File
{
	public class LGFileImage
	{
		Texture2D m_image;

		public Texture2D contentImage()
		{
			return m_image;
		}
		public void contentImageSet(Texture2D image)
		{
			m_image = image;
		}

		/// <summary>
		/// False when the file is missing or is not an image.
		/// </summary>
		public bool load(string path)
		{
			string file = Path.Combine(Application.persistentDataPath, path);
			if (!System.IO.File.Exists(file))
				return false;
			Texture2D t = new Texture2D(2, 2);
			if (!t.LoadImage(System.IO.File.ReadAllBytes(file)))
				return false;
			m_image = t;
			return true;
		}
		public bool save(string path)
		{
			if (m_image == null)
				return false;
			string file = Path.Combine(Application.persistentDataPath, path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			System.IO.File.WriteAllBytes(file, m_image.EncodeToPNG());
			return true;
		}
	}
}
