/*
 * Shared helpers: the wall clock in milliseconds, its display as a time of day, and the flag and
 * project logo textures by number from the skin's images.
 */
using System;
using UnityEngine;

namespace SELSALIO.Common
{
	public static class LGCommon
	{
		public static long now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
		public static string timeFromMilliseconds(long ms)
		{
			return DateTimeOffset.FromUnixTimeMilliseconds(ms).ToLocalTime().ToString("HH:mm");
		}
		/// <summary>
		/// Null for a number that has no image.
		/// </summary>
		public static Texture flagById(int id)
		{
			return Resources.Load<Texture>(LGApplication.getPathToImg("flags/flag_" + id));
		}
		public static Texture projectById(int id)
		{
			return Resources.Load<Texture>(LGApplication.getPathToImg("projects/project_" + id));
		}
	}
}
