using System;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Game
{
	/* The console host: sets up the terminal and the state, runs Processor.Start() on the main thread,
	 * the renderer (about 30 frames a second) and the key reader on background threads
	 */
	static class Program
	{
		private const int FRAME_MILLIS = 33;

		private static volatile bool running = true;
		private static int terminalRestored;

		public static void Main(string[] args)
		{
			Console.OutputEncoding = Encoding.UTF8;
			Input  input  = new Input();
			Beeper beeper = new Beeper();
			Console.CancelKeyPress += (sender, e) => RestoreTerminal();
			AppDomain.CurrentDomain.UnhandledException += (sender, e) => RestoreTerminal();
			Graphics2D.Open();
			Thread renderThread = null;
			try
			{
				Processor processor = Initialise(input, beeper);
				Renderer  renderer  = new Renderer();
				renderThread = new Thread(() => RenderLoop(renderer)) { IsBackground = true, Name = "renderer" };
				renderThread.Start();
				new Thread(() => ReadKeys(input)) { IsBackground = true, Name = "keys" }.Start();
				processor.Start();
			}
			finally
			{
				running = false;
				renderThread?.Join();
				RestoreTerminal();
			}
		}

		// The state, settings, texts and resources the game starts with, then the processor that runs it
		public static Processor Initialise(Input input, Beeper beeper)
		{
			ProgramState.isWindows = OperatingSystem.IsWindows();
			ProgramState.isUnity   = false;

			ProgramState.screenWidth    = 120;
			ProgramState.screenHeight   = 60;
			ProgramState.midScreenX     = 60;
			ProgramState.midScreenY     = 30;
			ProgramState.halfMidScreenX = 30;
			ProgramState.halfMidScreenY = 15;
			ProgramState.doubleScreenX  = 240;
			Graphics2D.screen = new Cell[ProgramState.screenWidth, ProgramState.screenHeight];
			Graphics2D.Clear();

			InitialisationUtil.ResetSettings();
			ProgramState.showUi      = true;
			ProgramState.menuZoom    = 1;
			ProgramState.typedString = "";
			Language.LoadAll();
			InitialisationUtil.SwitchLanguage(CultureInfo.CurrentUICulture.Name.ToLowerInvariant());
			Resource.Load();
			DatabaseUtil.Load();
			WriteUtil.saveThread = WriteUtil.generationThread = Task.CompletedTask;

			ProgramState.mode                   = 2;
			ProgramState.creditsSplashPosition1 = ProgramState.screenWidth + ProgramState.halfMidScreenX;
			ProgramState.creditsSplashPosition2 = ProgramState.midScreenX;
			ProgramState.creditsSplashPosition  = ProgramState.creditsSplashPosition1;

			Sdars.input = input;
			Sdars.Reset();
			return new Processor(input, beeper);
		}

		// A frame that throws (it reads state that the processor thread changes, or a view is missing) is skipped
		private static void RenderLoop(Renderer renderer)
		{
			while (running)
			{
				long start = ProgramUtil.GetMillis();
				try
				{
					renderer.Draw();
				}
				catch (Exception)
				{
					Graphics2D.RingBell();
				}
				int elapsed = (int) (ProgramUtil.GetMillis() - start);
				if (elapsed < FRAME_MILLIS)
					Thread.Sleep(FRAME_MILLIS - elapsed);
			}
		}

		private static void ReadKeys(Input input)
		{
			try
			{
				while (running)
					input.Push(Console.ReadKey(true));
			}
			catch (InvalidOperationException)
			{
				// no interactive terminal: no keys
			}
		}

		private static void RestoreTerminal()
		{
			if (Interlocked.Exchange(ref terminalRestored, 1) == 0)
				Graphics2D.Close();
		}
	}
}
