/*
 * Drives the opening credits splash and then picks the next mode. Every 30 ms a first position
 * moves left by 4 until it reaches -midScreenX, then a second position moves left by 8 until it
 * passes -midScreenX. The shown position follows the first position down to midScreenX and holds
 * there until the second position starts moving. Finish, or any key, goes to the menu when a saved
 * cosmos existed when the splash was built, and to the intro otherwise.
 */
namespace Game
{
  internal class SplashProcessor
  {
    private bool anyCosmosExists;
    private long lastMoveTime;
    private Input input;

    public SplashProcessor(Input input)
    {
      this.input = input;
      // Read once here; Finish decides from this cached value.
      this.anyCosmosExists = ReadUtil.GetAnyCosmos();
    }

    public void Process()
    {
      if (this.input.GetAnyKey())
        this.Finish();
      long millis = ProgramUtil.GetMillis();
      if (millis >= this.lastMoveTime + 30L)
      {
        // Example with midScreenX 160: the first position counts down by 4 to -160; only then does
        // the second position leave 160.
        if (ProgramState.creditsSplashPosition1 > -ProgramState.midScreenX)
        {
          ProgramState.creditsSplashPosition2 = ProgramState.midScreenX;
          ProgramState.creditsSplashPosition1 -= 4;
        }
        else if (ProgramState.creditsSplashPosition1 <= -ProgramState.midScreenX)
        {
          if (ProgramState.creditsSplashPosition2 > -ProgramState.midScreenX)
            ProgramState.creditsSplashPosition2 -= 8;
          else
            this.Finish();
        }
        this.lastMoveTime = millis;
      }
      // While the second position is still pinned at midScreenX, the first position is clamped so
      // the shown value does not go below midScreenX.
      if (ProgramState.creditsSplashPosition2 == ProgramState.midScreenX)
      {
        if (ProgramState.creditsSplashPosition1 > ProgramState.midScreenX)
          ProgramState.creditsSplashPosition = ProgramState.creditsSplashPosition1;
        else
          ProgramState.creditsSplashPosition = ProgramState.midScreenX;
      }
      else
        ProgramState.creditsSplashPosition = ProgramState.creditsSplashPosition2;
    }

    private void Finish()
    {
      ReadUtil.GetAnyCosmos();
      if (this.anyCosmosExists)
      {
        ProgramState.musicTrack = 1;
        ProgramState.mode = 4;
      }
      else
        ProgramState.mode = 3;
    }
  }
}
