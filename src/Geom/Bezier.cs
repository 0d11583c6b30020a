using UnityEngine;

namespace DalreLor.Shared.Geom
{
	/// <summary>
	/// Draws cubic Bezier curves into textures.
	/// </summary>
	public static class Bezier
	{
		/// <summary>
		/// Paints the curve from start to end, pulled towards c1 and c2, as segments straight lines
		/// of width pixels in color. Pixels outside the texture are skipped; the caller applies the
		/// texture.
		/// </summary>
		public static void DrawBezier(int width, Texture2D tex, Vector2 start, Vector2 c1, Vector2 c2, Vector2 end, Color color, int segments)
		{
			Vector2 previous = start;
			for (int i = 1; i <= segments; i++)
			{
				float t = i / (float)segments;
				float u = 1f - t;
				Vector2 point = u * u * u * start + 3f * u * u * t * c1 + 3f * u * t * t * c2 + t * t * t * end;
				DrawLine(width, tex, previous, point, color);
				previous = point;
			}
		}

		/// <summary>Stamps a square brush of width pixels every pixel along the line.</summary>
		private static void DrawLine(int width, Texture2D tex, Vector2 from, Vector2 to, Color color)
		{
			int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(from, to)));
			int half = width / 2;
			for (int s = 0; s <= steps; s++)
			{
				Vector2 p = Vector2.Lerp(from, to, s / (float)steps);
				int cx = Mathf.RoundToInt(p.x);
				int cy = Mathf.RoundToInt(p.y);
				for (int x = cx - half; x < cx - half + width; x++)
				{
					for (int y = cy - half; y < cy - half + width; y++)
					{
						if (x >= 0 && y >= 0 && x < tex.width && y < tex.height)
						{
							tex.SetPixel(x, y, color);
						}
					}
				}
			}
		}
	}
}
