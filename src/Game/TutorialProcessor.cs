/*
 * Runs the scripted tutorial as a state machine keyed on TutorialState.stage. Each tick sets which
 * Sdars actions are offered, runs the handler for the current stage, advances prompt typing, and
 * calls TutorialUtil.Update. A handler waits for one specific action or body position and then
 * calls NextStage, which beeps, resets Sdars, clears subStage and loads the next prompt text. Some
 * stages use subStage to require several placements in a set order. The spaceLock flag stops the
 * space press that advances a stage from also skipping the next prompt. Passing stage 26 returns
 * the program to the menu.
 */
namespace Game
{
  internal class TutorialProcessor
  {
    /// <summary>
    /// Set whenever space is used to act; cleared only once space is released.
    /// </summary>
    private bool spaceLock;
    /// <summary>
    /// GetMillis time of the last prompt character tick.
    /// </summary>
    private long lastPromptTime;
    private long lastIntroTime;
    private Beeper beeper;
    private Input input;

    public TutorialProcessor(Input input, Beeper beeper)
    {
      this.beeper = beeper;
      this.input = input;
    }

    public void Process()
    {
      this.ProcessGeneralInput();
      this.ProcessStageInput(TutorialState.stage);
      this.ProcessTimers();
      TutorialUtil.Update();
    }

    private void ProcessGeneralInput()
    {
      // These four actions are switched off at the start of every tick; the stage handlers that
      // run later may switch some of them back on.
      Sdars.availableActions[Sdars.ACTION_CARGO_BAY] = false;
      Sdars.availableActions[Sdars.ACTION_SCRAP_SHOP] = false;
      Sdars.availableActions[Sdars.ACTION_BACK] = false;
      Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = false;
      // Quitting from the general tutorial menu works at every stage and sends the program to the
      // menu.
      if (Sdars.GetAction(Sdars.TUTORIAL_GENERAL_MENU) != Sdars.ACTION_QUIT)
        return;
      ProgramState.mode = 4;
    }

    private void ProcessStageInput(byte stage)
    {
      // Stages that share a handler (such as 3 and 19 for zooming out) repeat the same lesson at a
      // later point of the script.
      switch (stage)
      {
        case 0:
        case 17:
        case 26:
          this.ProcessGeneralPromptInput();
          break;
        case 1:
          this.ProcessActionsInput();
          break;
        case 2:
          this.ProcessInitialBodyMovement();
          break;
        case 3:
        case 19:
          this.ProcessZoomOut();
          break;
        case 4:
          this.ProcessGoToPlanet();
          break;
        case 5:
        case 21:
          this.ProcessZoomIn();
          break;
        case 6:
          this.ProcessEntityMovement();
          this.ProcessGoToMineral();
          break;
        case 7:
          this.ProcessOpenBuildMenu();
          break;
        case 8:
          this.ProcessBuildMenu();
          // Stage 8 ends once the build menu cursor reaches choice 3.
          if (TutorialState.buildMenuChoice != 3)
            break;
          this.NextStage();
          break;
        case 9:
          this.ProcessBuildMine();
          break;
        case 10:
          this.ProcessEntityMovement();
          this.ProcessBuildMenu();
          this.ProcessBuildConduit();
          break;
        case 11:
          this.ProcessEntityMovement();
          this.ProcessBuildMenu();
          this.ProcessDestroyMineral();
          break;
        case 12:
          this.ProcessEntityMovement();
          this.ProcessBuildMenu();
          this.ProcessBuildRoad();
          break;
        case 13:
          this.ProcessEntityMovement();
          this.ProcessGoToDwelling();
          break;
        case 14:
          this.ProcessOpenCargoBay();
          break;
        case 15:
          this.ProcessCargoBay();
          break;
        case 16:
          this.ProcessEntityMovement();
          this.ProcessBuildMenu();
          this.ProcessBuildYard();
          break;
        case 18:
          this.ProcessCollectOre();
          break;
        case 20:
          this.ProcessGoToStation();
          break;
        case 22:
          this.ProcessEntityMovement();
          this.ProcessDockMenu();
          break;
        case 23:
          this.ProcessGoToScrapyard();
          break;
        case 24:
          this.ProcessScrapyard();
          break;
        case 25:
          this.ProcessLeaveStation();
          break;
      }
      // The check reads the current stage, not the argument, so a handler that just moved stage 26
      // on to 27 leaves for the menu in the same tick.
      if (TutorialState.stage <= 26)
        return;
      ProgramState.mode = 4;
    }

