/*
 * Draws the Maze Base frame from MazeBaseGameState. The 3d maze is skipped while the geometry is
 * null or being recalculated. A red border shows while vignetteTicks runs: one row at the top and
 * bottom and two columns at each side. The status and help bars follow, and an end box appears
 * once state is 2 or 3.
 */
using System;

namespace Game.MazeBase
{
	/* The Maze Base view: the maze in 3d, the score, points, keys, health and level, a red border when hurt
	 */
	class MazeBaseRenderer
	{
		public void Draw()
		{
			if (MazeBaseGameState.geometry != null && !GameState.recalculating3dGeometry)
			{
				Graphics3D.Render3D(MazeBaseGameState.geometry, false, MazeBaseConstant.WALL_FOG, MazeBaseConstant.FLOOR_FOG);
			}

			if (MazeBaseGameState.vignetteTicks > 0)
			{
				int right = ProgramState.screenWidth - 1, bottom = ProgramState.screenHeight - 1;
				Graphics2D.DrawBox(12, 0, 0, right, 0);
				Graphics2D.DrawBox(12, 0, bottom, right, bottom);
				Graphics2D.DrawBox(12, 0, 0, 1, bottom);
				Graphics2D.DrawBox(12, right - 1, 0, right, bottom);
			}

			// Level reaches LEVELS after the last goal, so it is clamped before indexing
			// POINTS_PER_LEVEL; with LEVELS 5, a level of 5 shows as 5 of 5 and uses index 4.
			int level = Math.Min(MazeBaseGameState.level, MazeBaseConstant.LEVELS - 1);
			UiDrawUtil.DrawButton(ProgramState.language.GetText("mazeBaseHud", level + 1, MazeBaseConstant.LEVELS, MazeBaseGameState.points,
				MazeBaseConstant.POINTS_PER_LEVEL[level], MazeBaseGameState.keys, MazeBaseGameState.health, MazeBaseGameState.score), ProgramState.neutralInterfaceColour, 2, 1);
			UiDrawUtil.DrawButton(ProgramState.language.GetText("mazeBaseHelp"), ProgramState.neutralInterfaceColour, 2, ProgramState.screenHeight - 2);

			if (MazeBaseGameState.state >= 2)
			{
				// The final score is passed to both the loss text and the win text.
				string text = ProgramState.language.GetText(MazeBaseGameState.state == 2 ? "mazeBaseGameOver" : "mazeBaseWon", MazeBaseGameState.score);
				UiDrawUtil.DrawMultilineButton(text, ProgramState.actionInterfaceColour, ProgramState.midScreenX - 24, ProgramState.midScreenY - 2, 0);
			}
		}
	}
}
