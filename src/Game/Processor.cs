/*
 * Runs the program's main update loop, either on its own timer in Start or one throttled step per
 * ProcessFromUnity call. Each step first advances the shared timers in ProcessGeneral, then hands
 * control to one screen processor picked by ProgramState.mode, then records and clears the frame's
 * input and runs the Sdars processor. The constructor also builds a one-planet menu system in
 * GameState as a backdrop. Mode 0 ends the loop.
 */
using System;
using System.Threading;

namespace Game
{
  internal class Processor
  {
    /// <summary>
    /// Used only by the constructor to pick the kind of menu planet.
    /// </summary>
    private static readonly Random random = new Random();

    /// <summary>
    /// Each last*Update field holds the GetMillis value from the last time its timer fired; because
    /// they start at 0, every timer fires on the first call.
    /// </summary>
    private long lastFlashUpdate;

    private long lastMarqueeUpdate;

    private long lastAnimationUpdate;

    private long lastMessageUpdate;

    private long lastProcessFromUnityUpdate;

    private long lastGeneralAngleUpdate;

    private Beeper beeper;

    private Input input;

    private SplashProcessor splashProcessor;

    private IntroProcessor introProcessor;

    private GameProcessor gameProcessor;

    private MenuProcessor menuProcessor;

    private CutsceneProcessor cutsceneProcessor;

    private TutorialProcessor tutorialProcessor;

    private SdarsProcessor sdarsProcessor;

    public Processor(Input input, Beeper beeper)
    {
      this.input = input;
      this.beeper = beeper;
      this.splashProcessor = new SplashProcessor(input);
      this.menuProcessor = new MenuProcessor(input, beeper);
      this.gameProcessor = new GameProcessor(input, beeper);
      this.introProcessor = new IntroProcessor(input, beeper);
      this.cutsceneProcessor = new CutsceneProcessor(input);
      this.tutorialProcessor = new TutorialProcessor(input, beeper);
      this.sdarsProcessor = new SdarsProcessor();
      // Builds a system holding a single planet, stored in GameState so the menu mode has a world
      // to show.
      GameState.menuSystem = new System("Menu Land", 12, 0, 0, 0);
      GameState.menuSystem.entities = new Entity[1];
      GameState.menuPlanet = new Entity("Menu Prime", EntityType.PlanetType, 0, 100, 0);
      GameState.menuSystem.entities[0] = GameState.menuPlanet;
      // Gives an even chance of a barren or a water world; for a barren world, a further
      // one-in-five draw gives the last argument.
      if (Processor.random.Next(2) == 0)
        CosmosGenerator.GenerateBarrenPlanetMap(GameState.menuPlanet, true, false, 5, 15, Processor.random.Next(5) == 0);
      else
        CosmosGenerator.GenerateWaterWorldPlanetMap(GameState.menuPlanet, true, false, 5, 15);
      CosmosGenerator.GeneratePlanetPetroopStation(GameState.menuPlanet, false);
      CosmosGenerator.GenerateSkyMap(GameState.menuPlanet, 32);
    }

    public void Start()
    {
      // Runs until some processor sets mode to 0.
      while (ProgramState.mode != 0)
      {
        long millis = ProgramUtil.GetMillis();
        this.Process();
        if (ProgramState.isWindows)
          this.ProcessMusic();
        // Holds each pass to at least 15 ms: if Process and music took 4 ms, the thread sleeps 11
        // ms; at 15 ms or more it does not sleep.
        int elapsed = (int) (ProgramUtil.GetMillis() - millis);
        if (elapsed < 15)
          Thread.Sleep(15 - elapsed);
      }
    }

    public void ProcessFromUnity()
    {
      long millis = ProgramUtil.GetMillis();
      // The host may call this more often than every 15 ms, so extra calls are ignored and the
      // game keeps the same pace as Start.
      if (millis >= this.lastProcessFromUnityUpdate + 15L)
      {
        this.lastProcessFromUnityUpdate = millis;
        this.Process();
      }
      // After any step that set mode to 0, the Unity console is closed.
      if (ProgramState.mode != 0)
        return;
      UnityConsole.Quit();
    }

