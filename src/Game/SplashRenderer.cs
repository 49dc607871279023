/*
 * The two credit lines are drawn centred on the splash position, one row above the screen's middle
 * and one row below it.
 */
namespace Game
{
	/* The credits splash (mode 2), centred at ProgramState.creditsSplashPosition
	 */
	class SplashRenderer
	{
		public void Draw()
		{
			Graphics2D.DrawCentreText(ProgramState.language.GetText("credits1"), ProgramState.creditsSplashPosition, ProgramState.midScreenY - 1);
			Graphics2D.DrawCentreText(ProgramState.language.GetText("credits2"), ProgramState.creditsSplashPosition, ProgramState.midScreenY + 1);
		}
	}
}
