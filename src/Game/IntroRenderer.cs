/*
 * Draws the intro slide typed so far by cutting the text at IntroProcessor.characters. The top row
 * is set from the full slide's line count, so the lines stay in place while the text grows, and
 * the prompt is centred near the foot.
 */
namespace Game
{
	/* Draws the intro's current slide, typed out up to IntroProcessor.characters
	 */
	class IntroRenderer
	{
		public void Draw()
		{
			string text = IntroProcessor.GetSlideText(IntroProcessor.slide);
			string[] lines = text.Substring(0, global::System.Math.Min(IntroProcessor.characters, text.Length)).Split('\n');
			int top = ProgramState.midScreenY - text.Split('\n').Length / 2;
			for (int i = 0; i < lines.Length; i++)
			{
				Graphics2D.DrawText(lines[i], ProgramState.midScreenX - 30, top + i);
			}
			string prompt = ProgramState.language.GetText("introPrompt");
			UiDrawUtil.DrawButton(prompt, ProgramState.actionInterfaceColour, ProgramState.midScreenX - prompt.Length / 2 - 1, ProgramState.screenHeight - 4);
		}
	}
}
