using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ValleRa.Framework.Collision
{
	public sealed class CollisionMap
	{
		public Color[] Pixels;
		public List<Rectangle> MapBounds;
		public int CurrentMap;
		// The width of the whole sheet that Pixels holds row by row.
		public int SheetWidth;

		/// <summary>
		/// All size and pixel reads require CurrentMap to index an existing MapBounds entry.
		/// </summary>
		public int Width {
			get {
				return MapBounds[CurrentMap].Width;
			}
		}
		public int Height {
			get {
				return MapBounds[CurrentMap].Height;
			}
		}
		public Vector2 TopLeft {
			get {
				return new Vector2( MapBounds[CurrentMap].Left, MapBounds[CurrentMap].Top );
			}
		}

		public Color GetPixel( int x, int y ) {
			// One Pixels array serves all maps, and x and y are relative to the current map. For
			// example, Left 10, Top 5, SheetWidth 100, x 2, y 3 gives 10 + 2 + 8 * 100 = 812.
			return Pixels[MapBounds[CurrentMap].Left + x + ( MapBounds[CurrentMap].Top + y ) * SheetWidth];
		}

		public CollisionMap() {
			Pixels = null;
			MapBounds = new List<Rectangle>();
			CurrentMap = 0;
			SheetWidth = 0;
		}
	}
}
