/*
 * Draws the crew quarters: the background scene, up to six crew at fixed seats, the selection
 * highlight and a countdown, then the UI overlay when ProgramState.showUi is set. Drawing also
 * drives crew behaviour, because DrawQuarters calls CrewUtil.Process on a timer with a random
 * chance. Crew data comes from GameState.crew, indexed by seat and Constant.CREW_KEY_* columns.
 */
namespace Game {
  internal class QuartersRenderer {
    /// <summary>
    /// Millisecond time of the last movement check. It starts at 0, so the first frame always runs
    /// a check.
    /// </summary>
    private long lastMovementTime;
    private readonly global::System.Random random;

    public QuartersRenderer() {
      random = new global::System.Random();
    }

    public void Draw() {
      DrawQuarters();
      if (ProgramState.showUi) {
        DrawUi();
      }
    }

    private void DrawQuarters() {
      ImageDrawUtil.DrawScene(Resource.quartersScene);
      var now = ProgramUtil.GetMillis();
      // Checks run at most once per 500 ms. Each check calls CrewUtil.Process with a 1 in 2 chance
      // while the destruction system is on, else 1 in 10.
      if (now >= lastMovementTime + 500) {
        if (random.Next(GameState.destructionSystemOn ? 2 : 10) == 0) {
          CrewUtil.Process();
        }
        // The timer resets after every check, whether or not Process ran.
        lastMovementTime = now;
      }
      // Maps each of the six seats to fixed screen coordinates; seat 5 takes the default case.
      for (short i=0; i<6; i++) {
        int x, y;
        switch (i) {
          case 0:
            x = 24;
            y = 53;
            break;
          case 1:
            x = 94;
            y = 53;
            break;
          case 2:
            x = 15;
            y = 30;
            break;
          case 3:
            x = 101;
            y = 33;
            break;
          case 4:
            x = 19;
            y = 13;
            break;
          default:
            x = 87;
            y = 13;
            break;
        }
        // A seat is occupied when its crew type is above 0. A selected occupied seat gets an
        // action-coloured box and a name button above it. A selected empty seat shows only a
        // flashing neutral box.
        if (GameState.selectedCrewMember == i) {
          if (GameState.crew[GameState.selectedCrewMember, Constant.CREW_KEY_TYPE] > 0) {
            Graphics2D.DrawRoundedBox(ProgramState.actionInterfaceColour, x - 1, y - 2, x + 7, y + 5);
            UiDrawUtil.DrawButton(CrewUtil.GetName(GameState.crew[i, Constant.CREW_KEY_TYPE], GameState.crew[i, Constant.CREW_KEY_RANK]), ProgramState.actionInterfaceColour, x - 1, y - 4);
          } else if (ProgramState.flash) {
            Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x - 1, y - 2, x + 7, y + 5);
          }
          if (GameState.crew[i, Constant.CREW_KEY_TYPE] > 0) {
            // The selected crew member moves up one row in step with ProgramState.flash.
            ImageDrawUtil.DrawCharacterFrame(GameState.crewFrames[i], x, ProgramState.flash ? y : y - 1);
          }
        } else if (GameState.crew[i, Constant.CREW_KEY_TYPE] > 0) {
          ImageDrawUtil.DrawCharacterFrame(GameState.crewFrames[i], x, y);
        }
      }
      if (GameState.destructionSystemOn && GameState.destructionCountdown > 0) {
        UiDrawUtil.DrawCountdownClock(54, 5);
      }
    }

    private void DrawUi() {
      DrawCrewInfo(20, 8);
      SdarsDrawUtil.DrawMenu(Sdars.QUARTERS_CONTEXT_MENU, 0, ProgramState.screenHeight, false, false, false);
      SdarsDrawUtil.DrawMenu(Sdars.ROOM_GENERAL_MENU, ProgramState.screenWidth - 1, ProgramState.screenHeight, false, true, false);
      UiDrawUtil.DrawTransmissions(ProgramState.midScreenX - 13, -1);
    }

    private void DrawCrewInfo(int x, int y) {
      if (GameState.showInfoForCrew > -1) {
        var data = "";
        // Looks up the action list for the crew type in GameState.showInfoForCrew and builds one
        // bullet per action, with line-break tags between items but none after the last.
        var crewActions = Constant.CREW_ACTION_MAP[(byte)GameState.showInfoForCrew];
        var i = 0;
        foreach (var action in crewActions) {
          data += "• " + ProgramState.language.GetActionName(action);
          if (i < crewActions.GetLength(0) - 1) {
            data += "<br/>";
          }
          i++;
        }
        if (data.Length > 0) {
          UiDrawUtil.DrawMultilineButton(data, ProgramState.neutralInterfaceColour, x, y, 2);
          Graphics2D.DrawText(ProgramState.language.GetText("crewActions"), x + 2, y);
        } else {
          UiDrawUtil.DrawButton(ProgramState.language.GetText("noActions"), ProgramState.neutralInterfaceColour, x, y, 2);
        }
      }
    }
  }
}
