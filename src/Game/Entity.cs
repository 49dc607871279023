/*
 * Holds one body of a star system: its name, kind, orbit, ratings and three equally sized tile
 * layers (ground, air and sky), indexed [x, z]. The type sets the map size. The width is the
 * editable width, doubled for bodies that can flip so both sides fit, and the depth is half the
 * editable width. Checked accessors read 0 and drop writes outside the map, while the Raw ones
 * index directly. HasAtmosphere and GetClearTile read the value cached by the last UpdateClearTile
 * call, not the live air map.
 */
namespace Game
{
	/* A body of a star system (planet, moon, rocks, station, creature...) with its ground, air and sky maps
	 */
	class Entity
	{
		public string name;
		public byte type, subType, variant;
		public int distance, angle, x, z;
		public bool flipSide, hasChargedEnergyFunnel, hasCrystal, flagged;
		public int lastPlayerX, lastPlayerZ;
		public byte ratingScience, ratingTourism, ratingProduction;
		public bool varA;
		public int varB, varC;
		public short varD;
		public byte clearTile;
		public byte[,] ground, air, sky;

		public Entity(string name, byte type, byte subType, int distance, int angle)
		{
			this.name = name;
			this.type = type;
			this.subType = subType;
			this.distance = distance;
			this.angle = angle;
			// type must be set before these calls because both switch on it; a planet gets 256 by
			// 64 maps, a station 32 by 16, and an unlisted type 0 by 0.
			int width = GetWidth(), depth = GetEditableDepth();
			// Through EntityUtil.GetTileX on the unflipped side, a planet's -64 becomes tile
			// column 64, the middle of its 128-wide near side.
			lastPlayerX = CanFlip() ? -GetEditableWidth() / 2 : 0; // a first landing is in the middle of the near side
			ground = new byte[width, depth];
			air = new byte[width, depth];
			sky = new byte[width, depth];
		}

		public Entity(string name, byte type, byte subType, int distance, int angle, byte variant) : this(name, type, subType, distance, angle)
		{
			this.variant = variant;
		}

		public Entity(string name, byte type, byte subType, int distance, int angle, bool varA, byte varB, byte varC, short varD) : this(name, type, subType, distance, angle)
		{
			this.varA = varA;
			this.varB = varB;
			this.varC = varC;
			this.varD = varD;
		}

		public byte GetGround(int x, int z) { return InMap(x, z) ? ground[x, z] : (byte) 0; }
		public byte GetAir(int x, int z) { return InMap(x, z) ? air[x, z] : (byte) 0; }
		public byte GetSky(int x, int z) { return InMap(x, z) ? sky[x, z] : (byte) 0; }
		/// <summary>
		/// Unlike the checked accessors, these throw IndexOutOfRangeException outside the map.
		/// </summary>
		public byte GetGroundRaw(int x, int z) { return ground[x, z]; }
		public byte GetAirRaw(int x, int z) { return air[x, z]; }
		public byte GetSkyRaw(int x, int z) { return sky[x, z]; }

		public void SetGround(int x, int z, byte tile) { if (InMap(x, z)) ground[x, z] = tile; }
		public void SetAir(int x, int z, byte tile) { if (InMap(x, z)) air[x, z] = tile; }
		public void SetSky(int x, int z, byte tile) { if (InMap(x, z)) sky[x, z] = tile; }
		public void SetGroundRaw(int x, int z, byte tile) { ground[x, z] = tile; }
		public void SetAirRaw(int x, int z, byte tile) { air[x, z] = tile; }
		public void SetSkyRaw(int x, int z, byte tile) { sky[x, z] = tile; }

		/// <summary>
		/// Only ground's bounds are checked, which is enough because the constructor gives all
		/// three layers the same size.
		/// </summary>
		private bool InMap(int x, int z)
		{
			return x >= 0 && z >= 0 && x < ground.GetLength(0) && z < ground.GetLength(1);
		}

		// Both sides of a flippable body
		public int GetWidth()
		{
			return CanFlip() ? 2 * GetEditableWidth() : GetEditableWidth();
		}

		public int GetEditableWidth()
		{
			switch (type)
			{
				case EntityType.RocksType: case EntityType.MoonType: return 64;
				case EntityType.PlanetType: case EntityType.GasGiantType: return 128;
				case EntityType.StationType: case EntityType.CometType: return 32;
				default: return 0;
			}
		}

		public int GetEditableDepth()
		{
			return GetEditableWidth() / 2;
		}

		public bool CanFlip()
		{
			return type == EntityType.MoonType || type == EntityType.PlanetType || type == EntityType.CometType;
		}

		public byte GetClearTile()
		{
			return clearTile;
		}

		// The body keeps an atmosphere (15) while at least a fifth of its air is atmosphere, else it is vacuum (0)
		public void UpdateClearTile()
		{
			int atmosphere = 0, vacuum = 0;
			foreach (byte tile in air)
				if (tile == 15)
					atmosphere++;
				else if (tile == 0)
					vacuum++;
			// Tiles other than 15 and 0 are not counted. For example, 100 atmosphere and 400
			// vacuum tiles give 400 >= 400, so 15, and a map with no 15 tiles stays vacuum.
			clearTile = atmosphere * 4 >= vacuum && atmosphere > 0 ? (byte) 15 : (byte) 0;
		}

		public bool HasAtmosphere()
		{
			return clearTile == 15;
		}

		public bool HasCrystal()
		{
			return hasCrystal;
		}

		/// <summary>
		/// EntityUtil clamps the result to 0..255 and ignores indices other than 0, 1 and 2.
		/// </summary>
		public void ModifyRating(int index, int delta)
		{
			EntityUtil.ModifyRating(this, index, delta);
		}
	}
}