    private void ProcessGeneralPromptInput()
    {
      Sdars.availableActions[Sdars.ACTION_BEAM_IN] = false;
      Sdars.availableActions[Sdars.ACTION_COLLECT] = false;
      Sdars.availableActions[Sdars.ACTION_DECONSTRUCT] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD_MENU_TOGGLE] = false;
      Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = false;
      // Advances only when the prompt is fully typed and a key is down; setting spaceLock keeps
      // that press from skipping the next prompt.
      if (TutorialState.promptCharacters < TutorialState.prompt.Length || !this.input.GetAnyKey())
        return;
      this.spaceLock = true;
      this.NextStage();
    }

    private void ProcessActionsInput()
    {
      if (Sdars.GetAction(Sdars.TUTORIAL_CONTINUE_MENU) != Sdars.ACTION_CONTINUE)
        return;
      this.spaceLock = true;
      this.NextStage();
    }

    private void ProcessInitialBodyMovement()
    {
      // Only one direction moves per tick, checked in the order up, down, left, right. gridX and
      // gridY move opposite to the body position.
      if (this.input.upKey || this.input.wKey)
      {
        if (TutorialState.upPresses < 10)
        {
          --TutorialState.bodyPosZ;
          ++TutorialState.gridY;
          ++TutorialState.upPresses;
          TutorialState.shipDirection = 0;
        }
      }
      else if (this.input.downKey || this.input.sKey)
      {
        if (TutorialState.downPresses < 10)
        {
          ++TutorialState.bodyPosZ;
          --TutorialState.gridY;
          ++TutorialState.downPresses;
          TutorialState.shipDirection = 2;
        }
      }
      else if (this.input.leftKey || this.input.aKey)
      {
        if (TutorialState.leftPresses < 10)
        {
          --TutorialState.bodyPosX;
          ++TutorialState.gridX;
          ++TutorialState.leftPresses;
          TutorialState.shipDirection = 3;
        }
      }
      else if (this.input.rightKey || this.input.dKey)
      {
        if (TutorialState.rightPresses < 10)
        {
          ++TutorialState.bodyPosX;
          --TutorialState.gridX;
          ++TutorialState.rightPresses;
          TutorialState.shipDirection = 1;
        }
      }
      // The stage ends only after ten moves in each of the four directions; moves beyond ten in a
      // direction are ignored.
      if (TutorialState.upPresses < 10 || TutorialState.downPresses < 10 || TutorialState.leftPresses < 10 || TutorialState.rightPresses < 10)
        return;
      this.NextStage();
    }

