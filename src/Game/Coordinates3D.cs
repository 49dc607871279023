namespace Game
{
	/* A point on the 3d ground plane
	 */
	struct Coordinates3D
	{
		public double X, Z;

		public Coordinates3D(double x, double z)
		{
			X = x;
			Z = z;
		}
	}
}
