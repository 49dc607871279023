using System;

namespace Game
{
	/* Drawing space: the starry background and the bodies seen from space
	 */
	class SpaceDrawUtil
	{
		private static readonly short[] SPACE_COLOURS = { 0, 1, 5, 4 };
		// The bodies' placeholder colours (their art is missing): none of space's colours
		private static readonly short[] BODY_COLOURS = { 2, 3, 6, 7, 9, 10, 11, 12, 13, 14, 15 };
		private const int ROUND_ENTITY_RADIUS = 20;

		// Space in the system's colour, with stars that stay in place, and with the background entities on, the system's
		// other bodies small in the sky, where they stand from the body seen from
		public static void DrawBackground(System system, Entity entity, bool lit)
		{
			Graphics2D.DrawBox(SPACE_COLOURS[system.spaceColour % SPACE_COLOURS.Length], 0, 0, ProgramState.screenWidth - 1, ProgramState.screenHeight - 1);
			for (int x = 0; x < ProgramState.screenWidth; x++)
				for (int y = 0; y < ProgramState.screenHeight; y++)
				{
					uint hash = unchecked((uint) (x * 374761393 + y * 668265263));
					hash = unchecked((hash ^ (hash >> 13)) * 1274126177);
					hash ^= hash >> 16;
					if (hash % 41 == 0)
						Graphics2D.DrawCharacter(lit ? (short) 7 : (short) 8, hash % 5 == 0 ? '*' : '.', x, y);
				}
			if (ProgramState.drawBackgroundEntities && entity != null)
				foreach (Entity other in system.entities)
					if (other != null && other != entity)
						Graphics2D.DrawCharacter(GetEntityColour(other), '●', ProgramState.midScreenX + (other.x - entity.x) / 4, ProgramState.midScreenY + (other.z - entity.z) / 8);
		}

		// A body's look by its type and kind (Entity.subType, which the terraformer changes)
		public static short GetEntityColour(Entity entity)
		{
			return BODY_COLOURS[(entity.type * 5 + entity.subType) % BODY_COLOURS.Length];
		}

		// The body as a turning globe centred on (x, y), its map wrapped round it; a cell is twice as high as wide
		public static void DrawScaledRoundEntity(Entity entity, int x, int y, bool lit, float scale)
		{
			int width = entity.GetWidth(), depth = entity.GetEditableDepth();
			if (width == 0)
				return;
			int radius = (int) (ROUND_ENTITY_RADIUS * scale);
			for (int row = -radius; row <= radius; row++)
				for (int column = -2 * radius; column <= 2 * radius; column++)
				{
					double dy = (double) row / radius, dx = column / (2.0 * radius);
					if (dx * dx + dy * dy > 1)
						continue;
					double latitude = Math.Asin(dy), cosine = Math.Sqrt(1 - dy * dy);
					double longitude = cosine > 0 ? Math.Asin(Math.Clamp(dx / cosine, -1, 1)) : 0;
					int mapZ = Math.Min(depth - 1, (int) ((latitude / Math.PI + 0.5) * depth));
					int mapX = (((int) ((longitude / (2 * Math.PI) + 0.25) * width) + ProgramState.marqueeIndex) % width + width) % width;
					byte ground = entity.GetGroundRaw(mapX, mapZ), air = entity.GetAirRaw(mapX, mapZ);
					short back = TileDrawUtil.GetGroundColour(ground), fore = 15;
					char c = ' ';
					if (air != 0 && air != entity.GetClearTile())
					{
						string name = ProgramState.language.GetTileName(air);
						c = string.IsNullOrEmpty(name) ? '?' : name[0];
						fore = TileDrawUtil.GetAirColour(air);
					}
					if (entity.GetSkyRaw(mapX, mapZ) != 0)
					{
						c = '░';
						fore = 15;
					}
					Graphics2D.DrawCharacter(fore, back, c, x + column, y + row);
				}
		}

		// The terminal draws every frame afresh: there is no detail buffer to clear
		public static void ClearDetailBuffer()
		{
		}

		// Behind a window of the interior: the system's space, lit by its sun
		public static void DrawBodyStars(System system, Entity entity)
		{
			DrawBackground(system, entity, SystemUtil.HasSun(system));
		}

		// The body the ship is at, large in the lower half of the background
		public static void DrawBackgroundPlanet()
		{
			Entity entity = PlayerUtil.GetCurrentEntity();
			if (entity != null)
				DrawScaledRoundEntity(entity, ProgramState.midScreenX, ProgramState.screenHeight, true, 1.5f);
		}

		// Circles are r cells across and r/2 down (cells are twice as high as wide); angles go clockwise from the top
		public static void DrawCircle(short colour, int x, int y, int radius)
		{
			for (int angle = 0; angle < 360; angle += 3)
				Graphics2D.DrawCharacter(colour, '•', x + (int) Math.Round(radius * Math.Sin(angle * Math.PI / 180)), y - (int) Math.Round(radius / 2.0 * Math.Cos(angle * Math.PI / 180)));
		}

		public static void DrawFilledCircle(short colour, int x, int y, int radius)
		{
			DrawPieSlice(colour, x, y, radius, 0, 360);
		}

		public static void DrawPieSlice(short colour, int x, int y, int radius, int fromAngle, int toAngle)
		{
			for (int dy = -radius / 2; dy <= radius / 2; dy++)
				for (int dx = -radius; dx <= radius; dx++)
				{
					if (dx * dx + 4 * dy * dy > radius * radius)
						continue;
					double angle = MathsUtil.WrapValue(Math.Atan2(dx, -2 * dy) * 180 / Math.PI);
					if (angle >= fromAngle && angle < toAngle)
						Graphics2D.DrawBox(colour, x + dx, y + dy, x + dx, y + dy);
				}
		}
	}
}
