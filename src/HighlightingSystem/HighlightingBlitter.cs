using System.Collections.Generic;
using UnityEngine;

namespace HighlightingSystem
{
	/// <summary>
	/// Blitter.
	/// </summary>
	/// <remarks>
	/// The same as HighlightingRenderer, atached to the camera is necessary for the highlighting system to work.
	/// However, this time instead of rendering highlighting effects it does blitting instead.
	/// So it's strictly necessary to attach both: renderer and blitter to the camera simultaneously.
	/// </remarks>
	[RequireComponent(typeof(Camera))]
	public class HighlightingBlitter : MonoBehaviour
	{
		protected List<HighlightingCamera> renderers = new List<HighlightingCamera>();

		protected virtual void OnRenderImage(RenderTexture src, RenderTexture dst)
		{
			// Passes ping-pong between src and dst. With two renderers it goes src to dst, then
			// dst to src, and the final copy moves src into dst.
			bool isSourceSource = true;
			for (int i = 0; i < renderers.Count; i++)
			{
				HighlightingCamera renderer = renderers[i];
				if (isSourceSource)
				{
					renderer.Blit(src, dst);
				}
				else
				{
					renderer.Blit(dst, src);
				}
				isSourceSource = !isSourceSource;
			}
			if (isSourceSource)
			{
				Graphics.Blit(src, dst);
			}
		}

		public virtual void Register(HighlightingCamera renderer)
		{
			if (!renderers.Contains(renderer))
			{
				renderers.Add(renderer);
			}
			// The component stays enabled only while at least one renderer is registered.
			enabled = (renderers.Count > 0);
		}

		public virtual void Unregister(HighlightingCamera renderer)
		{
			int index = renderers.IndexOf(renderer);
			if (index != -1)
			{
				renderers.RemoveAt(index);
			}
			enabled = (renderers.Count > 0);
		}
	}
}
