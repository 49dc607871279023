/*
 * Holds the constant values of the 3d detail level setting.
 */
namespace Game
{
	/* Drawing styles
	 */
	class Style
	{
		// ProgramState.renderMode3d
		public static class DetailLevel
		{
			public const byte NORMAL = 0, ANTI_ALIAS = 1, CHUNKY = 2;
		}
	}
}
