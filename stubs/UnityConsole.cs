// Stand-in for the Unity front end's console, NOT the engine: Processor.ProcessFromUnity calls Quit() at mode 0.
// The console host (Program) ends its own loop when ProgramState.mode is 0, so there is nothing to do here.
internal static class UnityConsole
{
	public static void Quit() { }
}