    private void ProcessZoomOut()
    {
      Sdars.availableActions[Sdars.ACTION_BEAM_IN] = false;
      Sdars.availableActions[Sdars.ACTION_COLLECT] = false;
      Sdars.availableActions[Sdars.ACTION_DECONSTRUCT] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD_MENU_TOGGLE] = false;
      Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = true;
      if (Sdars.GetAction(Sdars.TUTORIAL_MINOR_PLANET_MENU) != Sdars.ACTION_ZOOM_OUT)
        return;
      this.NextStage();
    }

    private void ProcessGoToPlanet()
    {
      Sdars.availableActions[Sdars.ACTION_CURSOR_UP] = true;
      Sdars.availableActions[Sdars.ACTION_CURSOR_DOWN] = true;
      // The target cycles through 0, 1, 2 with wrap at both ends, for example 0 moved up becomes
      // 2.
      switch (Sdars.GetAction(Sdars.VERTICAL_MENU))
      {
        case Sdars.ACTION_CURSOR_UP:
          --TutorialState.targetEntity;
          if (TutorialState.targetEntity < 0)
          {
            TutorialState.targetEntity = 2;
            break;
          }
          break;
        case Sdars.ACTION_CURSOR_DOWN:
          ++TutorialState.targetEntity;
          if (TutorialState.targetEntity > 2)
          {
            TutorialState.targetEntity = 0;
            break;
          }
          break;
      }
      if (Sdars.GetAction(Sdars.TUTORIAL_GO_TO_ENTITY_MENU) == Sdars.ACTION_GO)
      {
        this.beeper.BeepAcknowledge();
        // Only target 1 is accepted as the planet; choosing another target only beeps.
        if (TutorialState.targetEntity == 1)
          TutorialState.inEntity = TutorialState.targetEntity;
      }
      if (this.input.spaceKey)
      {
        this.spaceLock = true;
        this.beeper.BeepAcknowledge();
        if (TutorialState.targetEntity == 1)
          TutorialState.inEntity = TutorialState.targetEntity;
      }
      if (TutorialState.inEntity != 1)
        return;
      // The ship moves one unit per tick toward (-32, -12): first down in X, then down in Z, then
      // up in X, then up in Z. Starting at (-30, -10), it takes two X steps and two Z steps, and
      // the fifth call ends the stage.
      if (TutorialState.systemPosX > -32)
      {
        --TutorialState.systemPosX;
        ++TutorialState.gridX;
        TutorialState.shipDirection = 3;
      }
      else if (TutorialState.systemPosZ > -12)
      {
        --TutorialState.systemPosZ;
        ++TutorialState.gridY;
        TutorialState.shipDirection = 0;
      }
      else if (TutorialState.systemPosX < -32)
      {
        ++TutorialState.systemPosX;
        --TutorialState.gridX;
        TutorialState.shipDirection = 1;
      }
      else if (TutorialState.systemPosZ < -12)
      {
        ++TutorialState.systemPosZ;
        --TutorialState.gridY;
        TutorialState.shipDirection = 2;
      }
      else
        this.NextStage();
    }

    private void ProcessZoomIn()
    {
      Sdars.availableActions[Sdars.ACTION_GO] = false;
      if (Sdars.GetAction(Sdars.TUTORIAL_ZOOM_IN_MENU) != Sdars.ACTION_ZOOM_IN)
        return;
      this.NextStage();
    }

    private void ProcessGoToMineral()
    {
      // The stage ends as soon as the body stands on (-12, 2).
      if (TutorialState.bodyPosX != -12 || TutorialState.bodyPosZ != 2)
        return;
      this.NextStage();
    }

    private void ProcessEntityMovement()
    {
      // The body is kept within -24..24 in X and -12..12 in Z; at an edge, the key that would
      // cross it does nothing.
      if (this.input.upKey || this.input.wKey)
      {
        if (TutorialState.bodyPosZ <= -12)
          return;
        --TutorialState.bodyPosZ;
        ++TutorialState.gridY;
        TutorialState.shipDirection = 0;
      }
      else if (this.input.downKey || this.input.sKey)
      {
        if (TutorialState.bodyPosZ >= 12)
          return;
        ++TutorialState.bodyPosZ;
        --TutorialState.gridY;
        TutorialState.shipDirection = 2;
      }
      else if (this.input.leftKey || this.input.aKey)
      {
        if (TutorialState.bodyPosX <= -24)
          return;
        --TutorialState.bodyPosX;
        ++TutorialState.gridX;
        TutorialState.shipDirection = 3;
      }
      else
      {
        if (!this.input.rightKey && !this.input.dKey || TutorialState.bodyPosX >= 24)
          return;
        ++TutorialState.bodyPosX;
        --TutorialState.gridX;
        TutorialState.shipDirection = 1;
      }
    }

    private void ProcessOpenBuildMenu()
    {
      Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = false;
      if (Sdars.GetAction(Sdars.TUTORIAL_OPEN_BUILD_MENU_MENU) != Sdars.ACTION_BUILD_MENU_TOGGLE)
        return;
      this.NextStage();
    }

    private void ProcessBuildMenu()
    {
      Sdars.availableActions[Sdars.ACTION_BUILD] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD_MENU_TOGGLE] = false;
      Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = false;
      Sdars.availableActions[Sdars.ACTION_CTRL_CURSOR_UP] = true;
      Sdars.availableActions[Sdars.ACTION_CTRL_CURSOR_DOWN] = true;
      // Up lowers the choice and down raises it. A value above 3 after either step wraps: 3 moved
      // down becomes 4, then 0; a value above 3 after moving up is set to 3.
      switch (Sdars.GetAction(Sdars.CTRL_VERTICAL_MENU))
      {
        case Sdars.ACTION_CTRL_CURSOR_UP:
          this.beeper.BeepAcknowledge();
          --TutorialState.buildMenuChoice;
          if (TutorialState.buildMenuChoice <= 3)
            break;
          TutorialState.buildMenuChoice = 3;
          break;
        case Sdars.ACTION_CTRL_CURSOR_DOWN:
          this.beeper.BeepAcknowledge();
          ++TutorialState.buildMenuChoice;
          if (TutorialState.buildMenuChoice <= 3)
            break;
          TutorialState.buildMenuChoice = 0;
          break;
      }
    }

    private void ProcessBuildMine()
    {
      Sdars.availableActions[Sdars.ACTION_BUILD_MENU_TOGGLE] = false;
      Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = false;
      // Building with choice 3 is accepted anywhere on the map.
      if (Sdars.GetAction(Sdars.TUTORIAL_BUILD_MENU) != Sdars.ACTION_BUILD || TutorialState.buildMenuChoice != 3)
        return;
      this.spaceLock = true;
      this.NextStage();
    }

    private void ProcessBuildConduit()
    {
      Sdars.availableActions[Sdars.ACTION_BUILD] = true;
      Sdars.availableActions[Sdars.ACTION_BUILD_MENU_TOGGLE] = false;
      Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = false;
      if (Sdars.GetAction(Sdars.TUTORIAL_BUILD_MENU) != Sdars.ACTION_BUILD)
        return;
      // Three conduits must be built with choice 2, one per call, on (-15, 2), then (-14, 2), then
      // (-13, 2); an action anywhere else leaves subStage unchanged.
      switch (TutorialState.subStage)
      {
        case 0:
          if (TutorialState.buildMenuChoice != 2 || TutorialState.bodyPosX != -15 || TutorialState.bodyPosZ != 2)
            break;
          this.spaceLock = true;
          this.beeper.BeepAcknowledge();
          ++TutorialState.subStage;
          break;
        case 1:
          if (TutorialState.buildMenuChoice != 2 || TutorialState.bodyPosX != -14 || TutorialState.bodyPosZ != 2)
            break;
          this.spaceLock = true;
          this.beeper.BeepAcknowledge();
          ++TutorialState.subStage;
          break;
        case 2:
          if (TutorialState.buildMenuChoice != 2 || TutorialState.bodyPosX != -13 || TutorialState.bodyPosZ != 2)
            break;
          this.spaceLock = true;
          this.NextStage();
          break;
      }
    }

    private void ProcessDestroyMineral()
    {
      Sdars.availableActions[Sdars.ACTION_DECONSTRUCT] = true;
      Sdars.availableActions[Sdars.ACTION_BUILD] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD_MENU_TOGGLE] = false;
      Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = false;
      // Accepted only on (-11, 2), just right of where the mine was placed in the go-to-mineral
      // stage.
      if (Sdars.GetAction(Sdars.TUTORIAL_DESTROY_MENU) != Sdars.ACTION_DECONSTRUCT || TutorialState.bodyPosX != -11 || TutorialState.bodyPosZ != 2)
        return;
      this.NextStage();
    }

    private void ProcessBuildRoad()
    {
      Sdars.availableActions[Sdars.ACTION_DECONSTRUCT] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD] = true;
      Sdars.availableActions[Sdars.ACTION_BUILD_MENU_TOGGLE] = false;
      Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = false;
      if (Sdars.GetAction(Sdars.TUTORIAL_DESTROY_MENU) != Sdars.ACTION_BUILD)
        return;
      // Three roads with choice 1 on (-11, 2), (-10, 2), then (-9, 2), in that order.
      switch (TutorialState.subStage)
      {
        case 0:
          if (TutorialState.buildMenuChoice != 1 || TutorialState.bodyPosX != -11 || TutorialState.bodyPosZ != 2)
            break;
          this.spaceLock = true;
          this.beeper.BeepAcknowledge();
          ++TutorialState.subStage;
          break;
        case 1:
          if (TutorialState.buildMenuChoice != 1 || TutorialState.bodyPosX != -10 || TutorialState.bodyPosZ != 2)
            break;
          this.spaceLock = true;
          this.beeper.BeepAcknowledge();
          ++TutorialState.subStage;
          break;
        case 2:
          if (TutorialState.buildMenuChoice != 1 || TutorialState.bodyPosX != -9 || TutorialState.bodyPosZ != 2)
            break;
          this.spaceLock = true;
          this.NextStage();
          break;
      }
    }

    private void ProcessGoToDwelling()
    {
      Sdars.availableActions[Sdars.ACTION_DECONSTRUCT] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD_MENU_TOGGLE] = false;
      Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = false;
      // (-9, 3) is one step below the last road tile.
      if (TutorialState.bodyPosX != -9 || TutorialState.bodyPosZ != 3)
        return;
      this.NextStage();
    }

    private void ProcessOpenCargoBay()
    {
      Sdars.availableActions[Sdars.ACTION_DECONSTRUCT] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD_MENU_TOGGLE] = false;
      Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = false;
      Sdars.availableActions[Sdars.ACTION_CARGO_BAY] = true;
      if (Sdars.GetAction(Sdars.TUTORIAL_GENERAL_CARGO_BAY_MENU) != Sdars.ACTION_CARGO_BAY)
        return;
      this.NextStage();
    }

    private void ProcessCargoBay()
    {
      Sdars.availableActions[Sdars.ACTION_CURSOR_UP] = true;
      Sdars.availableActions[Sdars.ACTION_CURSOR_DOWN] = true;
      Sdars.availableActions[Sdars.ACTION_CURSOR_LEFT] = true;
      Sdars.availableActions[Sdars.ACTION_CURSOR_RIGHT] = true;
      switch (Sdars.GetAction(Sdars.CARDINAL_MOVEMENT_MENU))
      {
        case Sdars.ACTION_CURSOR_UP:
          this.MoveCargoBaySelectorUp();
          break;
        case Sdars.ACTION_CURSOR_DOWN:
          this.MoveCargoBaySelectorDown();
          break;
        case Sdars.ACTION_CURSOR_LEFT:
          this.MoveCargoBaySelectorLeft();
          break;
        case Sdars.ACTION_CURSOR_RIGHT:
          this.MoveCargoBaySelectorRight();
          break;
      }
      // Beam-out is offered only when the cargo cursor is on cell 6.
      Sdars.availableActions[Sdars.ACTION_BEAM_OUT] = TutorialState.cargoChoice == 6;
      if (Sdars.GetAction(Sdars.TUTORIAL_CARGO_BAY_MENU) != Sdars.ACTION_BEAM_OUT)
        return;
      this.NextStage();
    }

    private void MoveCargoBaySelectorUp()
    {
      this.beeper.BeepAcknowledge();
      // The cargo grid is five cells wide with cells 0..29; up from the top row wraps to the
      // bottom, so cell 2 becomes 27.
      if (TutorialState.cargoChoice < 5)
      {
        TutorialState.cargoChoice += 25;
      }
      else
      {
        TutorialState.cargoChoice -= 5;
      }
    }

    private void MoveCargoBaySelectorDown()
    {
      this.beeper.BeepAcknowledge();
      // Down from the bottom row wraps to the top, so cell 27 becomes 2.
      if (TutorialState.cargoChoice >= 25)
      {
        TutorialState.cargoChoice -= 25;
      }
      else
      {
        TutorialState.cargoChoice += 5;
      }
    }

    private void MoveCargoBaySelectorLeft()
    {
      this.beeper.BeepAcknowledge();
      // Left from the first column wraps to the last in the same row, so cell 5 becomes 9.
      if (TutorialState.cargoChoice % 5 == 0)
      {
        TutorialState.cargoChoice += 4;
      }
      else
      {
        --TutorialState.cargoChoice;
      }
    }

    private void MoveCargoBaySelectorRight()
    {
      this.beeper.BeepAcknowledge();
      // Right from the last column wraps to the first in the same row, so cell 9 becomes 5.
      if (TutorialState.cargoChoice % 5 == 4)
      {
        TutorialState.cargoChoice -= 4;
      }
      else
      {
        ++TutorialState.cargoChoice;
      }
    }

    private void ProcessBuildYard()
    {
      Sdars.availableActions[Sdars.ACTION_DECONSTRUCT] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD] = true;
      Sdars.availableActions[Sdars.ACTION_BUILD_MENU_TOGGLE] = false;
      Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = false;
      if (Sdars.GetAction(Sdars.TUTORIAL_DESTROY_MENU) != Sdars.ACTION_BUILD)
        return;
      // Six yard tiles with choice 0 in a fixed loop: (-12, 1), (-13, 1), (-13, 0), (-12, 0),
      // (-11, 0), then (-11, 1).
      switch (TutorialState.subStage)
      {
        case 0:
          if (TutorialState.buildMenuChoice != 0 || TutorialState.bodyPosX != -12 || TutorialState.bodyPosZ != 1)
            break;
          this.spaceLock = true;
          this.beeper.BeepAcknowledge();
          ++TutorialState.subStage;
          break;
        case 1:
          if (TutorialState.buildMenuChoice != 0 || TutorialState.bodyPosX != -13 || TutorialState.bodyPosZ != 1)
            break;
          this.spaceLock = true;
          this.beeper.BeepAcknowledge();
          ++TutorialState.subStage;
          break;
        case 2:
          if (TutorialState.buildMenuChoice != 0 || TutorialState.bodyPosX != -13 || TutorialState.bodyPosZ != 0)
            break;
          this.spaceLock = true;
          this.beeper.BeepAcknowledge();
          ++TutorialState.subStage;
          break;
        case 3:
          if (TutorialState.buildMenuChoice != 0 || TutorialState.bodyPosX != -12 || TutorialState.bodyPosZ != 0)
            break;
          this.spaceLock = true;
          this.beeper.BeepAcknowledge();
          ++TutorialState.subStage;
          break;
        case 4:
          if (TutorialState.buildMenuChoice != 0 || TutorialState.bodyPosX != -11 || TutorialState.bodyPosZ != 0)
            break;
          this.spaceLock = true;
          this.beeper.BeepAcknowledge();
          ++TutorialState.subStage;
          break;
        case 5:
          if (TutorialState.buildMenuChoice != 0 || TutorialState.bodyPosX != -11 || TutorialState.bodyPosZ != 1)
            break;
          this.spaceLock = true;
          this.NextStage();
          break;
      }
    }

    private void ProcessCollectOre()
    {
      Sdars.availableActions[Sdars.ACTION_BEAM_IN] = false;
      Sdars.availableActions[Sdars.ACTION_COLLECT] = true;
      Sdars.availableActions[Sdars.ACTION_DECONSTRUCT] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD] = false;
      Sdars.availableActions[Sdars.ACTION_BUILD_MENU_TOGGLE] = false;
      Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = false;
      if (Sdars.GetAction(Sdars.TUTORIAL_COLLECT_ORE_MENU) != Sdars.ACTION_COLLECT)
        return;
      this.NextStage();
    }

    private void ProcessGoToStation()
    {
      Sdars.availableActions[Sdars.ACTION_CURSOR_UP] = true;
      Sdars.availableActions[Sdars.ACTION_CURSOR_DOWN] = true;
      switch (Sdars.GetAction(Sdars.VERTICAL_MENU))
      {
        case Sdars.ACTION_CURSOR_UP:
          --TutorialState.targetEntity;
          if (TutorialState.targetEntity < 0)
          {
            TutorialState.targetEntity = 2;
            break;
          }
          break;
        case Sdars.ACTION_CURSOR_DOWN:
          ++TutorialState.targetEntity;
          if (TutorialState.targetEntity > 2)
          {
            TutorialState.targetEntity = 0;
            break;
          }
          break;
      }
      if (Sdars.GetAction(Sdars.TUTORIAL_GO_TO_ENTITY_MENU) == Sdars.ACTION_GO)
      {
        this.beeper.BeepAcknowledge();
        if (TutorialState.targetEntity == 2)
          TutorialState.inEntity = TutorialState.targetEntity;
      }
      if (this.input.spaceKey)
      {
        this.spaceLock = true;
        this.beeper.BeepAcknowledge();
        if (TutorialState.targetEntity == 2)
          TutorialState.inEntity = TutorialState.targetEntity;
      }
      if (TutorialState.inEntity != 2)
        return;
      // Same stepping as ProcessGoToPlanet, but only target 2 is accepted and the goal is (32,
      // 16).
      if (TutorialState.systemPosX > 32)
      {
        --TutorialState.systemPosX;
        ++TutorialState.gridX;
        TutorialState.shipDirection = 3;
      }
      else if (TutorialState.systemPosZ > 16)
      {
        --TutorialState.systemPosZ;
        ++TutorialState.gridY;
        TutorialState.shipDirection = 0;
      }
      else if (TutorialState.systemPosX < 32)
      {
        ++TutorialState.systemPosX;
        --TutorialState.gridX;
        TutorialState.shipDirection = 1;
      }
      else if (TutorialState.systemPosZ < 16)
      {
        ++TutorialState.systemPosZ;
        --TutorialState.gridY;
        TutorialState.shipDirection = 2;
      }
      else
        this.NextStage();
    }

    private void ProcessDockMenu()
    {
      // The interface action is offered only while the body stands on (2, 0).
      Sdars.availableActions[Sdars.ACTION_INTERFACE] = TutorialState.bodyPosX == 2 && TutorialState.bodyPosZ == 0;
      if (Sdars.GetAction(Sdars.TUTORIAL_DOCK_MENU) != Sdars.ACTION_INTERFACE)
        return;
      this.NextStage();
    }

    private void ProcessGoToScrapyard()
    {
      Sdars.availableActions[Sdars.ACTION_SCRAP_SHOP] = true;
      if (Sdars.GetAction(Sdars.TUTORIAL_STATION_MENU) != Sdars.ACTION_SCRAP_SHOP)
        return;
      this.NextStage();
    }

    private void ProcessScrapyard()
    {
      Sdars.availableActions[Sdars.ACTION_SELL] = TutorialState.subStage < 6;
      if (Sdars.GetAction(Sdars.TUTORIAL_SELL_MENU) != Sdars.ACTION_SELL)
        return;
      // The first five sells each beep and raise subStage from 0 to 5; the sixth ends the stage,
      // and NextStage then puts subStage back to 0.
      if (TutorialState.subStage >= 5)
      {
        this.NextStage();
      }
      else
      {
        this.beeper.BeepMessage();
        ++TutorialState.subStage;
      }
    }

    private void ProcessLeaveStation()
    {
      Sdars.availableActions[Sdars.ACTION_BACK] = true;
      if (Sdars.GetAction(Sdars.TUTORIAL_LEAVE_STATION_MENU) != Sdars.ACTION_BACK)
        return;
      this.NextStage();
    }

    private void NextStage()
    {
      this.beeper.BeepAcknowledge();
      Sdars.Reset();
      // The prompt key follows the new stage: leaving stage 4 loads the text for key
      // "tutorialPrompt5".
      ++TutorialState.stage;
      TutorialState.subStage = 0;
      TutorialUtil.Prompt(ProgramState.language.GetText("tutorialPrompt" + TutorialState.stage.ToString()));
    }

    private void ProcessTimers()
    {
      this.ProcessPromptTimer(ProgramUtil.GetMillis());
    }

    private void ProcessPromptTimer(long currentTime)
    {
      // A fresh space press types out the rest of the prompt at once; a press held over from an
      // action does not, because spaceLock is still set.
      if (!this.spaceLock && this.input.spaceKey)
      {
        while (TutorialState.promptCharacters < TutorialState.prompt.Length)
          TutorialUtil.TickPrompt(ProgramState.midScreenX);
      }
      if (!this.input.spaceKey)
        this.spaceLock = false;
      // Otherwise one character is typed every 10 ms at most; since a tick is at least 15 ms in
      // practice, this is one character per tick.
      if (currentTime < this.lastPromptTime + 10L)
        return;
      TutorialUtil.TickPrompt(ProgramState.midScreenX);
      this.lastPromptTime = currentTime;
    }
  }
}
