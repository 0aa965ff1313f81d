/*
 * An image fetched over HTTP. fromHttp starts the GET and waits for it on the application's frame
 * loop, then decodes the bytes and calls the handler there with this object as the event data, and
 * an error code above zero when the download or the decoding failed.
 */
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using SELSALIO.Common.Events;

namespace SELSALIO.Common.File
{
	public class LGImage
	{
		static HttpClient s_http = new HttpClient();
		Texture2D m_image;

		public Texture2D image()
		{
			return m_image;
		}

		public void fromHttp(string url, LGEventHandler handler)
		{
			LGApplication.app().StartCoroutine(download(s_http.GetByteArrayAsync(url), handler));
		}

		IEnumerator download(Task<byte[]> task, LGEventHandler handler)
		{
			while (!task.IsCompleted)
				yield return null;
			Texture2D t = new Texture2D(2, 2);
			if (task.Status == TaskStatus.RanToCompletion && t.LoadImage(task.Result))
				m_image = t;
			LGEvent e = new LGEvent();
			e.m_data = this;
			e.m_error = m_image == null ? 1 : 0;
			handler(e);
		}
	}
}
