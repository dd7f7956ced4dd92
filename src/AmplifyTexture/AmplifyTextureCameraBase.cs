/*
 * Serializable value structs that bundle settings. PrePassSize holds a width, height and auto
 * flag, PrePassFov and PrePassFarPlane hold a value, a scale and an auto flag, and DebugDisplay
 * holds three on/off switches, each paired with a size. None of them have any logic beyond their
 * constructors.
 */
using System;

namespace AmplifyTexture
{
	[Serializable]
	public struct PrePassSize
	{
		/// <summary>
		/// Stores the arguments as given. No range check is made, so zero or negative sizes pass
		/// through unchanged.
		/// </summary>
		public PrePassSize(int w, int h, bool auto)
		{
			this.width = w;
			this.height = h;
			this.autoSize = auto;
		}

		public int width;

		public int height;

		public bool autoSize;
	}

	[Serializable]
	public struct PrePassFov
	{
		public PrePassFov(float value, float scale, bool auto)
		{
			this.fov = value;
			this.fovScale = scale;
			this.autoFov = auto;
		}

		public float fov;

		public float fovScale;

		public bool autoFov;
	}

	[Serializable]
	public struct PrePassFarPlane
	{
		public PrePassFarPlane(float value, float scale, bool auto)
		{
			this.farPlane = value;
			this.farPlaneScale = scale;
			this.autoFarPlane = auto;
		}

		public float farPlane;

		public float farPlaneScale;

		public bool autoFarPlane;
	}

	[Serializable]
	public struct DebugDisplay
	{
		/// <summary>
		/// Each bool switch is paired with the int that follows it, for example cache with
		/// cacheSize.
		/// </summary>
		public DebugDisplay(bool cache, int cacheSize, bool table, int tableSize, bool prePass, int prePassSize)
		{
			this.cache = cache;
			this.cacheSize = cacheSize;
			this.table = table;
			this.tableSize = tableSize;
			this.prePass = prePass;
			this.prePassSize = prePassSize;
		}

		public bool cache;

		public int cacheSize;

		public bool table;

		public int tableSize;

		public bool prePass;

		public int prePassSize;
	}
}