    private void Process()
    {
      this.ProcessGeneral();
      switch (ProgramState.mode)
      {
        case 1:
          // Mode 1 waits for the background save to finish, then moves to the mode queued in
          // transitionToMode; flipSide is cleared only when that mode is 4.
          if (WriteUtil.saveThread.IsCompleted)
          {
            ProgramState.mode = ProgramState.transitionToMode;
            if (ProgramState.mode == 4)
            {
              GameState.flipSide = false;
              break;
            }
            break;
          }
          break;
        case 2:
          ProgramState.musicTrack = -1;
          this.splashProcessor.Process();
          break;
        case 3:
          ProgramState.musicTrack = 0;
          this.introProcessor.Process();
          break;
        case 4:
          GameState.bodyCamPosX = 0;
          GameState.bodyCamPosZ = 0;
          GameState.inEntity = 0;
          this.menuProcessor.Process();
          break;
        case 5:
          this.gameProcessor.Process();
          break;
        case 6:
          this.cutsceneProcessor.Process();
          break;
        case 7:
          this.tutorialProcessor.Process();
          break;
      }
      // The any-key state is saved as keyLock before the input is reset, so the next frame can
      // tell a key that is still held from a new press.
      ProgramState.keyLock = this.input.GetAnyKey();
      this.input.Reset();
      this.sdarsProcessor.Process();
    }

    private void ProcessGeneral()
    {
      long millis = ProgramUtil.GetMillis();
      this.beeper.on = ProgramState.beeperOn;
      // The message countdown is not run in mode 2; at 100 ms per tick, a messageTick of 30 keeps
      // a message up about 3 seconds before it is cleared.
      if (ProgramState.mode != 2 && millis >= this.lastMessageUpdate + 100L)
      {
        if (ProgramState.messageTick > 0)
        {
          --ProgramState.messageTick;
        }
        else
        {
          ProgramState.lastMessageResource = 0;
          ProgramState.messageQuantity = 1;
          ProgramState.message = null;
          ProgramState.warning = null;
        }
        this.lastMessageUpdate = millis;
      }
      // Every 200 ms the flash flag toggles and tileFrame steps through 0, 1, 2.
      if (millis >= this.lastFlashUpdate + 200L)
      {
        ProgramState.flash = !ProgramState.flash;
        ++GameState.tileFrame;
        if (GameState.tileFrame > 2)
          GameState.tileFrame = 0;
        this.lastFlashUpdate = millis;
      }
      if (millis >= this.lastMarqueeUpdate + 150L)
      {
        // marqueeIndex steps every 150 ms and wraps back to 0 after 1023.
        ++ProgramState.marqueeIndex;
        if (ProgramState.marqueeIndex > 1023)
          ProgramState.marqueeIndex = 0;
        this.lastMarqueeUpdate = millis;
      }
      if (millis >= this.lastGeneralAngleUpdate + 50L)
      {
        // Adding 2 every 50 ms makes one full turn in 180 steps, about 9 seconds.
        ProgramState.generalAngle += 2;
        if (ProgramState.generalAngle >= 360)
          ProgramState.generalAngle = 0;
        // The cos·sin product equals half the sine of twice the angle, so U swings between -0.15
        // and 0.15 at twice the rate of V, which swings between -0.3 and 0.3.
        GameState.animatedFlatSampleU = Math.Cos(ProgramState.generalAngle * Constant.DEGREES_TO_RAD) * -Math.Sin(ProgramState.generalAngle * Constant.DEGREES_TO_RAD) * 0.3;
        GameState.animatedFlatSampleV = Math.Cos(ProgramState.generalAngle * Constant.DEGREES_TO_RAD) * 0.3;
        this.lastGeneralAngleUpdate = millis;
      }
    }

    private void ProcessMusic()
    {
      // Modes 1 and 2 pick track 2 only when coming from mode 0. Any other mode that differs from
      // the last one clears the track and calls StopAllMusic.
      switch (ProgramState.musicMode)
      {
        case 1:
          if (ProgramState.lastMusicMode == 0)
          {
            ProgramState.musicTrack = 2;
            break;
          }
          break;
        case 2:
          if (ProgramState.lastMusicMode == 0)
          {
            ProgramState.musicTrack = 2;
            break;
          }
          break;
        default:
          if (ProgramState.musicMode != ProgramState.lastMusicMode)
          {
            ProgramState.musicTrack = -1;
            this.StopAllMusic();
            break;
          }
          break;
      }
      // Saving the mode every call means each change is acted on once.
      ProgramState.lastMusicMode = ProgramState.musicMode;
    }

    private void StopAllMusic()
    {
    }
  }
}
